/*
 * Mask Write Register response, which echoes a reference address, an AND mask and an OR mask as
 * three two-byte fields after the function code. The ADU constructor lets ResponseBase read the
 * error flag first and fills the fields only for a normal reply. GetPdu rebuilds the seven-byte
 * PDU, and equality covers the three fields plus the ResponseBase state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Modbus
{
    public class MaskWriteRegisterResponse : ResponseBase
    {
        public ushort ReferenceAddress { get; set; }
        public ushort AndMask { get; set; }
        public ushort OrMask { get; set; }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.MaskWriteRegister; }
        }

        public MaskWriteRegisterResponse()
        { }
        public MaskWriteRegisterResponse(ApplicationDataUnit adu)
            : base(adu)
        {
            // An exception reply carries only the code and an exception code, so the offsets below
            // do not exist in it and the fields stay zero.
            if (HasError) return;

            // Bytes 1-2 hold the reference address, bytes 3-4 the AND mask and bytes 5-6 the OR
            // mask.
            ReferenceAddress = Utils.BitHlp.ToUint16(adu.Pdu, 1);
            AndMask = Utils.BitHlp.ToUint16(adu.Pdu, 3);
            OrMask = Utils.BitHlp.ToUint16(adu.Pdu, 5);
        }


        public override byte[] GetPdu()
        {
            var pdu = base.GetPdu().ToList();
            pdu.AddRange(Utils.BitHlp.GetBytes(ReferenceAddress));
            pdu.AddRange(Utils.BitHlp.GetBytes(AndMask));
            pdu.AddRange(Utils.BitHlp.GetBytes(OrMask));

            return pdu.ToArray();
        }

        protected bool Equals(MaskWriteRegisterResponse other)
        {
            return base.Equals(other) && ReferenceAddress == other.ReferenceAddress && AndMask == other.AndMask && OrMask == other.OrMask;
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ ReferenceAddress.GetHashCode();
            hashCode = (hashCode * 397) ^ AndMask.GetHashCode();
            hashCode = (hashCode * 397) ^ OrMask.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((MaskWriteRegisterResponse)obj);
        }
    }
}
