/*
 * Creates an empty typed tag value for a named type, with the value set to zero or false.
 */
using System;
using FieldDataServiceContract;

namespace FieldDataServer
{
    public class SvTagValueCreator
    {
        /// <summary>
        /// dataType must be the full name from Type.ToString, such as "System.Int32", not the short
        /// name used by ValueType. Only Int16, Int32, Double, Single and Boolean are recognised;
        /// any other name throws ArgumentException.
        /// </summary>
        public static SvTagValueBase GetTag(string dataType)
        {
            if (typeof (Int16).ToString() == dataType)
                return new SvTagValue<Int16> { ValueBase = (Int16)0 };
            if (typeof (Int32).ToString() == dataType)
                return new SvTagValue<Int32> { ValueBase = 0 };
            if (typeof (Double).ToString() == dataType)
                return new SvTagValue<Double> { ValueBase = 0d };
            // No initializer is needed here, because default(Single) is already 0.
            if (typeof (Single).ToString() == dataType)
                return new SvTagValue<Single> { };
            if (typeof (Boolean).ToString() == dataType)
                return new SvTagValue<Boolean> { ValueBase = false };

            throw new ArgumentException("Неизвестный тип данных", "dataType");
        }
    }
}
