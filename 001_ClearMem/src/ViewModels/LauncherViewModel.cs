/*
 * Backs the launcher window. It samples used system memory on two dispatcher timers, keeps a
 * rolling window of readings for an average, and keeps a capped series of readings for the chart.
 * A launch turns its parameter (a file, a shortcut or a Steam link) into a launch option, name,
 * executable and icon through ParseAppId. It then shows the full or mini overlay as a modal dialog
 * and takes back the before and after memory values. Each recorded launch goes to
 * RegisterAchievement, is stored and saved through the config service, and raises Runs so the
 * grouped history is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using ClearMem.Models;
using ClearMem.Models.Commands;
using ClearMem.Models.Config;
using ClearMem.Models.Events;
using ClearMem.Models.LaunchOptions;
using ClearMem.Models.Steam;
using ClearMem.Properties;
using ClearMem.Services;
using ClearMem.Views;
using Microsoft.CSharp;
using Prism.Events;
using Prism.Mvvm;
using Unity;
using Utilities = ClearMem.Utilities;
using Settings = ClearMem.Properties.Settings;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataFormats = System.Windows.DataFormats;
using FileDialog = System.Windows.Forms.FileDialog;
using MessageBox = System.Windows.Forms.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using Clipboard = System.Windows.Forms.Clipboard;
using System.Diagnostics;
using System.Windows.Controls;
using LiveCharts.Geared;
using LiveCharts;
using System.Windows.Threading;

namespace ClearMem.ViewModels
{
    /// <summary>
    /// Constructing it starts both memory timers on the current dispatcher, so it must be created
    /// on the UI thread that will run their ticks.
    /// </summary>
    public class LauncherViewModel : BindableBase, ILauncherViewModel
    {
        /// <summary>
        /// Holds the most recent memory readings for the average; RefreshRAM trims it to the number
        /// of refresh intervals that fit in the averaging time.
        /// </summary>
        private readonly Queue<long> averagingData = new Queue<long>();
        private readonly ISteamManager _steamManager;
        private readonly IWinAPIFacade winapi;
        private readonly IUnityContainer provider;
        private readonly IConfigService configService;
        private readonly ISettings settings;
        private readonly IEventAggregator eventAggregator;

        private long _currentRAM;
        private GearedValues<long> _values;
        private long _averageRAM;
        private int _runCount;
        private int _positionX;
        private int _positionY;
        /// <summary>
        /// Read once in the constructor from the API facade and never refreshed.
        /// </summary>
        private readonly long _totalRAM;
        private readonly string _version;

        public LauncherViewModel(IUnityContainer provider, IConfigService configService, IWinAPIFacade winapi, ISettings settings, IEventAggregator eventAggregator, ISteamManager steamManager)
        {
            _steamManager = steamManager ?? throw new ArgumentNullException(nameof(steamManager));
            this.winapi = winapi ?? throw new ArgumentNullException(nameof(winapi));
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.configService = configService ?? throw new ArgumentNullException(nameof(configService));
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            _totalRAM = (long)this.winapi.GetPhysicallyInstalledSystemMemory();

            // Stored runs keep only the icon path, so their images are rebuilt at start; runs
            // without an icon are skipped because GetIconSource throws on null.
            foreach (var run in Config.History.Runs.Where(x => x.Icon != null))
            {
                run.IconImage = GetIconSource(run.Icon);
            }
            // Order matters here: Values must exist before the first RefreshRAM adds to it, and
            // RefreshRAM must enqueue a reading before RefreshAverageRAM, since Average over an
            // empty queue throws.
            Values = (new GearedValues<long>()).WithQuality(Quality.High);
            SetTimer();
            SetAverageTimer();
            RefreshRAM();
            RefreshAverageRAM();

            try
            {
                // Both positions default to 49. A value that fails to parse leaves its position at
                // 0, and a failure on X skips Y as well. Each assignment goes through the setter,
                // so the parsed value is written back to settings.
                PositionX = int.Parse(settings.Get(string.Empty, "positionX", "49"));
                PositionY = int.Parse(settings.Get(string.Empty, "positionY", "49"));
            }
            catch
            {

                //ignored
            }
        }

        /// <summary>
        /// Display names keyed by executable file name and applied at the end of ParseAppId. Lookup
        /// uses the default case-sensitive comparer, so "soma_m.exe" maps to "SOMA" but
        /// "SOMA_M.exe" does not.
        /// </summary>
        private static readonly Dictionary<string, string> ExeProdOverrideDict = new Dictionary<string, string>
        {
            {"mirrorsedgecatalyst.exe", "Mirror's Edge: Catalyst"},
            {"soma_m.exe", "SOMA"}
        };
        /// <summary>
        /// The setter writes the value to settings on every assignment, even when SetProperty finds
        /// it unchanged.
        /// </summary>
        public int PositionX
        {
            get => _positionX;
            set
            {
                SetProperty(ref _positionX, value);
                settings["positionX"] = value.ToString();
            }
        }

        public int PositionY
        {
            get => _positionY;
            set
            {
                SetProperty(ref _positionY, value);
                settings["positionY"] = value.ToString();
            }
        }
        public long TotalRAM => _totalRAM;
        public long CurrentRAM
        {
            get => _currentRAM;
            set => SetProperty(ref _currentRAM, value);
        }
        public long AverageRAM
        {
            get => _averageRAM;
            set => SetProperty(ref _averageRAM, value);
        }

        public string Version => _version;

        public int RunCount
        {
            get => _runCount;
            set => SetProperty(ref _runCount, value);
        }

        private readonly int MAX_CHART_VALUES = 100;
        public ObservableCollection<Run> Runs
        {
            get
            {
                var runs = Config.History.Runs;
                // History is grouped by Path, so each target appears once with its newest Time,
                // newest first. Name, icon and memory values come from the first entry in the
                // group, which is the newest, as AddRun keeps runs newest first. A new collection
                // is built on every read, so raising Runs rebuilds the list.
                return new ObservableCollection<Run>(runs.GroupBy(x => x.Path).Select(g => new Run() {
                    Time = g.Max(x => x.Time),
                    Name = g.First().Name,
                    Path = g.First().Path,
                    Icon = g.First().Icon,
                    Before = g.First().Before,
                    After = g.First().After,
                    IconImage = GetIconSource(g.First().Icon)
                }).OrderByDescending(run => run.Time));
            }
        }

        public IConfig Config => configService.Config;

        /// <summary>
        /// Each read builds a new command object around the same handler.
        /// </summary>
        public ICommand LaunchCommand => new DelegateCommand<object>(LaunchCommandExec);
        public ICommand OpenConfigCommand => new DelegateCommand(OpenConfigCommandExec);
        public ICommand OpenLogFileCommand => new DelegateCommand(OpenLogFileCommandExec);
        public ICommand ClosingCommand => new AsyncDelegateCommand(OnClosing);

        /// <summary>
        /// Assigned once in the constructor; the setter raises no change notification, so replacing
        /// the series later would not reach bindings.
        /// </summary>
        public GearedValues<long> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        /// <summary>
        /// Meant to run after construction. When the splash setting, which defaults to yes, equals
        /// yes, it publishes a newly resolved OptionsWindow on OpenDialogEvent for a subscriber to
        /// show.
        /// </summary>
        public void FinalizeInitialization()
        {
            if (settings.Get(string.Empty, SettingKey.ShowSplashByDefault, SettingValue.Yes).Equals(SettingValue.Yes, StringComparison.Ordinal))
            {
                eventAggregator.GetEvent<OpenDialogEvent>().Publish(provider.Resolve<OptionsWindow>());
            }
        }

        /// <summary>
        /// Runs on each refresh tick. It takes one reading and appends it to both the averaging
        /// queue and the chart series.
        /// </summary>
        private void RefreshRAM()
        {
            CurrentRAM = (long)winapi.GetUsedSystemMemory();
            averagingData.Enqueue(CurrentRAM);
            // The window length in readings, floored: 60 s of averaging with a 2 s refresh keeps
            // 30 readings, and 10 s with 3 s keeps 3.
            var averagingNumber = (int)Math.Floor(Settings.Default.MemoryAveragingTime.TotalSeconds / Settings.Default.MemoryRefreshInterval.TotalSeconds);
            while (averagingData.Count > averagingNumber)
                averagingData.Dequeue();
            // The chart keeps at most MAX_CHART_VALUES (100) points. Removing the first value
            // drops the oldest reading, and Remove takes the first equal value, which is that same
            // one.
            while (Values.Count >= MAX_CHART_VALUES)
                Values.Remove(Values.DefaultIfEmpty(0).FirstOrDefault());
            // After the trim the count is below the cap, so each tick adds exactly one point.
            if (Values.Count < MAX_CHART_VALUES)
                Values.Add(CurrentRAM);
        }

        /// <summary>
        /// Floors the mean of the queued readings, so readings 100, 101 and 103 give a mean of
        /// 101.33, stored as 101. It runs on its own timer, so the average can lag behind the
        /// latest reading.
        /// </summary>
        private void RefreshAverageRAM()
        {
            AverageRAM = (long)Math.Floor(averagingData.Average());
        }

        /// <summary>
        /// Routes the command parameter: a string is a path or Steam link, and a Run relaunches
        /// from history. Anything else, null included, becomes an empty path, which opens the
        /// overlay with no launch option and records nothing.
        /// </summary>
        private void LaunchCommandExec(object obj)
        {
            switch (obj)
            {
                case string parameter:
                    LaunchCommandExec(parameter);
                    break;
                case Run o:
                    LaunchCommandExec(o);
                    break;
                default:
                    LaunchCommandExec(string.Empty);
                    break;
            }
        }

        /// <summary>
        /// Relaunches a history entry from its stored Path. Unlike the string overload, it records
        /// a run every time, even when the path no longer resolves and exe, name and icon come back
        /// empty.
        /// </summary>
        private void LaunchCommandExec(Run previous)
        {
            var launchOption = ParseAppId(previous.Path, out var exe, out var icon, out var name);
            // The UTC time is taken before the dialog opens, so the run is stamped with its start.
            var dt = DateTime.UtcNow;
            long before;
            long updated;
            // Only "true", stored when the Settings window's mini overlay box is ticked, selects
            // MiniOverlay. A missing setting or any other value uses the full Overlay.
            if (!settings.Get(string.Empty, SettingKey.UseMiniWindow, SettingValue.No).Equals(SettingValue.Yes, StringComparison.Ordinal))
            {
                (before, updated) = useOverlay(launchOption);
            }
            else
            {
                (before, updated) = useMiniOverlay(launchOption);
            }

            // A cancelled or unusable overlay gives (-1, -1), so the gain is 0 and no achievement
            // is added, though the run is still recorded with those values. Abs makes a rise count
            // the same as a fall. Before 8 GiB and after 5 GiB gives exactly 3 GiB, which fails
            // the strict Cleared3GB test and starts at Cleared2GB.
            var gain = Math.Abs(before - updated);
            RegisterAchievement(gain);
            var run = new Run() { Time = dt, Path = exe, Before = before, After = updated, Name = name, Icon = icon };
            run.IconImage = GetIconSource(run.Icon);
            configService.AddRun(run);
            // Saved at once, so the run is kept even if the app ends before OnClosing.
            configService.Save();
            // Raising Runs makes bindings read the getter again, which regroups the whole history.
            RaisePropertyChanged(nameof(Runs));
            RunCount++;
        }

        /// <summary>
        /// Used for dropped or typed paths. The overlay opens even for an empty path, but only a
        /// non-empty path is stored and counted.
        /// </summary>
        private void LaunchCommandExec(string path)
        {
            var launchOption = ParseAppId(path, out var exe, out var icon, out var name);
            var dt = DateTime.UtcNow;
            long before;
            long updated;
            if (!settings.Get(string.Empty, SettingKey.UseMiniWindow, SettingValue.No).Equals(SettingValue.Yes, StringComparison.Ordinal))
            {
                (before, updated) = useOverlay(launchOption);
            }
            else
            {
                (before, updated) = useMiniOverlay(launchOption);
            }
            var gain = Math.Abs(before - updated);
            RegisterAchievement(gain);
            if (!string.IsNullOrEmpty(path))
            {
                var run = new Run() { Time = dt, Path = exe, Before = before, After = updated, Name = name, Icon = icon };
                run.IconImage = GetIconSource(run.Icon);
                configService.AddRun(run);
                configService.Save();

                RaisePropertyChanged(nameof(Runs));
                RunCount++;
            }
        }

        /// <summary>
        /// Parses the line passed in, which can either be files (.exe, .lnk, .url (steam)), or a steam uri (whether .lnk, .url or steam: tag)
        /// </summary>
        private static ILaunchOption ParseAppId(string path, out string exe, out string icon, out string name)
        {
            ILaunchOption launchOption = null;
            name = "";
            icon = "";
            exe = "";
            // Every out value starts empty, so callers always get strings. A null path, or one
            // that is neither an existing file nor a Steam link, returns a null launch option.
            if (path != null)
            {
                if (File.Exists(path))
                {
                    var shortcut = new Shortcut(path);
                    // When Shortcut yields a Target, the file is treated as a shortcut to it;
                    // otherwise the file itself is launched and is also used as its own icon.
                    if (shortcut.Target != null)
                    {
                        // Internet shortcuts that point at a Steam link launch through Steam by ID
                        // and are named after the shortcut file, since there is no local
                        // executable to read a product name from.
                        if (shortcut.IsInternetShortcut && Utilities.IsSteamLink(shortcut.Target))
                        {
                            launchOption = new SteamLaunchOption(Utilities.GetSteamIDFromLink(shortcut.Target));
                            name = Path.GetFileNameWithoutExtension(path);
                        }
                        else
                        {
                            launchOption = new ExecutableLaunchOptions(shortcut.Target, string.Empty);
                            // The product name comes from the target's version resource; when it
                            // is blank, the shortcut's file name is used instead.
                            name = FileVersionInfo.GetVersionInfo(shortcut.Target).ProductName;
                            if (string.IsNullOrWhiteSpace(name))
                                name=Path.GetFileNameWithoutExtension(path);
                        }
                        exe = shortcut.Target;
                        icon = shortcut.Icon;
                    }
                    else
                    {
                        launchOption = new ExecutableLaunchOptions(path, string.Empty);
                        name = FileVersionInfo.GetVersionInfo(path).ProductName;
                        if (string.IsNullOrWhiteSpace(name))
                            name = Path.GetFileNameWithoutExtension(path);
                        exe = path;
                        icon = path;
                    }
                }
                else if (Utilities.IsSteamLink(path))
                {
                    // A bare Steam link keeps the link itself as exe and leaves name and icon
                    // empty.
                    launchOption = new SteamLaunchOption(Utilities.GetSteamIDFromLink(path));
                    exe = path;
                }
            }
            // Strips surrounding quotes, so a quoted "C:\Games\a.exe" becomes C:\Games\a.exe. The
            // pattern needs at least one non-quote character, so an empty icon fails to match and
            // stays empty.
            var match = Regex.Match(icon, "\"?([^\"]+)\"?");
            if (match.Success)
                icon = match.Groups[1].Value;
            // Expands environment variables such as %ProgramFiles% in the icon path.
            icon = Environment.ExpandEnvironmentVariables(icon);
            try
            {
                // GetFileName can throw on paths with invalid characters; any failure keeps the
                // name found above.
                var fileName = Path.GetFileName(exe);
                if (ExeProdOverrideDict.ContainsKey(fileName))
                    name = ExeProdOverrideDict[fileName];
            }
            catch
            {
                //ignored
            }
            return launchOption;
        }

        /// <summary>
        /// Shows the mini overlay modally with the launch option and reads back its memory values.
        /// If the DataContext is not the expected view model, it returns (-1, -1) without showing
        /// anything; any dialog result other than true also returns (-1, -1).
        /// </summary>
        private (long beforeValue, long afterValue) useMiniOverlay(ILaunchOption launchOption)
        {
            var miniOverlay = provider.Resolve<MiniOverlay>();
            if (!(miniOverlay.DataContext is IMiniOverlayViewModel vm))
                return (-1, -1);
            vm.LaunchOption = launchOption;
            var result = miniOverlay.ShowDialog();
            if (result ?? false)
                return (vm.BeforeMemory, vm.AfterMemory);
            return (-1, -1);
        }

        /// <summary>
        /// Same contract as useMiniOverlay, for the full overlay window.
        /// </summary>
        private (long beforeValue, long afterValue) useOverlay(ILaunchOption launchOption)
        {
            var overlay = provider.Resolve<Overlay>();
            if (!(overlay.DataContext is IOverlayViewModel vm))
                return (-1, -1);
            vm.LaunchOption = launchOption;
            var result = overlay.ShowDialog();
            if (result ?? false)
                return (vm.BeforeMemory, vm.AfterMemory);
            return (-1, -1);
        }

        /// <summary>
        /// Bound to window closing: closes the Steam manager, saves the config synchronously, then
        /// awaits the settings save.
        /// </summary>
        private async Task OnClosing()
        {
            _steamManager.Close();
            configService.Save();
            await settings.Save();
        }

        private void OpenConfigCommandExec()
        {
            // Publishes a newly resolved SettingsWindow on the dialog event; showing it is left to
            // the subscriber.
            eventAggregator.GetEvent<OpenDialogEvent>().Publish(provider.Resolve<SettingsWindow>());
        }

        private void OpenLogFileCommandExec()
        {
            // The results file the overlays write, relative to the current working directory. The
            // viewer opens only if the file exists.
            if (!File.Exists(Utilities.LogfilePath))
                return;
            eventAggregator.GetEvent<OpenDialogEvent>().Publish(provider.Resolve<LogViewer>());
        }

        /// <summary>
        /// Builds the image for a run. A path that is not an .exe is loaded as a bitmap through a
        /// Uri, so it must be absolute. An .exe path, matched case-insensitively, gets its embedded
        /// icon from the API facade.
        /// </summary>
        private ImageSource GetIconSource(string icon)
        {
            if (icon == null) throw new ArgumentNullException(nameof(icon));
            // An empty icon, as a bare Steam link has, gives no image.
            if (icon.Length == 0) return null;
            if (!Path.GetExtension(icon).Equals(".exe", StringComparison.OrdinalIgnoreCase))
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(icon));
            return winapi.GetIcon(icon);
        }

        /// <summary>
        /// Thresholds are in bytes with binary units. The checks are strict and not exclusive, so a
        /// 3.5 GiB gain adds every achievement from Cleared3GB down to Cleared50MB.
        /// </summary>
        private void RegisterAchievement(long savedSpace)
        {
            if (savedSpace > 8 * Utilities.Gigabyte)
                _steamManager.AddAchievement(Achievement.Cleared8GB);
            if (savedSpace > 7 * Utilities.Gigabyte)
                _steamManager.AddAchievement(Achievement.Cleared7GB);
            if (savedSpace > 6 * Utilities.Gigabyte)
                _steamManager.AddAchievement(Achievement.Cleared6GB);
            if (savedSpace > 5 * Utilities.Gigabyte)
                _steamManager.AddAchievement(Achievement.Cleared5GB);
            if (savedSpace > 4 * Utilities.Gigabyte)
                _steamManager.AddAchievement(Achievement.Cleared4GB);
            if (savedSpace > 3 * Utilities.Gigabyte)
                _steamManager.AddAchievement(Achievement.Cleared3GB);
            if (savedSpace > 2 * Utilities.Gigabyte)
                _steamManager.AddAchievement(Achievement.Cleared2GB);
            if (savedSpace > Utilities.Gigabyte)
                _steamManager.AddAchievement(Achievement.Cleared1GB);
            if (savedSpace > 500 * Utilities.Megabyte)
                _steamManager.AddAchievement(Achievement.Cleared500MB);
            if (savedSpace > 250 * Utilities.Megabyte)
                _steamManager.AddAchievement(Achievement.Cleared250MB);
            if (savedSpace > 100 * Utilities.Megabyte)
                _steamManager.AddAchievement(Achievement.Cleared100MB);
            if (savedSpace > 50 * Utilities.Megabyte)
                _steamManager.AddAchievement(Achievement.Cleared50MB);
        }


        private void SetTimer()
        {
            // The timer uses Background priority on the current dispatcher. It is not stored in a
            // field, and nothing here stops it, so it keeps ticking while the dispatcher runs.
            var myDispatcherTimer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = Settings.Default.MemoryRefreshInterval
            };
            myDispatcherTimer.Tick += delegate
            {
                RefreshRAM();
            };
            myDispatcherTimer.Start();
        }

        private void SetAverageTimer()
        {
            // Same pattern for the average, on its own interval, so the averaging window and its
            // displayed value refresh independently.
            var myDispatcherTimer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = Settings.Default.MemoryAverageRefreshInterval
            };
            myDispatcherTimer.Tick += delegate
            {
                RefreshAverageRAM();
            };
            myDispatcherTimer.Start();

        }
    }
}
