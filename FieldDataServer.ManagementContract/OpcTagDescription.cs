/*
 * Describes an OPC tag by name, path, id and value type name. Equality compares id, name and path
 * but ignores ValueType, while the hash uses only the id. Since equal objects share an id, their
 * hashes match.
 */
using System;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class OpcTagDescription : ITagDescription
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string ValueType { get; set; }

        /// <summary>
        /// Shows the tag by its name; the result is null when Name is unset.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((OpcTagDescription) obj);
        }

        protected bool Equals(OpcTagDescription other)
        {
            if (!Id.Equals(other.Id))
                return false;
            if (!string.Equals(Name, other.Name))
                return false;
            if (!string.Equals(Path, other.Path))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
