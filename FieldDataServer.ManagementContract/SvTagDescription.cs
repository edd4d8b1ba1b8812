/*
 * Serializable description of a plant tag with value equality over Id, Name, DataType and
 * AccessRights. The static factories build one in a single call: they take the short Type name as
 * DataType and set Read, Write or ReadNWrite rights.
 */
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class SvTagDescription
    {
        [DataMember]
        public System.Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DataType { get; set; }
        [DataMember]
        public AccessRights AccessRights { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Equals requires the exact runtime type, so a subclass instance never equals a base
        /// instance, even when all four members match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SvTagDescription) obj);
        }

        /// <summary>
        /// The other argument is not null-checked. The object overload reaches this method only
        /// after it rules out null.
        /// </summary>
        protected bool Equals(SvTagDescription other)
        {
            // String comparison is ordinal, and two null strings compare equal.
            return Id.Equals(other.Id) && AccessRights == other.AccessRights && string.Equals(Name, other.Name) && DataType == other.DataType;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The hash mixes the same four members as Equals with multiplier 397, so equal
                // objects hash alike. A null string adds 0, and unchecked lets overflow wrap
                // silently.
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode*397) ^ AccessRights.GetHashCode();
                hashCode = (hashCode*397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (DataType != null ? DataType.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// DataType takes Type.Name without its namespace, so typeof(int) gives "Int32". A null
        /// type throws NullReferenceException.
        /// </summary>
        public static SvTagDescription GetR (System.Guid id, System.Type type, string name) 
        {
            return new SvTagDescription { Id = id, AccessRights = AccessRights.Read, Name = name, DataType = type.Name };
        }
          
        public static SvTagDescription GetW(System.Guid id, System.Type type, string name) 
        {
            return new SvTagDescription { Id = id, AccessRights = AccessRights.Write, Name = name, DataType = type.Name };
        }
          
        public static SvTagDescription GetRW(System.Guid id, System.Type type, string name) 
        {
            return new SvTagDescription { Id = id, AccessRights = AccessRights.ReadNWrite, Name = name, DataType = type.Name };
        }
    }
}
