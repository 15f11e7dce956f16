// Stand-in for Prism's interaction requests and PopupWindowAction (Prism.Wpf is not served by
// NuGet): the notification types and the trigger action that shows a window for a notification.
using System;
using System.Windows;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;

namespace Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }

    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }

    public class Confirmation : IConfirmation
    {
        public string Title { get; set; }

        public object Content { get; set; }

        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// Implemented by the view model of a popup's content, which receives the notification and a
    /// way to close the popup.
    /// </summary>
    public interface IInteractionRequestAware
    {
        INotification Notification { get; set; }

        Action FinishInteraction { get; set; }
    }
}

namespace Prism.Interactivity
{
    /// <summary>
    /// Invoked with a notification, shows the window that GetWindow returns.
    /// </summary>
    public class PopupWindowAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty WindowContentProperty =
            DependencyProperty.Register("WindowContent", typeof(FrameworkElement), typeof(PopupWindowAction));

        public static readonly DependencyProperty CenterOverAssociatedObjectProperty =
            DependencyProperty.Register("CenterOverAssociatedObject", typeof(bool), typeof(PopupWindowAction));

        public FrameworkElement WindowContent
        {
            get => (FrameworkElement)GetValue(WindowContentProperty);
            set => SetValue(WindowContentProperty, value);
        }

        public bool CenterOverAssociatedObject
        {
            get => (bool)GetValue(CenterOverAssociatedObjectProperty);
            set => SetValue(CenterOverAssociatedObjectProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            if (parameter is INotification notification)
            {
                GetWindow(notification).Show();
            }
        }

        /// <summary>
        /// Builds a plain window over the notification that holds WindowContent.
        /// </summary>
        protected virtual Window GetWindow(INotification notification)
        {
            var window = new Window
            {
                Title = notification.Title,
                DataContext = notification,
                Owner = Window.GetWindow(AssociatedObject),
            };
            PrepareContentForWindow(notification, window);
            return window;
        }

        /// <summary>
        /// Puts WindowContent into the window; a content whose view model is
        /// IInteractionRequestAware gets the notification and closes the window when it finishes.
        /// </summary>
        protected virtual void PrepareContentForWindow(INotification notification, Window wrapperWindow)
        {
            if (WindowContent == null)
            {
                return;
            }

            wrapperWindow.Content = WindowContent;
            if (WindowContent.DataContext is IInteractionRequestAware aware)
            {
                aware.Notification = notification;
                aware.FinishInteraction = wrapperWindow.Close;
            }
        }
    }
}
