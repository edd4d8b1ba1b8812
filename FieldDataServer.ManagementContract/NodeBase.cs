/*
 * Abstract base for nodes that own device descriptions; the known types let TCP and serial-port
 * nodes travel through a NodeBase member. The device array starts empty rather than null.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    [KnownType(typeof(TcpNodeDescription))]
    [KnownType(typeof(ComPortDescription))]
    public  abstract class NodeBase
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public DeviceDescription[] DeviceDescriptions { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        protected NodeBase()
        {
            DeviceDescriptions = new DeviceDescription[0];
        }

        public abstract bool HasConflict(NodeBase nd);
    }
}
