/*
 * Shows the changelog dialog. The view model is resolved once when the controller is built. Each
 * Show call resolves a new window, fills the shared view model with the changelog text, version
 * and build date, and shows the window modally over the main window. GatherChangelogInfo reads
 * ChangeLog.txt from beside the executing assembly and reports any read failure with a sentinel
 * string, which Show replaces with a localized message. An analytics event is published after the
 * dialog closes.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.Model;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Velrevio.Ribbon.Changelog
{
    internal class ChangelogController
    {
        #region Fields

        private readonly IUnityContainer container;
        /// <summary>
        /// This view model is reused across Show calls, so values from an earlier call remain until
        /// they are overwritten.
        /// </summary>
        private ChangelogWindowViewModel changelogWindowViewModel;
        private ChangelogWindow changelogWindow;
        private readonly IEventAggregator eventAggregator;

        #endregion

        #region Initialization Code
        private List<string> ChangeList = new List<string>();
        public ChangelogController(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.container = container;
            this.eventAggregator = eventAggregator;
            Initialize();
        }


        private void Initialize()
        {
            this.changelogWindowViewModel = container.Resolve<ChangelogWindowViewModel>();
        }

        #endregion

        #region Controller Actions

        public bool Show()
        {
            try
            {
                changelogWindow = container.Resolve<ChangelogWindow>();
                changelogWindow.DataContext = this.changelogWindowViewModel;
                changelogWindow.Owner = Application.Current.MainWindow;

                string changelogText = GatherChangelogInfo();
                // The match is exact, so a file whose only line is that text comes back with a
                // trailing newline and is not treated as missing.
                bool changelogMissing = changelogText.Equals("File not found");
                if (changelogMissing)
                    this.changelogWindowViewModel.ChangelogText = ResourceManager.Current.GetString("changelog_missing");

                System.Reflection.Assembly activeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                changelogWindowViewModel.Version = activeAssembly.GetName().Version.ToString(3);

                string filePath = activeAssembly.Location;
                // The assembly file's creation time serves as the version date, and only its date
                // part is kept below.
                DateTime dtmLastModified = File.GetCreationTime(filePath);

                changelogWindowViewModel.VersionDate = dtmLastModified.Date;
                if (!changelogMissing)
                    changelogWindowViewModel.ChangelogText = changelogText;

                changelogWindow.ShowDialog();

                // This runs only after ShowDialog returns, which is once the user has closed the
                // window.
                eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs() { Title = "About", Url = "Configure/Workspace/UpdateSection" });

                return true;
            }
            catch (Exception ex)
            {
                // Any failure above, including failing to resolve the window, returns false
                // instead of propagating.
                return false;
            }

        }

        private string GatherChangelogInfo()
        {
            string changeLogText = "";

            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\ChangeLog.txt";

            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    string currentLine;

                    // ReadLine drops line terminators, so each line is given a "\n". Lines "a" and
                    // "b" give "a\nb\n", and an empty file gives an empty string.
                    while ((currentLine = sr.ReadLine()) != null)
                    {
                        changeLogText = changeLogText + currentLine;
                        changeLogText = changeLogText + "\n";
                    }
                }
            }
            catch (Exception ex)
            {
                // Every read error, not only a missing file, maps to this sentinel, which Show
                // checks by exact comparison.
                return "File not found";
            }

            return changeLogText;
        }
        #endregion
    }
}
