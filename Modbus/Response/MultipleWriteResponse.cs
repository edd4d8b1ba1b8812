/*
 * Responses to Write Multiple Registers and Write Multiple Coils, which share one PDU: the
 * function code, a two-byte start address and a two-byte quantity of cells written.
 * MultipleWriteResponse parses and serializes that layout and defines equality, and the two
 * concrete classes only pick the function code. Parsing reads the error flag in ResponseBase first
 * and skips the address and quantity for exception replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils;

namespace Modbus
{
    /// <summary>
    /// Ответ о записи регистров/катушек
    /// </summary>
    public abstract class MultipleWriteResponse : ResponseBase
    {
        /// <summary>
        /// Начальная ячейка
        /// </summary>
        public ushort StartAddress { get; set; }
        /// <summary>
        /// Количество записанных ячеек
        /// </summary>
        public ushort Quantity { get; set; }

        protected MultipleWriteResponse()
        {
            
        }
        public MultipleWriteResponse(ApplicationDataUnit adu) : base(adu)
        {
            // An exception reply has no address or quantity, so both keep their default of zero.
            if (HasError) return;

            StartAddress = BitHlp.ToUint16(adu.Pdu, 1);
            Quantity = BitHlp.ToUint16(adu.Pdu, 3);
        }

        public override byte[] GetPdu()
        {
            // Starting from the one-byte base PDU, StartAddress 0 and Quantity 10 give five bytes:
            // the code, two address bytes and two quantity bytes.
            var list = base.GetPdu().ToList();

            list.AddRange(BitHlp.GetBytes(StartAddress));
            list.AddRange(BitHlp.GetBytes(Quantity));

            return list.ToArray();
        }

        protected bool Equals(MultipleWriteResponse other)
        {
            // The function code is not compared, because Equals(object) has already required the
            // same concrete type.
            return base.Equals(other) && StartAddress == other.StartAddress && Quantity == other.Quantity;
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            // Fields feed the hash in the same order they are compared, so equal responses hash
            // alike.
            hashCode = (hashCode*397) ^ StartAddress.GetHashCode();
            hashCode = (hashCode*397) ^ Quantity.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((MultipleWriteResponse) obj);
        }
    }

    /// <summary>
    /// Ответ о записи регистров
    /// </summary>
    public class WriteMultipleRegistersResponse : MultipleWriteResponse
    {
        public override FunctionCodeEnum FunctionCode
        {
            get
            {
                return FunctionCodeEnum.WriteMultipleRegisters;
            }
        }

        public WriteMultipleRegistersResponse()
        {
            
        }

        public WriteMultipleRegistersResponse(ApplicationDataUnit adu): base(adu)
        {
            
        }
    }

    public class WriteMultipleCoilsResponse: MultipleWriteResponse
    {


        public override FunctionCodeEnum FunctionCode
        {
            get
            {
                return FunctionCodeEnum.WriteMultipleCoils;
            }
        }


        public WriteMultipleCoilsResponse()
        { }
        public WriteMultipleCoilsResponse(ApplicationDataUnit adu): base(adu)
        {
           
        }
    }
}
