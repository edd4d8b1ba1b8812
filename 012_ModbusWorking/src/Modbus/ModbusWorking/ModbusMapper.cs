using System.Linq;
using FieldDataServer.ManagementContract;

namespace ModbusWorking
{
    /// <summary>
    /// Мапер к modbus
    /// </summary>
    public static class ModbusMapper
    {
        /// <summary>
        /// Создат карту modbus
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static Map GetModbusMap(DeviceDescription device)
        {
            var tags = device.TagDescriptions.Where(tag => tag.AccessRights.HasFlag(AccessRights.Read)).ToArray();
            var map = new Map {DeviceAddress = device.Address};
            
            // Отправка что холдинги
            var tgs1 = tags.Where(tag => 
                tag.ModbusRegion == ModbusRegionEnum.HoldingRegisters).ToArray();
            Map.SetCellsToRange(tgs1, map.HoldingRegisters);

            // Отправка что представления входов
            var tgs2 = tags.Where(tag => tag.ModbusRegion == ModbusRegionEnum.InputRegisters).ToArray();
            Map.SetCellsToRange(tgs2, map.InputRegisters);

            // Отправка что катушки
            var tgs3 = tags.Where(tag => 
                tag.ModbusRegion == ModbusRegionEnum.Coils).Select(tag => tag.StartAddress).ToArray();
            Map.SetCellsToRange(map.Coils, tgs3);

            // Отправка что дискретные входы
            var tgs4 = tags.Where(tag => tag.ModbusRegion == ModbusRegionEnum.DiscreteInputs).
                    Select(tag => tag.StartAddress).ToArray();
            Map.SetCellsToRange(map.DiscreteInputs, tgs4);

            return map;
        }
    }
}
