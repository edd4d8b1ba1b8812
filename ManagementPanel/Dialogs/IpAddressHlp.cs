using System;
using System.Linq;
using System.Text;
using System.Net;

namespace ManagementPanel.Dialogs
{
    /// <summary>
    /// Converts IPv4 addresses to and from a uint whose low byte holds the first octet, on either
    /// byte order.
    /// </summary>
    public static class IpAddressHlp
    {
        public static uint ToUInt(this IPAddress ipAddress)
        {
            var bytes = ipAddress.GetAddressBytes();
            // The byte swap makes both platforms produce the same number.
            if (!BitConverter.IsLittleEndian)
                bytes = bytes.Reverse().ToArray();

            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        /// This is the reverse of ToUInt, so value.ToUInt().ToIpAddress() gives back the same IPv4
        /// address.
        /// </summary>
        public static IPAddress ToIpAddress(this uint uintAddress)
        {
            var bytes = BitConverter.GetBytes(uintAddress);
            if (!BitConverter.IsLittleEndian)
                bytes = bytes.Reverse().ToArray();
            
            return new IPAddress(bytes);
        }
    }
}
