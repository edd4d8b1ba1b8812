using System;
using System.Net;
using System.Windows.Data;

namespace ManagementPanel.Dialogs
{
    /// <summary>
    /// Maps between an IPAddress and its dotted text form for editing.
    /// </summary>
    public class IpAddressToTextConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var address = value as IPAddress;
            if (address == null)
                return "0.0.0.0";
             
            return address.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var addressInfo = value as string;
            // A null string maps back to Loopback rather than to 0.0.0.0.
            if (addressInfo == null)
                return IPAddress.Loopback;

            // Text that cannot be parsed makes IPAddress.Parse throw.
            return IPAddress.Parse(addressInfo);
        }

        #endregion
    }
}
