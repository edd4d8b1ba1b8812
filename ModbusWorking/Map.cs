/*
 * Holds one Modbus device's cell values as four address-keyed tables, one per region. A null value
 * marks a cell that is present but has no value, either not yet read or failed. Static helpers
 * create keys for the cells a group of tags occupies and decode a typed value from consecutive
 * registers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using FieldDataServer.ManagementContract;

namespace ModbusWorking
{
    public class Map
    {
        public Dictionary<ushort, ushort?> InputRegisters { get; private set; }
        public Dictionary<ushort, ushort?> HoldingRegisters { get; private set; }
        public Dictionary<ushort, bool?> Coils { get; private set; }
        public Dictionary<ushort, bool?> DiscreteInputs { get; private set; }

        public byte DeviceAddress { get; set; }

        public Map()
        {
            InputRegisters = new Dictionary<ushort, ushort?>();
            HoldingRegisters = new Dictionary<ushort, ushort?>();
            Coils = new Dictionary<ushort, bool?>();
            DiscreteInputs = new Dictionary<ushort, bool?>();
        }


        /// <summary>
        /// Each tag covers GetLength(ValueType) cells from its start address. For example, a tag at
        /// 100 of length 2 adds keys 100 and 101 with null values. Keys that already exist are
        /// reset to null.
        /// </summary>
        public static void SetCellsToRange(IEnumerable<ModbusTagDescription> groupTags, Dictionary<ushort, ushort?> registers)
        {
            var ranges = groupTags.Select((tag) => new{ start = tag.StartAddress, length = ModbusHlp.GetLength(tag.ValueType) }).ToArray();
            var indexes = ranges.SelectMany((range) => Enumerable.Range(range.start, range.length))
                       .Select((i) => (ushort)i).ToArray();

            SetCellsToRange(registers, indexes);
        }

        public static void SetCellsToRange<T>(Dictionary<ushort, T> range, ushort[] indexes)
        {
            foreach (var i in indexes)
                range[i] = default(T);
        }


        /// <summary>
        /// Reads cellCount registers upward from startAddress. A missing key throws
        /// KeyNotFoundException, and a null register throws InvalidOperationException.
        /// </summary>
        public static object GetValue(Dictionary<ushort, ushort?> dictionary, ushort startAddress, string valueType)
        {
            var cellCount = ModbusHlp.GetLength(valueType);

            List<ushort> buffer = new List<ushort>();

            for (ushort i = startAddress; i < startAddress + cellCount; i++)
            {
                buffer.Add(dictionary[i].Value);
            }

            // Each register becomes two bytes in the machine's byte order, and the pairs are
            // joined in address order. On a little-endian machine, 0x1234 at 10 and 0x5678 at 11
            // give bytes 34 12 78 56.
            var byteBuffer = buffer.SelectMany(BitConverter.GetBytes).ToArray();

            return ModbusHlp.GetValue(valueType, byteBuffer);

        }


    }
}
