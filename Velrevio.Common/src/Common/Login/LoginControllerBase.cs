/*
 * Shows a modal login dialog after a failed login and checks the user's entries as they change.
 * The dialog is prefilled from remembered settings or from the current Windows account.
 * OnLoginFailed stores the failure details, fills the single shared LoginViewModel and shows
 * LoginDialog on the UI dispatcher. While it is open, a background view covers the dialog layer
 * region. Initialize registers EntryChanged for edits to the name, password, first and last name,
 * email and repeat password; without that call, edits run no checks. Cancel closes the window,
 * after which the region's previously active view is reactivated.
 */
using System;
using System.Windows;
using System.Security.Principal;
using System.Security.Policy;
using System.Net;
using System.Linq;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System.Threading;
using System.Linq.Expressions;
using Velrevio.Common.Utils;
using Velrevio.Common.ServiceContracts.ContractClasses;

namespace Velrevio.Common.Login
{
    /// <summary>
    /// Carries the failure details into OnLoginFailed, which copies the message, server URL and
    /// create-user flag into the view model.
    /// </summary>
    public class LoginEventArgs
    {
        public string ErrorMessage { get; set; }
        public string ServerUrl { get; set; }
        public NetworkCredential NetworkCredential { get; set; }
        public bool AllowCreateNewUser { get; set; }

        public LoginEventArgs()
        { }
    }

    public abstract class LoginControllerBase
    {
        protected readonly IUnityContainer container;
        protected readonly IEventAggregator eventAggregator;
        protected readonly IRegionService regionService;
        protected readonly IRegionManager regionManager; 
        
        /// <summary>
        /// Created by Initialize; it holds the EntryChanged registrations on viewModel.
        /// </summary>
        protected PropertyObserver<LoginViewModel> observer = null;

        /// <summary>
        /// One instance for the controller's lifetime, so values from an earlier attempt stay
        /// unless OnLoginFailed overwrites them.
        /// </summary>
        protected LoginViewModel viewModel = new LoginViewModel();
        protected LoginDialog loginWindow = null;
        protected BackgroundView bckView = new BackgroundView();

        protected LoginEventArgs eventArgs = new LoginEventArgs();

        public LoginControllerBase(IUnityContainer container) 
        {
            this.container = container;
            eventAggregator = container.Resolve<IEventAggregator>();
            regionService = container.Resolve<IRegionService>();
            regionManager = container.Resolve<IRegionManager>();
        }

        /// <summary>
        /// The dialog layer's active view captured before the background view is shown, so it can
        /// be reactivated after the dialog closes.
        /// </summary>
        protected object LastActiveView = null;

        public virtual void Initialize()
        {
            // OBSERVER
            observer = new PropertyObserver<LoginViewModel>(viewModel)
                .RegisterHandler(vm => vm.Name, o => EntryChanged())
                .RegisterHandler(vm => vm.Password, o => EntryChanged()) .
                RegisterHandler(vm => vm.FirstName, o => EntryChanged()).
                RegisterHandler(vm => vm.LastName, o => EntryChanged()).
                RegisterHandler(vm => vm.Email, o => EntryChanged()).
                RegisterHandler(vm => vm.RepeatPassword, o => EntryChanged());
        }

        public virtual void OnLoginFailed(LoginEventArgs args)
        {
            // Kept in a field so overrides can still read the failure details after the dialog has
            // closed.
            eventArgs = args;

            // Prepare and open login window
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                LastActiveView = regionManager.Regions[RegionNames.DIALOG_LAYER].ActiveViews.FirstOrDefault();

                loginWindow = new LoginDialog();

                viewModel.ErrorMessage = args.ErrorMessage;
                viewModel.AllowCreateNewUser = args.AllowCreateNewUser;

                // Remembered settings are looked up per server URL, so each server keeps its own
                // remember-me choice, name and password.
                viewModel.RememberMe = UserSettings.GetRememberedMe(args.ServerUrl);
                if (viewModel.RememberMe)
                {
                    viewModel.Name = UserSettings.GetRememberedUserName(args.ServerUrl);
                    viewModel.Password = UserSettings.GetRememberedPassword(args.ServerUrl);
                }
                else
                {
                    viewModel.Name = WindowsIdentity.GetCurrent().Name;
                }
                // Splits the chosen name into Domain and Username before the user edits anything.
                FillAccountDetails(viewModel.Name);
                try
                {
                    // Prefill name and surname from domain if present
                    string[] splittedName = UserNameUtil.GetUserFullName(viewModel.Name).Split(' ');
                    if (splittedName.Length > 0)
                        viewModel.FirstName = splittedName[0];
                    if (splittedName.Length > 1)
                        viewModel.LastName = splittedName[1];
                }
                catch { }

                // New command objects are created on each opening, so the view model always raises
                // a change for them.
                viewModel.AcceptCommand = new Command<object>(o => ExecuteAcceptCommand());
                viewModel.CancelCommand = new Command<object>(o => ExecuteCancelCommand());
                viewModel.ServerUrl = args.ServerUrl;

                // Registers FillAccountDetails as the handler for viewModel.Name, called with the
                // new name.
                ExpressionHelper.Monitor<String>(() => viewModel.Name, (name) => FillAccountDetails(name));

                loginWindow.DataContext = viewModel;
                // Owning the dialog by the main window keeps it above that window.
                loginWindow.Owner = Application.Current.MainWindow;

                // Show login dialog
                regionService.ActivateView(bckView, RegionNames.DIALOG_LAYER);
                // Blocks until the window closes by OK, Cancel or its title bar; the region is
                // restored in every case.
                loginWindow.ShowDialog();
                // However the window closed (OK, Cancel or its title bar), reactivate Region
                regionService.DeactivateView(bckView, RegionNames.DIALOG_LAYER);
                if (LastActiveView != null)
                    regionService.ActivateView(LastActiveView as System.Windows.FrameworkElement, RegionNames.DIALOG_LAYER);
            }));
        }

        /// <summary>
        /// The base does nothing; derived controllers supply the login attempt here.
        /// </summary>
        protected virtual void ExecuteAcceptCommand()
        {
        }

        /// <summary>
        /// Closing makes ShowDialog return, and the code after it in OnLoginFailed restores the
        /// region.
        /// </summary>
        protected virtual void CloseLoginView()
        {
            // Close the login window; the Region is reactivated when ShowDialog returns
            loginWindow.Close();
        }

        protected virtual void ExecuteCancelCommand()
        {
            CloseLoginView();
        }

        protected virtual void FillAccountDetails(string username)
        {
            string[] splittedName = username.Split('\\');
            if (splittedName.Length != 2)
            {
                viewModel.Username = username;
                viewModel.Domain = string.Empty;
            }
            else
            {
                viewModel.Domain = splittedName[0];
                viewModel.Username = splittedName[1];
            }
        }

        /// <summary>
        /// Recomputes every message from scratch, so a message disappears as soon as its field
        /// becomes valid.
        /// </summary>
        protected virtual void EntryChanged()
        {
            viewModel.NameMessage = "";
            viewModel.PasswordMessage = "";
            viewModel.FirstnameMessage = "";
            viewModel.LastnameMessage = "";
            viewModel.ErrorMessage = "";

            if (string.IsNullOrEmpty(viewModel.Name))
            {
                viewModel.NameMessage = Localization.ResourceManager.Current.GetString("LoginControllerBase.UsernameValidation");
            }

            // An empty email is allowed; only a non-empty email is checked for format.
            if (!string.IsNullOrEmpty(viewModel.Email))
            {
                if (!Validator.IsEmailValid(viewModel.Email))
                    viewModel.EmailMessage = Localization.ResourceManager.Current.GetString("email_invalid");
                else
                    viewModel.EmailMessage = string.Empty;
            }
            else
            {
                viewModel.EmailMessage = string.Empty;
            }

            if (string.IsNullOrEmpty(viewModel.FirstName))
            {
                viewModel.FirstnameMessage = Localization.ResourceManager.Current.GetString("LoginControllerBase.UsernameValidation");
            }

            if (string.IsNullOrEmpty(viewModel.LastName))
            {
                viewModel.LastnameMessage = Localization.ResourceManager.Current.GetString("LoginControllerBase.LastNameValidation");
            }
        }
    }
}
