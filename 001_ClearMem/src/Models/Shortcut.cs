using IWshRuntimeLibrary;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace ClearMem.Models
{
    /// <summary>
    /// Reads a .lnk or .url file when constructed. The setters are private, so a Shortcut never
    /// changes after it is built.
    /// </summary>
    public class Shortcut
    {
        // Create a regular expression to search with.
        private static readonly Regex rgxURL = new Regex(@"^(URL[0-9]*|IconFile|IconIndex)=(.*)$", RegexOptions.Multiline);

        private readonly string _path;
        private string _target;
        private string _arguments;
        private string _icon;
        private int _iconIndex;
        private readonly bool _isInternetShortcut;

        // Constructor for shortcuts (initialization from file).
        public Shortcut(string path)
        {
            _path = path;

            // If it contains .URL extension...
            string ext = System.IO.Path.GetExtension(path);

            // If it isn't null...
            if (ext != null && ext.Equals(".url", StringComparison.OrdinalIgnoreCase))
            {
                // Shorten scope of methods that are applicable to internet shortcuts.
                InitializeInternetShortcutFromFile(path);

                // Set this to true to notify anything that may want to know that this is an internet shortcut.
                _isInternetShortcut = true;
            }
            else// Otherwise...
            {
                // Shorten scope of methods that are applicable to process shortcuts.
                InitializeProcessShortcutFromFile(path);
            }
        }

        // Private constructor for creation.
        private Shortcut(string path, IWshShortcut shortcut)
        {
            // Only the target is taken from the saved shortcut. Arguments, Icon and IconIndex keep
            // their defaults of null, null and 0.
            _path = path;
            _target = shortcut.TargetPath;
        }

        public string Path => _path;

        public string Target { get => _target; private set => _target = value; }

        public string Arguments { get => _arguments; private set => _arguments = value; }

        public string Icon { get => _icon; private set => _icon = value; }

        public int IconIndex { get => _iconIndex; private set => _iconIndex = value; }

        public bool IsInternetShortcut => _isInternetShortcut;

        /// <summary>
        /// Only lines matching the pattern are considered: URL plus optional digits, IconFile or
        /// IconIndex, an equals sign, then a value. Section headers and other lines are skipped. If
        /// a name repeats, the last line wins.
        /// </summary>
        private void InitializeInternetShortcutFromFile(string path)
        {
            // Create a streamreader and set where it shall be reading from.
            using (TextReader tr = new StreamReader(path))
            {
                string line;

                // While the line being used all the time was not null aka there are more lines to be used...
                while ((line = tr.ReadLine()) != null)
                {
                    // Find matches within the regular expression containing the desired group/name and value.
                    Match mtch = rgxURL.Match(line);

                    // If this match was successful...
                    if (mtch.Success)
                    {
                        // The name being read determines which property of the shortcut gets the value.
                        switch (mtch.Groups[1].Value)
                        {
                            case "URL":
                                // Group 2 is everything after the first equals sign, so a URL
                                // containing further equals signs stays whole.
                                Target = mtch.Groups[2].Value;
                                break;
                            case "IconFile":
                                Icon = mtch.Groups[2].Value;
                                break;
                            case "IconIndex":
                                // A non-numeric index is ignored and IconIndex keeps its previous
                                // value.
                                if (int.TryParse(mtch.Groups[2].Value, out int index))
                                {
                                    IconIndex = index;
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the .lnk through the Windows Script Host COM object. A COMException leaves the
        /// properties not yet read at their defaults, and the constructor still completes.
        /// </summary>
        private void InitializeProcessShortcutFromFile(string path)
        {
            dynamic shell = new WshShell();

            try
            {
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(path);
                Target = shortcut.TargetPath;
                Arguments = shortcut.Arguments;
                Icon = shortcut.IconLocation;

                // Icon locations that start with a comma refer to the target itself, so the target path is prepended.
                if (Icon.StartsWith(",", StringComparison.Ordinal))
                {
                    // For example, target C:\Tools\app.exe and icon ",0" give
                    // "C:\Tools\app.exe,0".
                    Icon = Target + Icon;
                }
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// Overwrites any file at path, then re-reads it through the public constructor, so the
        /// result reflects what was parsed. The path needs a .url extension, otherwise it is read
        /// as a .lnk.
        /// </summary>
        public static Shortcut CreateUrl(string path, string uri, string icon)
        {
            // Openup a new streamwriter to write to a path.
            using (StreamWriter writer = new StreamWriter(path))
            {
                // Write our welcome to this internet shortcut, the contents inside it, then lastly the fun part; flush it to save.
                writer.WriteLine("[InternetShortcut]");
                // The invariant culture keeps the written lines independent of the user's locale.
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "URL={0}", uri));
                writer.WriteLine("IconIndex=0");
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "IconFile={0}", icon));

                writer.Flush();
            }

            // Only return once everything is complete so that the run-times and internals do not scream at us.
            return new Shortcut(path);
        }

        /// <summary>
        /// Builds and saves the shortcut through Windows Script Host. The returned object is filled
        /// from the in-memory shortcut, not re-read from disk.
        /// </summary>
        public static Shortcut Create(string path, string target)
        {
            dynamic shell = new WshShell();

            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(path);
            shortcut.TargetPath = target;

            // Saved before wrapping, so the file exists by the time the object is returned.
            shortcut.Save();

            return new Shortcut(path, shortcut);
        }

        /// <summary>
        /// Same as above, but also sets an icon location such as "file,index".
        /// </summary>
        public static Shortcut Create(string path, string target, string icon)
        {
            dynamic shell = new WshShell();

            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(path);

            shortcut.TargetPath = target;
            shortcut.IconLocation = icon;
            shortcut.Save();

            return new Shortcut(path, shortcut);
        }

        /// <summary>
        /// Same as above, but also sets command-line arguments for the target.
        /// </summary>
        public static Shortcut Create(string path, string target, string arguments, string icon)
        {
            dynamic shell = new WshShell();

            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(path);

            shortcut.TargetPath = target;
            shortcut.Arguments = arguments;
            shortcut.IconLocation = icon;
            shortcut.Save();

            return new Shortcut(path, shortcut);
        }
    }
}
