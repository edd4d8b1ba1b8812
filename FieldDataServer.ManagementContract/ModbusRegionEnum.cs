/*
 * The four Modbus data tables, numbered 0 to 3 explicitly.
 */
namespace FieldDataServer.ManagementContract
{
    public enum ModbusRegionEnum
    {
        Coils = 0,
        DiscreteInputs = 1,
        HoldingRegisters = 2,
        InputRegisters = 3
    };
}
