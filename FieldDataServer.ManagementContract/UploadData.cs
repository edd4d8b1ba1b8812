/*
 * Bundles login credentials with the site name and the field data server name as one data
 * contract.
 */
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class UploadData
    {
        [DataMember]
        public LoginData LoginData { get; set; }

        [DataMember]
        public string SiteName { get; set; }

        [DataMember]
        public string FieldDataserverName { get; set; }
    }
}
