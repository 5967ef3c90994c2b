/*
 * Runs the login dialog's accept step: it connects a client context with a credential built from
 * the view model, checks that the server knows the current user, and can create that user through
 * the command dispatcher. It then stores the remember-me choices per server URL, puts the
 * credential on eventArgs and closes the view. Each failure sets ErrorMessage, clears IsLoading
 * and returns, so the dialog stays open for another try.
 */
using System;
using System.Net;
using System.Text;
using System.Windows;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.Login;
using Velrevio.Common.Utils;
using Velrevio.Communications;
using Velrevio.Model;
using Velrevio.Model.Commands.UserCommands;
using Velrevio.Model.Queries;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Velrevio.Login
{
    public class LoginController : LoginControllerBase
    {
        public LoginController(IUnityContainer container)
            : base(container)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // With Prism, the true argument keeps a strong reference to the OnLoginFailed handler,
            // so the subscription lasts as long as the aggregator does.
            eventAggregator.GetEvent<LoginFailedEvent>().Subscribe(OnLoginFailed, true);
        }
        protected override void ExecuteAcceptCommand()
        {
            base.ExecuteAcceptCommand();
            // Any early return below must reset IsLoading, and every error path does so before
            // returning.
            viewModel.IsLoading = true;
            NetworkCredential credential = new NetworkCredential(viewModel.Username, viewModel.Password, viewModel.Domain);
            IVelrevioClientContext clientContext = container.Resolve<IVelrevioClientContext>();

            // Connect runs outside the try, so only a LoginFailedException from the user query is
            // turned into a message here.
            clientContext.Connect(eventArgs.ServerUrl, false, credential);

            try
            {
                User user = new GetCurrentUserQuery().GetCurrentUser(clientContext.GetObjectContext(), credential);
                // A null user with CreateNewUser set does not fail here; it falls through to the
                // creation block below.
                if (user == null && !viewModel.CreateNewUser)
                { viewModel.ErrorMessage = ResourceManager.Current.GetString("user_not_exist"); viewModel.IsLoading = false; return; }
            }
            catch (LoginFailedException ex)
            {
                ClientExceptionLogger.LogError(ex);
                viewModel.ErrorMessage = ResourceManager.Current.GetString("login_incorrect"); viewModel.IsLoading = false; return;
            }

            // Creation needs both flags, and each attempt sends a new Guid as the user id.
            if (viewModel.AllowCreateNewUser && viewModel.CreateNewUser)
            {
                AddUserCommand command =
                    clientContext.CommandDispatcher.ResolveCommand<AddUserCommand>();

                AddUserCommandArgs args =
                    command.BuildCommandArgs(Guid.NewGuid(), viewModel.Name, viewModel.FirstName, viewModel.LastName, viewModel.Email);

                var commandResult = clientContext.CommandDispatcher.ExecuteCommand
                    <AddUserCommand, AddUserCommandArgs, AddUserUndoCommandArgs>(args);

                if (commandResult.IsSuccessful)
                {
                    MessageBox.Show(ResourceManager.Current.GetString("user_created_successfully"), ResourceManager.Current.GetString("user_created"));
                }
                else
                {
                    viewModel.ErrorMessage = ResourceManager.Current.GetString("error_occurred"); viewModel.IsLoading = false; return;
                }
            }

            // Settings are keyed by server URL; unticking RememberMe overwrites the stored
            // password and name with empty strings.
            UserSettings.SetRememberedMe(eventArgs.ServerUrl, viewModel.RememberMe);
            if (viewModel.RememberMe)
            {
                UserSettings.SetRememberedPassword(eventArgs.ServerUrl, viewModel.Password);
                UserSettings.SetRememberedUserName(eventArgs.ServerUrl, viewModel.Name);
            }
            else
            {
                UserSettings.SetRememberedPassword(eventArgs.ServerUrl, string.Empty);
                UserSettings.SetRememberedUserName(eventArgs.ServerUrl, string.Empty);
            }

            // The caller reads the credential from eventArgs after the view closes.
            eventArgs.NetworkCredential = credential;

            viewModel.IsLoading = false;
            CloseLoginView();
        }
    }
}
