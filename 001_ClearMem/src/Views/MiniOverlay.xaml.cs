/*
 * Shows a small overlay whose visual states move from Started to Finalized as completion events
 * arrive. The constructor binds the view model and takes its start coordinates, with -1 meaning
 * default placement. RunCompleted runs the view model's finalize command once and switches to the
 * Finalized state. FinalizeCompleted then awaits the finish command, if there is one, and ends the
 * dialog.
 */
using System;
using System.Windows;
using ClearMem.ViewModels;
using MahApps.Metro.Controls;

namespace ClearMem.Views
{
    /// <summary>
    ///     Interaction logic for MiniOverlay.xaml
    /// </summary>
    public partial class MiniOverlay : MetroWindow
    {
        /// <summary>
        /// Makes RunCompleted act at most once, even if its event fires again.
        /// </summary>
        private bool _finalizeStarted;

        public MiniOverlay(IMiniOverlayViewModel ovm)
        {
            DataContext = ovm;

            InitializeComponent();

            // Each axis is checked on its own, so one coordinate can be set manually while the
            // other keeps its default.
            if (ovm.StartPositionX != -1)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = ovm.StartPositionX;
            }

            if (ovm.StartPositionY != -1)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Top = ovm.StartPositionY;
            }
        }

        private void StartupCompleted(object sender, EventArgs e)
        {
            VisualStateManager.GoToElementState(MainGrid, "Started", true);
        }

        private void RunCompleted(object sender, EventArgs e)
        {
            if (_finalizeStarted)
            {
                return;
            }

            // The flag is set before the type check, so a DataContext that is not a
            // MiniOverlayViewModel blocks finalization for good.
            _finalizeStarted = true;
            if (!(DataContext is MiniOverlayViewModel viewModel))
            {
                return;
            }

            viewModel.FinalizeReleaserCommand.Execute();
            VisualStateManager.GoToElementState(MainGrid, "Finalized", true);
        }

        private async void FinalizeCompleted(object sender, EventArgs e)
        {
            if (DataContext != null)
            {
                if (DataContext is MiniOverlayViewModel viewModel &&
                    viewModel.FinishCommand != null)
                {
                    await viewModel.FinishCommand.ExecuteAsync();
                }
            }

            // This runs even without a view model or finish command, so the dialog always ends
            // with a true result.
            DialogResult = true;
        }
    }
}
