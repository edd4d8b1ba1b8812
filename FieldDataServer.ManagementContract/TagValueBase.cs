/*
 * Abstract serializable base for tag values. The KnownType attributes let OPC and Modbus
 * subclasses be sent where TagValueBase is declared. ValueType and ValueBase are abstract and not
 * data members here, so each subclass decides how its value is stored and serialized.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    [KnownType(typeof(OpcTagValueBase))]
    [KnownType(typeof(ModbusTagValueBase))]
    public abstract class TagValueBase : ITagValue
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid DescriptionId { get; set; }

        [DataMember]
        public string Name { get; set; }

        public abstract string ValueType { get; } 
        
        public abstract object ValueBase { get; set; }

        [DataMember]
        public QualityEnum Quality { get; set; }

        /// <summary>
        /// Equality ignores ValueBase and ValueType. Two readings of one tag with the same Id,
        /// DescriptionId, Name and Quality compare equal even when their values differ.
        /// </summary>
        protected bool Equals(TagValueBase other)
        {
            return Id.Equals(other.Id) && DescriptionId.Equals(other.DescriptionId) && string.Equals(Name, other.Name) && Quality == other.Quality;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type is required, so an OPC value never equals a Modbus value.
            if (obj.GetType() != GetType()) return false;
            return Equals((TagValueBase) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = Id.GetHashCode();
                hashCode = (hashCode*397) ^ DescriptionId.GetHashCode();
                hashCode = (hashCode*397) ^ (Name != null ? Name.GetHashCode() : 0);
                // Quality contributes its enum number: Good is 0 and Bad is 1.
                hashCode = (hashCode*397) ^ (int) Quality;
                return hashCode;
            }
        }
    }
}
