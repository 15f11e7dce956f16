/*
 * Overlay view model for the compact window. It has the same members as IOverlayViewModel, plus a
 * start position, and covers memory before and after, released amount, per-process lists, and the
 * commands that begin and finish the release.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ClearMem.Models;
using ClearMem.Models.Commands;
using ClearMem.Services;

namespace ClearMem.ViewModels
{
	public interface IMiniOverlayViewModel
	{
		/// <summary>
		/// The two start coordinates have setters, so the window's opening position can be set from
		/// outside.
		/// </summary>
		int StartPositionX { get; set; }
		int StartPositionY { get; set; }
		ICommand BeginReleaserCommand { get; }
		/// <summary>
		/// FinishCommand is asynchronous, unlike BeginReleaserCommand, so finishing can await work.
		/// </summary>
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
		Duration DelayTime { get; }
		string Version { get; }
	}
}
