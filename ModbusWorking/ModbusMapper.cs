/*
 * Builds a device's Modbus map from only the tag descriptions whose AccessRights include Read. It
 * sorts them into the four regions the same way ModbusHlp.GetModbusMap does.
 */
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
            // HasFlag keeps any tag whose combined flags include Read. Every later query works on
            // this filtered array, so a tag without Read gets no cells in any region.
            var tags = device.TagDescriptions.Where(tag => tag.AccessRights.HasFlag(AccessRights.Read)).ToArray();
            var map = new Map {DeviceAddress = device.Address};
            
            // Отправка что холдинги
            var holdingRegisterTags = tags.Where(tag => 
                tag.ModbusRegion == ModbusRegionEnum.HoldingRegisters).ToArray();
            // Holding and input registers pass full descriptions, while coils and discrete inputs
            // pass only start addresses, in the reversed argument order of the other overload.
            Map.SetCellsToRange(holdingRegisterTags, map.HoldingRegisters);

            // Отправка что представления входов
            var inputRegisterTags = tags.Where(tag => tag.ModbusRegion == ModbusRegionEnum.InputRegisters).ToArray();
            Map.SetCellsToRange(inputRegisterTags, map.InputRegisters);

            // Отправка что катушки
            var coilAddresses = tags.Where(tag => 
                tag.ModbusRegion == ModbusRegionEnum.Coils).Select(tag => tag.StartAddress).ToArray();
            Map.SetCellsToRange(map.Coils, coilAddresses);

            // Отправка что дискретные входы
            var discreteInputAddresses = tags.Where(tag => tag.ModbusRegion == ModbusRegionEnum.DiscreteInputs).
                    Select(tag => tag.StartAddress).ToArray();
            Map.SetCellsToRange(map.DiscreteInputs, discreteInputAddresses);

            return map;
        }
    }
}
