/*
 * Holds what both transports share: unit id, PDU, session id, error flag and journal message id,
 * with value equality over all five so ADUs compare by content.
 */
using System.Linq;

namespace Modbus
{
    public abstract class ApplicationDataUnit
    {
        public abstract byte[] GetBytes();

        public byte UnitId { get; set; }
        public virtual byte[] Pdu { get; set; }
        public ushort SessionId { get; set; }
        public virtual bool HasError { get; set; }
        public long MessageId { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ApplicationDataUnit) obj);
        }

        /// <summary>
        /// The PDU is compared byte by byte with SequenceEqual, not by array reference.
        /// </summary>
        protected bool Equals(ApplicationDataUnit other)
        {
            return UnitId == other.UnitId && Pdu.SequenceEqual(other.Pdu) && SessionId == other.SessionId && HasError.Equals(other.HasError) && MessageId == other.MessageId;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = UnitId.GetHashCode();
                // Only the PDU length enters the hash, which stays consistent with Equals because
                // equal PDUs always have equal lengths; unchecked lets the multiply by 397 wrap
                // instead of throwing.
                hashCode = (hashCode * 397) ^ (Pdu != null ? Pdu.Length : 0);
                hashCode = (hashCode * 397) ^ SessionId.GetHashCode();
                hashCode = (hashCode * 397) ^ HasError.GetHashCode();
                hashCode = (hashCode * 397) ^ MessageId.GetHashCode();
                return hashCode;
            }
        }
    }
}
