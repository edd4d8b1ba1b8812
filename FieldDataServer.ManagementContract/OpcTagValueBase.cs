/*
 * Base for typed OPC tag values; it lists the closed generic types the serializer may send through
 * a base-typed member. It adds a path, access-rights text and a quality-specified flag to the
 * shared tag fields.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    [KnownType(typeof (OpcTag<bool>))]
    [KnownType(typeof (OpcTag<short>))]
    [KnownType(typeof (OpcTag<int>))]
    [KnownType(typeof (OpcTag<double>))]
    [KnownType(typeof (OpcTag<float>))]
    public abstract class OpcTagValueBase : TagValueBase
    {
        [DataMember]
        public string Path { get; set; }

        /// <summary>
        /// The name comes from the runtime type of the boxed value, e.g. an OpcTag&lt;float&gt;
        /// reports "Single". This needs a non-null value, and GetHashCode calls it too.
        /// </summary>
        public override string ValueType
        { get { return ValueBase.GetType().Name; }}

        [DataMember]
        public string AccessRights { get; set; }

        [DataMember]
        public bool QualitySpecified { get; set; }

        public bool IsGood
        {
            get { return Quality == QualityEnum.Good; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((OpcTagValueBase)obj);
        }

        /// <summary>
        /// Quality and QualitySpecified are not compared, so a good reading and a bad reading of
        /// the same tag count as equal here.
        /// </summary>
        protected virtual bool Equals(OpcTagValueBase other)
        {
            return Id.Equals(other.Id) && string.Equals(Name, other.Name) && string.Equals(Path, other.Path) &&
                   string.Equals(AccessRights, other.AccessRights);
        }

        /// <summary>
        /// Mixes name, path, value type and access rights, leaving out the id. Equal objects share
        /// the runtime type and these fields, so they still hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Path != null ? Path.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (ValueType != null ? ValueType.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (AccessRights != null ? AccessRights.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
