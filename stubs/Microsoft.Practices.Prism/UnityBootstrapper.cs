// Stand-in for Microsoft.Practices.Prism 4's UnityBootstrapper
// (Microsoft.Practices.Prism.UnityExtensions), written from the project's calls. Run follows the
// order the project's bootstrapper relies on: module catalog, container, shell, modules, then
// InitializeShell.
using System;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    public abstract class UnityBootstrapper : Bootstrapper
    {
        bool useDefaultConfiguration = true;

        public IUnityContainer Container { get; protected set; }

        public override void Run(bool runWithDefaultConfiguration)
        {
            useDefaultConfiguration = runWithDefaultConfiguration;

            ModuleCatalog = CreateModuleCatalog() ?? throw new InvalidOperationException("CreateModuleCatalog returned null.");

            Container = CreateContainer() ?? throw new InvalidOperationException("CreateContainer returned null.");
            ConfigureContainer();

            Shell = CreateShell();
            if (Shell != null)
                RegionManager.SetRegionManager(Shell, Container.Resolve<IRegionManager>());

            InitializeModules();

            if (Shell != null)
                InitializeShell();
        }

        protected virtual IUnityContainer CreateContainer() => new UnityContainer();

        // Registers the catalog, and with the default configuration the Prism services as
        // single instances. The container registers itself as IUnityContainer.
        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance<IModuleCatalog>(ModuleCatalog);
            if (!useDefaultConfiguration)
                return;
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            Container.RegisterInstance<IRegionManager>(new RegionManager { ViewResolver = t => Container.Resolve(t) });
            Container.RegisterType<IModuleManager, ModuleManager>(new ContainerControlledLifetimeManager());
        }

        protected override void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }
    }
}
