/*
 * Write Single Register request: the PDU is the function code followed by a two-byte register
 * address and a two-byte value, both read and written through BitHlp. Parsing checks the code byte
 * in RequestBase and then reads offsets 1 and 3. GetPdu produces the same fields in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils;

namespace Modbus
{
    public class WriteSingleRegisterRequest : RequestBase
    {
        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.WriteSingleRegister; }
        }

        public ushort RegisterAddress { get; set; }
        public ushort Value { get; set; }



        /// <summary>
        /// The first PDU byte of the ADU must be this request's code, otherwise RequestBase throws
        /// an ArgumentException.
        /// </summary>
        public WriteSingleRegisterRequest(ApplicationDataUnit adu)
            : base(adu)
        {
            RegisterAddress = BitHlp.ToUint16(adu.Pdu, 1);
            Value = BitHlp.ToUint16(adu.Pdu, 3);
        }

        public WriteSingleRegisterRequest()
        { }

        public override byte[] GetPdu()
        {
            var pdu = base.GetPdu().ToList();
            pdu.AddRange(BitHlp.GetBytes(RegisterAddress));
            pdu.AddRange(BitHlp.GetBytes(Value));

            return pdu.ToArray();
        }

        protected bool Equals(WriteSingleRegisterRequest other)
        {
            // Equality takes Id and UnitId from RequestBase plus both fields; Equals(object) first
            // requires the same concrete type.
            return base.Equals(other) && RegisterAddress == other.RegisterAddress && Value == other.Value;
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ RegisterAddress.GetHashCode();
            hashCode = (hashCode * 397) ^ Value.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((WriteSingleRegisterRequest)obj);
        }
    }
}
