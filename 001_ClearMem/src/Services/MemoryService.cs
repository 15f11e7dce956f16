using ClearMem.Models;
using ClearMem.Models.Config;
using ClearMem.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace ClearMem.Services
{
    /// <summary>
    /// Cleanup takes two calls. GetCurrentProcessStats takes the snapshot and unblocks
    /// ReleaseMemory, which trims, purges, waits and fills Stats.
    /// </summary>
    public class MemoryService : IMemoryService
    {
        private long _memoryAfter;
        private DateTime _startTime;
        private readonly IProcessService _processService;
        private readonly IWinAPIFacade _winApiService;
        private readonly IConfigService _configService;
        // The memory found available at the start of the operation.
        private long _memoryBefore;
        // The collection of processes modified during the last cleanup operation.
        private readonly ICollection<ProcessStats> _stats = new List<ProcessStats>();

        // Exception processes.
        private readonly string[] _bloated = { "mscorsvw", "taskhostw" };
        /// <summary>
        /// Names are compared case-insensitively against ProcessName, which has no ".exe"
        /// extension.
        /// </summary>
        private readonly List<string> _ignored = new List<string>
            {
                "audiodg",
                "csrss",
                "ctfmon",
                "dashost",
                "dwm",
                "explorer",
                "fontdrvhost",
                "lsass",
                "Memory Compression",
                "poqexec",
                "rundll32",
                "rdpclip",
                "RtkAudUService64",
                "SearchIndexer",
                "SearchProtocolHost",
                "sihost",
                "smss",
                "SponsorsHD",
                "svchost",
                "taskmgr",
                "RuntimeBroker",
                "WebExperienceHostStorm",
                "WebExperienceHostFabric",
                "wininit",
                "winlogon",
                "WINWORD",
                "WUDFHost",
                "x86launcher",
            };

        // Mutex to control access to memory stats operation.
        private readonly AutoResetEvent _statsMutex = new AutoResetEvent(false);

        ///
        /// Class constructor.
        ///
        public MemoryService(IWinAPIFacade winApiService, IProcessService processService, IConfigService configService)
        {
            if (winApiService == null)
            {
                throw new ArgumentNullException(nameof(winApiService));
            }

            _winApiService = winApiService;

            if (processService == null)
            {
                throw new ArgumentNullException(nameof(processService));
            }

            _processService = processService;

            _configService = configService ?? throw new ArgumentNullException(nameof(configService));

            // Reset leaves _statsMutex unset, so ReleaseMemory blocks until GetCurrentProcessStats
            // has run.
            Reset();
        }

        public long MemoryBefore => _memoryBefore;

        public long MemoryAfter
        {
            get => _memoryAfter;
            set => _memoryAfter = value;
        }

        public DateTime StartTime
        {
            get => _startTime;
            private set => _startTime = value;
        }

        public ICollection<ProcessStats> Stats => _stats;

        ///
        /// Gets a collection of executable file paths corresponding to the collection of currently
        /// executing processes.
        /// 
        public IEnumerable<ProcessStats> GetCurrentProcessStats()
        {
            var thisApp = _processService.GetCurrentProcess();
            var processes = _processService.GetProcesses().ToList();

            var stats = new List<ProcessStats>();

            var availableProcesses = processes.Where(candidate => !ReferenceEquals(candidate, thisApp) && !IsExcluded(candidate));

            foreach (var process in availableProcesses)
            {
                try
                {
                    var path = _winApiService.GetExecutablePath(process.Id);
                    stats.Add(new ProcessStats
                    {
                        Id = process.Id,
                        Name = process.ProcessName,
                        Before = process.WorkingSet64,
                        Path = path,
                        Icon = _winApiService.GetIcon(path, false),
                    });
                }
                catch
                {
                    // Skip process on any error. There are most definitely a few at minimum that will throw due to being owned by SYSTEM.
                    continue;
                }
            }

            // Used memory is sampled after the per-process snapshot. Interlocked keeps the 64-bit
            // write whole on 32-bit runtimes.
            Interlocked.Exchange(ref _memoryBefore, (long)_winApiService.GetUsedSystemMemory());

            // We can proceed.
            _statsMutex.Set();

            return stats;
        }

        ///
        /// Triggers a memory release and optimization sequence on all running processes.
        /// 
        public void ReleaseMemory()
        {
            // Being an AutoResetEvent, each Set lets one ReleaseMemory through, and a second call
            // blocks until the next snapshot.
            _statsMutex.WaitOne();

            var workingSetsBefore = new Dictionary<int, long>();
            var thisApp = _processService.GetCurrentProcess();
            var processes = _processService.GetProcesses().ToList();
            var paths = new Dictionary<int, string>();
            StartTime = DateTime.Now;

            var goodProcesses = processes.Where(candidate => !ReferenceEquals(candidate, thisApp) && !IsExcluded(candidate));

            // Empty working sets first.
            foreach (var process in goodProcesses)
            {
                // A failing path lookup or a duplicate Id throws before the working set is
                // recorded, so that process is left out of the report.
                try
                {
                    // Set path for later usage, and ensure we have valid permissions. We can't have
                    // a non-empty working set percentage if we can't get the path.
                    paths.Add(process.Id, _winApiService.GetExecutablePath(process.Id));

                    // Working set before.
                    workingSetsBefore.Add(process.Id, process.WorkingSet64);

                    // We have ownership over this process.
                    var processHandle = process.Handle;

                    // Empty working set.
                    if (!_winApiService.CanEmptyWorkingSet(processHandle))
                    {
                        // A process that cannot be emptied stays in workingSetsBefore and still
                        // appears in the report.
                        continue;
                    }

                    _winApiService.EmptyWorkingSet(processHandle);
                }
                catch
                {
                    // Skip process on any error. There are most definitely a few at minimum that
                    // will throw due to being owned by SYSTEM.
                    continue;
                }
            }

            // Flush modified list first.
            _winApiService.FlushModifiedList();

            // Purge standby list.
            _winApiService.PurgeStandbyList();

            // Set delay interval.
            Thread.Sleep(Math.Max((int)Properties.Settings.Default.MemoryDelayTime.TimeSpan.TotalMilliseconds - 5000, 0));

            // The wait above is the configured delay less 5000 ms, floored at zero: 8 s sleeps
            // 3000 ms and 4 s sleeps 0. Processes are then listed again so WorkingSet64 holds
            // post-purge values.
            processes = _processService.GetProcesses().ToList();
            // Working set after last process.
            var afterStats = new List<ProcessStats>();

            // Only processes recorded before trimming are reported. They are matched by Id and
            // visited in ascending Id order.
            foreach (var process in processes.Where(candidate =>
                !ReferenceEquals(candidate, thisApp) &&
                workingSetsBefore.ContainsKey(candidate.Id)).OrderBy(candidate => candidate.Id))
            {
                try
                {
                    // Working set before.
                    var before = workingSetsBefore[process.Id];

                    // Working set after.
                    var after = process.WorkingSet64;

                    // A null path is stored as an empty string, so Path is never null in the
                    // report.
                    var info = new ProcessStats
                    {
                        Id = process.Id,
                        Name = process.ProcessName,
                        Path = paths[process.Id] ?? String.Empty,
                    };

                    // Apply additional steps for selected processes.
                    if (_bloated.Contains(process.ProcessName, StringComparer.OrdinalIgnoreCase))
                    {
                        after = ApplyPercentModifier(before, after);
                        info.Bloaty = true;
                    }

                    info.Before = before;
                    info.After = after;

                    // Populate icon.
                    info.Icon = _winApiService.GetIcon(info.Path, false);

                    afterStats.Add(info);
                }
                catch
                {
                    // Skip process on any error. There are most definitely a few at minimum that will throw due to being owned by SYSTEM.
                    continue;
                }
            }

            // Results are appended rather than replaced, so Stats grows across runs until Reset
            // clears it. It is ordered by Saved, largest first.
            foreach (var stat in afterStats.OrderByDescending(candidate => candidate.Saved))
            {
                Stats.Add(stat);
            }
        }

        private bool IsExcluded(IProcess process)
        {
            // Ignored processes.
            if (_ignored.Any(name => string.Equals(name, process.ProcessName, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            // Configured exclusions.
            var exclusions = _configService.Config?.Exclusions ?? new System.Collections.ObjectModel.ObservableCollection<Exclusion>();

            // An exclusion matches when its file name without extension equals ProcessName,
            // ignoring case. A null Config or a null entry is tolerated.
            return exclusions.Any(exclusion => Path.GetFileNameWithoutExtension(exclusion?.ExecutablePath ?? "").Equals(process.ProcessName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The reported after value is (1.3 × after + 0.35 × before) / 2, truncated. For example,
        /// before 100 MB and after 20 MB give (26 + 35) / 2 = 30.5 MB.
        /// </summary>
        private static long ApplyPercentModifier(long before, long after)
        {
            return (long)((1.3 * after + 0.35 * before) / 2.0);
        }

        public void Reset()
        {
            Interlocked.Exchange(ref _memoryBefore, 0);
            MemoryAfter = 0;
            StartTime = DateTime.MinValue;
            Stats.Clear();
            // Unsetting the event makes the next ReleaseMemory wait for a fresh snapshot.
            _statsMutex.Reset();
        }
    }
}
