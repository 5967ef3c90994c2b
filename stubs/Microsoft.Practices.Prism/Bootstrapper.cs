// Stand-in for Microsoft.Practices.Prism 4's Bootstrapper (namespace Microsoft.Practices.Prism),
// written from the project's calls.
using System.Windows;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism
{
    public abstract class Bootstrapper
    {
        protected IModuleCatalog ModuleCatalog { get; set; }
        protected DependencyObject Shell { get; set; }

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();
        protected abstract DependencyObject CreateShell();
        protected virtual void InitializeShell() { }
        /// <summary>
        /// Empty here; Prism 4's base runs the module manager.
        /// </summary>
        protected virtual void InitializeModules() { }

        public void Run() => Run(true);
        public abstract void Run(bool runWithDefaultConfiguration);
    }
}
