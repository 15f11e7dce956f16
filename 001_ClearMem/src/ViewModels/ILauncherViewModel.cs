/*
 * State of the launcher window: position, RAM figures, version, run history, commands to launch,
 * open the config or log, and close, and chart data.
 */
using System.Collections.ObjectModel;
using LiveCharts.Geared;
using ClearMem.Models.Commands;
using ClearMem.Models.Config;

namespace ClearMem.ViewModels
{
	public interface ILauncherViewModel
	{
		int PositionX { get; set; }
		int PositionY { get; set; }
		long TotalRAM { get; }
		long CurrentRAM { get; }
		long AverageRAM { get; }
		string Version { get; }
		int RunCount { get; }
		ObservableCollection<Run> Runs { get; }
		ICommand LaunchCommand { get; }
		ICommand OpenConfigCommand { get; }
		ICommand OpenLogFileCommand { get; }
		ICommand ClosingCommand { get; }
		/// <summary>
		/// GearedValues is the LiveCharts.Geared series type, so these readings can be bound
		/// straight to a chart.
		/// </summary>
		GearedValues<long> Values { get; }

		void FinalizeInitialization();
	}
}
