/*
 * Maps a string value to a length through ModbusHlp.GetLength for one-way bindings. Converting
 * back throws NotSupportedException, and a non-string value fails the cast.
 */
using System;
using System.Windows.Data;
using ModbusWorking;

namespace ManagementPanel.Dialogs
{
    public class ValueTypeToValueLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ModbusHlp.GetLength((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
