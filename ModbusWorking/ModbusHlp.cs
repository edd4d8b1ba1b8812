/*
 * Builds Modbus maps from a device's tag descriptions and turns the values read into those maps
 * back into tag value objects. GetModbusMap sorts the descriptions into the four Modbus regions
 * and hands each group to Map.SetCellsToRange. Once a map holds data, GetTagValues splits the same
 * descriptions by region and sends each group to the GetTagsFromMap overload that matches that
 * region's dictionary type. Every value object produced gets a fresh Id from the injected
 * IGuidProvider. The static helpers take a type name such as "Int32" or "String[8]" and give back
 * a length, a value decoded from bytes, or a value meaning true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FieldDataServer.ManagementContract;
using Utils;

namespace ModbusWorking
{
    /// <summary>
    /// Реализация работы с тегами Modbus
    /// </summary>
    public class ModbusHlp : IModbusHlp
    {
        /// <summary>
        /// Source of the Id given to every tag value object, called once per tag on each
        /// GetTagValues call.
        /// </summary>
        private readonly IGuidProvider _guidProvider;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="guidProvider"></param>
        public ModbusHlp(IGuidProvider guidProvider)
        {
            _guidProvider = guidProvider;
        }

        #region Методы работы с регистрами

        /// <summary>
        /// Перевести набор тегов полей источников в набор тегов полей методом заполнения параметров
        /// </summary>
        /// <param name="sourceTags">Теги источников</param>
        /// <param name="registers">Данные словаря</param>
        /// <returns>Набор тегов полей</returns>
        private IEnumerable<ModbusTagValueBase> GetTagsFromMap(IEnumerable<ModbusTagDescription> sourceTags, Dictionary<ushort, bool?> registers)
        {
            // Used for Coils and DiscreteInputs, whose cells hold nullable booleans.
            var tags = new List<ModbusTagValueBase>();
            foreach (var tag in sourceTags)
            {
                var modbusTagValueBase = GetModbusTagValueBase(tag);
                // A missing address or a null cell marks the tag Bad. A cell holding false leaves
                // ValueBase as ModbusTagValueBase.GetTagValue created it.
                if (registers.ContainsKey(tag.StartAddress) && registers[tag.StartAddress].HasValue)
                {
                    // Only true overwrites the value, with the equivalent of the tag's type.
                    // GetTrueEquivalent throws for any type outside its eight names, and nothing
                    // here catches that.
                    if (registers[tag.StartAddress].Value)
                        modbusTagValueBase.ValueBase = GetTrueEquivalent(tag.ValueType); 
                }
                else
                    modbusTagValueBase.Quality = QualityEnum.Bad;

                tags.Add(modbusTagValueBase);
            }
            return tags;
        }

        /// <summary>
        /// Получить значения тегов по регистрам
        /// </summary>
        /// <param name="sourceTags"></param>
        /// <param name="registers"></param>
        /// <returns></returns>
        private IEnumerable<ModbusTagValueBase> GetTagsFromMap(IEnumerable<ModbusTagDescription> sourceTags, Dictionary<ushort, ushort?> registers)
        {
            // Used for HoldingRegisters and InputRegisters; reading the cells at StartAddress for
            // the value type is left entirely to Map.GetValue.
            var tags = new List<ModbusTagValueBase>();
            foreach (var tag in sourceTags)
            {
                var modbusTagValueBase = GetModbusTagValueBase(tag);
                try
                {
                    // Any exception from Map.GetValue is swallowed and only sets Quality to Bad,
                    // so one tag that cannot be decoded does not stop the rest of the batch.
                    modbusTagValueBase.ValueBase = Map.GetValue(registers, tag.StartAddress, tag.ValueType);
                }
                catch (Exception)
                {
                    modbusTagValueBase.Quality = QualityEnum.Bad;
                }

                tags.Add(modbusTagValueBase);
            }
            return tags;
        }

        /// <summary>
        /// Получить значение тега по описанию
        /// </summary>
        /// <param name="sourceTag">Описание тега</param>
        /// <returns>Значение тега</returns>
        private ModbusTagValueBase GetModbusTagValueBase(ModbusTagDescription sourceTag)
        {
            // The concrete value class is chosen by the value type. Id is new on every call, while
            // DescriptionId keeps the link to the description the value came from.
            var tag = ModbusTagValueBase.GetTagValue(sourceTag.ValueType);
            tag.Id = _guidProvider.Next();
            tag.DescriptionId = sourceTag.Id;
            tag.Name = sourceTag.Name;
            return tag;
        }

        #endregion

        #region Статические методы размерности и получения данных по типу

        /// <summary>
        /// Получить значения тегов
        /// </summary>
        /// <param name="sourceTags"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        public ModbusTagValueBase[] GetTagValues(ModbusTagDescription[] sourceTags, Map map)
        {
            // Results are grouped by region in the order holding, input, coils, discrete, not in
            // the order of sourceTags. A tag whose region is none of these four is not returned at
            // all.
            var tags = new List<ModbusTagValueBase>();

            // Заполнения типов
            tags.AddRange(
                GetTagsFromMap(
                    sourceTags.Where(tg => tg.ModbusRegion == ModbusRegionEnum.HoldingRegisters).ToList(),
                    map.HoldingRegisters));
            tags.AddRange(
                GetTagsFromMap(
                    sourceTags.Where(tg => tg.ModbusRegion == ModbusRegionEnum.InputRegisters).ToList(),
                    map.InputRegisters));
            tags.AddRange(
                GetTagsFromMap(
                    sourceTags.Where(tg => tg.ModbusRegion == ModbusRegionEnum.Coils).ToList(),
                    map.Coils));
            tags.AddRange(
                GetTagsFromMap(
                    sourceTags.Where(tg => tg.ModbusRegion == ModbusRegionEnum.DiscreteInputs).ToList(),
                    map.DiscreteInputs));

            // Each returned tag keeps the Quality set above; a tag not marked Bad keeps whatever
            // default quality GetTagValue gave it.
            return tags.ToArray();
        }

        /// <summary>
        /// Получить длину данных тега
        /// </summary>
        /// <param name="valueType"></param>
        /// <returns></returns>
        public static int GetLength(string valueType)
        {
            // Maps a type name to a length: the fixed types give 1, 2 or 4, and for names starting
            // with "String" the number after the prefix is returned as is.
            switch (valueType)
            {
                case "Boolean":
                case "Byte":
                case "Int16":
                case "UInt16":
                    return 1;
                case "Int32":
                case "UInt32":
                case "Single":
                    return 2;
                case "Double":
                    return 4;
                default:
                    if (valueType.StartsWith("String"))
                    {
                        var suffixLength = valueType.Length - "String".Length;
                        var indexFrom = "String".Length;
                        var suffix = valueType.Substring(indexFrom, suffixLength);
                        // Worked example: "String[10]" gives suffix "[10]", which trims to "10"
                        // and returns 10. "String10" also returns 10, because the brackets are
                        // only trimmed, never required.
                        var charCountText = suffix.Trim('[', ']');
                        var charCount = 0;
                        // A suffix that does not parse, such as "String[]", falls through to the
                        // exception below.
                        if (int.TryParse(charCountText, out charCount))
                        {
                            return charCount;
                        }
                    }
                    break;
            }
            throw new ArgumentOutOfRangeException("valueType", "Неизвестный тип " + valueType);
        }

        /// <summary>
        /// Получить данные по типу тега
        /// </summary>
        /// <param name="valueType"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static object GetValue(string valueType, byte[] source)
        {
            // Each numeric case reads from offset 0 with BitConverter, so it uses the machine's
            // byte order. source must already be in that order and hold at least as many bytes as
            // the type needs.
            switch (valueType)
            {
                case "Boolean":
                    return BitConverter.ToBoolean(source, 0);
                case "Byte":
                    return source[0];
                case "Int16":
                    return BitConverter.ToInt16(source, 0);
                case "UInt16":
                    return BitConverter.ToUInt16(source, 0);
                case "Int32":
                    return BitConverter.ToInt32(source, 0);
                case "UInt32":
                    return BitConverter.ToUInt32(source, 0);
                case "Single":
                    return BitConverter.ToSingle(source, 0);
                case "Double":
                    return BitConverter.ToDouble(source, 0);
                default:
                    if (valueType.StartsWith("String"))
                    {
                        var suffixLength = valueType.Length - "String".Length;
                        var indexFrom = "String".Length;
                        var suffix = valueType.Substring(indexFrom, suffixLength);
                        var charCountText = suffix.Trim('[', ']');
                        var charCount = 0;
                        if (int.TryParse(charCountText, out charCount))
                        {
                            var encoding = Encoding.GetEncoding("windows-1251");
                            // For "String[4]", byteCount is 8, so the first 8 bytes are decoded as
                            // windows-1251 and null characters are trimmed from both ends.
                            // GetString throws if source is shorter than byteCount.
                            var byteCount = charCount * 2;
                            return encoding.GetString(source, 0, byteCount).Trim('\0');
                        }
                    }
                    break;
            }
            // Reached for any unmatched name, including string types whose length does not parse.
            throw new ArgumentOutOfRangeException("valueType", "Неизвестный тип " + valueType);

        }

        /// <summary>
        /// Получить истинное значение
        /// </summary>
        /// <param name="valueType"></param>
        /// <returns></returns>
        public static object GetTrueEquivalent(string valueType)
        {
            // Gives the value stored for a set bit, boxed as the exact CLR type named, so that
            // ValueBase matches the tag's type. "Int32" returns a plain int literal. String types
            // are not listed and end in the exception.
            switch (valueType)
            {
                case "Boolean":
                    return true;
                case "Byte":
                    return (Byte)1;
                case "Int16":
                    return (Int16)1;
                case "UInt16":
                    return (UInt16)1;
                case "Int32":
                    return 1;
                case "UInt32":
                    return (UInt32)1;
                case "Single":
                    return Convert.ToSingle(1);
                case "Double":
                    return Convert.ToDouble(1);
            }
            throw new ArgumentOutOfRangeException("valueType", "Неизвестный тип " + valueType);
        }

        #endregion
        /// <summary>
        /// Создание MAP
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public Map GetModbusMap(DeviceDescription device)
        {
            // Unlike ModbusMapper.GetModbusMap, this takes every tag description, whatever its
            // AccessRights.
            var tags = device.TagDescriptions;
            var map = new Map { DeviceAddress = device.Address };

            // Отправка что холдинги
            var holdingRegisterTags = tags.Where(tag => tag.ModbusRegion == ModbusRegionEnum.HoldingRegisters).ToArray();
            // The register regions pass whole descriptions with the tags first. The coil and
            // discrete regions below pass only start addresses, with the map collection first, to
            // the other Map.SetCellsToRange overload.
            Map.SetCellsToRange(holdingRegisterTags, map.HoldingRegisters);

            // Отправка что представления входов
            var inputRegisterTags = tags.Where(tag => tag.ModbusRegion == ModbusRegionEnum.InputRegisters).ToArray();
            Map.SetCellsToRange(inputRegisterTags, map.InputRegisters);

            // Отправка что катушки
            var coilAddresses = tags.Where(tag => tag.ModbusRegion == ModbusRegionEnum.Coils).Select(tag => tag.StartAddress).ToArray();
            // One address per coil tag; duplicates are passed through exactly as they appear in
            // the descriptions.
            Map.SetCellsToRange(map.Coils, coilAddresses);

            // Отправка что дискретные входы
            var discreteInputAddresses = tags.Where(tag => tag.ModbusRegion == ModbusRegionEnum.DiscreteInputs).Select(tag => tag.StartAddress).ToArray();
            Map.SetCellsToRange(map.DiscreteInputs, discreteInputAddresses);

            return map;
        }
    }
}
