// Stand-in for Prism's container abstractions and its Unity application (Prism.Wpf and
// Prism.Unity are not served by NuGet): registrations are handed on to the Unity container.
using System.Windows;
using System.Windows.Markup;
using Prism.Events;
using Prism.Ioc;
using Unity;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        /// <summary>Each resolve builds a new TTo.</summary>
        void Register<TFrom, TTo>() where TTo : TFrom;

        /// <summary>Every resolve gives the same TTo.</summary>
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        void RegisterInstance<TInterface>(TInterface instance);
    }

    public interface IContainerProvider
    {
        T Resolve<T>();
    }
}

namespace Prism.Unity
{
    /// <summary>
    /// Registers in and resolves from one Unity container.
    /// </summary>
    public class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly IUnityContainer container;

        public UnityContainerExtension(IUnityContainer container)
        {
            this.container = container;
        }

        public void Register<TFrom, TTo>() where TTo : TFrom
        {
            container.RegisterType<TFrom, TTo>();
        }

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            container.RegisterSingleton<TFrom, TTo>();
        }

        public void RegisterInstance<TInterface>(TInterface instance)
        {
            container.RegisterInstance(instance);
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }
    }

    /// <summary>
    /// An application whose Initialize builds the container and shows the shell.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        protected IContainerProvider Container { get; private set; }

        /// <summary>
        /// Creates the Unity container (which answers IUnityContainer with itself) and one event
        /// aggregator, calls RegisterTypes, then makes the shell the main window and shows it.
        /// </summary>
        protected virtual void Initialize()
        {
            var unityContainer = new UnityContainer();
            unityContainer.RegisterInstance<IEventAggregator>(new EventAggregator());
            var extension = new UnityContainerExtension(unityContainer);
            Container = extension;

            RegisterTypes(extension);

            Window shell = CreateShell();
            MainWindow = shell;
            shell.Show();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();
    }
}
