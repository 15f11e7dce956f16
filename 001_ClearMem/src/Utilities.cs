/*
 * Holds shared helpers: byte-size formatting built on 1024-based constants, an administrator
 * check, enum attribute lookup and Windows version detection from Environment.OSVersion. It also
 * creates desktop shortcuts that either open ClearMem alone or make ClearMem launch another
 * program or a Steam game. One compiled regex both tests Steam links and extracts their numeric
 * ID. RunSync blocks the calling thread on an async delegate by running it on a private
 * synchronization context until the delegate finishes.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ClearMem
{
    public static class Utilities
    {
        /// <summary>
        /// Each unit is 1024 times the one before. As powers of two they stay exact in a double,
        /// and dividing by them in GetBytesReadable gives fractional results.
        /// </summary>
        public const double Kilobyte = 1024;
        public const double Megabyte = Kilobyte * Kilobyte;
        public const double Gigabyte = Kilobyte * Megabyte;
        public const double Terabyte = Kilobyte * Gigabyte;
        public const double Petabyte = Kilobyte * Terabyte;
        public const double Exabyte = Kilobyte * Petabyte;

        /// <summary>
        /// The results file the overlays write and the log viewer reads, relative to the current
        /// working directory.
        /// </summary>
        public const string LogfilePath = "ClearMem.txt";

        private static readonly Regex reSteamLinks = new Regex(@"^steam:\/\/(?:\w+\/)?(\d+)$", RegexOptions.Multiline);

        public static double ToRadians(double degrees)
        {
            // 180 degrees gives π, and 90 gives π/2.
            return (degrees / 180.0) * Math.PI;
        }

        public static string GetMegabytesReadable(Int64 i)
        {
            // Divides as a double and keeps at most one decimal: 3,145,728 gives 3 MB, and
            // 1,572,864 gives 1.5 MB.
            return $"{i / Megabyte:0.#} MB";
        }

        public static string GetBytesReadable(Int64 i)
        {
            string suffix;
            double readable;

            // Checks from the largest unit down, so the first threshold reached picks the suffix;
            // 1536 gives 1.5 KB. Values under 1024, negatives included, print as raw bytes with no
            // space, such as 512B.
            if (i >= Exabyte)
            {
                suffix = "EB";
                readable = i / Exabyte;
            }
            else if (i >= Petabyte)
            {
                suffix = "PB";
                readable = i / Petabyte;
            }
            else if (i >= Terabyte)
            {
                suffix = "TB";
                readable = i / Terabyte;
            }
            else if (i >= Gigabyte)
            {
                suffix = "GB";
                readable = i / Gigabyte;
            }
            else if (i >= Megabyte)
            {
                suffix = "MB";
                readable = i / Megabyte;
            }
            else if (i >= Kilobyte)
            {
                suffix = "KB";
                readable = i / Kilobyte;
            }
            else
            {
                return $"{i}B";
            }

            return $"{readable:0.#} {suffix}";
        }
        
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static T GetAttributeOfType<T>(this Enum enumVal)
            where T : Attribute
        {
            Type type = enumVal.GetType();
            // The member is looked up by the enum's name, so the value must be a single named
            // member; for an unnamed value the array is empty and memInfo[0] throws.
            MemberInfo[] memInfo = type.GetMember(enumVal.ToString());
            object[] attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            // Returns null when the member carries no attribute of type T.
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        internal static void CreateDesktopShortcut()
        {
            string clearMem = Assembly.GetExecutingAssembly().Location;
            string shortcutName = "ClearMem";
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string shortCutLinkFilePath = Path.Combine(desktopPath, $"{shortcutName}.lnk");
            // Uses icon index 0 of the running executable.
            string iconAddress = clearMem + ",0";

            // The shortcut targets this executable with empty arguments.
            Models.Shortcut.Create(shortCutLinkFilePath, clearMem, "", iconAddress);
        }

        public static void CreateClearmemShortcut(string path)
        {
            // Environment variables in the path are expanded before the shortcut is read.
            Models.Shortcut sc = new Models.Shortcut(Environment.ExpandEnvironmentVariables(path));

            string shortcutName = $"{Path.GetFileNameWithoutExtension(sc.Path)} with ClearMem";

            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string shortCutLinkFilePath = Path.Combine(desktopPath, $"{shortcutName}.lnk");
            string clearMem = Assembly.GetExecutingAssembly().Location;

            string targetAddress = string.Empty;
            string iconAddress;

            // With no target, the path itself is treated as the program. The unexpanded path
            // becomes both the icon source and the quoted argument.
            if (sc.Target == null)
            {
                iconAddress = path + ",0";
                targetAddress = $"\"{path}\"";
            }
            else
            {
                iconAddress = sc.Icon;
                if (sc.IsInternetShortcut)
                {
                    int steamID = GetSteamIDFromLink(sc.Target);
                    if (steamID != 0)
                    {
                        targetAddress = $"-ulaunch {steamID}";
                    }
                }
                else
                {
                    // Full paths are compared case-insensitively. A shortcut that already points
                    // at this executable is skipped, so no shortcut is made that launches ClearMem
                    // through itself.
                    if (String.Equals(Path.GetFullPath(clearMem), Path.GetFullPath(sc.Target), StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                    // The target and its arguments are each quoted, so values with spaces pass as
                    // single arguments.
                    targetAddress = $"-launch \"{sc.Target}\" \"{sc.Arguments}\"";
                }
            }

            Models.Shortcut.Create(shortCutLinkFilePath, clearMem, targetAddress, iconAddress);
        }

        public static bool IsSteamLink(string url)
        {
            return reSteamLinks.IsMatch(url);
        }

        public static int GetSteamIDFromLink(string url)
        {
            Match m = reSteamLinks.Match(url);
            if (!m.Success)
            {
                return 0;
            }

            int steamID;
            // Returns 0 both when nothing matches and when the digits overflow an int, so callers
            // treat 0 as meaning no ID.
            return int.TryParse(m.Groups[1].Value, out steamID) ? steamID : 0;
        }

        /// <summary>
        /// Allows calling async method in sync context while preventing deadlocks.
        /// </summary>
        /// <param name="task">The async method</param>
        public static void RunSync(Func<Task> task)
        {
            // The caller's context is saved here so it can be restored after the loop ends.
            var oldContext = SynchronizationContext.Current;
            var syncContext = new ExclusiveSynchronizationContext();
            // With a private context installed, the task's awaits resume on this thread's message
            // loop instead of on the caller's context, which this method is blocking.
            SynchronizationContext.SetSynchronizationContext(syncContext);
            syncContext.Post(async _ =>
            {
                try
                {
                    await task();
                }
                catch (Exception e)
                {
                    // Besides being rethrown, the exception is kept on the context.
                    syncContext.InnerException = e;
                    throw;
                }
                finally
                {
                    // EndMessageLoop runs in finally, so the loop ends whether the task succeeds or
                    // throws.
                    syncContext.EndMessageLoop();
                }
            }, null);
            // Blocks this thread, running posted work until EndMessageLoop is called.
            syncContext.BeginMessageLoop();

            // Runs only after the loop has ended, so the task has finished before the caller's
            // context is back.
            SynchronizationContext.SetSynchronizationContext(oldContext);
        }

        /// <summary>
        /// Allows calling async method in sync context while preventing deadlocks.
        /// </summary>
        /// <typeparam name="T">The Return type of the async method</typeparam>
        /// <param name="task">The async method</param>
        public static T RunSync<T>(Func<Task<T>> task)
        {
            var oldContext = SynchronizationContext.Current;
            var syncContext = new ExclusiveSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(syncContext);
            // The posted delegate captures ret and sets it before EndMessageLoop runs in finally,
            // so ret holds the result when the loop returns. It stays default(T) if the task
            // threw.
            T ret = default(T);
            syncContext.Post(async _ =>
            {
                try
                {
                    ret = await task();
                }
                catch (Exception e)
                {
                    syncContext.InnerException = e;
                    throw;
                }
                finally
                {
                    syncContext.EndMessageLoop();
                }
            }, null);
            syncContext.BeginMessageLoop();

            SynchronizationContext.SetSynchronizationContext(oldContext);
            return ret;
        }

        public static Models.WindowsVersion GetCurrentWindowsVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            // Win32NT covers NT-based systems and Win32Windows the 95/98/ME family; any other
            // platform is Unknown.
            switch (os.Platform)
            {
                case PlatformID.Win32NT:
                    return GetNewWindowsVersion(os);
                case PlatformID.Win32Windows:
                    return GetOldWindowsVersion(os);
                default:
                    return Models.WindowsVersion.Unknown;
            }
        }

        private static Models.WindowsVersion GetNewWindowsVersion(OperatingSystem os)
        {
            // Majors 5 and 6 also need the minor number: 6.1 is Windows 7 and 6.3 is Windows 8.1.
            // An unlisted minor breaks out to Unknown, and so does an unlisted major.
            switch (os.Version.Major)
            {
                case 3:
                    return Models.WindowsVersion.WindowsNT351;
                case 4:
                    return Models.WindowsVersion.WindowsNT4;
                case 5:
                    switch (os.Version.Minor)
                    {
                        case 0:
                            return Models.WindowsVersion.Windows2000;
                        case 1:
                            return Models.WindowsVersion.WindowsXP;
                        case 2:
                            return Models.WindowsVersion.Windows2003;
                    }
                    break;
                case 6:
                    switch (os.Version.Minor)
                    {
                        case 0:
                            return Models.WindowsVersion.WindowsVista;
                        case 1:
                            return Models.WindowsVersion.Windows7;
                        case 2:
                            return Models.WindowsVersion.Windows8;
                        case 3:
                            return Models.WindowsVersion.Windows81;
                    }
                    break;
                case 10:
                    return Models.WindowsVersion.Windows10;
            }
            return Models.WindowsVersion.Unknown;
        }

        private static Models.WindowsVersion GetOldWindowsVersion(OperatingSystem os)
        {
            // The 9x family is told apart by minor version: 0 is Windows 95, 10 is Windows 98, and
            // 90 is ME.
            switch (os.Version.Minor)
            {
                case 0:
                    return Models.WindowsVersion.Windows95;
                case 10:
                    string revision = os.Version.Revision.ToString();
                    // Within minor 10, only revision 2222 selects Windows98SE; any other revision
                    // gives Windows98.
                    if (revision == "2222")
                    {
                        return Models.WindowsVersion.Windows98SE;
                    }
                    else
                    {
                        return Models.WindowsVersion.Windows98;
                    }
                case 90:
                    return Models.WindowsVersion.WindowsME;
            }
            return Models.WindowsVersion.Unknown;
        }
    }
}
