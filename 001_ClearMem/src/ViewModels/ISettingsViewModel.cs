/*
 * Settings dialog state: window preferences, the editable exclusion list with its current item,
 * and the browse, add, remove and OK commands.
 */
using ClearMem.Models.Commands;
using ClearMem.Models.Config;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ClearMem.ViewModels
{
	public interface ISettingsViewModel : INotifyPropertyChanged
	{
		bool UseMiniWindow { get; set; }
		bool ShowWindowByDefault { get; set; }
		/// <summary>
		/// Exclusions has a setter, so the whole collection can be replaced, not only edited in
		/// place.
		/// </summary>
		ObservableCollection<Exclusion> Exclusions { get; set; }
		ICommand OKCommand { get; }
		ICommand BrowseCommand { get; }
		ICommand AddCommand { get; }
		ICommand RemoveCommand { get; }
		Exclusion CurrentExclusion { get; set; }
	}
}
