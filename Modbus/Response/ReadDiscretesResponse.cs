/*
 * Read Coils and Read Discrete Inputs responses, which return bit values packed into bytes.
 * ReadDiscretesResponse unpacks the bytes after the function code and byte count into Values.
 * GetPdu packs them back with the same System.Collections.BitArray ordering. The two concrete
 * classes only choose the function code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utils;

namespace Modbus
{
    /// <summary>
    /// Базовый класс для ответа с логическими значениями
    /// </summary>
    public abstract class ReadDiscretesResponse : ReadCellsResponse<bool>
    {
        protected ReadDiscretesResponse()
        { }

        public ReadDiscretesResponse(ApplicationDataUnit adu): base(adu)
        {
            if (HasError) return;

            // Skip(2) drops the function code and the byte count, and every remaining byte is
            // unpacked.
            var bb = new BitArray(adu.Pdu.Skip(2).ToArray());
            // Values gets eight entries per data byte, lowest bit first, since the requested
            // quantity is not known here; a single byte 0x03 gives true, true and six false
            // values.
            Values = new bool[bb.Count];
            bb.CopyTo(Values, 0);
        }


        public override byte[] GetPdu()
        {
            var data = base.GetPdu().ToList();

            var ba = new System.Collections.BitArray(this.Values);

            var bytes = new byte[BitHlp.ByteCount(this.Values)];
            ba.CopyTo(bytes, 0);


            // The byte count written is the length of the packed array, and it is placed before
            // the packed bytes.
            data.Add((byte) bytes.Length);
            data.AddRange(bytes);

            return data.ToArray();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ReadDiscretesResponse) obj);
        }

        protected bool Equals(ReadDiscretesResponse other)
        {
            return base.Equals(other) && Values.EnumEquals(other.Values);
        }


        public override int GetHashCode()
        {
            return base.GetHashCode() * 397 ^ (Values != null ? Values.GetHashCode() : 0);
        }
    }

    public class ReadDiscreteInputsResponse : ReadDiscretesResponse
    {
        public override FunctionCodeEnum FunctionCode
        {
            get
            {
                return FunctionCodeEnum.ReadDiscreteInputs;
            }
        }

        public ReadDiscreteInputsResponse()
        {
            
        }

        public ReadDiscreteInputsResponse(ApplicationDataUnit adu) : base(adu)
        { }
    }

    public class ReadCoilsResponse: ReadDiscretesResponse
    {
        public override FunctionCodeEnum FunctionCode
        {
            get
            {
                return FunctionCodeEnum.ReadCoils;
            }
        }

        public ReadCoilsResponse()
        {
            
        }

        public ReadCoilsResponse(ApplicationDataUnit adu) : base(adu)
        { }
    }
}
