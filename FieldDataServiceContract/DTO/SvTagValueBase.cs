/*
 * Typed tag values for the data-contract service. SvTagValueBase holds identity and timestamp and
 * exposes the value as an object, while SvTagValue<T> stores and serializes the typed value. The
 * KnownType list names the eight closed types the serializer accepts where the base is declared,
 * the same eight names AsBase handles.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServiceContract
{
    [DataContract]
    [KnownType(typeof (SvTagValue<Boolean>))]
    [KnownType(typeof (SvTagValue<Int16>))]
    [KnownType(typeof (SvTagValue<Int32>))]
    [KnownType(typeof (SvTagValue<UInt16>))]
    [KnownType(typeof (SvTagValue<UInt32>))]
    [KnownType(typeof (SvTagValue<Double>))]
    [KnownType(typeof (SvTagValue<Single>))]
    [KnownType(typeof (SvTagValue<String>))]
    public class SvTagValueBase
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public Guid DescriptionId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string FullName { get; set; }
        [DataMember]
        public DateTime Timestamp { get; set; }
        /// <summary>
        /// Not a data member itself. SvTagValue&lt;T&gt; routes it to its serialized Value.
        /// </summary>
        public virtual object ValueBase { get; set; }
        /// <summary>
        /// The base version reads the runtime type of ValueBase, so it needs a non-null value.
        /// SvTagValue&lt;T&gt; overrides it with typeof(T).Name, which also works when Value is
        /// null.
        /// </summary>
        public virtual string ValueType { get { return ValueBase.GetType().Name; } }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SvTagValueBase) obj);
        }

        protected bool Equals(SvTagValueBase other)
        {
            // Timestamp is not compared, so two readings of one tag with equal values are equal.
            // ValueBase is compared with object.Equals on the boxed values, and the exact type
            // check makes SvTagValue<Int16> never equal SvTagValue<Int32>.
            return Id == other.Id && DescriptionId.Equals(other.DescriptionId) &&
                   String.Equals(Name, other.Name) && String.Equals(FullName, other.FullName) &&
                   Equals(ValueBase, other.ValueBase);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // DescriptionId is in Equals but not in the hash, which still keeps equal objects
                // hashing alike.
                int hashCode = Id;
                hashCode = (hashCode*397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (FullName != null ? FullName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (ValueBase != null ? ValueBase.GetHashCode() : 0);
                return hashCode;
            }
        }
    }

    [DataContract]
    public class SvTagValue<T> : SvTagValueBase
    {
        [DataMember]
        public T Value { get; set; }

        public override object ValueBase
        {
            get { return Value; }
            // The unboxing cast needs a boxed T exactly. For example, a boxed Int32 0 assigned to
            // SvTagValue<Int16> fails, which is why SvTagValueCreator passes (Int16)0.
            set { Value = (T)value;}
        }

        public override string ValueType
        {
            get { return typeof(T).Name; }
        }
    }
}
