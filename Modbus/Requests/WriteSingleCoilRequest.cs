/*
 * Write Single Coil request: the PDU is the function code, a two-byte output address and a
 * two-byte value that encodes the coil state. Parsing accepts only the values 0xFF00 and 0x0000
 * and maps them to true and false. GetPdu writes the bytes 0xFF,0x00 or 0x00,0x00 back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils;

namespace Modbus
{
    /// <summary>
    /// Запрос на запись
    /// </summary>
    public class WriteSingleCoilRequest : RequestBase
    {
        /// <summary>
        /// Runs the RequestBase check of the code byte before it reads the address at offset 1 and
        /// the value at offset 3.
        /// </summary>
        public WriteSingleCoilRequest(ApplicationDataUnit adu)
            : base(adu)
        {
            OutputAddress = BitHlp.ToUint16(adu.Pdu, 1);
            var val = BitHlp.ToUint16(adu.Pdu, 3);
            // Any other value, for example 0x00FF, throws a plain Exception rather than an
            // ArgumentException.
            if (val != 0xFF00 && val != 0x0000) throw new Exception("Не верное значение");
            Value = val == 0xFF00;
        }

        public WriteSingleCoilRequest()
        { }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.WriteSingleCoil; }
        }

        public ushort OutputAddress { get; set; }
        public bool Value { get; set; }


        public override byte[] GetPdu()
        {
            var pdu = base.GetPdu().ToList();
            pdu.AddRange(BitHlp.GetBytes(OutputAddress));
            // The value takes two bytes: the state byte first, then a fixed zero.
            pdu.Add(Value ? (byte)0xFF : (byte)0x00);
            pdu.Add((byte)0);

            return pdu.ToArray();
        }

        protected bool Equals(WriteSingleCoilRequest other)
        {
            return base.Equals(other) && OutputAddress == other.OutputAddress && Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            hashCode = (hashCode * 397) ^ OutputAddress.GetHashCode();
            hashCode = (hashCode * 397) ^ Value.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((WriteSingleCoilRequest)obj);
        }
    }
}
