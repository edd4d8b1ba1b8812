/*
 * Write Multiple Coils request: parses a PDU into a start address and a bool array, and serializes
 * it back. The PDU carries the code, a two-byte start address, a two-byte coil count and a byte
 * count. The coils follow, packed eight per byte with the least significant bit first, the order
 * System.Collections.BitArray uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils;

namespace Modbus
{
    /// <summary>
    /// Запрос на запись списка катушек
    /// </summary>
    public class WriteMultipleCoilsRequest: MultipleWriteRequestBase
    {
        public WriteMultipleCoilsRequest()
        {
           
        }
        public WriteMultipleCoilsRequest(ApplicationDataUnit adu): base(adu)
        {
            var data = adu.Pdu;
            //1 функ код + 2 start address + 2 quant + 1 len +len

            StartAddress = BitHlp.ToUint16(data, 1);
            var quantity = BitHlp.ToUint16(data, 3);
            Values = new bool[quantity];
            // The expected byte count is derived from the coil count, and the byte at offset 5
            // must match it or an ArgumentException is thrown.
            var len = BitHlp.ByteCount(Values);

            if (len != data[5]) throw new ArgumentException("Длина пакета с флагами не соответствует ожиданию");
            var array = data.Skip(6).Take(len).ToArray();
            

          
            // BitArray numbers bits from the lowest bit of the first byte, so data byte 0x05 with
            // quantity 3 gives Values true, false, true; padding bits beyond the quantity are
            // dropped.
            var ba = new System.Collections.BitArray(array);

            for (int i = 0; i < quantity; i++)
                Values[i] = ba.Get(i);
        }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.WriteMultipleCoils; }
        }

        /// <summary>
        /// Список значений
        /// </summary>
        public bool[] Values { get; set; }

        public override byte[] GetPdu()
        {
            var pdu = base.GetPdu().ToList();
            pdu.AddRange(BitHlp.GetBytes(StartAddress));
            pdu.AddRange(BitHlp.GetBytes((ushort)Values.Length));

            var ba = new System.Collections.BitArray(Values);
            var bytes = new byte[BitHlp.ByteCount(Values)];
            ba.CopyTo(bytes, 0);

            pdu.Add((byte)bytes.Length);

            pdu.AddRange(bytes);

            return pdu.ToArray();
        }

        protected bool Equals(WriteMultipleCoilsRequest other)
        {
            return base.Equals(other) && StartAddress == other.StartAddress && Values.EnumEquals(other.Values);
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            hashCode = (hashCode*397) ^ StartAddress.GetHashCode();
            // The hash uses only the array length, so requests that Equals treats as equal always
            // hash alike.
            hashCode = (hashCode*397) ^ (Values != null ? Values.Length : 0);
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((WriteMultipleCoilsRequest) obj);
        }
    }

}
