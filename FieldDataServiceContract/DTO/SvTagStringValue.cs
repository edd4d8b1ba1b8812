/*
 * Network form of a tag value in which both the value and its type name are strings, so it can be
 * sent without knowing the value's .NET type. SvTagValueExtensions converts it to and from the
 * typed SvTagValue<T>, and WriteCommand embeds it.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServiceContract
{
    //Неообходим объект для хранения значений тегов при передаче по сети
    [DataContract]
    public class SvTagStringValue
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
        /// Invariant-culture text of the value. When it is null or empty, conversion back leaves
        /// the typed value at default(T).
        /// </summary>
        [DataMember]
        public string Value { get; set; }
        /// <summary>
        /// Short .NET type name such as "Int32" or "Double". AsBase uses it to pick the typed
        /// conversion.
        /// </summary>
        [DataMember]
        public string ValueType { get; set; }
        
        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SvTagStringValue) obj);
        }

        protected bool Equals(SvTagStringValue other)
        {
            // Unlike SvTagValueBase, equality here also includes Timestamp and ValueType. The same
            // value read at two moments therefore compares unequal.
            return Id == other.Id && DescriptionId.Equals(other.DescriptionId) &&
                   String.Equals(Name, other.Name) && String.Equals(FullName, other.FullName) &&
                   String.Equals(Value, other.Value) && String.Equals(ValueType, other.ValueType) &&
                   Timestamp.Equals(other.Timestamp);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Fields are folded with multiply-by-397-then-XOR inside unchecked, so overflow
                // wraps instead of throwing. Null strings contribute 0.
                int hashCode = Id;
                hashCode = (hashCode * 397) ^ DescriptionId.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (FullName != null ? FullName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Timestamp.GetHashCode();
                hashCode = (hashCode * 397) ^ (Value != null ? Value.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ValueType != null ? ValueType.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
