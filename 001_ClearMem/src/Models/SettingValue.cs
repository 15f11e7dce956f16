namespace ClearMem.Models
{
    /// <summary>
    /// The values a yes/no setting is stored as.
    /// </summary>
    public static class SettingValue
    {
        public const string Yes = "true";

        public const string No = "false";
    }
}
