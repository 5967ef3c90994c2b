/*
 * Decides whether to show the trial notice dialog and handles its four buttons. Initialize stores
 * the license service first because InitializeViewModel reads it. Only a valid trial license flags
 * analytics as trial, sets the shared TRIAL_WINDOW_VISIBLE flag and opens the dialog. The handlers
 * clear that flag when the user acts; the personal-use path clears it only after a Yes.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.ModularDialog;
using Velrevio.Common.ServiceContracts;
using Velrevio.Common.Utils;
using Velrevio.Ribbon.Services;
using Velrevio.Utils;
using Microsoft.Licensing;
using Microsoft.Practices.Unity;
using System.Text;
using System.Windows;

namespace Velrevio.Ribbon.TrialWindow
{
    public class TrialWindowController : ModularDialogController<TrialWindow, TrialWindowViewModel>
    {
        protected ILicenseService licenseService;

        public TrialWindowController(IUnityContainer container) : base(container) { }

        public void Initialize(ILicenseService licenseService)
        {
            this.licenseService = licenseService;

            // if user has valid trail license, then show the notification window
            if (licenseService.HasValidLicense && licenseService.IsTrial())
            {
                AnalyticsHelper.Current.IsTrial = true;
                GlobalStaticVars.TRIAL_WINDOW_VISIBLE = true;
                ShowDialog();
            }
        }

        protected override void InitializeViewModel()
        {
            int daysLeft = licenseService.DaysLeft;
            // A negative count is shown as zero, e.g. -3 becomes 0.
            viewModel.DaysLeft = daysLeft < 0 ? 0 : daysLeft;
            // Continue is enabled only while DaysLeft is above 0; at 0 only activate, buy or
            // personal use remain.
            viewModel.ContinueCommand = new Common.Command<object>(ExecuteContinueCommand, o => viewModel.DaysLeft > 0);
            viewModel.ActivateCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(ExecuteActvivateCommand);
            viewModel.BuyCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<object>(ExecuteBuyCommand);
            viewModel.ContinuePersonalCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ExecuteContinuePersonalCommand);
        }

        private void ExecuteActvivateCommand(object o)
        {
            IActivationWizard wizard = licenseService.CachedSLMRuntime.Activation.CreateActivationDialog(LicenseService.STR_ProductName, LicenseService.STR_ProductVersion);

            // Sets the wizard's operation and page to the zero values of their enums, then shows
            // it modally with no owner window.
            wizard.SelectedOperation = default(ActivationWizardOperation);
            wizard.NavigateToPage(default(ActivationWizardPage), false);
            System.Windows.Forms.DialogResult result = wizard.ShowDialog(null);

            // Only a confirmed activation drops the cached license and closes the notice; a
            // cancelled wizard leaves the notice open, but the flag below is cleared anyway.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                licenseService.ClearCurrentLicense();
                CloseDialog();
            }

            GlobalStaticVars.TRIAL_WINDOW_VISIBLE = false;
        }

        private void ExecuteContinuePersonalCommand()
        {
            // On Yes the installed license is uninstalled before the dialog closes.
            if (MessageBox.Show(ResourceManager.Current.GetString("remove_license"), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                licenseService.CurrentLicense.Uninstall();
                CloseDialog();
                GlobalStaticVars.TRIAL_WINDOW_VISIBLE = false;
            }
        }

        private void ExecuteContinueCommand(object o)
        {
            CloseDialog();
            GlobalStaticVars.TRIAL_WINDOW_VISIBLE = false;
        }

        /// <summary>
        /// Starts the purchase page in the default handler and leaves the dialog open.
        /// </summary>
        private void ExecuteBuyCommand(object o)
        {
            System.Diagnostics.Process.Start("https://shop.vendor.example/buy");
            GlobalStaticVars.TRIAL_WINDOW_VISIBLE = false;
        }
    }
}
