/*
 * Wraps System.Diagnostics process lookups in ProcessFacade objects so callers work through
 * IProcess rather than Process directly.
 */
using ClearMem.Models;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ClearMem.Services
{
    public class ProcessService : IProcessService
    {
        public ProcessService()
        {
        }

        public IProcess GetCurrentProcess()
        {
            return new ProcessFacade(Process.GetCurrentProcess());
        }

        public IEnumerable<IProcess> GetProcesses()
        {
            var processes = Process.GetProcesses();

            // The Select is deferred, so each enumeration wraps this one process snapshot in new
            // facades.
            return processes.Select(process => new ProcessFacade(process));
        }
    }
}
