/*
 * Runs a two-phase memory cleanup for a small overlay window and exposes the figures for binding.
 * The preview command calls the memory service's process snapshot on a background delegate, then
 * fills BeforeProcesses on the UI context. The begin command starts the release in the background
 * and stores its delegate and async handle in fields. The finalize command reads those fields, so
 * it must come after begin; it then waits for the release, computes the released amount and fills
 * HighestSavings. The finish command exports a results file and then runs an optional launch
 * option, and the window start position is saved back to settings.
 */
namespace ClearMem.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using ClearMem.Models;
    using ClearMem.Models.Commands;
    using ClearMem.Properties;
    using Settings = ClearMem.Properties.Settings;
    using ClearMem.Services;
    using Prism.Mvvm;
    using Unity;

    public class MiniOverlayViewModel : BindableBase, IMiniOverlayViewModel
    {
        #region Constants

        /// <summary>
        /// File name handed to the resolved results printer when FinishCommand runs.
        /// </summary>
        private const string ResultPath = "ClearMem.txt";

        #endregion

        #region Fields

        /// <summary>
        /// Read once in the constructor from the platform facade and never updated afterwards.
        /// </summary>
        private readonly long _totalSystemMemory;

        private readonly IMemoryService _memoryService;

        /// <summary>
        /// Copied from application settings at construction, so later changes to that setting are
        /// not seen by this instance.
        /// </summary>
        private readonly Duration _delayTime;

        /// <summary>
        /// Appended to on the UI context by the preview callback; nothing in this class clears it.
        /// </summary>
        private readonly ObservableCollection<ProcessStats> _beforeProcesses = new ObservableCollection<ProcessStats>();

        /// <summary>
        /// Appended to on the UI context when the release is finalized; nothing in this class
        /// clears it.
        /// </summary>
        private readonly ObservableCollection<ProcessStats> _highestSavings = new ObservableCollection<ProcessStats>();

        private readonly string _version;
        
        private ILaunchOption _launchOption;

        private readonly IUnityContainer _container;

        private readonly ISettings _settings;

        private readonly IContext _context;

        private readonly IWinAPIFacade _winApi;

        /// <summary>
        /// The memory fields below are written with Interlocked.Exchange from background callbacks
        /// and read back through the matching properties.
        /// </summary>
        private long _afterMemory;

        private long _beforeMemory;

        private bool _completed;

        private bool _previewReady;

        private long _released;

        private int _startPositionX;

        private int _startPositionY;

        /// <summary>
        /// Set by BeginReleaserCommand and consumed by FinalizeReleaserCommand, which calls
        /// EndInvoke on it.
        /// </summary>
        private IAsyncResult _releaserAsyncResult;

        private ReleaserMethodCaller _releaserMethodCaller;

        /// <summary>
        /// Held in a field so the completion callback can call EndInvoke on the same delegate that
        /// started the work.
        /// </summary>
        private PreviewProcessesMethodCaller _previewProcessesMethodCaller;

        #endregion

        #region Constructor

        /// <summary>
        ///     MemoryService object initialisation.
        /// </summary>
        public MiniOverlayViewModel(IMemoryService memoryService, IContext context, IWinAPIFacade winApi, IUnityContainer container, ISettings settings)
        {
            // Each dependency is required; a missing one fails construction at once instead of at
            // the first command.
            _memoryService = memoryService ?? throw new ArgumentNullException(nameof(memoryService));
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _winApi = winApi ?? throw new ArgumentNullException(nameof(winApi));
            _delayTime = Settings.Default.MemoryDelayTime;
            // The facade's value is cast to long so it matches the other memory figures exposed
            // here.
            _totalSystemMemory = (long)_winApi.GetPhysicallyInstalledSystemMemory();
            _version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Clears the service's earlier figures before any command reads MemoryBefore,
            // MemoryAfter or Stats.
            MemoryService.Reset();
            // A malformed saved value makes int.Parse throw, and the catch keeps whatever was
            // assigned so far. For example, a valid X and a bad Y leave X parsed and Y at 0.
            // Assigning through the properties also writes the parsed value straight back to
            // settings.
            try
            {
                StartPositionX = int.Parse(settings.Get(string.Empty, "StartPositionX", "0"));
                StartPositionY = int.Parse(settings.Get(string.Empty, "StartPositionY", "0"));
            }
            catch
            {
                // Ignore
            }
        }

        #endregion

        #region Commands

        /// <summary>
        ///     Gets the command that begins the preview asynchronous operation.
        /// </summary>
        public ICommand BeginPreviewProcessesCommand => new DelegateCommand(
        () =>
        {
            // Each read of this property builds a new command. The delegate is stored before
            // BeginInvoke so the callback can end the same call.
            _previewProcessesMethodCaller = MemoryService.GetCurrentProcessStats;

            // Execute the GetCurrentProcessStats method asynchronously.
            _previewProcessesMethodCaller.BeginInvoke(
                asyncResult =>
                {
                    // This is the call back method.
                    IEnumerable<ProcessStats> processStats = _previewProcessesMethodCaller.EndInvoke(asyncResult);
                    // The callback runs on a background thread, so the before figure is stored
                    // atomically and the change is raised from here.
                    Interlocked.Exchange(ref _beforeMemory, MemoryService.MemoryBefore);
                    RaisePropertyChanged(nameof(BeforeMemory));
                    // Collection and flag changes go through the context so that bound views
                    // update on their own thread.
                    _context.Invoke(() =>
                                       {
                                           // Entries sharing a name are merged into one row. For
                                           // example, two entries with Before 100 and 50 become
                                           // one row with Before 150, taking Icon, Id and Path
                                           // from the first entry. Only the 20 largest merged rows
                                           // by Before are kept.
                                           foreach (ProcessStats stat in processStats
                                                                         .GroupBy(s => s.Name)
                                                                         .Select(g => new ProcessStats
                                                                                          {
                                                                                              Name = g.Key,
                                                                                              Before = g.Sum(s => s.Before),
                                                                                              After = g.Sum(s => s.After),
                                                                                              Icon = g.First().Icon,
                                                                                              Id = g.First().Id,
                                                                                              Path = g.First().Path
                                                                                          })
                                                                         .OrderByDescending(s => s.Before)
                                                                         .Take(20))
                                           {
                                               BeforeProcesses.Add(stat);
                                           }
                                           // Set only after all rows are added, so a view waiting
                                           // on this flag sees the full list.
                                           PreviewReady = true;
                                       });
                }, null);
        });

        /// <summary>
        /// EndInvoke blocks the calling thread until the release started by BeginReleaserCommand
        /// has finished.
        /// </summary>
        public ICommand FinalizeReleaserCommand => new DelegateCommand(() =>
                                                  {
                                                      _releaserMethodCaller.EndInvoke(_releaserAsyncResult);
                                                      // Used memory is read after the release completes,
                                                      // so the after figure reflects the cleanup.
                                                      MemoryService.MemoryAfter = (long)_winApi.GetUsedSystemMemory();
                                                      Interlocked.Exchange(ref _beforeMemory, MemoryService.MemoryBefore);
                                                      Interlocked.Exchange(ref _afterMemory, MemoryService.MemoryAfter);
                                                      RaisePropertyChanged(nameof(BeforeMemory));
                                                      RaisePropertyChanged(nameof(AfterMemory));
                                                      // Released equals before minus after. For example,
                                                      // 8000 before and 6500 after gives 1500. It goes
                                                      // negative if usage grew during the release.
                                                      Interlocked.Exchange(ref _released, BeforeMemory - AfterMemory);
                                                      RaisePropertyChanged(nameof(ReleasedMemory));
                                                      _context.Invoke(() =>
                                                                      {
                                                                          // Only groups whose summed usage dropped are kept,
                                                                          // ranked by the size of the drop. For example, a
                                                                          // group going from 200 to 50 ranks above one going
                                                                          // from 300 to 280.
                                                                          foreach (ProcessStats stat in MemoryService.Stats
                                                                                                                      .GroupBy(s => s.Name)
                                                                                                                      .Select(g => new ProcessStats
                                                                                                                                       {
                                                                                                                                           Name = g.Key,
                                                                                                                                           Before = g.Sum(s => s.Before),
                                                                                                                                           After = g.Sum(s => s.After),
                                                                                                                                           Icon = g.First().Icon,
                                                                                                                                           Id = g.First().Id,
                                                                                                                                           Path = g.First().Path
                                                                                                                                       })
                                                                                                                      .OrderByDescending(s => s.Before - s.After)
                                                                                                                      .Where(s => s.Before - s.After > 0)
                                                                                                                      .Take(20))
                                                                          {
                                                                              // Rows are added on the context thread, one per
                                                                              // surviving group, up to 20.
                                                                              HighestSavings.Add(stat);
                                                                          }

                                                                          // Raised last, after HighestSavings is populated.
                                                                          Completed = true;
                                                                      });
                                                  });

        /// <summary>
        ///     Gets the command that begins the releaser asynchronous operation.
        /// </summary>
        public ICommand BeginReleaserCommand => new DelegateCommand(() =>
                                               {
                                                   // Both fields are overwritten on every run, so
                                                   // FinalizeReleaserCommand always ends the most
                                                   // recent release.
                                                   _releaserMethodCaller = MemoryService.ReleaseMemory;
                                                   // No callback is passed, so completion is observed
                                                   // only when FinalizeReleaserCommand calls EndInvoke.
                                                   _releaserAsyncResult = _releaserMethodCaller.BeginInvoke(null, null);
                                               });

        /// <summary>
        ///     Gets the command that handles the request when the application is finished working with its windows.
        /// </summary>
        public IAsyncCommand FinishCommand => new AsyncDelegateCommand(
                                                  async () =>
                                                      {
                                                          // The launch option runs only after the export has
                                                          // been awaited; if the export throws, the launch
                                                          // option does not run.
                                                          await _container.Resolve<IResultsPrinter>().Export(ResultPath);

                                                          // The launch option is optional; when it is null the
                                                          // command ends after the export.
                                                          LaunchOption?.Execute();
                                                      });

        #endregion

        #region Properties

        /// <summary>
        /// Returns the value last stored by the preview or finalize code; it stays 0 until one of
        /// them runs.
        /// </summary>
        public long BeforeMemory => _beforeMemory;

        public long TotalSystemMemory => _totalSystemMemory;

        public long AfterMemory => _afterMemory;

        /// <summary>
        /// Shared with the commands, which read its before and after figures and its Stats.
        /// </summary>
        public IMemoryService MemoryService => _memoryService;

        /// <summary>
        ///     Gets a value, indicating how much memory was released after cleanup.
        /// </summary>
        public long ReleasedMemory => _released;

        /// <summary>
        /// The settings write happens on every assignment, even when SetProperty finds the value
        /// unchanged.
        /// </summary>
        public int StartPositionX
        {
            get => _startPositionX;
            set
            {
                SetProperty(ref _startPositionX, value);
                // The value is stored as text, matching the int.Parse used when the constructor
                // reads it back.
                _settings["StartPositionX"] = value.ToString();
            }
        }

        public int StartPositionY
        {
            get => _startPositionY;
            set
            {
                SetProperty(ref _startPositionY, value);
                // Same persistence as StartPositionX, under its own key.
                _settings["StartPositionY"] = value.ToString();
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the releaser operation has been completed.
        /// </summary>
        public bool Completed
        {
            get => _completed;
            // Only the finalize callback sets this; SetProperty raises a notification only when
            // the value changes.
            private set => SetProperty(ref _completed, value);
        }

        /// <summary>
        ///     Gets a value indicating whether the preview operaions has been completed.
        /// </summary>
        public bool PreviewReady
        {
            get => _previewReady;
            // Only the preview callback sets this, on the context thread.
            private set => SetProperty(ref _previewReady, value);
        }

        public Duration DelayTime => _delayTime;

        public ObservableCollection<ProcessStats> BeforeProcesses => _beforeProcesses;

        public ObservableCollection<ProcessStats> HighestSavings => _highestSavings;

        public string Version => _version;

        /// <summary>
        /// A plain property with no change notification; FinishCommand reads it once the export is
        /// done.
        /// </summary>
        public ILaunchOption LaunchOption { get => _launchOption; set => _launchOption = value; }

        #endregion
    }
}
