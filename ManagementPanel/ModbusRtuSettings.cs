/*
 * A start and stop pair of Modbus RTU device addresses.
 */
namespace ManagementPanel
{
    public class ModbusRtuSettings
    {
        public int StartAddress { get; set; }
        public int StopAddress { get; set; }
    }
}
