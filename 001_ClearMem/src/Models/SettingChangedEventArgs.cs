using ClearMem.Resources;
using System;

namespace ClearMem.Models
{
    // A class that is responsible for containing event arguments for when a setting has changed.
    public class SettingChangedEventArgs : EventArgs
    {
        // These are variables that are types that should never change under any circumstance. They are read-only.
        private readonly string _section;
        private readonly string _name;
        private readonly string _oldValue;
        private readonly string _newValue;

        /// <summary>
        /// All four values are set only here and exposed read-only, so every handler of one change
        /// sees the same section, name, old and new value.
        /// </summary>
        public SettingChangedEventArgs(string section, string name, string oldValue, string newValue)
        {
            _section = section;
            _name = name;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        // Getters to retrieve the respective variables.
        public string Section => _section;

        public string Name => _name;

        public string OldValue => _oldValue;

        public string NewValue => _newValue;
    }
}
