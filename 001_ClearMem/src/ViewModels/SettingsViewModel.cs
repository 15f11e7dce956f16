/*
 * Backs the settings dialog: it reads two yes/no options from the settings store and copies the
 * configured exclusions into an editable collection, each with an icon from the Windows facade.
 * The checkbox setters write their option to the settings store at once, while Add, Browse and
 * Remove change only the collection. Nothing reaches disk until the OK command runs. That command
 * hands the collection to the config service and saves the config before the settings store. Add
 * and Browse both get paths from one .exe file dialog helper, which returns null when the dialog
 * is cancelled.
 */
using ClearMem.Models;
using ClearMem.Models.Commands;
using ClearMem.Models.Config;
using ClearMem.Resources;
using ClearMem.Services;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ClearMem.ViewModels
{
    public class SettingsViewModel : BindableBase, ISettingsViewModel
    {
        #region Field Definitions

        private bool _useMiniWindow;
        private bool _memoryCompressionEnabled;
        private bool _showWindowByDefault;
        private ObservableCollection<Exclusion> _exclusions;
        private Exclusion _currentExclusion;
        private readonly ISettings _settings;
        private readonly IWinAPIFacade _winAPI;
        private readonly IConfigService _cfgService;
        private bool _memoryCompressionAllowed;
        private bool _powershellInstalled;

        #endregion Field Definitions

        #region Constructors

        /// <summary>
        /// Constructs a new SettingsViewModel from the given <paramref name="settings"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> is null.</exception>
        public SettingsViewModel(ISettings settings, IWinAPIFacade winAPIFacade, IConfigService cfgService)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _winAPI = winAPIFacade ?? throw new ArgumentNullException(nameof(winAPIFacade));
            _cfgService = cfgService ?? throw new ArgumentNullException(nameof(cfgService));

            // Only an exact, case-sensitive match with Yes turns the option on. No or any other
            // text reads as off; a missing value reads as the launcher reads it.
            _useMiniWindow = string.Equals(_settings[SettingKey.UseMiniWindow], SettingValue.Yes, StringComparison.Ordinal);
            // This option is read through Get with Yes as the last argument, and the result is
            // then compared with Yes by the same ordinal rule.
            _showWindowByDefault = string.Equals(_settings.Get(string.Empty, SettingKey.ShowSplashByDefault, SettingValue.Yes), SettingValue.Yes, StringComparison.Ordinal);
            _exclusions = new ObservableCollection<Exclusion>();

            // Attach icons to exclusions
            foreach (Exclusion e in cfgService.Config.Exclusions)
            {
                // Each entry is rebuilt from its path with a freshly looked-up icon, so edits go
                // to this collection and reach the config only when Okay assigns it back.
                _exclusions.Add(new Exclusion(e.ExecutablePath) { Icon = winAPIFacade.GetIcon(e.ExecutablePath) });
            }
        }

        #endregion Constructors

        #region Commands

        public ICommand OKCommand
        {
            // Each read of the property builds a new command object.
            get { return new DelegateCommand(() => Okay()); }
        }

        #endregion Commands


        #region Property Definitions

        public bool UseMiniWindow
        {
            get => _useMiniWindow;
            set
            {
                SetProperty(ref _useMiniWindow, value);
                // The value is written to the settings store whether or not it changed, but it is
                // persisted only when Okay calls Save.
                _settings[SettingKey.UseMiniWindow] = value ? SettingValue.Yes : SettingValue.No;
            }
        }

        public bool MemoryCompressionEnabled
        {
            get => _memoryCompressionEnabled;
            set
            {
                SetProperty(ref _memoryCompressionEnabled, value);
            }
        }

        public bool ShowWindowByDefault
        {
            get => _showWindowByDefault;
            set
            {
                SetProperty(ref _showWindowByDefault, value);
                _settings[SettingKey.ShowSplashByDefault] = value ? SettingValue.Yes : SettingValue.No;
            }
        }

        public bool MemoryCompressionAllowed
        {
            get => _memoryCompressionAllowed;
            set
            {
                SetProperty(ref _memoryCompressionAllowed, value);
            }
        }

        public bool PowershellInstalled
        {
            get => _powershellInstalled;
            set { SetProperty(ref _powershellInstalled, value); }
        }

        public ObservableCollection<Exclusion> Exclusions
        {
            get => _exclusions;
            set
            {
                SetProperty(ref _exclusions, value);
            }
        }

        public Exclusion CurrentExclusion
        {
            get => _currentExclusion;
            set
            {
                SetProperty(ref _currentExclusion, value);
            }
        }

        #endregion Property Definitions
        private void Okay()
        {
            try
            {
                // The collection object itself becomes the config's exclusion list, so later edits
                // to Exclusions also show in the config. The config is saved before the settings.
                _cfgService.Config.Exclusions = Exclusions;
                _cfgService.Save();
                _settings.Save();
            }
            catch
            {
                // With ConfigService, a failed config write is swallowed inside its Save, so this
                // message mainly reports failures from the assignment or from saving the settings.
                MessageBox.Show(TextResources.Error_FailedToSaveSettings,
                    TextResources.Error_Title_FailedToSaveSettings,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK);
            }
        }

        public ICommand BrowseCommand
        {
            get => new DelegateCommand(o => Browse(o));
        }

        public ICommand AddCommand
        {
            get => new DelegateCommand(() => Add());
        }

        public ICommand RemoveCommand
        {
            get => new DelegateCommand(() => Remove());
        }

        private void Browse(object o)
        {
            // The command parameter must be an Exclusion; any other value does nothing.
            if (o != null && o is Exclusion e)
            {
                string newPath = BrowseForPath(e.ExecutablePath);

                if (string.IsNullOrEmpty(newPath))
                {
                    return;
                }

                // The replacement is appended, so the edited entry moves to the end of the list.
                // Here the new path is not compared with the other entries.
                this.Exclusions.Remove(e);
                this.Exclusions.Add(new Exclusion(newPath) { Icon = _winAPI.GetIcon(newPath) });
            }
        }

        private void Add()
        {
            try
            {
                string path = this.BrowseForPath();

                if (string.IsNullOrEmpty(path))
                {
                    return;
                }

                // Paths match ordinally without regard to case, so "C:\App\a.exe" and
                // "c:\app\A.EXE" count as one entry and the second is not added.
                if (this.Exclusions.Any(e => e.ExecutablePath.Equals(path, StringComparison.OrdinalIgnoreCase)))
                {
                    return;
                }

                this.Exclusions.Add(new Exclusion(path) { Icon = _winAPI.GetIcon(path) });
            }
            catch
            {
            }
        }

        private void Remove()
        {
            try
            {
                // With no selection CurrentExclusion is null, and Remove just returns false.
                this.Exclusions.Remove(this.CurrentExclusion);
            }
            catch
            {
            }
        }

        private string BrowseForPath()
        {
            return BrowseForPath(null);
        }

        private string BrowseForPath(string defaultPath)
        {
            try
            {
                // The filter offers only .exe files.
                Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog() { DefaultExt = ".exe", Filter = "Application (*.exe)|*.exe" };

                if (!string.IsNullOrEmpty(defaultPath))
                {
                    // Preselecting the current path opens the dialog on the file being replaced.
                    ofd.FileName = defaultPath;
                }

                bool? result = ofd.ShowDialog();

                // ShowDialog yields null or false when no file was chosen. Both become null, which
                // callers treat as a cancel.
                if (result == false || !result.HasValue)
                {
                    return null;
                }

                return ofd.FileName;
            }
            catch
            {
                // Any dialog failure is also reported as a cancel.
                return null;
            }
        }
    }
}
