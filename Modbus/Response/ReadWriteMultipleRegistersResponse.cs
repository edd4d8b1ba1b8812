/*
 * Read/Write Multiple Registers response: after the function code it holds a byte count and the
 * read register values. These are converted to and from a ushort array with BitHlp, and the
 * payload is skipped when the reply is an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Modbus
{
    public class ReadWriteMultipleRegistersResponse: ResponseBase
    {
        public ushort[] Values { get; set; }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.ReadWriteMultipleRegisters; }
        }

        public ReadWriteMultipleRegistersResponse()
        { }
        public ReadWriteMultipleRegistersResponse(ApplicationDataUnit adu): base(adu)
        {
            if (HasError) return;

            Values = Utils.BitHlp.ToUint16Array(adu.Pdu.Skip(2).ToArray());
        }

        public override byte[] GetPdu()
        {
            var data = base.GetPdu().ToList();

            var values = Utils.BitHlp.GetBytes(Values);

            data.Add((byte)values.Length);
            data.AddRange(values);

            return data.ToArray();
        }

        public override bool Equals(object obj)
        {
            // base.Equals(obj) already rejects null and other types, so the cast is reached only
            // for an object of this exact type.
            return base.Equals(obj) && Equals((ReadWriteMultipleRegistersResponse) obj);
        }

        protected bool Equals(ReadWriteMultipleRegistersResponse other)
        {
            return base.Equals(other) && Utils.EnumerableHlp.EnumEquals(Values, other.Values);
        }

        public override int GetHashCode()
        {
            // Besides the base state, only the array length of Values enters the hash.
            return base.GetHashCode() * 397 ^ (Values != null ? Values.Length : 0);
        }
    }
}
