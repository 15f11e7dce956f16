/*
 * Keeps the list of past runs and rejects any run whose icon file is missing, or whose executable
 * is missing when its path is not a Steam link. Add checks each new run, and the loading
 * constructor filters the runs it is given.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ClearMem.Models.Config
{
    public class History
    {
        internal History()
        {
        }

        internal History(IEnumerable<Run> runs)
        {
            Runs = new System.Collections.ObjectModel.ObservableCollection<Run>(runs);
            Cleanup();
        }

        public System.Collections.ObjectModel.ObservableCollection<Run> Runs { get; } = new System.Collections.ObjectModel.ObservableCollection<Run>();

        public void Add(Run run)
        {
            if (!Valid(run))
            {
                return;
            }

            Runs.Add(run);
        }

        private void Cleanup()
        {
            // Iterates over a copy because removing from the collection being enumerated would
            // throw.
            var backup = Runs.ToList();
            foreach (Run run in backup)
            {
                if (!Valid(run))
                {
                    Runs.Remove(run);
                }
            }
        }

        /// <summary>
        /// File.Exists returns false for null, so a run with no Icon is always rejected.
        /// </summary>
        private bool Valid(Run run)
        {
            // If the icon does not exist
            // or is not steam
            // and its executable doesn't exist
            if (!File.Exists(run.Icon) ||
                (!Utilities.IsSteamLink(run.Path) && !File.Exists(run.Path)))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
