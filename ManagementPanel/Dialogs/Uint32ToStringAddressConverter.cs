using System;
using System.Windows.Data;

namespace ManagementPanel.Dialogs
{
    /// <summary>
    /// Shows a packed uint address as dotted text, using the same byte order as IpAddressHlp.
    /// </summary>
    public class UInt32ToStringAddressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            uint val = value is uint ? (uint)value : 0;
            if (0 == val)
                return "Error";
            return val.ToIpAddress().ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var possibleIpAddress = value as string;
            if (possibleIpAddress == null)
                return 0;

            // Text that cannot be parsed makes IPAddress.Parse throw.
            return System.Net.IPAddress.Parse(possibleIpAddress).ToUInt();
        }
    }
}
