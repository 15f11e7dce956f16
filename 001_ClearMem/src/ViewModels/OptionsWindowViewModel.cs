/*
 * Backs the options window's buttons with commands that open a link, show a placeholder message or
 * request the settings dialog. Settings are not opened here. A SettingsWindow is resolved from the
 * Unity container and published on OpenDialogEvent, so whichever subscriber handles that event
 * shows it.
 */
using ClearMem.Models.Commands;
using ClearMem.Models.Events;
using ClearMem.Views;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Windows;
using Unity;

namespace ClearMem.ViewModels
{
	/// <summary>
	/// Main ViewModel for the options window
	/// </summary>
	public class OptionsWindowViewModel : BindableBase, IOptionsWindowViewModel
	{
		/* ----------------------------
		 * Fields
		 * ----------------------------
		*/
		#region Fields

		readonly IEventAggregator _eventAggregator;
		readonly IUnityContainer _container;

		#endregion


		/* ----------------------------
		 * Constructor
		 * ----------------------------
		 */
		#region Constructor

		public OptionsWindowViewModel(IEventAggregator eventAggregator, IUnityContainer container)
		{
			// Both dependencies are checked at construction, so the commands never run with a
			// missing aggregator or container.
			if (eventAggregator == null)
				throw new ArgumentNullException("eventAggregator");
			_eventAggregator = eventAggregator;

			if (container == null)
				throw new ArgumentNullException("container");
			_container = container;

		}
		#endregion


		/* ----------------------------
		 * Properties
		 * ----------------------------
		 */
		#region Properties

		public ICommand OpenTwitterCommand
		{
			get
			{
				return new DelegateCommand(() =>
				{
					// The shared link string is passed to Process.Start, which hands it to the
					// shell to open.
					Process.Start(SharedStrings.Strings.TwitterLink);
				});
			}
		}

		public ICommand OpenManualCommand
		{
			get
			{
				return new DelegateCommand(() =>
				{
					MessageBox.Show("Manual can't be opened for now :( Wait for next releases");
				});
			}
		}

		public ICommand ShowSettingsCommand
		{
			get
			{
				return new DelegateCommand(() =>
				{
					_eventAggregator
					.GetEvent<OpenDialogEvent>()
					.Publish(_container.Resolve<SettingsWindow>());
				});
			}

		}

		#endregion
	}
}
