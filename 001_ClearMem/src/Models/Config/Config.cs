/*
 * Holds the persisted settings: a format version string, an observable list of excluded programs
 * and a history of past runs.
 */
using System.Collections.ObjectModel;

namespace ClearMem.Models.Config
{
    public class Config : IConfig
    {
        private string fileVersion;

        /// <summary>
        /// Collections start non-null, so a new Config is usable before any file is read.
        /// </summary>
        private ObservableCollection<Exclusion> exclusions = new ObservableCollection<Exclusion>();

        private History history = new History();

        #region "IConfig members"

        public string FileVersion { get => fileVersion; set => fileVersion = value; }

        public ObservableCollection<Exclusion> Exclusions { get => exclusions; set => exclusions = value; }

        public History History { get => history; set => history = value; }

        #endregion
    }
}
