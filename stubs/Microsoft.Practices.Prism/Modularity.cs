// Stand-in for Microsoft.Practices.Prism 4 modularity (Microsoft.Practices.Prism.Modularity),
// written from the project's calls. Modules are types listed in code; the manager builds each one
// with the Unity container and calls Initialize, dependencies first, in the order they were added.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
        public ModuleInfo(string moduleName, string moduleType, params string[] dependsOn)
        {
            ModuleName = moduleName ?? throw new ArgumentNullException(nameof(moduleName));
            ModuleType = moduleType ?? throw new ArgumentNullException(nameof(moduleType));
            DependsOn = new Collection<string>((dependsOn ?? new string[0]).ToList());
        }

        public string ModuleName { get; set; }
        // Assembly-qualified name of the IModule type.
        public string ModuleType { get; set; }
        public Collection<string> DependsOn { get; }
        internal bool Initialized { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }
        void Initialize();
    }

    public class ModuleCatalog : IModuleCatalog
    {
        readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => modules;

        public ModuleCatalog AddModule(Type moduleType, params string[] dependsOn)
        {
            if (moduleType == null) throw new ArgumentNullException(nameof(moduleType));
            if (!typeof(IModule).IsAssignableFrom(moduleType))
                throw new ArgumentException(moduleType.FullName + " does not implement IModule.", nameof(moduleType));
            modules.Add(new ModuleInfo(moduleType.Name, moduleType.AssemblyQualifiedName, dependsOn));
            return this;
        }

        // Checks that names are unique and that every dependency is in the catalog without cycles.
        public void Initialize()
        {
            var duplicate = modules.GroupBy(m => m.ModuleName).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
                throw new InvalidOperationException("The module catalog has more than one module named " + duplicate.Key + ".");
            InLoadOrder();
        }

        // The modules with each one after the modules it depends on, otherwise in the order added.
        internal List<ModuleInfo> InLoadOrder()
        {
            var ordered = new List<ModuleInfo>();
            var visiting = new HashSet<ModuleInfo>();
            void Visit(ModuleInfo module)
            {
                if (ordered.Contains(module)) return;
                if (!visiting.Add(module))
                    throw new InvalidOperationException("Module " + module.ModuleName + " is part of a dependency cycle.");
                foreach (var name in module.DependsOn)
                {
                    var dependency = modules.FirstOrDefault(m => m.ModuleName == name);
                    if (dependency == null)
                        throw new InvalidOperationException("Module " + module.ModuleName + " depends on " + name + ", which is not in the catalog.");
                    Visit(dependency);
                }
                visiting.Remove(module);
                ordered.Add(module);
            }
            foreach (var module in modules)
                Visit(module);
            return ordered;
        }
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(ModuleInfo moduleInfo, Exception error)
        {
            ModuleInfo = moduleInfo ?? throw new ArgumentNullException(nameof(moduleInfo));
            Error = error;
        }

        public ModuleInfo ModuleInfo { get; }
        public Exception Error { get; }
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

        public void Run()
        {
            moduleCatalog.Initialize();
            var modules = moduleCatalog is ModuleCatalog catalog ? catalog.InLoadOrder() : moduleCatalog.Modules.ToList();
            foreach (var moduleInfo in modules.Where(m => !m.Initialized))
            {
                try
                {
                    var type = Type.GetType(moduleInfo.ModuleType, true);
                    var module = (IModule)container.Resolve(type);
                    module.Initialize();
                    moduleInfo.Initialized = true;
                }
                catch (Exception ex)
                {
                    LoadModuleCompleted?.Invoke(this, new LoadModuleCompletedEventArgs(moduleInfo, ex));
                    throw;
                }
                LoadModuleCompleted?.Invoke(this, new LoadModuleCompletedEventArgs(moduleInfo, null));
            }
        }
    }
}
