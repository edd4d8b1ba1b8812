/*
 * Node of a tag tree: each entry has a name, path, id and type, plus optional child entries in
 * SubTags. Equality walks the whole subtree, because SequenceEqual calls this Equals on each child
 * pair in order. The hash uses only the id.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class OpcTagId
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public OpcTagId[] SubTags { get; set; }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string ValueType { get; set; }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((OpcTagId) obj);
        }

        protected bool Equals(OpcTagId other)
        {
            if (!Id.Equals(other.Id))
                return false;
            if (!string.Equals(Name, other.Name))
                return false;
            if (!string.Equals(Path, other.Path))
                return false;
            // A null child array and an empty one are not the same: one null and one empty compare
            // unequal, while both null compare equal.
            if (SubTags == null && other.SubTags == null)
                return true;
            if ((SubTags == null && other.SubTags != null) || (SubTags != null && other.SubTags == null))
                return false;
            // Children must match in count and order, e.g. children [A, B] differ from [B, A].
            if (!SubTags.SequenceEqual(other.SubTags))
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
