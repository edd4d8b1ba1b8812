namespace Modbus.Servers
{
    /// <summary>
    /// Обработчик запросов сервера
    /// </summary>
    public interface IRequestProcessor
    {
        ResponseBase Process(RequestBase request);
    }

    /// <summary>
    /// Устройство (юнит), обслуживаемое сервером
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// This is the key in RequestProcessor.Devices, so each device needs a distinct UnitId.
        /// </summary>
        byte UnitId { get; }
        bool[] ReadCoils(ushort startAddress, ushort quantity);
        bool[] ReadDiscreteInputs(ushort startAddress, ushort quantity);
        ushort[] ReadHoldingRegisters(ushort startAddress, ushort quantity);
        ushort[] ReadInputRegisters(ushort startAddress, ushort quantity);
        void WriteMultipleCoils(ushort startAddress, bool[] values);
        void WriteMultipleRegisters(ushort startAddress, ushort[] values);
        /// <summary>
        /// For both single writes, the value returned here, not the requested one, is echoed back
        /// in the response.
        /// </summary>
        bool WriteSingleCoil(ushort address, bool value);
        ushort WriteSingleRegister(ushort address, ushort value);
    }
}
