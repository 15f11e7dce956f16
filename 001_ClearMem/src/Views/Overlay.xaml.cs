using System;
using System.Windows;
using ClearMem.ViewModels;

namespace ClearMem.Views {
    public partial class Overlay : Window {

        private bool _runHandled;

        public Overlay(IOverlayViewModel ovm) {
            // Set before InitializeComponent so bindings created there see the view model from the
            // start.
            this.DataContext = ovm;
            InitializeComponent();
            Loaded += (sender, e) => VisualStateManager.GoToElementState(LayoutRoot, "startup", true);
        }

        private void StartupCompleted(object sender, EventArgs e) {
            // The DisplayStates group changes here; then the run state plays while the memory is
            // released.
            VisualStateManager.GoToElementState(LayoutRoot, "exit", true);
            VisualStateManager.GoToElementState(LayoutRoot, "run", true);
        }

        // Called when the Run animation is completed.
        private void RunCompleted(object sender, EventArgs e) {
            // The finalize sequence is started only once.
            if (_runHandled) return;
            _runHandled = true;

            // Start the finalize sequence.
            if (DataContext is OverlayViewModel ovm)
                ovm.FinalizeReleaserCommand.Execute(null);
            VisualStateManager.GoToElementState(LayoutRoot, "finalize", true);
        }

        // Called when the overlay has concluded all operations and is ready to close.
        private async void FinalizeCompleted(object sender, EventArgs e) {
            // Complete any additional logic for the Overlay window.
            if (DataContext is OverlayViewModel ovm)
                await ovm.FinishCommand.ExecuteAsync(null);

            // Closes only after FinishCommand's task completes; this throws unless the window was
            // opened with ShowDialog.
            DialogResult = true;
        }

    }
}
