using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using Velrevio.Common.Integration;
using Velrevio.TFS.ConfigEditor;
using Velrevio.TFS.SelectTaskType;
using Velrevio.TFS.TFS;

namespace Velrevio.TFS
{
    /// <summary>
    /// Loaded by the bootstrapper after the board module. Registers each integration under the
    /// IntegrationType a linked board carries, for BoardController and the config editor to resolve,
    /// and starts the config editor, which waits for EditConfigEvent, and the item type picker, which
    /// waits for SelectTaskTypeEvent.
    /// </summary>
    public class IntergrationModule : IModule
    {
        private readonly IUnityContainer container;

        public IntergrationModule(IUnityContainer container)
        {
            this.container = container;
        }

        public void Initialize()
        {
            container.RegisterType<IIntegration, TfsIntegration>("tfs");
            container.Resolve<ConfigEditorController>().Initialize();
            container.Resolve<SelectTaskTypeController>().Initialize();
        }
    }
}
