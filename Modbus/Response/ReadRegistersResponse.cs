/*
 * Read Holding Registers and Read Input Registers responses, whose PDU is the function code, a
 * byte count and the register values as two-byte words. ReadRegistersResponse converts that
 * payload to and from a ushort array with BitHlp. The concrete classes only choose the function
 * code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils;

namespace Modbus
{
    /// <summary>
    /// Базовый класс для ответа чтения регистров
    /// </summary>
    public abstract class ReadRegistersResponse : ReadCellsResponse<ushort>
    {
        protected ReadRegistersResponse()
        {
        }

        public ReadRegistersResponse(ApplicationDataUnit adu): base(adu)
        {
            if (HasError) return;

            // Skip(2) drops the code and the byte count, and the remaining bytes become the Values
            // array.
            Values = BitHlp.ToUint16Array(adu.Pdu.Skip(2).ToArray());
        }

        public override byte[] GetPdu()
        {
            var data = base.GetPdu().ToList();

            var values = BitHlp.GetBytes(Values);

            // The count byte is the length of the serialized values, for example 4 for two
            // registers, and those bytes follow it.
            data.Add((byte) values.Length);
            data.AddRange(values);

            return data.ToArray();
        }

    }

    /// <summary>
    /// Ответ на запрос хранящих регистров
    /// </summary>
    public class ReadHoldingRegistersResponse : ReadRegistersResponse
    {
        public ReadHoldingRegistersResponse()
        { }

        public ReadHoldingRegistersResponse(ApplicationDataUnit adu) : base(adu)
        {
        }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.ReadHoldingRegisters; }
        }
    }

    /// <summary>
    /// Ответ на запрос регистров ввода
    /// </summary>
    public class ReadInputRegistersResponse : ReadRegistersResponse
    {

        public ReadInputRegistersResponse()
        {
            }

        public ReadInputRegistersResponse(ApplicationDataUnit adu) : base(adu)
        {
        }
        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.ReadInputRegisters; }
        }
    }
}
