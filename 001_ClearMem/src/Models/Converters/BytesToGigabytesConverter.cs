/*
 * Formats a byte count as gigabytes with two decimals for WPF bindings, and ConvertBack passes its
 * input back unchanged. Only a boxed long is accepted: null throws ArgumentNullException, and any
 * other type throws ArgumentException naming that type.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ClearMem.Models.Converters
{
    public class BytesToGigabytesConverter : IValueConverter
    {
        public BytesToGigabytesConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BytesToGigabytes(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private static object BytesToGigabytes(object value)
        {
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // A boxed int or double fails this test even though it is numeric, so bindings must
            // supply a long.
            bool isLong = value is long;
            long number = isLong ? (long)value : 0;

            if (!isLong)
            {
                throw new ArgumentException("Value provided is not compatible with this value converter. Type is " + value.GetType().FullName, nameof(value));
            }

            // string.Format here uses the current culture, not the converter's culture argument,
            // so the decimal separator follows the thread's culture.
            return string.Format("{0:0.00} GB", number / Utilities.Gigabyte);
        }
    }
}
