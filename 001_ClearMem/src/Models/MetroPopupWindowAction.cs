namespace ClearMem.Models
{
    using System.Windows;
    using MahApps.Metro.Controls;
    using Prism.Interactivity;
    using Prism.Interactivity.InteractionRequest;
    using Views;

    /// <summary>
    /// Provides a trigger action that opens an <see cref="MahApps.Metro.Controls.MetroWindow"/> to hosting any chosen content.
    /// </summary>
    public class MetroPopupWindowAction : PopupWindowAction
    {
        /// <summary>
        /// Gets the <see cref="Window"/> instance that should be displayed.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <returns>The window instance.</returns>
        protected override Window GetWindow(INotification notification)
        {
            // Without custom content, the window type follows the notification type.
            if (this.WindowContent == null)
            {
                return CreateDefaultWindow(notification);
            }

            // Owner is the window containing the associated element. This lets CenterOwner below
            // work and keeps the popup tied to that window.
            MetroWindow window = new DefaultNotificationWindow
                                    {
                                        DataContext = notification,
                                        Title = notification.Title,
                                        SizeToContent = SizeToContent.WidthAndHeight,
                                        Owner = Window.GetWindow(this.AssociatedObject),
                                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                    };

            if (this.CenterOverAssociatedObject)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // Called after the window is fully configured, so the content is placed into a window
            // that already has its owner and startup position.
            this.PrepareContentForWindow(notification, window);

            return window;
        }

        /// <summary>
        /// Creates the default window.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <returns>The window to use as a container.</returns>
        protected static MetroWindow CreateDefaultWindow(INotification notification)
        {
            // IConfirmation is tested first because a confirmation is also an INotification and
            // would otherwise get the plain notification window.
            if (notification is IConfirmation)
            {
                return new DefaultConfirmationWindow() { Confirmation = (IConfirmation)notification };
            }

            return new DefaultNotificationWindow() { Notification = notification };
        }
    }
}
