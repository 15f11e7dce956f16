/*
 * Turns a boxed long byte count into readable text through Utilities.GetBytesReadable for WPF
 * bindings, and ConvertBack returns its input as is. Null throws ArgumentNullException, and any
 * non-long type throws ArgumentException naming the received type.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ClearMem.Models.Converters
{
    public class BytesToReadableConverter : IValueConverter
    {
        public BytesToReadableConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BytesToReadable(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private static object BytesToReadable(object value)
        {
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // number is read only after the type check below, so the 0 fallback never reaches
            // GetBytesReadable.
            bool isLong = value is long;
            long number = isLong ? (long)value : 0;

            if (!isLong)
            {
                throw new ArgumentException("Value provided is not compatible with this value converter. Type is " + value.GetType().FullName, nameof(value));
            }

            return Utilities.GetBytesReadable(number);
        }
    }
}
