using FieldDataServer.ManagementContract;

namespace ManagementPanel.Wizard
{
    /// <summary>
    /// Pairs a tag description with its source tag description. Both properties are mutable, so
    /// changing either after storing the object in a hash set or dictionary breaks lookup.
    /// </summary>
    public class BindedTag
    {
        public SvTagDescription SvTagDescription { get; set; }
        public ITagDescription SourceTagDescription { get; set; }

        protected bool Equals(BindedTag other)
        {
            return Equals(SvTagDescription, other.SvTagDescription) && Equals(SourceTagDescription, other.SourceTagDescription);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match means an instance of a derived type never equals a plain
            // BindedTag.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((BindedTag) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null part hashes as 0, and multiplying by 397 keeps swapped pairs apart.
                // Unchecked lets the product wrap around.
                return ((SvTagDescription != null ? SvTagDescription.GetHashCode() : 0)*397) ^ (SourceTagDescription != null ? SourceTagDescription.GetHashCode() : 0);
            }
        }
    }
}
