/*
 * Checks whether this client is recent enough for the server it connects to and, if not, offers
 * and runs a self-update. CheckVersionCompatibilityWithServer records the server version in
 * SERVER_VERSION and compares the server's minimal compatible client version with the running
 * assembly's version. When the client is too old it either returns false quietly or shows
 * UpdateDialog on the UI thread. Accepting closes the workspace, downloads the setup package into
 * the temp folder, sets LockOnUpdateHelper.IsLocked, then launches the updater from the temp
 * folder and shuts the application down. If the updater does not stay running, it runs the setup
 * package instead.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Common.ServiceContracts;
using Velrevio.Common.UpdateDialog;
using Velrevio.Common.Utils;
using Velrevio.Communications;
using Velrevio.Communications.Client;
using Velrevio.Model.Properties;
using Velrevio.Ribbon.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace Velrevio.Model
{
    public class UpdateController
    {
        private static string SITE_ERROR = "site error";

        /// <summary>
        /// Built once when the type is first used, from the configured site URL. Changing the
        /// setting at run time does not affect these values.
        /// </summary>
        private static string CLIENT_VERSION_URL = Settings.Default.VelrevioSiteUrl + "/Home/GetLatestClientVersion";
        private static string CLIENT_FILES_URL = Settings.Default.VelrevioSiteUrl + "/Home/GetLatestClientFiles";

        private const string TOP_REGION = "LoaderRegion";

        /// <summary>
        /// Server version from the latest check. When no remote check applies, this holds the
        /// client's own assembly version.
        /// </summary>
        public static string SERVER_VERSION { get; private set; }

        private IEventAggregator eventAggregator;
        private IUnityContainer container;

        public UpdateController(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            this.container = container;
        }

        /// <summary>
        /// Returns false only when the server requires a newer client, whether or not the user
        /// accepts the update. Returns true for local or empty URLs, while an update is in
        /// progress, when the client is new enough, or when any step throws.
        /// </summary>
        public bool CheckVersionCompatibilityWithServer(string serverUrl, NetworkCredential networkCredential, bool forceCheck)
        {
            // Reset first so a previous check's value does not remain if the server call below
            // throws.
            SERVER_VERSION = string.Empty;

            if (!string.IsNullOrEmpty(serverUrl)
                && !serverUrl.StartsWith("local://")
                && !LockOnUpdateHelper.IsLocked)
            {
                var agentFactory = container.Resolve<IServiceAgentFactory>();
                var checker = agentFactory.GetService<IUpdateService>(serverUrl, networkCredential);

                SERVER_VERSION = checker.GetServerVersion();
            }
            else
            {
                SERVER_VERSION = VersionHelper.GetCurrentAssemblyVersion();
            }
            // Starts as false, so with prompting disabled the update branch does nothing and the
            // method returns false.
            bool? result = false;

            try
            {
                // Same conditions as above: a local source, no URL, or an update already under way
                // never blocks the client.
                if (string.IsNullOrEmpty(serverUrl)
                    || serverUrl.StartsWith("local://")
                    || LockOnUpdateHelper.IsLocked)
                {
                    return true;
                }

                var agentFactory = container.Resolve<IServiceAgentFactory>();
                var updateChecker = agentFactory.GetService<IUpdateService>(serverUrl, networkCredential);

                string minportedVersionAssembly = updateChecker.GetMinimalCompatibleClientVersion();
                var clientVersionAssembly = VersionHelper.GetCurrentAssemblyVersion();

                var serverVersionAssembly = UpdateController.SERVER_VERSION ?? updateChecker.GetServerVersion();

                eventAggregator.GetEvent<TraceEvent>().Publish("Server version: " + serverVersionAssembly);

                // Enters the update path when CompareVersions ranks the server's minimal
                // compatible version above the running client's version.
                if (VersionHelper.CompareVersions(minportedVersionAssembly, clientVersionAssembly) > 0)
                {
                    eventAggregator.GetEvent<NewUpdateAvailableEvent>().Publish(null);

                    // Prompting is skipped only when the user disabled it and the caller did not
                    // force the check.
                    if (UserSettings.DisablePromptUpdate && !forceCheck)
                    {
                        result = false;
                    }
                    else
                    {
                        // The dialog must be created on the UI thread. Invoke blocks until the
                        // dialog closes, so result is set before it is read below.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            result = ShowUpdateDialog();
                        }));
                    }

                    if (result.Value)
                    {
                        // close workspace before updating
                        eventAggregator
                            .GetEvent<CloseWorkspaceEvent>()
                            .Publish(null);

                        // Downloads and hands over to the updater. On success the application
                        // shuts down inside this call.
                        DownloadAndUpdateClient();
                    }

                    // Reached whether the user accepted or declined, so the caller always sees an
                    // outdated client as incompatible.
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in the check, dialog or update is logged and treated as compatible
                // by the return below.
                ClientExceptionLogger.LogError(ex);
            }

            return true;
        }

        /// <summary>
        /// Downloads the client setup package into the temp folder. The workspace is closed and the
        /// loader is shown on the UI thread first.
        /// </summary>
        private void ClientSetupFileDownload()
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                eventAggregator
                    .GetEvent<CloseWorkspaceEvent>()
                    .Publish(null);

                eventAggregator
                    .GetEvent<ShowLoaderEvent>()
                    .Publish("Downloading updates...");
            }));

            // get key
            var licenseService = container.Resolve<ILicenseService>();
            string licenseKey = licenseService.GetActivationKey();

            // Fixed file name in the temp folder; FileMode.Create overwrites any earlier download.
            string tempPath = Path.GetTempPath();
            string setupPath = Path.Combine(tempPath, "Velrevio.Board.Setup.msi");

            string clientVersion = VersionHelper.GetCurrentAssemblyVersion();

            NameValueCollection postData = new NameValueCollection();
            postData.Add("licenseKey", licenseKey);
            postData.Add("clientVersion", clientVersion);

            // Posts the activation key and current client version to the files URL and takes the
            // whole response body as the package bytes.
            byte[] response = WebClientHelper.GetResponse(CLIENT_FILES_URL, postData);

            var fs = new FileStream(setupPath, FileMode.Create, FileAccess.ReadWrite);
            fs.Write(response, 0, response.Length);
            fs.Flush(); 
            fs.Close();
        }
        
        /// <summary>
        /// The package is fully written before the lock is set and the updater starts, so the
        /// fallback in StartUpdater has a setup file to run.
        /// </summary>
        private void DownloadAndUpdateClient()
        {
            ClientSetupFileDownload();
            
            // Once set, every later compatibility check returns true at once, without contacting
            // the server.
            LockOnUpdateHelper.IsLocked = true;
            // Called directly rather than as a completion handler; StartUpdater never reads either
            // argument.
            StartUpdater(null, new System.ComponentModel.RunWorkerCompletedEventArgs(null, null, true));
        }

        private void StartUpdater(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // get updater from the application directory
            string updaterDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string currentUpdaterPath = Path.Combine(updaterDir, "VelrevioClientUpdater.exe");

            // then copy updater to Temp location
            string tempPath = Path.GetTempPath();
            string tempUpdaterPath = Path.Combine(tempPath, "VelrevioClientUpdater.exe");

            // The updater is copied into the temp folder, overwriting any earlier copy, and runs
            // from there.
            File.Copy(currentUpdaterPath, tempUpdaterPath, true);

            // Quoted so an application directory containing spaces reaches the updater as a single
            // argument.
            string updateDir = "\"" + updaterDir + "\"";

            var process = Process.Start(tempUpdaterPath, updateDir);
            // Waits half a second, then checks whether the updater is still running to decide
            // between shutting down and the fallback.
            Thread.Sleep(500);
            eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);

            // If the updater failed to start or exited within that wait, the user is told and the
            // downloaded setup package is started instead. The application is not shut down in
            // this case.
            if (process == null || process.HasExited)
            {
                // inform the user
                MessageBox.Show(ResourceManager.Current.GetString("message_updater_failed"),
                                ResourceManager.Current.GetString("Attention"));

                // run the setup package
                string setupPath = Path.GetTempPath();
                string setupFile = Path.Combine(setupPath, "Velrevio.Board.Setup.msi");

                Process.Start(setupFile);
            }
            else
                Application.Current.Shutdown();
        }


        /// <summary>
        /// Shows the update dialog as a modal window owned by the main window. Must run on the UI
        /// thread; returns the dialog's result, true meaning the user accepted.
        /// </summary>
        private bool? ShowUpdateDialog()
        {
            var background = new BackgroundView();

            IRegionService regionService = container.Resolve<IRegionService>();

            var popUp = new UpdateDialog();
            popUp.Owner = Application.Current.MainWindow;

            // A background view covers the loader region while the modal dialog is open.
            // ShowDialog blocks until the dialog closes, and the background view is then
            // deactivated.
            regionService.ActivateView(background, TOP_REGION);
            bool? result = popUp.ShowDialog();
            regionService.DeactivateView(background, TOP_REGION);

            return result;
        }
    }
}
