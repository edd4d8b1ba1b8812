/*
 * Data contract for a standard tag list with value equality over Id, DisplayName and Description.
 * Instances can serve as dictionary keys or be compared after they cross the wire.
 */
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class TagListDescription
    {
        [DataMember]
        public System.Guid Id { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string Description { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so subclasses never compare equal to this class.
            if (obj.GetType() != GetType()) return false;
            return Equals((TagListDescription)obj);
        }

        protected bool Equals(TagListDescription other)
        {
            // All three comparisons run before they are combined. string.Equals treats two nulls
            // as equal.
            var isIdEqual = Id.Equals(other.Id);
            var isDisplayNameEqual = string.Equals(DisplayName, other.DisplayName);
            var isDescriptionEqual = string.Equals(Description, other.Description);

            return isIdEqual && isDisplayNameEqual && isDescriptionEqual;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash uses the same members as Equals. Null strings add 0, and multiplication
                // by 397 wraps inside unchecked.
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode * 397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
