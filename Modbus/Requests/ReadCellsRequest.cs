/*
 * Models the four Modbus read requests, which share one PDU layout: the function code byte, then a
 * two-byte start address and a two-byte quantity. Each concrete class only fixes FunctionCode,
 * while parsing, serialization and equality all live in ReadCellsRequest. Parsing first goes
 * through the RequestBase constructor, which checks the code byte. It then reads the address at
 * offset 1 and the quantity at offset 3 with BitHlp.ToUint16. GetPdu runs the same steps in
 * reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils;

namespace Modbus
{
    /// <summary>
    /// Запрос на чтение данных(накладывается функциями чтения регистров/катушек)
    /// </summary>
    public abstract class ReadCellsRequest: RequestBase
    {
        protected ReadCellsRequest()
        { 
        }
        protected ReadCellsRequest(ApplicationDataUnit adu): base(adu)
        {
            // Byte 0 is the function code already checked by the base constructor, bytes 1-2 are
            // the start address and bytes 3-4 are the quantity.
            StartAddress = BitHlp.ToUint16(adu.Pdu, 1);
            Quantity = BitHlp.ToUint16(adu.Pdu, 3);
        }

        /// <summary>
        /// Начальная ячейка
        /// </summary>
        public ushort StartAddress { get; set; }
        /// <summary>
        /// Количество ячеек для чтения
        /// </summary>
        public ushort Quantity { get; set; }

        public override byte[] GetPdu()
        {
            // The base PDU holds only the function code byte, so StartAddress 16 and Quantity 2
            // give five bytes: the code, two address bytes and two quantity bytes.
            var pdu = base.GetPdu().ToList();
            pdu.AddRange(BitHlp.GetBytes(StartAddress));
            pdu.AddRange(BitHlp.GetBytes(Quantity));

            return pdu.ToArray();
        }

        public bool Equals(ReadCellsRequest other)
        {
            // The function code is not compared here, because Equals(object) has already required
            // the same concrete type, and that type fixes the code.
            return base.Equals(other) && StartAddress == other.StartAddress && Quantity == other.Quantity;
        }

        public override int GetHashCode()
        {
            int hashCode = base.GetHashCode();
            hashCode = (hashCode*397) ^ StartAddress.GetHashCode();
            hashCode = (hashCode*397) ^ Quantity.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ReadCellsRequest) obj);
        }
    }

    /// <summary>
    /// Запрос на чтение катушек
    /// </summary>
    public class ReadCoilsRequest : ReadCellsRequest
    {
        public ReadCoilsRequest(ApplicationDataUnit adu)
            : base(adu)
        {
        }

        public ReadCoilsRequest()
        {
            
        }

        /// <summary>
        /// Returns a constant, which the RequestBase constructor relies on when it reads
        /// FunctionCode before this class's constructor body runs.
        /// </summary>
        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.ReadCoils; }
        }
    }

    /// <summary>
    /// Запрос на чтение дискретных входов
    /// </summary>
    public class ReadDiscreteInputsRequest : ReadCellsRequest
    {
        public ReadDiscreteInputsRequest(ApplicationDataUnit adu)
            : base(adu)
        {
        }

        public ReadDiscreteInputsRequest()
        {
            
        }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.ReadDiscreteInputs; }
        }
    }

    /// <summary>
    /// Запрос на чтение хранящих регистров
    /// </summary>
    public class ReadHoldingRegistersRequest : ReadCellsRequest
    {
        public ReadHoldingRegistersRequest(ApplicationDataUnit adu)
            : base(adu)
        {
        }

        public ReadHoldingRegistersRequest()
        {
            
        }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.ReadHoldingRegisters; }
        }
    }

    /// <summary>
    /// Запрос на чтение регистров ввода
    /// </summary>
    public class ReadInputRegistersRequest : ReadCellsRequest
    {
        public ReadInputRegistersRequest(ApplicationDataUnit adu)
            : base(adu)
        {
        }

        public ReadInputRegistersRequest()
        {
            
        }

        public override FunctionCodeEnum FunctionCode
        {
            get { return FunctionCodeEnum.ReadInputRegisters; }
        }
    }
}
