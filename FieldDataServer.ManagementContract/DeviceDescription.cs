/*
 * Describes one addressed device on a node and exposes its Modbus tag list through the general
 * Tags member of TagSource. Equality reuses the TagSource check of id, name, tags and state, then
 * adds the address.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class DeviceDescription : TagSource
    {
        [DataMember]
        public bool SupportGroupRequest { get; set; }

        /// <summary>
        /// The name is derived from the address, e.g. Address 5 gives the fixed prefix followed by
        /// "5"; anything assigned to Name is ignored by this getter.
        /// </summary>
        public override string Name
        {
            get { return "Устройство " + Address; }
        }

        [XmlIgnore]
        public override ITagDescription[] Tags
        {
            get { return TagDescriptions; }
        }

        [DataMember]
        public byte Address { get; set; }

        [DataMember]
        public ModbusTagDescription[] TagDescriptions { get; set; }



        /// <summary>
        /// The data contract serializer does not run constructors, so this sets the default before
        /// members are read; a stream that lacks the member therefore yields true.
        /// </summary>
        [OnDeserializing]
        void SetDefaultValuesOnDeserializing(StreamingContext context)
        {
            SupportGroupRequest = true;
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DeviceDescription) obj);
        }

        protected bool Equals(DeviceDescription other)
        {
            bool areEqual =  base.Equals(other);
            areEqual &= Address == other.Address;
            return areEqual;
        }

        public override int GetHashCode()
        {
            // Uses only the id and address, both of which Equals also compares, so equal devices
            // hash alike.
            return Id.GetHashCode()*397 ^ Address;
        }


        public DeviceDescription()
        {

            TagDescriptions = new  ModbusTagDescription[0];
        }
    }
}
