/*
 * Prism confirmation that carries, besides the usual confirmed flag, a WinAPI facade and an
 * observable list of exclusions. Both stay null until assigned.
 */
using ClearMem.Models.Config;
using ClearMem.Services;
using Prism.Interactivity.InteractionRequest;
using System.Collections.ObjectModel;

namespace ClearMem.Models.Notifications
{
    public class ExclusionsEditorConfirmation : Confirmation, IExclusionsEditorConfirmation
    {
        private IWinAPIFacade _winAPIFacade = null;
        /// <summary>
        /// The setter stores the reference itself, so edits to the collection are seen by every
        /// other holder of it.
        /// </summary>
        private ObservableCollection<Exclusion> _exclusions = null;

        public ExclusionsEditorConfirmation()
        {
        }

        public IWinAPIFacade WinAPIFacade
        {
            get => _winAPIFacade;
            set => _winAPIFacade = value;
        }

        public ObservableCollection<Exclusion> Exclusions
        {
            get => _exclusions;
            set => _exclusions = value;
        }
    }
}
