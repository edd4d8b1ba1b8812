/*
 * Pairs a TagSource with a ParentName in the GetTagSources results.
 */
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class TagSourceExpandedInfo
    {
        [DataMember]
        public TagSource TagSource { get; set; }

        [DataMember]
        public string ParentName { get; set; }
    }
}
