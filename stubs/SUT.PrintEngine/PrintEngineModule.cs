// Stand-in for SUT.PrintEngine, written from the project's calls.
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Unity;
using SUT.PrintEngine.Views;

namespace SUT.PrintEngine
{
    public static class PrintEngineModule
    {
        /// <summary>Registers the engine's own preview view, which the print view models are built with.</summary>
        public static void Initialize(IUnityContainer container)
        {
            container.RegisterType<IPrintControlView, PrintPreviewView>();
        }
    }
}

namespace SUT.PrintEngine.Extensions
{
    public static class ApplicationExtention
    {
        /// <summary>Runs the dispatcher's pending work down to background priority, so layout and rendering catch up.</summary>
        public static void DoEvents(this Application application)
        {
            var frame = new DispatcherFrame();
            application.Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f => ((DispatcherFrame)f).Continue = false), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
