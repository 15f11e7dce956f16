/*
 * Links the About page's "do not show by default" checkbox to the confirmation object passed in
 * through Notification. Assigning Notification sets the checkbox to the inverse of
 * ShowWindowByDefault. OKCommand writes the inverse back, marks the confirmation as confirmed and
 * calls FinishInteraction to end the interaction. Notification must be assigned before OKCommand
 * runs, because the command writes into it.
 */
using ClearMem.Models.Commands;
using ClearMem.Models.Notifications;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;

namespace ClearMem.ViewModels
{
	/// <summary>
	/// Used by the "About" options window
	/// </summary>
	public class OptionAboutPageViewModel : BindableBase, 
											IOptionAboutPageViewModel, 
											IInteractionRequestAware
	{
		/* ----------------------------
		 * Fields
		 * ----------------------------
		 */
		#region Fields

		IOptionsConfirmation _notification;
		bool _doNotShowWindowByDefault;
		Action _finishInteraction;

		#endregion


		/* ----------------------------
		 * Constructor
		 * ----------------------------
		 */
		#region Constructor
		public OptionAboutPageViewModel()
		{

		}
		#endregion


		/* ----------------------------
		 * Properties
		 * ----------------------------
		 */
		#region Properties

		public ICommand OKCommand
		{
			get
			{
				return new DelegateCommand(() =>
				{
					// Inverting again turns the checkbox back into the positive flag: a ticked box
					// stores false.
					_notification.ShowWindowByDefault = !DoNotShowWindowByDefault;
					_notification.Confirmed = true;
					FinishInteraction?.Invoke();
				});
			}
		}

		public bool DoNotShowWindowByDefault
		{
			get { return _doNotShowWindowByDefault; }
			set { SetProperty(ref _doNotShowWindowByDefault, value); }
		}

		public INotification Notification
		{
			get { return _notification; }
			set
			{
				// A notification that does not implement IOptionsConfirmation makes this cast
				// throw InvalidCastException.
				SetProperty(ref _notification, (IOptionsConfirmation)value);

				DoNotShowWindowByDefault = !_notification.ShowWindowByDefault;
			}
		}

		public Action FinishInteraction
		{
			get { return _finishInteraction; }
			set { _finishInteraction = value; }
		}
		#endregion
	}
}
