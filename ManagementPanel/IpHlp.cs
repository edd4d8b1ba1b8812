/*
 * Builds the list of IP addresses between a start and a stop address by varying only the last
 * byte. The other bytes are copied from the start address. When either endpoint is null, no range
 * is built and at most one address is returned.
 */
using System.Collections.Generic;
using System.Net;

namespace ManagementPanel
{
    public class IpHlp
    {
        public static IPAddress[] GetIpAddressesRange(IPAddress startIpAddress, IPAddress stopIpAddress,
            IPAddress subnetMask)
        {
            // SingleIp returns whichever endpoint is non-null, or an empty array when both are
            // null. The subnet mask is not read on this path.
            if (startIpAddress == null || stopIpAddress == null)
                return SingleIp(startIpAddress, stopIpAddress);

            var ips = new List<IPAddress>();
            var startBytes = startIpAddress.GetAddressBytes();
            var stopBytes = stopIpAddress.GetAddressBytes();
            // On this path subnetMask must be non-null, because its bytes are read here.
            var snBytes = subnetMask.GetAddressBytes();

            // Mixing an IPv4 endpoint with an IPv6 one gives an empty array.
            if (startBytes.Length != stopBytes.Length)
                return ips.ToArray();

            var lastIndex = startBytes.Length - 1;

            var start = startBytes[lastIndex];
            var stop = stopBytes[lastIndex];
            var temp = (byte[]) startBytes.Clone();

            for (int i = start; i <= stop; i++)
            {
                temp[lastIndex] = (byte) i;
                ips.Add(new IPAddress(temp));
            }

            return ips.ToArray();
        }

        private static IPAddress[] SingleIp(IPAddress startIpAddress, IPAddress stopIpAddress)
        {
            if (startIpAddress == null && stopIpAddress == null)
                return new IPAddress[0];
            return startIpAddress == null ? new[] {stopIpAddress} : new[] {startIpAddress};
        }
    }
}
