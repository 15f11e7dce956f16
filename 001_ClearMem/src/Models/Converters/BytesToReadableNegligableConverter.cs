using ClearMem.Resources;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ClearMem.Models.Converters
{
    // A converter that takes bytes and converts it for proper reading.
    // If bytes is less than 2MB, return "negligable."
    public class BytesToReadableNegligableConverter : IValueConverter
    {
        // A function that takes bytes and turns it into readable format, OR returns "Negligable" if it is too small.
        private static object BytesToReadableNegligable(object value)
        {
            // Memory sizes and written in readable values. Ensure the object is not null.
            if (value is null)
            {
                // Null throws instead of falling back to a placeholder text.
                throw new ArgumentNullException(nameof(value));
            }

            bool isLong = value is long;
            // The 0 is taken only on the non-long path, which throws next, so it never reaches the
            // threshold check.
            long number = isLong ? (long)value : 0;

            // Ensure we are always receiving the correct value type for this converter.
            // Specialized converter, will not take Anything or More.
            if (!isLong)
            {
                throw new ArgumentException("Value provided is not compatible with this value converter. Type is "
                    + value.GetType().FullName,
                    nameof(value));
            }

            // Two conditions in the ternary.

            // If the amount of bytes is less than 2,097,152 (in otherwords, if the amount of bytes is less than 2MB)
            return (number < 2 * Utilities.Megabyte) ? TextResources.MainScreen_Negligible :
                // Last but not least, if all other conditions are not met, we return the actual readable bytes in gigabytes or less.
                Utilities.GetBytesReadable(number);
        }

        /// <summary>
        /// Negative inputs, such as a process that grew, fall below the 2 MiB threshold and show as
        /// negligible. Exactly 2,097,152 bytes is formatted normally.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BytesToReadableNegligable(value);
        }

        /// <summary>
        /// The value handed back may be the negligible text rather than a number.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // We're not going to convert back to memory size. In the event we do, return it as a string.
            return value;
        }
    }
}
