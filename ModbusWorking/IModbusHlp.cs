/*
 * Declares building a device's Modbus map and decoding tag values from it.
 */
using FieldDataServer.ManagementContract;

namespace ModbusWorking
{
    public interface IModbusHlp
    {
        ModbusTagValueBase[] GetTagValues(ModbusTagDescription[] sourceTags, Map map);

        Map GetModbusMap(DeviceDescription device);
    }
}
