/*
 * Tag source holding OPC tag descriptions tied to a named server, exposed to general code through
 * Tags. Equality first applies the TagSource check of id, name, tags and state, then requires the
 * same server name. The hash is inherited and uses only the id.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class SubscriptionProject : TagSource
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public OpcTagDescription[] TagDescriptions { get; set; }

        [XmlIgnore]
        public override ITagDescription[] Tags
        {
            get { return TagDescriptions; }
        }

        /// <summary>
        /// Starts with an empty array so that Tags is not null for objects built in code, which the
        /// inherited Equals needs.
        /// </summary>
        public SubscriptionProject()
        {
            TagDescriptions = new OpcTagDescription[0];
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SubscriptionProject) obj);
        }

        protected bool Equals(SubscriptionProject other)
        {
            bool areEquals = base.Equals(other);
            return string.Equals(ServerName, other.ServerName) && areEquals;
        }
    }
}
