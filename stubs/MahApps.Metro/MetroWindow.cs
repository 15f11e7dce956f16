// Stand-in for MahApps.Metro, which NuGet does not serve here: only the MetroWindow type that
// the programs' windows derive from, as a plain WPF window with no theme of its own.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
