// Stand-in for Microsoft.Practices.Prism 4 modularity (Microsoft.Practices.Prism.Modularity),
// written from the project's calls. Modules are types listed in code; the manager builds each one
// with the Unity container and calls Initialize, in the order they were added.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public class ModuleInfo
    {
        public ModuleInfo(string moduleName, string moduleType)
        {
            ModuleName = moduleName ?? throw new ArgumentNullException(nameof(moduleName));
            ModuleType = moduleType ?? throw new ArgumentNullException(nameof(moduleType));
        }

        public string ModuleName { get; set; }
        // Assembly-qualified name of the IModule type.
        public string ModuleType { get; set; }
        internal bool Initialized { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => modules;

        public ModuleCatalog AddModule(Type moduleType)
        {
            if (moduleType == null) throw new ArgumentNullException(nameof(moduleType));
            if (!typeof(IModule).IsAssignableFrom(moduleType))
                throw new ArgumentException(moduleType.FullName + " does not implement IModule.", nameof(moduleType));
            modules.Add(new ModuleInfo(moduleType.Name, moduleType.AssemblyQualifiedName));
            return this;
        }

        // Checks that names are unique.
        public void Initialize()
        {
            var duplicate = modules.GroupBy(m => m.ModuleName).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
                throw new InvalidOperationException("The module catalog has more than one module named " + duplicate.Key + ".");
        }
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(ModuleInfo moduleInfo)
        {
            ModuleInfo = moduleInfo ?? throw new ArgumentNullException(nameof(moduleInfo));
        }

        public ModuleInfo ModuleInfo { get; }
    }

    public interface IModuleManager
    {
        void Run();
        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }

    public class ModuleManager : IModuleManager
    {
        readonly IModuleCatalog moduleCatalog;
        readonly IUnityContainer container;

        public ModuleManager(IModuleCatalog moduleCatalog, IUnityContainer container)
        {
            this.moduleCatalog = moduleCatalog ?? throw new ArgumentNullException(nameof(moduleCatalog));
            this.container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        /// <summary>
        /// Prism 4's Run first calls the catalog's Initialize; this one does not, so duplicate
        /// module names go unchecked here.
        /// </summary>
        public void Run()
        {
            foreach (var moduleInfo in moduleCatalog.Modules.Where(m => !m.Initialized).ToList())
            {
                try
                {
                    var type = Type.GetType(moduleInfo.ModuleType, true);
                    var module = (IModule)container.Resolve(type);
                    module.Initialize();
                    moduleInfo.Initialized = true;
                }
                catch
                {
                    // Prism 4 hands the failure to subscribers in the arguments' Error; here they
                    // get only the module info, and the original exception is rethrown.
                    LoadModuleCompleted?.Invoke(this, new LoadModuleCompletedEventArgs(moduleInfo));
                    throw;
                }
                LoadModuleCompleted?.Invoke(this, new LoadModuleCompletedEventArgs(moduleInfo));
            }
        }
    }
}
