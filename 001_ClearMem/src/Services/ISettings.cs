/*
 * Settings store whose values are addressed by name alone or by section and name. It can be loaded
 * from a file, stream or string and saved to the same kinds of target. Changes are reported
 * through SettingChanged and PropertyChanged.
 */
using ClearMem.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace ClearMem.Services
{
	public interface ISettings : INotifyPropertyChanged
	{
		string this[string name] { get; set; }
		string this[string section, string name] { get; set; }

		event EventHandler<SettingChangedEventArgs> SettingChanged;

		Task Load(string file);
		Task Load(Stream stream);
		Task Read(string data);
		/// <summary>
		/// Writes back to the file the settings were built with.
		/// </summary>
		Task Save();
		Task Save(string file);
		Task Save(Stream stream);
		string Get(string name);
		/// <summary>
		/// This overload takes a fallback that is returned in place of a value.
		/// </summary>
		string Get(string section, string name, string defaultValue = "");
		void Set(string name, string value);
		void Set(string section, string name, string value);
	}
}
