/*
 * Holds one typed Modbus value, and ValueType reports the short type name, e.g. "UInt16" for
 * ushort. The ValueBase setter unboxes, so assigning a boxed int to a ModbusTagValue<ushort>
 * throws InvalidCastException.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class ModbusTagValue<T> : ModbusTagValueBase
    {
        [DataMember]
        public T Value { get; set; }

        public override string ValueType {get { return typeof (T).Name; } }

        public override object ValueBase
        {
            get { return Value; }
            set { Value = (T)value; }
        }

        protected override bool Equals(ModbusTagValueBase other)
        {
            // The cast is safe because Equals(object) has already required the exact same runtime
            // type.
            var casted = (ModbusTagValue<T>) other;
            if (!object.Equals(Value, casted.Value))
                return false;
            return base.Equals(other);
        }
    }
}
