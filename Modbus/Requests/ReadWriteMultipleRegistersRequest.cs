/*
 * Represents a combined register write-and-read request. The constructor parses the read address,
 * read count, write address and write count from fixed offsets, checks the byte-count field and
 * then decodes the write values. GetPdu emits the same layout, deriving the write count and byte
 * count from WriteValues.
 */
using System.Collections.Generic;
using System.Linq;

namespace Modbus
{
    public class ReadWriteMultipleRegistersRequest : RequestBase
    {
        public ReadWriteMultipleRegistersRequest(ApplicationDataUnit adu) : base(adu)
        {
            ReadAddress = Utils.BitHlp.ToUint16(adu.Pdu, 1);
            ReadQuantity = Utils.BitHlp.ToUint16(adu.Pdu, 3);
            WriteAddress = Utils.BitHlp.ToUint16(adu.Pdu, 5);
            ushort writeQuantity = Utils.BitHlp.ToUint16(adu.Pdu, 7);
            // This length check runs before Pdu[9] is read, so that index is known to exist. For
            // example, a writeQuantity of 3 needs at least 16 bytes.
            if (adu.Pdu.Length < 10 + writeQuantity*2) throw new System.ArgumentException("Длина пакета не соответствует ожиданию");
            byte writeByteNumber = adu.Pdu[9];
            // The byte count must equal twice the register count, so with writeQuantity 3, byte 9
            // must be 6. The field is a single byte, so any writeQuantity above 127 can never
            // match and always throws here.
            if (writeByteNumber!=writeQuantity*2) throw new System.ArgumentException("Длина пакета с флагами не соответствует ожиданию");

            // Bytes beyond the declared count are ignored.
            byte[] values = adu.Pdu.Skip(10).Take(writeByteNumber).ToArray();

            WriteValues = Utils.BitHlp.ToUint16Array(values);
        }

        public ReadWriteMultipleRegistersRequest()
        {
        }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.ReadWriteMultipleRegisters; }
        }

        public ushort ReadAddress { get; set; }
        public ushort ReadQuantity { get; set; }
        public ushort WriteAddress { get; set; }
        public ushort[] WriteValues { get; set; }

        public override byte[] GetPdu()
        {
            List<byte> pdu = base.GetPdu().ToList();
            pdu.AddRange(Utils.BitHlp.GetBytes(ReadAddress));
            pdu.AddRange(Utils.BitHlp.GetBytes(ReadQuantity));
            pdu.AddRange(Utils.BitHlp.GetBytes(WriteAddress));
            pdu.AddRange(Utils.BitHlp.GetBytes((ushort)WriteValues.Length));
            var bytes = Utils.BitHlp.GetBytes(WriteValues);
            pdu.Add((byte)bytes.Length);
            pdu.AddRange(bytes);
            return pdu.ToArray();
        }


        protected bool Equals(ReadWriteMultipleRegistersRequest other)
        {
            return base.Equals(other) && ReadAddress == other.ReadAddress && ReadQuantity == other.ReadQuantity &&
                   WriteAddress == other.WriteAddress && Utils.EnumerableHlp.EnumEquals(WriteValues, other.WriteValues);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ ReadAddress.GetHashCode();
                hashCode = (hashCode*397) ^ ReadQuantity.GetHashCode();
                hashCode = (hashCode*397) ^ WriteAddress.GetHashCode();
                // Only the array's length is hashed, not its elements; a null array contributes 0.
                hashCode = (hashCode*397) ^ (WriteValues != null ? WriteValues.Length : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ReadWriteMultipleRegistersRequest) obj);
        }
    }
}
