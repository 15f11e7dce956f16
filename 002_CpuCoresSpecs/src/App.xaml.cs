using System.Windows;

namespace CpuCores.Specs
{
	/// <summary>
	///     Application class; App.xaml opens the main window at start.
	/// </summary>
	public partial class App : Application
	{
	}
}
