/*
 * Describes a plant: its name, state, tag source, tag list and parameter bindings. The known types
 * let TagSource arrive as a device or as a subscription project. Equality compares every member,
 * while the hash uses only the id.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    [KnownType(typeof(DeviceDescription))]
    [KnownType(typeof(SubscriptionProject))]
    public  class PlantDescription
    {

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public StateEnum State { get; set; }

        [DataMember]
        public TagSource TagSource { get; set; }

        [DataMember]
        public Guid Id { get; set; }
        
        [DataMember]
        public SvTagDescription[] SvTags { get; set; }

        [DataMember]
        public ParameterBinding[] Bindings { get; set; }

        public enum StateEnum
        {
            Started,
            ReadyToStart,
            DataSourceBindingNeeded,
            ParameterBindingNeeded
        }

        /// <summary>
        /// The arrays start empty so that Equals can call SequenceEqual on them. Deserialized
        /// objects skip constructors and depend on the stream to supply these arrays.
        /// </summary>
        public PlantDescription()
        {
            Bindings = new ParameterBinding[0];
            SvTags = new SvTagDescription[0];
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PlantDescription) obj);
        }

        protected bool Equals(PlantDescription other)
        {
            bool areEqual = string.Equals(Name, other.Name);
            areEqual &= State == other.State;
            // The two-argument Equals here is the static object.Equals, so two null tag sources
            // compare equal, and a non-null one delegates to its own override.
            areEqual &= Equals(TagSource, other.TagSource);
            // &= keeps evaluating after a mismatch, so both Bindings and SvTags must be non-null
            // on each side, or SequenceEqual throws.
            areEqual &= Bindings.SequenceEqual(other.Bindings);
            areEqual &= Equals(Id, other.Id);
            areEqual &= SvTags.SequenceEqual(other.SvTags);
            return areEqual;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
