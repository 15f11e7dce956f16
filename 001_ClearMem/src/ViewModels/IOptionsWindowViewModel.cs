/*
 * Commands for the options window: open the social page, open the manual, and show settings.
 */
using ClearMem.Models.Commands;

namespace ClearMem.ViewModels
{
	public interface IOptionsWindowViewModel
	{
		ICommand OpenTwitterCommand { get; }
		ICommand OpenManualCommand { get; }
        ICommand ShowSettingsCommand { get; }
	}
}
