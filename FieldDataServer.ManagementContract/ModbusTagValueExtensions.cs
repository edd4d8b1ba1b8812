/*
 * Converts tag values between the typed form and the string form. AsString formats the value with
 * the invariant culture and copies every field across. AsBase first creates a typed value by
 * parsing the text according to ValueType, then copies the identifying fields and quality, while
 * the new typed object reports its own ValueType.
 */
using System;
using System.Globalization;

namespace FieldDataServer.ManagementContract
{
    public static class ModbusTagValueExtensions
    {
        public static ModbusTagStringValue AsString(this ModbusTagValueBase modbusTagValueBase)
        {
            var result = new ModbusTagStringValue();
            result.DescriptionId = modbusTagValueBase.DescriptionId;
            result.Name = modbusTagValueBase.Name;
            result.Id = modbusTagValueBase.Id;
            // The invariant culture keeps the text culture-neutral, e.g. a float 1.5 becomes "1.5"
            // rather than "1,5" and true becomes "True"; a null value becomes an empty string.
            result.Value = string.Format(CultureInfo.InvariantCulture, "{0}", modbusTagValueBase.ValueBase);
            result.ValueType = modbusTagValueBase.ValueType;
            result.Quality = modbusTagValueBase.Quality;
            return result;
        }

        public static ModbusTagValueBase AsBase(this ModbusTagStringValue stringValue)
        {
            var result = GetModbusTagValueBase(stringValue);
            result.Name = stringValue.Name;
            result.Id = stringValue.Id;
            result.DescriptionId = stringValue.DescriptionId;
            result.Quality = stringValue.Quality;
            return result;
        }

        /// <summary>
        /// Only these exact type names are accepted, whereas GetTagValue takes any name beginning
        /// with "String". Unparsable text throws FormatException, and out-of-range text throws
        /// OverflowException, e.g. "70000" as UInt16. A null Value parses to the type's default,
        /// such as 0 or false.
        /// </summary>
        private static ModbusTagValueBase GetModbusTagValueBase(ModbusTagStringValue stringValue)
        {
            var cultureInfo = CultureInfo.InvariantCulture;
            switch (stringValue.ValueType)
            {
                case "Boolean":
                    return new ModbusTagValue<bool> { Value = Convert.ToBoolean(stringValue.Value, cultureInfo)};
                case "UInt16":
                    return new ModbusTagValue<ushort> {Value = Convert.ToUInt16(stringValue.Value, cultureInfo)};
                case "Int16":
                    return new ModbusTagValue<short> {Value = Convert.ToInt16(stringValue.Value, cultureInfo)};
                case "UInt32":
                    return new ModbusTagValue<uint> {Value = Convert.ToUInt32(stringValue.Value, cultureInfo)};
                case "Int32":
                    return new ModbusTagValue<int> { Value = Convert.ToInt32(stringValue.Value, cultureInfo)};
                case "Single":
                    return new ModbusTagValue<float> { Value = Convert.ToSingle(stringValue.Value, cultureInfo) };
                case "Double":
                    return new ModbusTagValue<double> { Value = Convert.ToDouble(stringValue.Value, cultureInfo) };
                case "String":
                    return new ModbusTagValue<string> { Value = stringValue.Value };
                case "Byte":
                    return new ModbusTagValue<byte> { Value = Convert.ToByte(stringValue.Value, cultureInfo) };
                default:
                    throw new ArgumentException("Неизвестный тип значения", "stringValue");
            }
        }
    }
}
