/*
 * Modbus TCP scan settings: an IP range with subnet mask, a port range, a device-address range and
 * a timeout. The three IP fields match the inputs of IpHlp.GetIpAddressesRange.
 */
using System.Net;

namespace ManagementPanel
{
    public class ModbusTcpSettings
    {
        public IPAddress StartIpAddress { get; set; }
        public IPAddress StopIpAddress { get; set; }
        public IPAddress SubnetMask { get; set; }
        public int StartPort { get; set; }
        public int StopPort { get; set; }
        public int StartDeviceAddress { get; set; }
        public int StopDeviceAddress { get; set; }
        public int Timeout { get; set; }
    }
}
