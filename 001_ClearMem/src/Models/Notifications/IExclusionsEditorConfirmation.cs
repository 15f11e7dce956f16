using ClearMem.Models.Config;
using ClearMem.Services;
using Prism.Interactivity.InteractionRequest;
using System.Collections.ObjectModel;

namespace ClearMem.Models.Notifications
{
    /// <summary>
    /// Confirms the exclusions editor, carrying the edited exclusions and the API that gives
    /// their icons.
    /// </summary>
    public interface IExclusionsEditorConfirmation : IConfirmation
    {
        IWinAPIFacade WinAPIFacade { get; set; }

        ObservableCollection<Exclusion> Exclusions { get; set; }
    }
}
