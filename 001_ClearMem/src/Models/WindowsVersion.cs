namespace ClearMem.Models
{
    /// <summary>
    /// The Windows releases that Utilities.GetCurrentWindowsVersion tells apart.
    /// </summary>
    public enum WindowsVersion
    {
        Unknown,
        Windows95,
        Windows98,
        Windows98SE,
        WindowsME,
        WindowsNT351,
        WindowsNT4,
        Windows2000,
        WindowsXP,
        Windows2003,
        WindowsVista,
        Windows7,
        Windows8,
        Windows81,
        Windows10,
    }
}
