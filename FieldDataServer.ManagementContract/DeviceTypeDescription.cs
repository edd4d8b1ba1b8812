/*
 * Names a device type and records whether it supports group requests. Two descriptions are equal
 * when both values match, and the hash combines the same two values.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class DeviceTypeDescription
    {
        [DataMember]
        public string DeviceType { get; set; }
        [DataMember]
        public bool SupportGroupRequest { get; set; }

        protected bool Equals(DeviceTypeDescription other)
        {
            return string.Equals(DeviceType, other.DeviceType) && SupportGroupRequest.Equals(other.SupportGroupRequest);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DeviceTypeDescription) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication wrap around instead of throwing in a checked
                // build; a null type name contributes 0.
                return ((DeviceType != null ? DeviceType.GetHashCode() : 0)*397) ^ SupportGroupRequest.GetHashCode();
            }
        }
    }
}
