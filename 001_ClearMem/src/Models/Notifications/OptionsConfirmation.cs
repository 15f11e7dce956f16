using Prism.Interactivity.InteractionRequest;

namespace ClearMem.Models.Notifications
{
    // A class for positive/negative actions that require user input.
    public class OptionsConfirmation : Confirmation, IOptionsConfirmation
    {
        private bool _showWindowByDefault;

        public OptionsConfirmation()
        {
        }

        /// <summary>
        /// Defaults to false. The Confirmed flag and title come from the Prism Confirmation base.
        /// </summary>
        public bool ShowWindowByDefault { get => _showWindowByDefault; set => _showWindowByDefault = value; }
    }
}
