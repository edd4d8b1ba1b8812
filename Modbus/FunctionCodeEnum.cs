namespace Modbus
{
    /// <summary>
    /// Коды функций Modbus
    /// </summary>
    public enum FunctionCodeEnum : byte
    {
        /// <summary>
        /// These are the function code bytes on the wire. FuncCode casts any byte to this type, so
        /// unnamed values such as 9 can occur, and ClientRtu treats them as unknown.
        /// </summary>
        ReadCoils = 1,
        ReadDiscreteInputs = 2,
        ReadHoldingRegisters = 3,
        ReadInputRegisters = 4,
        WriteSingleCoil = 5,
        WriteSingleRegister = 6,
        ReadExceptionStatus = 7,
        Diagnostic = 8,
        GetComEventCounter = 11,
        GetComEventLog = 12,
        WriteMultipleCoils = 15,
        WriteMultipleRegisters = 16,
        ReportSlaveId = 17,
        ReadFileRecord = 20,
        WriteFileRecord = 21,
        MaskWriteRegister = 22,
        ReadWriteMultipleRegisters = 23
    }
}
