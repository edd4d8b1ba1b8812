/*
 * Represents the reply to a single-register write. Unless the base constructor has flagged an
 * error, the constructor reads the register address from bytes 1–2 of the PDU and the value from
 * bytes 3–4. GetPdu appends the two fields after the base PDU in that order.
 */
using System.Linq;
using Utils;

namespace Modbus
{
    public class WriteSingleRegisterResponse : ResponseBase
    {
        /// <summary>
        /// Регистр
        /// </summary>
        public ushort Address { get; set; }

        /// <summary>
        /// Значение
        /// </summary>
        public ushort Value { get; set; }



        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.WriteSingleRegister; }
        }

        public WriteSingleRegisterResponse()
        {
        }

        public WriteSingleRegisterResponse(ApplicationDataUnit adu) : base(adu)
        {
            if (HasError) return;
            Address = BitHlp.ToUint16(adu.Pdu, 1);
            // Unlike the coil reply, any 16-bit value is accepted here, so no error code is set.
            Value = BitHlp.ToUint16(adu.Pdu, 3);
        }


        public override byte[] GetPdu()
        {
            var pdu = base.GetPdu().ToList();
            pdu.AddRange(BitHlp.GetBytes(Address));
            pdu.AddRange(BitHlp.GetBytes(Value));
            return pdu.ToArray();
        }



        protected bool Equals(WriteSingleRegisterResponse other)
        {
            return base.Equals(other) && Address == other.Address && Value == other.Value;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The base hash is combined with the address and then the value using the 397
                // multiply-and-XOR pattern; unchecked lets overflow wrap.
                int hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ Address.GetHashCode();
                hashCode = (hashCode*397) ^ Value.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((WriteSingleRegisterResponse) obj);
        }
    }
}
