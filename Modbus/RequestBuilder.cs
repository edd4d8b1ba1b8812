/*
 * Rebuilds a request object from an ADU, choosing the request type by the function code in the
 * PDU's first byte and passing the whole ADU to that type's constructor.
 */
using System;
using System.Collections.Generic;

namespace Modbus
{
    public class RequestBuilder
    {
        public static RequestBase Create(ApplicationDataUnit responseAdu)
        {
            var functionCode = new FuncCode(responseAdu.Pdu[0]);
            // The ADU needs a non-empty PDU; a code outside the ten in the table makes the
            // dictionary indexer throw KeyNotFoundException.
            return _factories[functionCode.Code].Invoke(responseAdu);
        }

        /// <summary>
        /// Codes such as the diagnostic and file-record functions have no entry here, so requests
        /// of those kinds cannot be rebuilt.
        /// </summary>
        private static Dictionary<FunctionCodeEnum, Func<ApplicationDataUnit, RequestBase>> _factories = new Dictionary<FunctionCodeEnum, Func<ApplicationDataUnit, RequestBase>>
        {
            {FunctionCodeEnum.ReadCoils, adu => new ReadCoilsRequest(adu)},
            {FunctionCodeEnum.ReadDiscreteInputs, adu => new ReadDiscreteInputsRequest(adu)},
            {FunctionCodeEnum.ReadHoldingRegisters, adu => new ReadHoldingRegistersRequest(adu)},
            {FunctionCodeEnum.ReadInputRegisters, adu => new ReadInputRegistersRequest(adu)},
            {FunctionCodeEnum.WriteSingleCoil, adu => new WriteSingleCoilRequest(adu)},
            {FunctionCodeEnum.WriteSingleRegister, adu => new WriteSingleRegisterRequest(adu)},
            {FunctionCodeEnum.WriteMultipleCoils, adu => new WriteMultipleCoilsRequest(adu)},
            {FunctionCodeEnum.WriteMultipleRegisters, adu => new WriteMultipleRegistersRequest(adu)},
            {FunctionCodeEnum.MaskWriteRegister, adu => new MaskWriteRegisterRequest(adu)},
            {FunctionCodeEnum.ReadWriteMultipleRegisters, adu => new ReadWriteMultipleRegistersRequest(adu)}
        };
    }
}
