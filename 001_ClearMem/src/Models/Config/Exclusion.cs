/*
 * Identifies an excluded program by its executable path. Two exclusions are equal exactly when
 * their paths are equal as case-sensitive ordinal strings, so "C:\A.exe" and "c:\a.exe" differ.
 * The icon plays no part in equality or hashing.
 */
using System;
using System.IO;
using System.Windows.Media;

namespace ClearMem.Models.Config
{
    public class Exclusion : IEquatable<Exclusion>
    {
        private string executablePath;

        private ImageSource icon;

        public Exclusion(string path)
        {
            // Only the constructor rejects null; the setter accepts it later, so hashing and
            // ToString must tolerate a null path.
            ExecutablePath = path ?? throw new ArgumentNullException(nameof(path));
        }

        public string ExecutablePath { get => executablePath; set => executablePath = value; }

        public ImageSource Icon { get => icon; set => icon = value; }

        public override bool Equals(object obj)
        {
            return Equals(obj as Exclusion);
        }

        public bool Equals(Exclusion other)
        {
            return other != null &&
                   ExecutablePath == other.ExecutablePath;
        }

        public override int GetHashCode()
        {
            // The hash depends only on ExecutablePath, matching Equals; a null path hashes to the
            // constant alone.
            return 833166590 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(ExecutablePath);
        }

        public static bool operator ==(Exclusion exclusion1, Exclusion exclusion2)
        {
            // The default comparer handles null on either side before calling Equals, so comparing
            // with null does not throw.
            return System.Collections.Generic.EqualityComparer<Exclusion>.Default.Equals(exclusion1, exclusion2);
        }

        public static bool operator !=(Exclusion exclusion1, Exclusion exclusion2)
        {
            return !(exclusion1 == exclusion2);
        }

        public override string ToString()
        {
            // Shows just the file name, e.g. C:\Games\app.exe gives app.exe.
            return Path.GetFileName(ExecutablePath ?? string.Empty);
        }
    }
}
