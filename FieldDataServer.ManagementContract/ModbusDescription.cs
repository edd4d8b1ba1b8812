/*
 * Top-level data contract listing nodes, such as serial ports, that carry device descriptions.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public  class ModbusDescription
    {

        [DataMember]
        public NodeBase[] Nodes { get; set; }
    }
}
