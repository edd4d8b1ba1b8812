/*
 * Turns a received ADU, or a request that could not be served, into the matching response object.
 * A static table, built once by GetFactories, maps each supported function code to a
 * ResponseFactory pair. Normal parses a response from an ADU, and Fault creates an empty response
 * object. Create picks the entry by the function code with its error bit cleared, so exception
 * replies map to the same class as normal ones. GetFaultResponse picks the entry by the request's
 * code and marks the result as failed.
 */
using System;
using System.Collections.Generic;

namespace Modbus
{
    public static class ResponseBuilder
    {
        /// <summary>
        /// The table is filled by the static initializer and never changed afterwards in this
        /// class, so all lookups share one table.
        /// </summary>
        private static Dictionary<FunctionCodeEnum, ResponseFactory> _factories = GetFactories();

        static Dictionary<FunctionCodeEnum, ResponseFactory> GetFactories()
        {
            return new Dictionary<FunctionCodeEnum, ResponseFactory>{
               { FunctionCodeEnum.ReadCoils,  new ResponseFactory()
                {
                    Normal = adu => new ReadCoilsResponse(adu),
                   Fault =request => new ReadCoilsResponse(){}
                } 
               },
                   { FunctionCodeEnum.ReadDiscreteInputs,  new ResponseFactory()
                {
                    Normal = adu => new ReadDiscreteInputsResponse(adu),
                   Fault =request => new ReadDiscreteInputsResponse(){}
                }
               },

    
           { FunctionCodeEnum.ReadHoldingRegisters,  new ResponseFactory()
                {
                    Normal = adu => new ReadHoldingRegistersResponse(adu),
                   Fault =request => new ReadHoldingRegistersResponse(){}
                } },

         
           
               
               { FunctionCodeEnum.ReadInputRegisters,  new ResponseFactory
                {
                    Normal = adu => new ReadInputRegistersResponse(adu),
                   Fault =request => new ReadInputRegistersResponse(){}
                } },

                        { FunctionCodeEnum.WriteSingleCoil, new ResponseFactory(){Normal = adu=>new WriteSingleCoilResponse(adu),
                    Fault =request => new WriteSingleCoilResponse(){}}
                    },
                     {  FunctionCodeEnum.WriteSingleRegister,   new ResponseFactory(){Normal = adu=>new WriteSingleRegisterResponse(adu),
                    Fault =request => new WriteSingleRegisterResponse(){}}},
                            { FunctionCodeEnum.WriteMultipleCoils,  new ResponseFactory(){Normal = adu=>new WriteMultipleCoilsResponse(adu),
                    Fault =request => new WriteMultipleCoilsResponse(){}}},
                                 { FunctionCodeEnum.WriteMultipleRegisters,    new ResponseFactory(){Normal = adu=>new WriteMultipleRegistersResponse(adu),
                    Fault =request => new WriteMultipleRegistersResponse(){}}},

                 { FunctionCodeEnum.MaskWriteRegister,   new ResponseFactory(){Normal = adu=>new MaskWriteRegisterResponse(adu),
                    Fault =request => new MaskWriteRegisterResponse(){}}},
                         { FunctionCodeEnum.ReadWriteMultipleRegisters,  new ResponseFactory(){Normal = adu=>new ReadWriteMultipleRegistersResponse(adu),
                    Fault =request => new ReadWriteMultipleRegistersResponse(){}}}





            };
        }


        public static ResponseBase Create(ApplicationDataUnit responseAdu)
        {
            var funcCode = new FuncCode(responseAdu.Pdu[0]);
            // Because of the masking, 0x83 and 0x03 look up the same entry; a code missing from
            // the table makes the Dictionary indexer throw KeyNotFoundException.
            var factory = _factories[funcCode.Code];
            // The response constructor then reads the error flag and the exception code itself.
            return factory.Normal(responseAdu);
        }


        public static ResponseBase GetFaultResponse(RequestBase request)
        {
            var factory = _factories[request.FunctionCode];
            // Fault delegates ignore the request and return a blank object, so the request's
            // fields are copied in below.
            var responseBase = factory.Fault(request);

            responseBase.UnitId = request.UnitId;
            responseBase.HasError = true;
            // Every fault response reports SlaveDeviceFailure, whatever the cause.
            responseBase.ErrorsCode = ResponseBase.ErrorsEnum.SlaveDeviceFailure;

            return responseBase;
        }

    }

    /// <summary>
    /// Pairs the two constructors that ResponseBuilder's table keeps for each function code.
    /// </summary>
    public class ResponseFactory
    {
        public Func<ApplicationDataUnit, ResponseBase> Normal { get; set; }
        public Func<RequestBase, ResponseBase> Fault { get; set; }
    }
}
