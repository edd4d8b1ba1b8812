/*
 * Serializable messages passed between field data services and caches: command requests carrying a
 * tag value, and field data packages that group tag values under a PackageKey of server id and
 * plant id. PackageKey compares by value so it can serve as a dictionary key.
 */
using System;
using System.Runtime.Serialization;
using FieldDataServiceContract;

namespace ReceivePart
{
    [DataContract]
    public class CommandRequest
    {
        public enum CommandTypeEnum
        {
            /// <summary>
            /// None is the enum's zero value, so a CommandType left unset reads as None.
            /// </summary>
            None, WriteByTag, Write, Pulse
        }

        [DataMember]
        public CommandTypeEnum CommandType { get; set; }

        [DataMember]
        public SvTagValueBase TagValue { get; set; }

        [DataMember]
        public Guid PlantId { get; set; }
    }
    
    [DataContract]
    public class PackageKey
    {
        [DataMember]
        public int ServerId { get; set; }
        [DataMember]
        public Guid PlantId { get; set; }

        // Equals Override
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Comparing exact runtime types means an instance of a derived type never equals a
            // plain PackageKey.
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((PackageKey) obj);
        }

        protected bool Equals(PackageKey other)
        {
            return ServerId == other.ServerId && PlantId.Equals(other.PlantId);
        }

        // for use as keys in dictionary 
        public override int GetHashCode()
        {
            // Both fields used by Equals feed the hash, so equal keys hash alike; ServerId 2
            // contributes 794 before the XOR.
            return ServerId*397 ^ PlantId.GetHashCode();
        }
    }

    [DataContract]
    public class FieldDataPackage
    {
        [DataMember]
        public PackageKey PackageKey { get; set; }
        [DataMember]
        public SvTagValueBase[] Tags { get; set; }
    }

    [DataContract]
    public class FieldDataPackageStr
    {
        [DataMember]
        public PackageKey PackageKey { get; set; }
        [DataMember]
        public SvTagStringValue[] Tags { get; set; }
    }
}
