/*
 * Represents the reply to a single-coil write. A parsed reply carries the coil address and its new
 * state. GetPdu writes the state after the address as the two bytes FF 00 for on or 00 00 for off.
 */
using System.Linq;
using Utils;

namespace Modbus
{
    public class WriteSingleCoilResponse : ResponseBase
    {

        /// <summary>
        /// Выходной адрес
        /// </summary>
        public ushort StartAddress { get; set; }
        /// <summary>
        /// Значение
        /// </summary>
        public bool Value { get; set; }



        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.WriteSingleCoil; }
        }

        public WriteSingleCoilResponse()
        {
        }

        public WriteSingleCoilResponse(ApplicationDataUnit adu) : base(adu)
        {
            // When the base constructor has marked the reply as an error, the address and value
            // keep their defaults.
            if (HasError) return;
            StartAddress = BitHlp.ToUint16(adu.Pdu, 1);
            var value = BitHlp.ToUint16(adu.Pdu, 3);
            // Only 0x0000 and 0xFF00 are accepted. Any other value, for example 0x0001, sets
            // ErrorsCode to IllegalDataValue and leaves Value false.
            if (value != 0x0000 && value != 0xFF00)
            {
                ErrorsCode = ErrorsEnum.IllegalDataValue;
                return;
            }
            Value = value == 0xFF00;
        }


        public override byte[] GetPdu()
        {
            var pdu = base.GetPdu().ToList();
            pdu.AddRange(BitHlp.GetBytes(StartAddress));
            pdu.Add((byte) (Value ? 0xFF : 0));
            pdu.Add(0);
            return pdu.ToArray();
        }
        /// <summary>
        /// Types must match exactly, so an instance of a derived type never equals this one even
        /// when its fields are the same.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((WriteSingleCoilResponse) obj);
        }

        protected bool Equals(WriteSingleCoilResponse other)
        {
            return base.Equals(other) && StartAddress == other.StartAddress && Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ StartAddress.GetHashCode();
                hashCode = (hashCode*397) ^ Value.GetHashCode();
                return hashCode;
            }
        }
    }
}
