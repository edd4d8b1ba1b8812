/*
 * Builds a Modbus RTU frame: unit id, then PDU, then the two check bytes BitHlp.GetCrc computes
 * over those leading bytes. GetCrc recomputes the same value without building the frame, so
 * ClientRtu can compare it with the two bytes received after a reply.
 */
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace Modbus
{
    public class AduRtu : ApplicationDataUnit
    {
        public override byte[] GetBytes()
        {
            List<byte> packet = new List<byte> {this.UnitId};
            packet.AddRange(this.Pdu);
            byte[] crc = BitHlp.GetCrc(packet.ToArray());
            packet.AddRange(crc);
            return packet.ToArray();
        }

        public byte[] GetCrc()
        {
            List<byte> packet = new List<byte> {this.UnitId};
            packet.AddRange(this.Pdu);
            return BitHlp.GetCrc(packet.ToArray());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((AduRtu) obj);
        }

        /// <summary>
        /// Adds nothing to the base comparison, which already requires both objects to have the
        /// same runtime type.
        /// </summary>
        protected bool Equals(AduRtu other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
