/*
 * Base for anything that supplies tags, with the device and subscription-project subclasses
 * registered as known types. Tags has no DataMember and is marked XmlIgnore, so neither serializer
 * writes it; subclasses override it to return their own typed, serialized array.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    [KnownType(typeof(DeviceDescription))]
    [KnownType(typeof(SubscriptionProject))]
    public class TagSource : ITagPackage
    {

        /// <summary>
        /// A single &amp; evaluates every comparison even after a mismatch, so Tags must be
        /// non-null on both sides or SequenceEqual throws. The tags are compared pairwise and in
        /// order.
        /// </summary>
        protected bool Equals(TagSource other)
        {
            return Id.Equals(other.Id) & string.Equals(Name, other.Name) & Tags.SequenceEqual(other.Tags) &
                   State == other.State;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        [DataMember]
        public virtual Guid Id { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [XmlIgnore]
        public virtual ITagDescription[] Tags { get; set; }

        [DataMember]
        public virtual SubscriptionStateEnum State { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TagSource) obj);
        }
    }
}
