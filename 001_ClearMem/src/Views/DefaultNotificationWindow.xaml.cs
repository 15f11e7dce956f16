using System.Windows;
using MahApps.Metro.Controls;
using Prism.Interactivity.InteractionRequest;

namespace ClearMem.Views
{
    /// <summary>
    ///     Shows a notification's title and content, with a button that closes the window.
    /// </summary>
    public partial class DefaultNotificationWindow : MetroWindow
    {
        public DefaultNotificationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The notification shown; it is the window's DataContext.
        /// </summary>
        public INotification Notification
        {
            get => DataContext as INotification;
            set => DataContext = value;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
