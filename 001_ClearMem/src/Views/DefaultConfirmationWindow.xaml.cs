using System.Windows;
using MahApps.Metro.Controls;
using Prism.Interactivity.InteractionRequest;

namespace ClearMem.Views
{
    /// <summary>
    ///     Shows a confirmation's title and content. OK confirms it and closes the window; closing
    ///     the window otherwise leaves it unconfirmed.
    /// </summary>
    public partial class DefaultConfirmationWindow : MetroWindow
    {
        public DefaultConfirmationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The confirmation shown; it is the window's DataContext.
        /// </summary>
        public IConfirmation Confirmation
        {
            get => DataContext as IConfirmation;
            set => DataContext = value;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Confirmation.Confirmed = true;
            Close();
        }
    }
}
