using System.Collections.Generic;
using System.Linq;

namespace Modbus.Servers
{
    /// <summary>
    /// Обработчик запросов
    /// </summary>
    public class RequestProcessor : IRequestProcessor
    {
        /// <summary>
        /// Словарь с устройствами. ID юнита как ключ и само устройство в качестве значения
        /// </summary>
        public Dictionary<byte, IDevice> Devices { get; set; }


        /// <summary>
        /// Инцилизирует новый экземпляр класса
        /// </summary>
        /// <param name="devices">Список обрабатываемых объектов</param>
        public RequestProcessor(IDevice[] devices)
        {
            // ToDictionary throws ArgumentException if two devices share a UnitId.
            Devices = devices.ToDictionary(dev => dev.UnitId);
        }

        #region Реализация IRequestProcessor

        /// <summary>
        /// Обрабатывает запрос и возвоащет ответ        
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns></returns>
        public ResponseBase Process(RequestBase request)
        {
            // The dynamic cast selects the GetResponse overload by the request's runtime type, and
            // a request type with no overload throws at run time. UnitId and RequestId are stamped
            // afterwards, so no handler needs to set them.
            ResponseBase resp = GetResponse((dynamic) request);
            resp.UnitId = request.UnitId;
            resp.RequestId = request.Id;
            return resp;
        }



        #region Шаблоны обработчиков


        /// <summary>
        /// Обрабатывает запрос считывания дискретных выходов
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private ReadCoilsResponse GetResponse(ReadCoilsRequest request)
        {
            // An unknown UnitId throws KeyNotFoundException here, as in every handler below.
            var readCoils = Devices[request.UnitId].ReadCoils(request.StartAddress, request.Quantity);
            return new ReadCoilsResponse
                       {
                           Values = readCoils,
                       };
        }

        /// <summary>
        /// Обрабатывает запрос считывания дискретных входов
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private ReadDiscreteInputsResponse GetResponse(ReadDiscreteInputsRequest request)
        {
            var read = Devices[request.UnitId].ReadDiscreteInputs(request.StartAddress, request.Quantity);

            return new ReadDiscreteInputsResponse
                       {
                           Values = read,
                       };
        }


        /// <summary>
        /// Обрабатывает запрос считывания регистров хранения [HoldingRegisters]
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private ReadHoldingRegistersResponse GetResponse(ReadHoldingRegistersRequest request)
        {
            var read = Devices[request.UnitId].ReadHoldingRegisters(request.StartAddress, request.Quantity);

            return new ReadHoldingRegistersResponse
                       {
                           Values = read,
                       };


        }


        /// <summary>
        /// Обрабатывает запрос считывания регистров ввода
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private ReadInputRegistersResponse GetResponse(ReadInputRegistersRequest request)
        {
            var read = Devices[request.UnitId].ReadInputRegisters(request.StartAddress, request.Quantity);

            return new ReadInputRegistersResponse
            {
                Values = read,
            };



        }


        /// <summary>
        /// Обрабатывает запрос записи множества дискретных выходов
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private WriteMultipleCoilsResponse GetResponse(WriteMultipleCoilsRequest request)
        {
            Devices[request.UnitId].WriteMultipleCoils(request.StartAddress, request.Values);
            // Quantity echoes the number of coils written.
            return new WriteMultipleCoilsResponse
                       {
                           StartAddress = request.StartAddress,
                           Quantity = (ushort) request.Values.Length
                       };
        }


        /// <summary>
        /// Обрабатывает запрос записи множества регистров
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private WriteMultipleRegistersResponse GetResponse(WriteMultipleRegistersRequest request)
        {
            Devices[request.UnitId].WriteMultipleRegisters(request.StartAddress, request.Values);
            return new WriteMultipleRegistersResponse
            {
                StartAddress = request.StartAddress,
                Quantity = (ushort)request.Values.Length
            };
        }




        /// <summary>
        /// Обрабатывает запрос записи отдельного дискретного выхода
        /// </summary>
        /// <param name="request">запрос</param>
        /// <returns>Ответ устройства</returns>
        private WriteSingleCoilResponse GetResponse(WriteSingleCoilRequest request)
        {
            // The response carries the value the device reports, which may differ from the
            // requested one.
            var writeSingleCoil = Devices[request.UnitId].WriteSingleCoil(request.OutputAddress, request.Value);
            return new WriteSingleCoilResponse
                       {
                           StartAddress = request.OutputAddress,
                           Value = writeSingleCoil
                       };
        }



        /// <summary>
        /// Обрабатывает запрос записи одного регистра
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private WriteSingleRegisterResponse GetResponse(WriteSingleRegisterRequest request)
        {
            var writeSingleReg = Devices[request.UnitId].WriteSingleRegister(request.RegisterAddress, request.Value);
            return new WriteSingleRegisterResponse
                       {
                           Address = request.RegisterAddress,
                           Value = writeSingleReg
                       };
        }


        /// <summary>
        /// Чтение/запись по совокупности регистров
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private ReadWriteMultipleRegistersResponse GetResponse(ReadWriteMultipleRegistersRequest request)
        {
            IDevice dev = Devices[request.UnitId];
            // The write is done before the read, so a read range that overlaps the written one
            // returns the new values.
            dev.WriteMultipleRegisters(request.WriteAddress, request.WriteValues);
            var data = dev.ReadHoldingRegisters(request.ReadAddress, request.ReadQuantity);
            return new ReadWriteMultipleRegistersResponse
            {
                Values = data
            };
        }


        /// <summary>
        /// Запись в регистр при использовании поразрядной маски
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Ответ устройства</returns>
        private MaskWriteRegisterResponse GetResponse(MaskWriteRegisterRequest request)
        {
            IDevice dev = Devices[request.UnitId];
            // Read-modify-write of one holding register: result = (current AND AndMask) OR (OrMask
            // AND NOT AndMask). For current 0x12, AndMask 0xF2 and OrMask 0x25: 0x12 & 0xF2 =
            // 0x12, 0x25 & ~0xF2 = 0x05, and the result is 0x17.
            var currentData = dev.ReadHoldingRegisters(request.Address, 1);
            int data = currentData[0];
            data &= request.AndMask;
            // ~AndMask is taken over int, so its upper bits are set. OrMask has only 16 bits, so
            // the result still fits a ushort.
            data |= request.OrMask & ~request.AndMask;
            dev.WriteSingleRegister(request.Address, (ushort)data);

            // The response echoes the request fields, not the new register value.
            return new MaskWriteRegisterResponse
                       {
                           ReferenceAddress = request.Address,
                           AndMask = request.AndMask,
                           OrMask = request.OrMask
                       };


        }
        #endregion


        #endregion
    }
}
