/*
 * Represents a mask-write register request. The constructor reads the register address, AND mask
 * and OR mask from a received PDU, and GetPdu appends the same three fields after the base PDU in
 * the same order, so a parsed request re-encodes to the same layout. Equality and hashing cover
 * those fields plus the base state.
 */
using System.Collections.Generic;
using System.Linq;

namespace Modbus
{
    public class MaskWriteRegisterRequest : RequestBase
    {
        public MaskWriteRegisterRequest(ApplicationDataUnit adu) : base(adu)
        {
            // Offsets start at 1 because byte 0 of the PDU holds the function code. The three
            // fields take bytes 1–2, 3–4 and 5–6, seven bytes in all.
            Address = Utils.BitHlp.ToUint16(adu.Pdu, 1);
            AndMask = Utils.BitHlp.ToUint16(adu.Pdu, 3);
            OrMask = Utils.BitHlp.ToUint16(adu.Pdu, 5);
        }

        public MaskWriteRegisterRequest()
        {
        }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.MaskWriteRegister; }
        }

        public ushort Address { get; set; }
        public ushort AndMask { get; set; }
        public ushort OrMask { get; set; }

        public override byte[] GetPdu()
        {
            List<byte> pdu = base.GetPdu().ToList();
            pdu.AddRange(Utils.BitHlp.GetBytes(Address));
            pdu.AddRange(Utils.BitHlp.GetBytes(AndMask));
            pdu.AddRange(Utils.BitHlp.GetBytes(OrMask));
            return pdu.ToArray();
        }


        protected bool Equals(MaskWriteRegisterRequest other)
        {
            return base.Equals(other) && Address == other.Address && AndMask == other.AndMask && OrMask == other.OrMask;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field is folded in by multiplying by 397 and XOR-ing. Unchecked lets the
                // multiplication wrap instead of throwing on overflow.
                int hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ Address.GetHashCode();
                hashCode = (hashCode*397) ^ AndMask.GetHashCode();
                hashCode = (hashCode*397) ^ OrMask.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MaskWriteRegisterRequest) obj);
        }
    }
}
