/*
 * Overlay view model for the full window: memory readings, released amount, completion and preview
 * flags, per-process lists, launch option, delay and version.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ClearMem.Models;
using ClearMem.Models.Commands;
using ClearMem.Services;

namespace ClearMem.ViewModels
{
	public interface IOverlayViewModel
	{
		ICommand BeginReleaserCommand { get; }
		IAsyncCommand FinishCommand { get; }
		long BeforeMemory { get; }
		long TotalSystemMemory { get; }
		long AfterMemory { get; }
		IMemoryService MemoryService { get; }
		long ReleasedMemory { get; }
		bool Completed { get; }
		bool PreviewReady { get; }
		ObservableCollection<ProcessStats> HighestSavings { get; }
		ObservableCollection<ProcessStats> BeforeProcesses { get; }
		ILaunchOption LaunchOption { get; set; }
		/// <summary>
		/// DelayTime is a WPF Duration, the type that animation timelines take.
		/// </summary>
		Duration DelayTime { get; }
		string Version { get; }
	}
}
