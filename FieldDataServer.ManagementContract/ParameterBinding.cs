/*
 * Links an input tag id to an output tag id. Equality needs both ids to match in place, and the
 * hash weighs InTagId differently from OutTagId, so a binding with the two ids swapped is a
 * different binding.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class ParameterBinding
    {
        [DataMember]
        public Guid InTagId { get; set; }

        [DataMember]
        public Guid OutTagId { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ParameterBinding) obj);
        }

        protected bool Equals(ParameterBinding other)
        {
            return InTagId.Equals(other.InTagId) && OutTagId.Equals(other.OutTagId);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (InTagId.GetHashCode()*397) ^ OutTagId.GetHashCode();
            }
        }
    }
}
