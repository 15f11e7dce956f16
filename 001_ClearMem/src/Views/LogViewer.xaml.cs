using ClearMem.ViewModels;
using MahApps.Metro.Controls;

namespace ClearMem.Views
{
    /// <summary>
    ///     Interaction logic for LogViewer.xaml: shows the results file.
    /// </summary>
    public partial class LogViewer : MetroWindow
    {
        public LogViewer(LogViewerViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
