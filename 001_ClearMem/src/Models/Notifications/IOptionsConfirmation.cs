using Prism.Interactivity.InteractionRequest;

namespace ClearMem.Models.Notifications
{
    /// <summary>
    /// Confirms the options page, carrying whether the window is shown at start.
    /// </summary>
    public interface IOptionsConfirmation : IConfirmation
    {
        bool ShowWindowByDefault { get; set; }
    }
}
