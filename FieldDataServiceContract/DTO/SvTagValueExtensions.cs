/*
 * Converts typed tag values to their string form and back, singly or as arrays. AsString formats
 * the value with the invariant culture and keeps the short type name. AsBase switches on that name
 * and calls GetTagValue<T>, which parses with the same culture, so a Double 1.5 becomes "1.5" and
 * returns as 1.5.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FieldDataServiceContract
{
    public static class SvTagValueExtensions
    {
        public static SvTagStringValue AsString(this SvTagValueBase svTagValue)
        {
            return new SvTagStringValue
            {
                DescriptionId = svTagValue.DescriptionId,
                Name = svTagValue.Name,
                FullName = svTagValue.FullName,
                Id = svTagValue.Id,
                Timestamp = svTagValue.Timestamp,
                Value = String.Format(CultureInfo.InvariantCulture, "{0}", svTagValue.ValueBase),
                ValueType = svTagValue.ValueType
            };
        }

        public static SvTagStringValue[] AsString(this IEnumerable<SvTagValueBase> svTagValues)
        {
            // ToArray runs the conversion at once, so a failing element throws here rather than
            // during later enumeration.
            return svTagValues.Select(tag => tag.AsString()).ToArray();
        }

        public static SvTagValueBase AsBase(this SvTagStringValue stringValue)
        {
            // Labels are case-sensitive. A null or unlisted type name falls to default and throws
            // ArgumentException.
            switch (stringValue.ValueType)
            {
                case "Boolean":
                    return GetTagValue<bool>(stringValue);
                case "UInt16":
                    return GetTagValue<UInt16>(stringValue);                  
                case "Int16":
                    return GetTagValue<Int16>(stringValue);                     
                case "UInt32":
                    return GetTagValue<UInt32>(stringValue);                     
                case "Int32":
                    return GetTagValue<Int32>(stringValue);
                case "Single":
                    return GetTagValue<Single>(stringValue);                    
                case "Double":
                    return GetTagValue<Double>(stringValue);                   
                case "String":
                    return GetTagValue<String>(stringValue);
                default:
                    throw  new ArgumentException("Неизвестный тип значения", "stringValue");
            }
        }

        public static SvTagValueBase[] AsBase(this IEnumerable<SvTagStringValue> stringValues)
        {
            return stringValues.Select(tag => tag.AsBase()).ToArray();
        }
        
        public static SvTagValue<T> GetTagValue<T>(SvTagStringValue stringValue)
        {
            var tagValue = new SvTagValue<T>
            {
              FullName = stringValue.FullName,
              Name = stringValue.Name,
              Id = stringValue.Id,
              DescriptionId = stringValue.DescriptionId,
              Timestamp = stringValue.Timestamp
            };

            // With no text, the value keeps default(T): 0, false or null.
            if (!String.IsNullOrEmpty(stringValue.Value))
            {
                // Text that does not parse, or is out of range for T, throws. For example, "70000"
                // for Int16 overflows, while "True" or "false" parse for Boolean.
                tagValue.Value = (T)Convert.ChangeType(stringValue.Value, typeof(T), CultureInfo.InvariantCulture);
            }

            return tagValue;
        }
    }
}
