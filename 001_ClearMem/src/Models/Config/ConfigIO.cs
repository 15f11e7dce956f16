using System.Windows;
using ClearMem.Resources;

namespace ClearMem.Models.Config {
    internal static class ConfigIO {
        /// <summary>
        /// An unknown version, including null, returns null instead of throwing, so callers must
        /// check the result.
        /// </summary>
        internal static IConfigReader Reader(string fileVersion) {
            switch (fileVersion) {
                case "1.0.0.24": return new ConfigIO_1_0_0_24();
                case ResourceIDs.Json_ConfigFileVersionCurrent: return new ConfigIO_1_0_0_26();
                default: return null;
            }
        }

        internal static IConfigWriter Writer(string fileVersion) {
            switch (fileVersion) {
                case "1.0.0.24": return new ConfigIO_1_0_0_24();
                case ResourceIDs.Json_ConfigFileVersionCurrent: return new ConfigIO_1_0_0_26();
                default: return null;
            }
        }

        /// <summary>
        /// Saving always uses the current file version format, whatever version was read.
        /// </summary>
        internal static IConfigWriter Writer() {
            return Writer(ResourceIDs.Json_ConfigFileVersionCurrent);
        }
    }
}
