/*
 * Base for typed Modbus tag values; the closed generic types are listed as known types so the
 * serializer can send them through a base-typed member. Equality needs the exact same runtime
 * type, then compares id, description id, name and quality, and subclasses add the value. The hash
 * code mixes only id, description id and name, which equal objects always share. GetTagValue
 * builds an empty typed instance from a type name.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    [KnownType(typeof(ModbusTagValue<bool>))]
    [KnownType(typeof(ModbusTagValue<byte>))]
    [KnownType(typeof(ModbusTagValue<short>))]
    [KnownType(typeof(ModbusTagValue<int>))]
    [KnownType(typeof(ModbusTagValue<ushort>))]
    [KnownType(typeof(ModbusTagValue<uint>))]
    [KnownType(typeof(ModbusTagValue<double>))]
    [KnownType(typeof(ModbusTagValue<float>))]
    [KnownType(typeof(ModbusTagValue<string>))]
    public abstract class ModbusTagValueBase : TagValueBase
    {
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ModbusTagValueBase) obj);
        }

        protected virtual bool Equals(ModbusTagValueBase other)
        {
            return Id.Equals(other.Id) && DescriptionId.Equals(other.DescriptionId) && string.Equals(Name, other.Name) && Quality.Equals(other.Quality);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode*397) ^ DescriptionId.GetHashCode();
                hashCode = (hashCode*397) ^ (Name != null ? Name.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Exact names are tested first; for strings, any name starting with "String" matches. A
        /// null name fails every equality test and then throws NullReferenceException at
        /// StartsWith, and an unmatched name throws ArgumentOutOfRangeException.
        /// </summary>
        public static ModbusTagValueBase GetTagValue(string valueType)
        {
            if(valueType == typeof(bool).Name)
                return new ModbusTagValue<bool>();
            if(valueType == typeof(byte).Name)
                return new ModbusTagValue<byte>();
            if(valueType == typeof(short).Name)
                return new ModbusTagValue<short>();
            if(valueType == typeof(ushort).Name)
                return new ModbusTagValue<ushort>();
            if(valueType == typeof(int).Name)
                return new ModbusTagValue<int>();
            if(valueType == typeof(uint).Name)
                return new ModbusTagValue<uint>();
            if(valueType == typeof(double).Name)
                return new ModbusTagValue<double>();
            if(valueType == typeof(float).Name)
                return new ModbusTagValue<float>();
            if(valueType.StartsWith(typeof(string).Name))
                return new ModbusTagValue<string>();
            throw new ArgumentOutOfRangeException("valueType");
        }
    }
}
