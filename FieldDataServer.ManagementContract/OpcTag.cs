/*
 * Holds one typed OPC value. Equality adds the value to the base comparison, and the hash mixes
 * the value's hash into the base hash.
 */
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class OpcTag<T> : OpcTagValueBase 
    {
        public override object ValueBase
        {
            get { return Value; }
            // The setter unboxes, so the boxed value must be exactly T; e.g. a boxed int assigned
            // to an OpcTag<double> throws InvalidCastException.
            set { Value = (T)value; }
        }

        [DataMember]
        public T Value { get; set; }

        protected override bool Equals(OpcTagValueBase other)
        {
            if (!base.Equals(other))
                return false;
            // The cast cannot fail because Equals(object) has already required the same runtime
            // type.
            var casted = (OpcTag<T>) other;
            return Value.Equals(casted.Value);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ (Value != null ? Value.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
