namespace ClearMem.Models
{
    /// <summary>
    /// The names of the settings the Settings window writes and the launcher reads.
    /// </summary>
    public static class SettingKey
    {
        /// <summary>Whether the Options window opens at start.</summary>
        public const string ShowSplashByDefault = "showSplashByDefault";

        /// <summary>Whether clean-ups use the mini overlay window instead of the full overlay.</summary>
        public const string UseMiniWindow = "useWindowedMode";
    }
}
