/*
 * About page state: an OK command and the show-window-by-default choice.
 */
using ClearMem.Models.Commands;

namespace ClearMem.ViewModels
{
	public interface IOptionAboutPageViewModel
	{
		ICommand OKCommand { get; }
		bool DoNotShowWindowByDefault { get; set; }
	}
}
