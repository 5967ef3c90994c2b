/*
 * Lets the user edit a board's integration URL and configuration text in a modal dialog. Once
 * Initialize has subscribed to EditConfigEvent, each event stores its arguments and shows the
 * dialog. InitializeViewModel wires the commands and copies the board's values into the view
 * model. Validation resolves an IIntegration for the board's integration type and fills the error
 * list. The isValid flag links validation to saving: any edit to the URL or config clears it, so
 * Save can only follow a fresh, error-free validation.
 */
using Velrevio.Common;
using Velrevio.Common.ModularDialog;
using Velrevio.Model;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.TFS.Events;
using Velrevio.Common.Integration;
using Microsoft.Practices.Unity;
using Microsoft.TeamFoundation.Client;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Velrevio.TFS.ConfigEditor
{
    /// <summary>
    /// Config editor controller
    /// </summary>
    /// <seealso cref="Velrevio.Common.ModularDialog.ModularDialogController{Velrevio.TFS.ConfigEditor.ConfigEditorDialog, Velrevio.TFS.ConfigEditor.ConfigEditorViewModel}" />
    public class ConfigEditorController : ModularDialogController<ConfigEditorDialog, ConfigEditorViewModel>
    {

        #region Fields
        /// <summary>
        /// The authentication provider
        /// </summary>
        protected readonly IAuthenticationProvider authProvider;

        /// <summary>
        /// The e arguments
        /// </summary>
        protected EditConfigEventArgs eArgs;

        /// <summary>
        /// Read by SaveConfigCommand's CanExecute. Only an error-free validation sets it true.
        /// </summary>
        private bool isValid = false;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigEditorController"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="authProvider">The authentication provider.</param>
        public ConfigEditorController(IUnityContainer container, IAuthenticationProvider authProvider) : base(container)
        {
            this.authProvider = authProvider;
        }

        #endregion

        #region Initialisation

        /// <summary>
        /// Does additional initialization to the mediator.
        /// </summary>
        public void Initialize()
        {
            // Passing true keeps a strong reference to the handler in Prism, so the subscription
            // is not dropped when nothing else references it.
            eventAggregator.GetEvent<EditConfigEvent>().Subscribe(OnEditConfig, true);
        }

        /// <summary>
        /// On edit config
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void OnEditConfig(EditConfigEventArgs args)
        {
            // InitializeViewModel and every command handler read eArgs, so it has to be set before
            // the dialog is shown.
            eArgs = args;

            ShowDialog();
        }

        protected override void InitializeViewModel()
        {
            // Each dialog session starts unvalidated, even if an earlier session passed
            // validation.
            isValid = false;
            viewModel.SaveConfigCommand = new Command<object>(ExecuteSaveConfigCommand, o => isValid);
            viewModel.ValidateConfigCommand = new Command<object>(ExecuteValidateConfigCommand, CanExecuteValidateConfigCommand);
            viewModel.CancelCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExecuteCancelCommand);
            viewModel.TfsIntegrationCommand = new Command<object>(ExecuteTfsIntegrationCommand, CanExecuteTfsIntegrationCommand);
            viewModel.TeamPulseIntegrationCommand = new Command<object>(ExecuteTeamPulseIntegrationCommand, CanExecuteTeamPulseIntegrationCommand);
            viewModel.IntegrationUrl = eArgs.Board.IntegrationUrl;
            viewModel.IntegrationConfig = eArgs.Board.IntegrationConfig;
            // Exact lowercase comparison: a type such as "Tfs" leaves both flags false.
            viewModel.IsTfsIntegration = eArgs.Board.IntegrationType == "tfs";
            viewModel.IsTeamPulseIntegration = eArgs.Board.IntegrationType == "teampulse";
            viewModel.IsJiraIntegration = false;

            // Any change to the URL or config text invalidates an earlier validation. For example,
            // validate, then edit one character: Save is disabled until Validate runs again.
            observer = new PropertyObserver<ConfigEditorViewModel>(viewModel)
                .RegisterHandler(vm => vm.IntegrationUrl, _ => EntryChanged())
                .RegisterHandler(vm => vm.IntegrationConfig, _ => EntryChanged());



        }

        private void EntryChanged()
        {
            isValid = false;
        }

        private void ExecuteTfsIntegrationCommand(object o)
        {
            var tpp = new TeamProjectPicker(TeamProjectPickerMode.SingleProject, false, new UICredentialsProvider());
                
            var result = tpp.ShowDialog();
            // A cancelled picker, or OK with no project selected, leaves the URL unchanged.
            if (result == DialogResult.OK && tpp.SelectedProjects.FirstOrDefault() != null)
            {
                var selected = tpp.SelectedProjects.FirstOrDefault();
                // Collection URI C and project name P give "C/P".
                viewModel.IntegrationUrl = string.Format("{0}/{1}", tpp.SelectedTeamProjectCollection.Uri, selected.Name);
            }
         }

        private bool CanExecuteTfsIntegrationCommand(object o)
        {
            return true;
        }

        private void ExecuteTeamPulseIntegrationCommand(object o)
        {
            SelectProjectEventArgs args = new SelectProjectEventArgs();
            // The args are read right after Publish, so this relies on a subscriber filling them
            // during the call. With no subscriber, IsCanceled stays false and the URL is set to
            // null.
            eventAggregator.GetEvent<SelectTeamPulseProjectEvent>().Publish(args);

            if (args.IsCanceled) return;

            viewModel.IntegrationUrl = args.IntegrationUrl;
        }

        private bool CanExecuteTeamPulseIntegrationCommand(object o)
        {
            return true;
        }

        /// <summary>
        /// Save the Config
        /// </summary>
        /// <param name="o"></param>
        private void ExecuteSaveConfigCommand(object o)
        {
            // Saves the view model's current URL and config against the board id from the event.
            UpdateBoardIntegrationCI c = new UpdateBoardIntegrationCI(eArgs.Context, eventAggregator);
            c.Do(eArgs.Board.Id, viewModel.IntegrationUrl, viewModel.IntegrationConfig);

            CloseDialog();
        }

        /// <summary>
        /// Cancel button
        /// </summary>
        private void ExecuteCancelCommand()
        {
            CloseDialog();
        }

        private void ExecuteValidateConfigCommand(object o)
        {
            // Resolves the integration registered under the board's type name. The overrides
            // inject this board and context into its constructor.
            var integration = container.Resolve<IIntegration>(eArgs.Board.IntegrationType, new ResolverOverride[] {
            new DependencyOverride<Board>(eArgs.Board), //Pass the selected board as well.
            new DependencyOverride<IVelrevioWorkspaceContext>(eArgs.Context),//Pass the velrevio context as well .
            });

            var errors = integration.ValidateConfiguration(viewModel.IntegrationUrl, viewModel.IntegrationConfig);

            // Clearing first stops errors from an earlier run lingering after a later one.
            viewModel.Errors.Clear();
            if (errors.Count > 0)
            {
                foreach (var item in errors)
                    viewModel.Errors.Add(item);

                viewModel.HasErrors = true;
                isValid = false;
            }
            else
            {
                viewModel.HasErrors = false;
                isValid = true;
            }
        }

        private bool CanExecuteValidateConfigCommand(object o)
        {
            // Both the URL and the config must be non-empty before validation can run.
            return !string.IsNullOrEmpty(viewModel.IntegrationUrl) && !string.IsNullOrEmpty(viewModel.IntegrationConfig);
        }

        #endregion
    }
}
