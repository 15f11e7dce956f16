using ClearMem.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace ClearMem.Services
{
    /// <summary>
    /// Settings kept in an INI-style file: "name=value" lines under "[section]" headers. Names
    /// before the first header, and names given without a section, live in the section "".
    /// </summary>
    public class Settings : ISettings
    {
        // The indexer's name, as bindings to an indexer listen for it.
        private const string IndexerName = "Item[]";

        private readonly string _file;
        private readonly List<IniValue> _values = new List<IniValue>();

        /// <summary>
        /// Reads <paramref name="file"/> when it exists; Save() writes back to it.
        /// </summary>
        public Settings(string file)
        {
            _file = file;
            if (File.Exists(file))
            {
                Utilities.RunSync(() => Load(file));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<SettingChangedEventArgs> SettingChanged;

        public string this[string name]
        {
            get => Get(name);
            set => Set(name, value);
        }

        public string this[string section, string name]
        {
            get => Get(section, name);
            set => Set(section, name, value);
        }

        public Task Load(string file)
        {
            using (Stream stream = File.OpenRead(file))
            {
                return Load(stream);
            }
        }

        public Task Load(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                return Read(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Replaces every setting with those in <paramref name="data"/>. Blank lines, lines
        /// starting with ';' or '#' and lines without '=' are skipped; a repeated name keeps its
        /// last value.
        /// </summary>
        public Task Read(string data)
        {
            _values.Clear();
            string section = string.Empty;
            foreach (string rawLine in data.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                int equals = line.IndexOf('=');
                if (line.StartsWith(";", StringComparison.Ordinal) || line.StartsWith("#", StringComparison.Ordinal) || equals <= 0)
                {
                    continue;
                }

                Store(new IniValue(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes back to the file the settings were built with.
        /// </summary>
        public Task Save()
        {
            return Save(_file);
        }

        public Task Save(string file)
        {
            using (Stream stream = File.Create(file))
            {
                return Save(stream);
            }
        }

        /// <summary>
        /// Writes the section "" first, without a header, then each other section in the order it
        /// was first set. The stream stays open.
        /// </summary>
        public Task Save(Stream stream)
        {
            var text = new StringBuilder();
            var sections = new List<string> { string.Empty };
            foreach (IniValue value in _values)
            {
                if (!sections.Contains(value.Section))
                {
                    sections.Add(value.Section);
                }
            }

            foreach (string section in sections)
            {
                if (section.Length > 0)
                {
                    text.AppendLine($"[{section}]");
                }

                foreach (IniValue value in _values)
                {
                    if (value.Section == section)
                    {
                        text.AppendLine($"{value.Name}={value.Value}");
                    }
                }
            }

            using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
            {
                writer.Write(text.ToString());
            }

            return Task.CompletedTask;
        }

        public string Get(string name)
        {
            return Get(string.Empty, name);
        }

        public string Get(string section, string name, string defaultValue = "")
        {
            int index = IndexOf(section, name);
            return index < 0 ? defaultValue : _values[index].Value;
        }

        public void Set(string name, string value)
        {
            Set(string.Empty, name, value);
        }

        /// <summary>
        /// Stores the value; when it differs from the one stored, raises SettingChanged with the old
        /// value (null when there was none) and PropertyChanged for the indexer.
        /// </summary>
        public void Set(string section, string name, string value)
        {
            int index = IndexOf(section, name);
            string oldValue = index < 0 ? null : _values[index].Value;
            if (index >= 0 && oldValue == value)
            {
                return;
            }

            Store(new IniValue(section, name, value));
            SettingChanged?.Invoke(this, new SettingChangedEventArgs(section, name, oldValue, value));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(IndexerName));
        }

        private void Store(IniValue value)
        {
            int index = IndexOf(value.Section, value.Name);
            if (index < 0)
            {
                _values.Add(value);
            }
            else
            {
                _values[index] = value;
            }
        }

        private int IndexOf(string section, string name)
        {
            return _values.FindIndex(value => value.Section == section && value.Name == name);
        }
    }
}
