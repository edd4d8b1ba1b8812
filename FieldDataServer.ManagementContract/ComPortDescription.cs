/*
 * Describes a serial port as a node that owns devices, together with the line settings needed to
 * open it. The two-argument constructor fills standard defaults, and the one-argument form
 * delegates to it with a default Guid. Conflict checks compare port names only. Equality compares
 * every setting, the id and the attached devices, while the hash code mixes the same fields but
 * takes only the device count.
 */
using System;
using System.Runtime.Serialization;
using Utils;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public  class ComPortDescription : NodeBase
    {
        public ComPortDescription()
        {
        }

        /// <summary>
        /// Defaults are 115200 baud, 8 data bits, no parity, two stop bits and a write timeout of
        /// 100; callers change them afterwards through the setters.
        /// </summary>
        public ComPortDescription(string portName, Guid id):this()
        {
            PortName = portName;
            Id = id;
            BoudRate = 115200;
            DataBits = 8;
            Parity = Parity.None;
            StopBits = StopBits.Two;
            WriteTimeout = 100;
        }
        public ComPortDescription(string portName) : this(portName, new Guid())
        {
        }

        [DataMember]
        public string PortName { get; set; }

        /// <summary>
        /// Only the getter is overridden, so the setter still stores into the base; while nothing
        /// is stored the port name is shown, e.g. an unset Name with PortName "COM3" yields "COM3".
        /// </summary>
        public override string Name
        {
            get { return base.Name ?? PortName; }
        }

        [DataMember]
        public int BoudRate { get; set; }

        [DataMember]
        public int DataBits { get; set; }

        [DataMember]
        public Parity Parity { get; set; }

        [DataMember]
        public StopBits StopBits { get; set; }

        [DataMember]
        public int WriteTimeout { get; set; }

        /// <summary>
        /// Nodes of any other type never conflict with a port, so only two ports can clash.
        /// </summary>
        public override bool HasConflict(NodeBase nd)
        {
            var comPortDescription = nd as ComPortDescription;
            if (comPortDescription == null)
                return false;
            return HasConflict(comPortDescription);
        }

        /// <summary>
        /// Two descriptions conflict when they name the same port, whatever their ids or line
        /// settings are.
        /// </summary>
        public bool HasConflict(ComPortDescription comPort)
        {
            return comPort.PortName == PortName;
        }

        /// <summary>
        /// Only the port name is required; the numeric settings are not range-checked here.
        /// </summary>
        public bool Validate()
        {
            if(PortName == null)
                return false;
            return true;
        }

        protected bool Equals(ComPortDescription other)
        {
            bool areEqual = Id.Equals(other.Id);
            areEqual &= string.Equals(PortName, other.PortName);
            areEqual &= BoudRate == other.BoudRate;
            areEqual &= DataBits == other.DataBits;
            areEqual &= Parity == other.Parity;
            areEqual &= StopBits == other.StopBits;
            areEqual &= WriteTimeout == other.WriteTimeout;
            areEqual &= DeviceDescriptions.EnumEquals(other.DeviceDescriptions);
            return areEqual;
        }

        /// <summary>
        /// Devices contribute only the array length (0 when null), not their contents.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = Id.GetHashCode();
            hashCode = (hashCode * 397) ^ (PortName != null ? PortName.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ BoudRate;
            hashCode = (hashCode * 397) ^ DataBits;
            hashCode = (hashCode * 397) ^ (int)Parity;
            hashCode = (hashCode * 397) ^ (int)StopBits;
            hashCode = (hashCode * 397) ^ WriteTimeout;
            hashCode = (hashCode * 397) ^ (DeviceDescriptions != null ? DeviceDescriptions.Length : 0);
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so an instance of a subclass never equals a
            // plain port description.
            if (obj.GetType() != GetType()) return false;
            return Equals((ComPortDescription) obj);
        }
    }
}
