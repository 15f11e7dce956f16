/*
 * Previews per-process memory use, releases memory in the background, then reports before and
 * after totals and the processes that saved the most. BeginPreviewProcesses gathers stats on a
 * thread-pool thread and fills the preview list through the context. BeginReleaser starts the
 * release asynchronously, and FinalizeReleaser depends on it having run first, since it ends that
 * call, reads used system memory and fills the savings list. Finish exports results and then runs
 * an optional launch option. Memory totals live in fields written with Interlocked.Exchange and
 * exposed as read-only properties whose change notifications the commands raise by hand.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

using Prism.Mvvm;

using Unity;

using ClearMem.Models;
using ClearMem.Models.Commands;
using ClearMem.Services;
using ClearMem.Properties;
using Settings = ClearMem.Properties.Settings;

namespace ClearMem.ViewModels {
    public class OverlayViewModel : BindableBase, IOverlayViewModel {

        #region Constants
        /// <summary>
        /// File name handed to the results printer's Export in FinishCommand.
        /// </summary>
        const string FILE_RESULTS = "ClearMem.txt";
        #endregion

        #region Variables
        readonly long totalSystemMemory;

        readonly IMemoryService memoryService;

        readonly Duration delayTime;
        readonly string applicationVersion;

        ILaunchOption launchOption;
        readonly IUnityContainer container;

        readonly IContext context;
        readonly IWinAPIFacade winApi;

        long afterMemory;
        long beforeMemory;

        bool completed;
        bool previewReady;

        long releasedMemory;

        /// <summary>
        /// Set by BeginReleaserCommand and consumed by FinalizeReleaserCommand, which ends the same
        /// asynchronous call.
        /// </summary>
        IAsyncResult releaserAsyncResult;
        ReleaserMethodCaller releaserMethodCaller;
        PreviewProcessesMethodCaller previewProcessesMethodCaller;

        readonly ObservableCollection<ProcessStats> beforeProcesses = new ObservableCollection<ProcessStats>();
        readonly ObservableCollection<ProcessStats> highestSavings = new ObservableCollection<ProcessStats>();
        #endregion

        #region Constructor
        public OverlayViewModel(IMemoryService memoryService, IContext context, IWinAPIFacade winApi, IUnityContainer container) {

            if (memoryService is null) throw new ArgumentNullException(nameof(memoryService));
            this.memoryService = memoryService;

            if (context is null) throw new ArgumentNullException(nameof(context));
            this.context = context;

            this.container = container ?? throw new ArgumentNullException(nameof(container));

            if (winApi is null) throw new ArgumentNullException(nameof(winApi));
            this.winApi = winApi;

            // Get Values from Settings
            delayTime = Settings.Default.MemoryDelayTime;

            // Show Total System Memory
            totalSystemMemory = (long)this.winApi.GetPhysicallyInstalledSystemMemory();

            applicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Resets the injected memory service during construction, before any command reads its
            // before and after values or stats.
            MemoryService.Reset();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Being expression-bodied, each read of this property builds a new DelegateCommand.
        /// </summary>
        public ICommand BeginPreviewProcessesCommand =>
            new DelegateCommand(() => {

                previewProcessesMethodCaller = new PreviewProcessesMethodCaller(MemoryService.GetCurrentProcessStats);
                // The delegate's BeginInvoke runs GetCurrentProcessStats on a thread-pool thread,
                // so this callback is off the UI thread, and collection changes below are
                // marshalled through context.Invoke.
                _ = previewProcessesMethodCaller.BeginInvoke(ar => {

                    var stats = previewProcessesMethodCaller.EndInvoke(ar);

                    // MemoryBefore is copied only after the stats call has returned.
                    _ = Interlocked.Exchange(ref beforeMemory, MemoryService.MemoryBefore);
                    RaisePropertyChanged(nameof(BeforeMemory));

                    context.Invoke(() => {

                        // Merges processes sharing a name into one row by summing Before and After
                        // and taking icon, id and path from the first entry. For example, two
                        // entries named "app" with Before 100 and 50 become one row with Before
                        // 150. Rows are then sorted by Before, largest first.
                        var rows = from stat in stats
                                group stat by stat.Name into sameName
                                select new ProcessStats {
                                    Name = sameName.Key,
                                    Before = sameName.Sum(c => c.Before),
                                    After = sameName.Sum(c => c.After),
                                    Icon = sameName.First().Icon,
                                    Id = sameName.First().Id,
                                    Path = sameName.First().Path

                                } into row
                                orderby row.Before descending
                                select row;

                        // Only the 20 largest rows reach the preview list.
                        foreach (var item in rows.Take(20)) {
                            BeforeProcesses.Add(item);
                        }

                        PreviewReady = true;
                    });
                }, null);
            });

        public ICommand FinalizeReleaserCommand =>
            new DelegateCommand(() => {

                // EndInvoke blocks the calling thread until the release started by
                // BeginReleaserCommand has finished.
                releaserMethodCaller.EndInvoke(releaserAsyncResult);

                // Used memory is measured only after the release completes, so the after value
                // reflects its effect.
                MemoryService.MemoryAfter = (long)winApi.GetUsedSystemMemory();

                _ = Interlocked.Exchange(ref beforeMemory, MemoryService.MemoryBefore);
                _ = Interlocked.Exchange(ref afterMemory, MemoryService.MemoryAfter);

                RaisePropertyChanged(nameof(BeforeMemory));
                RaisePropertyChanged(nameof(AfterMemory));

                // The released amount is before minus after, e.g. 6000 - 4500 = 1500. It goes
                // negative if used memory grew.
                _ = Interlocked.Exchange(ref releasedMemory, BeforeMemory - AfterMemory);

                RaisePropertyChanged(nameof(ReleasedMemory));

                context.Invoke(() => {

                    var rows = from stat in MemoryService.Stats
                            group stat by stat.Name into sameName
                            select new ProcessStats {
                                Name = sameName.Key,
                                Before = sameName.Sum(c => c.Before),
                                After = sameName.Sum(c => c.After),
                                Icon = sameName.First().Icon,
                                Id = sameName.First().Id,
                                Path = sameName.First().Path

                            } into row
                            where row.Before - row.After > 0
                            orderby row.Before - row.After descending
                            select row;

                    foreach (var item in rows.Take(20)) {
                        this.highestSavings.Add(item);
                    }

                    Completed = true;
                });
            });

        public ICommand BeginReleaserCommand =>
            new DelegateCommand(() => {

                releaserMethodCaller = new ReleaserMethodCaller(MemoryService.ReleaseMemory);
                // No callback is passed, so completion is observed only when
                // FinalizeReleaserCommand calls EndInvoke.
                releaserAsyncResult = releaserMethodCaller.BeginInvoke(null, null);
            });

        public IAsyncCommand FinishCommand =>
            new AsyncDelegateCommand(async () => {

                // The printer is resolved from the container on each run, and the export is
                // awaited before any launch option executes.
                _ = await container.Resolve<IResultsPrinter>().Export(FILE_RESULTS);

                // With no launch option assigned, the command ends after the export.
                LaunchOption?.Execute();
            });
        #endregion

        #region Properties
        /// <summary>
        /// Read-only; the commands raise its change notification after updating the field.
        /// </summary>
        public long BeforeMemory => beforeMemory;

        public long TotalSystemMemory => totalSystemMemory;

        public long AfterMemory => afterMemory;

        public IMemoryService MemoryService => memoryService;

        public long ReleasedMemory => releasedMemory;

        /// <summary>
        /// Becomes true only inside FinalizeReleaserCommand's context callback, after the savings
        /// list is filled. SetProperty notifies only when the value changes.
        /// </summary>
        public bool Completed {
            get => completed;
            private set => _ = SetProperty(ref completed, value);
        }

        public bool PreviewReady {
            get => previewReady;
            private set => _ = SetProperty(ref previewReady, value);
        }

        public Duration DelayTime => delayTime;

        public ObservableCollection<ProcessStats> BeforeProcesses => beforeProcesses;

        public ObservableCollection<ProcessStats> HighestSavings => highestSavings;

        public string Version => applicationVersion;
        #endregion . Properties .

        #region . Public Properties .
        public ILaunchOption LaunchOption {
            get => launchOption;
            set => launchOption = value;
        }
        #endregion . Public Properties .
    }
}
