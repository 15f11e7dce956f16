/*
 * Formats the ratio of two bound long values as a percentage string with a leading plus sign. For
 * example, 250 and 1000 give a ratio of 0.25, shown as about +25%.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ClearMem.Models.Converters
{
    public class MemoryPercentageConverter : IMultiValueConverter
    {
        #region "IMultiValueConverter members"

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (value.Length != 2)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            // A value that is not a long, such as an unset binding, yields an empty string instead
            // of throwing.
            if (!(value[0] is long memoryFreed))
            {
                return "";
            }

            if (!(value[1] is long memoryBefore))
            {
                return "";
            }

            // Floating-point division means a zero second value gives Infinity or NaN rather than
            // an exception.
            double memory = memoryFreed / (double)memoryBefore;
            // Formatted with the current thread culture, not the culture argument.
            return $"+{memory:P}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new[] { value };
        }

        #endregion
    }
}
