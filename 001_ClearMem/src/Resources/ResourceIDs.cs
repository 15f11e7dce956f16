namespace ClearMem.Resources
{
    /// <summary>
    /// Identifiers shared by the config readers and writers.
    /// </summary>
    internal static class ResourceIDs
    {
        /// <summary>
        /// The version of the config format that is written now (root ConfigReboot).
        /// </summary>
        internal const string ConfigFileVersionCurrent = Features.Config.ConfigIo.FileVersion;
    }
}
