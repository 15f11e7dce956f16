using System.Collections.ObjectModel;

namespace ClearMem.Models.Config
{
    /// <summary>
    /// The contents of the config file: the format version it was read from, the processes
    /// excluded from clean-ups and the history of runs.
    /// </summary>
    public interface IConfig
    {
        string FileVersion { get; set; }

        ObservableCollection<Exclusion> Exclusions { get; set; }

        History History { get; set; }
    }
}
