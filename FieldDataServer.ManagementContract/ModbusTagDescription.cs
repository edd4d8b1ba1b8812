/*
 * Describes one Modbus tag: its region, access rights, start address and the .NET type name of its
 * value. Equality compares id, name, region, start address and value type but not access rights,
 * and the hash code uses those same five fields. As a result, two tags that differ only in rights
 * count as equal.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class ModbusTagDescription : ITagDescription
    {

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ModbusRegionEnum ModbusRegion { get; set; }

        [DataMember]
        public AccessRights AccessRights { get; set; }

        /// <summary>
        /// The address is unsigned 16-bit, so it ranges from 0 to 65535.
        /// </summary>
        [DataMember]
        public ushort StartAddress { get; set; }

        /// <summary>
        /// Equals compares this as a plain string; nothing here checks that it names a known type.
        /// </summary>
        [DataMember]
        public string ValueType { get; set; }

        /// <summary>
        /// Returns the name so that lists and debug output show the tag by name; the result is null
        /// when Name is unset.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ModbusTagDescription) obj);
        }

        protected bool Equals(ModbusTagDescription other)
        {
            bool areEqual = Id.Equals(other.Id);
            areEqual &= string.Equals(Name, other.Name);
            areEqual &= ModbusRegion == other.ModbusRegion;
            areEqual &= StartAddress == other.StartAddress;
            areEqual &= string.Equals(ValueType, other.ValueType);

            return areEqual;
        }

        public override int GetHashCode()
        {
            var hashCode = Id.GetHashCode();
            hashCode = (hashCode*397) ^ (Name != null ? Name.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (int) ModbusRegion;
            hashCode = (hashCode*397) ^ StartAddress.GetHashCode();
            hashCode = (hashCode*397) ^ (ValueType != null ? ValueType.GetHashCode() : 0);
            return hashCode;
        }
    }
}
