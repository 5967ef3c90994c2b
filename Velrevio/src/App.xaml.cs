/*
 * Starts the WPF app by setting the UI language from the current culture and checking the
 * licensing installation. If the check passes, it runs base startup and the bootstrapper with the
 * command-line arguments and a license service; otherwise it exits with code 1. Unhandled
 * dispatcher exceptions are logged and shown in a feedback window.
 */
using System.Windows;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Threading;
using Microsoft.Licensing;
using Microsoft.Practices.Prism;
using Velrevio.Common.Localization;
using Velrevio.SplashScreen;
using Velrevio.Common;
using Velrevio.Utils;
using Velrevio.Common.ServiceContracts;
using Velrevio.Login;
using Velrevio.Ribbon.Services;
using Slps.Licensing.Installation;
using Velrevio.Common.Utils;

namespace Velrevio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {


        public App()
        {
            // Subscribed in the constructor so that exceptions thrown during OnStartup and
            // bootstrapping reach this handler too.
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Dispatcher_UnhandledException);
        }

        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Log the exception before throw it
            ClientExceptionLogger.LogError(e.Exception, null);
            // e.Handled is left false, so WPF still treats the exception as unhandled after this
            // handler returns.
            new Velrevio.Ribbon.FeedBack.FeedbackController().Show(e.Exception);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            //Set the Language for all the WPF elements
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            if (VerifyInstalled())
                Execute(e);
            else
                Shutdown(1);
        }

        /// <summary>
        /// Returns false only on StorageInaccessibleException, after showing its message under a
        /// localized caption; any other exception propagates out of OnStartup.
        /// </summary>
        static bool VerifyInstalled()
        {
            try
            {
                using (Installer installer = new Installer())
                {
                    installer.VerifyInstalled();
                }
                return true;
            }
            catch (StorageInaccessibleException ex)
            {
                MessageBox.Show(ex.Message, ResourceManager.Current.GetString("licensing_installation_issue"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private void Execute(StartupEventArgs e)
        {
            SplashScreenViewModel splashScreenVM = null;
            SplashScreenView splashScreenView = null;
            ILicenseService licenseService = new LicenseService();
            // Base startup runs only after the installation check passes, and before the license
            // check and bootstrapper.
            base.OnStartup(e);
            // Trial status is recorded for analytics before the bootstrapper runs.
            AnalyticsHelper.Current.IsTrial = licenseService.IsTrial();
            var bootstrapper = new VelrevioBootstrapper(e.Args, splashScreenView, splashScreenVM, licenseService);
            bootstrapper.Run();
        }
    }
}
