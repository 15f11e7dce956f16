/*
 * Chooses tooltip text from whether the log file currently exists on disk, ignoring the bound
 * value entirely.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using ClearMem.Resources;

namespace ClearMem.Models.Converters
{
    internal class LogExistsTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Checked at each conversion, so the text changes only when the binding is
            // re-evaluated.
            if (File.Exists(Utilities.LogfilePath))
            {
                return TextResources.Launcher_Tooltip_OpenLogfile;
            }

            return TextResources.Launcher_LogFileMissing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
