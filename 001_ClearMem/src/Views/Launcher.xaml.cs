using System;
using System.Windows;
using ClearMem.Models.Events;
using ClearMem.ViewModels;
using MahApps.Metro.Controls;
using Prism.Events;

namespace ClearMem.Views
{
    /// <summary>
    ///     Interaction logic for Launcher.xaml: the main window.
    /// </summary>
    public partial class Launcher : MetroWindow
    {
        private readonly ILauncherViewModel _viewModel;

        public Launcher(ILauncherViewModel viewModel, IEventAggregator eventAggregator)
        {
            _viewModel = viewModel;
            DataContext = viewModel;

            InitializeComponent();

            // The view models publish the Options, Settings and log viewer windows; each opens
            // here as a dialog the launcher owns.
            eventAggregator.GetEvent<OpenDialogEvent>().Subscribe(ShowOwnedDialog);
        }

        /// <summary>
        /// Finishes the view model's start, then runs what a desktop shortcut made by
        /// Utilities.CreateClearmemShortcut asks for: -launch "target" "arguments",
        /// -ulaunch &lt;steam id&gt; or a program file's "path" cleans up, then starts that target.
        /// </summary>
        public void FinalizeInitialization()
        {
            _viewModel.FinalizeInitialization();

            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 2 && args[1] == "-launch")
            {
                _viewModel.LaunchCommand.Execute(args[2]);
            }
            else if (args.Length > 2 && args[1] == "-ulaunch")
            {
                _viewModel.LaunchCommand.Execute($"steam://rungameid/{args[2]}");
            }
            else if (args.Length > 1 && args[1] != "-launch" && args[1] != "-ulaunch")
            {
                _viewModel.LaunchCommand.Execute(args[1]);
            }
        }

        private void ShowOwnedDialog(Window window)
        {
            window.Owner = this;
            window.ShowDialog();
        }

        private void CleanUpButton_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is string[] paths)
            {
                foreach (string path in paths)
                {
                    Utilities.CreateClearmemShortcut(path);
                }
            }
        }
    }
}
