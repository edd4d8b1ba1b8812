using System.Collections.Generic;
using System.Net;

namespace ManagementPanel
{
    public class IpHlp
    {
        public static IPAddress[] GetIpAddressesRange(IPAddress startIpAddress, IPAddress stopIpAddress,
            IPAddress subnetMask)
        {
            if (startIpAddress == null || stopIpAddress == null)
                return SingleIp(startIpAddress, stopIpAddress);

            var ips = new List<IPAddress>();
            var ip1 = startIpAddress.GetAddressBytes();
            var ip2 = stopIpAddress.GetAddressBytes();
            var snBytes = subnetMask.GetAddressBytes();

            if (ip1.Length != ip2.Length)
                return ips.ToArray();

            var lastIndex = ip1.Length - 1;

            var start = ip1[lastIndex];
            var stop = ip2[lastIndex];
            var temp = (byte[]) ip1.Clone();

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
