/*
 * Shows a UserControl-based dialog in the top layer region and blocks the caller until it closes,
 * without opening a separate window. ShowDialog publishes PopupOpenEvent, creates a fresh view and
 * view model, and lets the subclass fill the view model through InitializeViewModel. It then
 * activates the view and pumps dispatcher messages until CloseDialog or application exit clears
 * doEvents. CloseDialog restores the previously active view and drops the observer. Afterwards
 * ShowDialog publishes PopupClosedEvent and discards the view and view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Velrevio.Common.Events;

namespace Velrevio.Common.ModularDialog
{
    public abstract class ModularDialogController<TView, TViewModel>
        where TView : UserControl, new()
        where TViewModel : ViewModel, new()
    {
        protected readonly IUnityContainer container;
        protected readonly IEventAggregator eventAggregator = null;
        protected readonly IRegionService regionService = null;
        protected readonly IRegionManager regionManager = null; 

        protected PropertyObserver<TViewModel> observer = null;

        protected TViewModel viewModel = null;
        protected TView view = null;

        private const string TOP_REGION = "TopLayerRegion";
        private object LastActiveView = null;
        /// <summary>
        /// Keeps ShowDialog's message loop running; clearing it lets ShowDialog return.
        /// </summary>
        private bool doEvents = false;

        public ModularDialogController(IUnityContainer container) 
        {
            this.container = container;
            
            // Services
            eventAggregator = container.Resolve<IEventAggregator>();
            regionService = container.Resolve<IRegionService>();
            regionManager = container.Resolve<IRegionManager>();
        }

        protected abstract void InitializeViewModel();

        protected virtual void ShowDialog()
        {
            eventAggregator.GetEvent<PopupOpenEvent>().Publish(this);
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                LastActiveView = regionManager.Regions[TOP_REGION].ActiveViews.FirstOrDefault();

                // Create new view and viewmodel
                view = new TView();
                viewModel = new TViewModel();

                // Runs after viewModel exists but before it becomes the DataContext, so the
                // subclass sets up the new instance.
                InitializeViewModel();

                view.DataContext = viewModel;
                regionService.ActivateView(view, TOP_REGION);

                // Application exit also clears the flag, so the loop cannot keep a closing
                // application alive.
                doEvents = true;
                Application.Current.Exit += (sender, e) => { doEvents = false; };
                while (doEvents) 
                    DoEvents();

                // Published only after the loop ends, once CloseDialog has already restored the
                // region.
                eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);

                view.DataContext = null;
                viewModel = null;
                view = null;
            }));
        }

        protected virtual void CloseDialog()
        {
            // De-activate dialog
            regionService.DeactivateView(view, TOP_REGION);
            if (LastActiveView != null)
                regionService.ActivateView(LastActiveView as FrameworkElement, TOP_REGION);
            doEvents = false;

            if (observer != null)
            {
                observer.UnregisterAllHandlers();
                observer = null;
            }
        }
        
        /// <summary>
        /// Pushes a nested dispatcher frame and queues a Background-priority callback that ends it,
        /// so all pending higher-priority work, such as input and rendering, runs first. Each call
        /// handles one round, and the loop in ShowDialog repeats it.
        /// </summary>
        private void DoEvents()
        {
            System.Windows.Threading.DispatcherFrame frame =
                    new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Threading.SendOrPostCallback(arg =>
                {
                    System.Windows.Threading.DispatcherFrame fr =
                          arg as System.Windows.Threading.DispatcherFrame;
                    fr.Continue = false;
                }), frame);

            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }
    }
}
