/*
 * Settings window whose save button runs the view model's OK command and then closes.
 */
using ClearMem.ViewModels;
using MahApps.Metro.Controls;
using System.Windows;

namespace ClearMem.Views
{
    /// <summary>
    ///     Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : MetroWindow
    {
        public SettingsWindow(ISettingsViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }

        private void SaveClicked(object sender, RoutedEventArgs e)
        {
            // Other ISettingsViewModel implementations skip the OK command, but the window still
            // closes.
            if (DataContext is SettingsViewModel svm)
            {
                svm.OKCommand.Execute();
            }

            Close();
        }
    }
}
