/*
 * Modbus TCP node given by an IPv4 address stored as a uint, a port and a timeout. Name falls back
 * to an "address:port" string. Two nodes conflict when their address and port match.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace FieldDataServer.ManagementContract
{
    [DataContract]
    public class TcpNodeDescription : NodeBase
    {
        [DataMember]
        public uint Address { get; set; }
        [DataMember]
        public int Port { get; set; }
        [DataMember]
        public int Timeout { get; set; }
        
        public override string Name
        {
            get 
            {
                return base.Name ?? new IPAddress(BitConverter.GetBytes(Address)) + ":" + Port;
            }
        }

        public TcpNodeDescription()
        {
        }

        public override bool HasConflict(NodeBase nd)
        {
            // A node of any other type never conflicts with a TCP node.
            var node = nd as TcpNodeDescription;
            return node != null && HasConflict(node);
        }

        public bool HasConflict(TcpNodeDescription node)
        {
            // Timeout is ignored, so nodes that differ only in timeout still conflict. A null node
            // throws NullReferenceException.
            return node.Address == Address && node.Port == Port;
        }
    }
}
