/*
 * Maps a bool to the opposite visibility for WPF bindings: true collapses the element and false
 * shows it. The reverse direction turns Collapsed into true and any other visibility into false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ClearMem.Models.Converters
{
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Throws on null or non-bool input instead of returning a default value.
        /// </summary>
        private static object Convert(object input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (!(input is bool value))
            {
                throw new ArgumentException($"Input is not of type {nameof(Boolean)} but of type {input.GetType().FullName}", nameof(input));
            }

            return value ? Visibility.Collapsed : Visibility.Visible;
        }

        private static object ConvertBack(object input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            if (!(input is Visibility value))
            {
                throw new ArgumentException($"Input is not of type {nameof(Visibility)} but of type {input.GetType().FullName}", nameof(input));
            }

            // Hidden also maps to false, so the round trip is lossy: Hidden becomes false, which
            // converts forward to Visible.
            return value == Visibility.Collapsed;
        }

        #region "IValueConverter members"

        /// <summary>
        /// targetType, parameter and culture are ignored; the work is done by the private
        /// single-argument overload.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Convert(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ConvertBack(value);
        }

        #endregion
    }
}
