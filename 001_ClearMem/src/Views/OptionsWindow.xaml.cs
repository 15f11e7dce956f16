/*
 * Shows options bound to an IOptionsWindowViewModel. A hyperlink click passes its URI to
 * Process.Start, and the button closes the window.
 */
using System.Windows;
using System.Windows.Navigation;
using ClearMem.ViewModels;
using MahApps.Metro.Controls;

namespace ClearMem.Views
{
    /// <summary>
    ///     Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : MetroWindow
    {
        public OptionsWindow(IOptionsWindowViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing adds no step of its own, so anything the view model needs must already be
            // applied.
            Close();
        }
    }
}
