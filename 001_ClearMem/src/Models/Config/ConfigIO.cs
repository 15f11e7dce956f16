using System.Windows;
using ClearMem.Resources;

namespace ClearMem.Models.Config {
    internal static class ConfigIO {
        /// <summary>
        /// An unknown version returns null instead of throwing, so callers must check the result.
        /// A null version, given for a file whose root is not a versioned Config element, is read
        /// as the current format.
        /// </summary>
        internal static IConfigReader Reader(string fileVersion) {
            switch (fileVersion) {
                case "1.0.0.24": return new Features.Config.XmlConfigReaderWriter();
                case null:
                case ResourceIDs.ConfigFileVersionCurrent: return new Features.Config.ConfigIo();
                default: return null;
            }
        }

        internal static IConfigWriter Writer(string fileVersion) {
            switch (fileVersion) {
                case "1.0.0.24": return new Features.Config.XmlConfigReaderWriter();
                case ResourceIDs.ConfigFileVersionCurrent: return new Features.Config.ConfigIo();
                default: return null;
            }
        }

        /// <summary>
        /// Saving always uses the current file version format, whatever version was read.
        /// </summary>
        internal static IConfigWriter Writer() {
            return Writer(ResourceIDs.ConfigFileVersionCurrent);
        }
    }
}
