/*
 * Represents a write-multiple-registers request. The constructor decodes the start address,
 * register count, byte count and values from a received PDU and checks that the counts agree.
 * GetPdu rebuilds that layout from StartAddress and Values.
 */
using System;
using System.Linq;

namespace Modbus
{
    public class WriteMultipleRegistersRequest : MultipleWriteRequestBase
    {
        public WriteMultipleRegistersRequest(ApplicationDataUnit adu) : base(adu)
        {
            byte[] pdu = adu.Pdu;
            StartAddress = Utils.BitHlp.ToUint16(pdu, 1);
            ushort registersNumbers = Utils.BitHlp.ToUint16(pdu, 3);
            int byteNumbers = registersNumbers*2;
            // This check runs before pdu[5] is read, so the index is in range. For two registers,
            // byteNumbers is 4 and at least 10 bytes are required.
            if (pdu.Length < 6 + byteNumbers) throw new ArgumentException("Длина пакета не соответствует ожиданию");
            // Byte 5 must state exactly twice the register count. A one-byte field cannot hold
            // more than 255, so any count above 127 registers always fails here.
            if (byteNumbers != pdu[5]) throw new ArgumentException("Длина пакета с флагами не соответствует ожиданию");
            byte[] valueBytes = pdu.Skip(6).Take(byteNumbers).ToArray();
            Values = Utils.BitHlp.ToUint16Array(valueBytes);
        }

        public WriteMultipleRegistersRequest()
        {
        }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.WriteMultipleRegisters; }
        }

        public ushort[] Values { get; set; }

        public override byte[] GetPdu()
        {
            var pdu = base.GetPdu().ToList();
            pdu.AddRange(Utils.BitHlp.GetBytes(StartAddress));

            // The register count and byte count are both derived from Values, so they agree with
            // the data appended after them.
            pdu.AddRange(Utils.BitHlp.GetBytes((ushort)Values.Length));
            byte[] bytes = Utils.BitHlp.GetBytes(Values);
            pdu.Add((byte)bytes.Length);
            pdu.AddRange(bytes);

            return pdu.ToArray();
        }


        protected bool Equals(WriteMultipleRegistersRequest other)
        {
            return base.Equals(other) && StartAddress == other.StartAddress && Utils.EnumerableHlp.EnumEquals(Values, other.Values);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ StartAddress.GetHashCode();
                // Values contributes only its length, or 0 when it is null.
                hashCode = (hashCode*397) ^ (Values != null ? Values.Length : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((WriteMultipleRegistersRequest) obj);
        }
    }
}
