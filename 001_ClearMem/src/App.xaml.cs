/*
 * Starts the WPF app through Prism. RegisterTypes fills the Unity container and CreateShell
 * resolves the Launcher window. OnStartup then lets the app run only if the Steam check passes,
 * and afterwards lets the launcher finish setting up. A failed Steam initialize exits with the
 * default code. A missing license, or any exception thrown during the check, exits with code 1.
 */
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using ClearMem.Models;
using ClearMem.Properties;
using ClearMem.Services;
using ClearMem.ViewModels;
using ClearMem.Views;
using Prism.Ioc;
using Prism.Unity;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace ClearMem
{
    public partial class App : PrismApplication
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Initialize runs RegisterTypes and CreateShell, so the container and MainWindow exist
            // before the Steam manager is resolved below.
            Initialize();

            try
            {
                ISteamManager steamManager = Container.Resolve<ISteamManager>();

                if (!steamManager.Initialize())
                {
                    Shutdown();
                    return;
                }

                if (!steamManager.HasLicense())
                {
                    Shutdown(1);
                    return;
                }

                steamManager.AddAchievement(Models.Steam.Achievement.NewUser);
            }
            catch
            {
                Shutdown(1);
                return;
            }

            // VerifyAccess throws if this thread is not the one that owns the application's
            // dispatcher.
            VerifyAccess();

            if (MainWindow is Launcher launcher)
            {
                // Runs only when the shell from CreateShell is a Launcher, and only after the
                // Steam check has passed.
                launcher.FinalizeInitialization();
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            if (containerRegistry == null) { throw new ArgumentNullException(nameof(containerRegistry)); }

            containerRegistry.Register<IOverlayViewModel, OverlayViewModel>();
            containerRegistry.Register<IMiniOverlayViewModel, MiniOverlayViewModel>();
            containerRegistry.Register<ILauncherViewModel, LauncherViewModel>();
            containerRegistry.Register<IOptionsWindowViewModel, OptionsWindowViewModel>();
            containerRegistry.Register<IOptionAboutPageViewModel, OptionAboutPageViewModel>();
            containerRegistry.Register<ISettingsViewModel, SettingsViewModel>();

            containerRegistry.RegisterSingleton<IMemoryService, MemoryService>();
            containerRegistry.Register<IWinAPIFacade, WinAPIFacade>();
            containerRegistry.Register<IProcessService, ProcessService>();
            containerRegistry.Register<IContext, WPFContext>();
            containerRegistry.Register<IResultsPrinter, ResultsPrinter>();

            containerRegistry.RegisterSingleton<IConfigService, ConfigService>();
            // The config is loaded here, before anything is resolved, so consumers of
            // IConfigService receive an instance that has already been read.
            var configService = new ConfigService();
            configService.Load();
            containerRegistry.RegisterInstance<IConfigService>(configService);

            containerRegistry.RegisterInstance<ISettings>(new Services.Settings("settings"));
            // Registered as a singleton, so the manager checked in OnStartup is the same one that
            // later resolves return.
            containerRegistry.RegisterSingleton<ISteamManager, SteamManager>();
        }

        protected override Window CreateShell()
        {
            return Container.Resolve<Launcher>();
        }
    }
}
