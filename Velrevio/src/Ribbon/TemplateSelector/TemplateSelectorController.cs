/*
 * Answers a SelectTemplateEvent by showing a template picker in the top-layer region. It then
 * blocks inside a nested dispatcher loop until the user confirms or cancels. The commands write
 * the chosen template text, board name and integration URL, or a cancel flag, into the event
 * arguments and close the picker, which ends the loop. Only then does the handler return, so the
 * publisher can read the filled arguments. Popup-open and popup-closed events bracket the time the
 * picker is shown.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Common.FileSystem;
using Velrevio.Common.Localization;
using Velrevio.Model;
using Velrevio.Ribbon.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Velrevio.Ribbon.TemplateSelector
{
    public class TemplateSelectorController : TemplateSelectorControllerBase
    {
        private const string TOP_REGION = "TopLayerRegion";

        private TemplateSelectorViewModel viewModel = null;
        private TemplateSelectorView selectorView = null;
        private BackgroundView bckView = new BackgroundView();
        private SelectTemplateEventArgs eventArgs = null;
        /// <summary>
        /// The view that was active in the top region before the picker opened; ClosePickerView
        /// activates it again.
        /// </summary>
        private object LastActiveView = null;

        /// <summary>
        /// Keeps the nested loop in OnSelectTemplate running; ClosePickerView or application exit
        /// clears it.
        /// </summary>
        private bool doEvents = false;

        public TemplateSelectorController(IUnityContainer container, IEventAggregator eventAggregator, IRegionService regionService, IRegionManager regionManager, IBoardTemplateSerializer templateSerializer) : base(container, eventAggregator, regionService, regionManager, templateSerializer)
        {
        }

        public void Initialize()
        {
            // The true argument asks Prism to keep a strong reference to this subscriber, so the
            // subscription does not depend on other references to the controller.
            eventAggregator.GetEvent<SelectTemplateEvent>().Subscribe(OnSelectTemplate, true);
        }

        public void OnSelectTemplate(SelectTemplateEventArgs args)
        {
            eventAggregator.GetEvent<PopupOpenEvent>().Publish(this);
            eventArgs = args;

            Application.Current.Dispatcher.Invoke(() =>
            {
                LastActiveView = regionManager.Regions[TOP_REGION].ActiveViews.FirstOrDefault();
                selectorView = new TemplateSelectorView();
                viewModel = new TemplateSelectorViewModel()
                {
                    CancelTemplateSelectionCommand = new Command<object>(ExecuteCancelTemplateSelectionCommand),
                    TemplateSelectedCommand = new Command<object>(ExecuteTemplateSelectedCommand, CanExecuteTemplateSelectedCommand),
                };

                // The base sets selectorVM, attaches the integration commands and loads the
                // template groups before the view receives its data context.
                base.Initialize(viewModel);

                selectorView.DataContext = viewModel;

                regionService.ActivateView(selectorView, TOP_REGION);
                doEvents = true;
                // The exit handler ends the loop on shutdown; otherwise the loop stops only when a
                // command closes the picker.
                Application.Current.Exit += (sender, e) => { doEvents = false; };
                while (doEvents) DoEvents();

                eventAggregator.GetEvent<PopupClosedEvent>().Publish(this);

                selectorView.DataContext = null;

                // Clearing selectorVM makes UpdateTemplates do nothing when templates change while
                // no picker is open.
                selectorVM = null;
                viewModel = null;
            });
        }

        /// <summary>
        /// Runs one pass of pending dispatcher work. A Background-priority callback stops the
        /// pushed frame, so PushFrame returns only after work queued at higher priority, such as
        /// input and rendering, has run.
        /// </summary>
        private void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.SendOrPostCallback((arg) =>
            {
                var f = arg as DispatcherFrame;
                f.Continue = false;

            }), frame);
            Dispatcher.PushFrame(frame);
        }

        protected void ExecuteTemplateSelectedCommand(object o)
        {
            eventArgs.BoardTemplate = viewModel.SelectedTemplate.BoardTemplate;
            var user = new User();
            user.Name = ResourceManager.Current.GetString("unknown");
            // The integration URL is passed on only for integration templates and is null
            // otherwise.
            eventArgs.IntegrationUrl = viewModel.IsIntegration ? viewModel.IntegrationUrl : null;
            eventArgs.BoardName = viewModel.BoardName;

            ClosePickerView();
        }

        /// <summary>
        /// Keeps confirm disabled until a board name and a template are given, and also an
        /// integration URL when the template needs one.
        /// </summary>
        protected bool CanExecuteTemplateSelectedCommand(object o)
        {
            if (viewModel == null) return false;
            if (string.IsNullOrEmpty(viewModel.BoardName)) return false;
            if (viewModel.SelectedTemplate == null) return false;
            if (viewModel.IsIntegration && string.IsNullOrEmpty(viewModel.IntegrationUrl)) return false;
            return true;
        }

        protected void ExecuteCancelTemplateSelectionCommand(object o)
        {
            // Only the cancel flag is set; the template, name and URL fields of the arguments are
            // left as they were.
            eventArgs.IsCanceled = true;
            ClosePickerView();
        }

        /// <summary>
        /// Clearing doEvents last ends the nested loop, so OnSelectTemplate resumes after the view
        /// has been swapped back.
        /// </summary>
        protected void ClosePickerView()
        {
            regionService.DeactivateView(selectorView, TOP_REGION);
            if (LastActiveView != null) regionService.ActivateView(LastActiveView as FrameworkElement, TOP_REGION);
            doEvents = false;
        }
    }
}
