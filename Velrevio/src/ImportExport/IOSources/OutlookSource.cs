/*
 * Brings Outlook mail into the app as tasks, and opens new Outlook mail drafts built from tasks,
 * through Outlook COM interop. SendTaskToOutlook, GetSelectedMailItem and ImportFrom (through
 * BuildViewModel) first call RetrieveOutlookProcessHandle to fill the shared olApp and olNS
 * fields, then release them, either in ReleaseOutlookProcess or inline. Releasing kills Outlook
 * when this class started it. ImportFrom shows a modal dialog over a background view on the UI
 * thread and turns the chosen mails into tasks. COM failures during import become a localized
 * message asking the user to run Outlook.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.FileSystem;
using Velrevio.Common.Localization;
using Velrevio.Common.RichText.XamlToHtmlParser;
using Velrevio.Common.Utils;
using Velrevio.ImportExport.Dialogs;
using Velrevio.Model;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Exception = System.Exception;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Action = System.Action;

namespace Velrevio.ImportExport.IOSources
{
    public class OutlookSource : MailSourceBase
    {
        /// <summary>
        /// Region where a background view is shown while the import dialog is open; the same name
        /// goes to ActivateView and DeactivateView so the same view is removed.
        /// </summary>
        private const string TOP_REGION = "TopLayerRegion";

        private Application olApp;
        private NameSpace olNS;
        /// <summary>
        /// True only when RetrieveOutlookProcessHandle started a new Outlook instance; the release
        /// paths kill the first process named OUTLOOK only when this is set.
        /// </summary>
        private bool KillOlProcess = false;

        /// <summary>
        /// Used by SendTaskToOutlook to publish the generated HTML body as a trace event.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        public OutlookSource(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Export is not available for this source; any call throws.
        /// </summary>
        public override IOActionResult ExportTo(string targetPath, IEnumerable<SerializableTask> tasks)
        {
            throw new InvalidOperationException("Outlook source does not support export");
        }

        /// <summary>
        /// The result holds one task per mail selected in the dialog; if the dialog is cancelled or
        /// closed, no tasks are added.
        /// </summary>
        public override IOActionResult ImportFrom(IUnityContainer container, string targetPath)
        {
            IOActionResult ioResult;
            try
            {
                OutlookImportWindow olWindow = null;
                // Runs on the calling thread before any UI work; forceNewApp is true, so this
                // throws when Outlook isn't running, and the catch below handles it.
                OutlookImportWindowVM vm = BuildViewModel();
                // The window is a WPF object and must be created on the dispatcher thread;
                // Dispatcher.Invoke blocks until this ends, so olWindow is set before the next
                // block uses it.
                ExecuteActionOnUIThread(() =>
                {
                    olWindow = new OutlookImportWindow();
                    olWindow.DataContext = vm;
                });
                bool? dialogResult = false;
                ExecuteActionOnUIThread(() =>
                {
                    BackgroundView bgView = new BackgroundView();
                    IRegionService rgnService =
                        container.Resolve<IRegionService>();
                    // Activated before the modal dialog and deactivated after it, so the
                    // background view covers the main window only while the dialog is up.
                    rgnService.ActivateView(bgView, TOP_REGION);
                    olWindow.Owner = System.Windows.Application.Current.MainWindow;
                    dialogResult = olWindow.ShowDialog();
                    // Handles are released as soon as the dialog closes; the loop below reads only
                    // the Title, Description and AttachmentPaths properties of each MailItemVM.
                    ReleaseOutlookProcess();
                    rgnService.DeactivateView(bgView, TOP_REGION);
                });

                ioResult = new IOActionResult();
                // ShowDialog returns null or false on cancel or close; only true imports.
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    foreach (MailItemVM mailVM in vm.SelectedMails)
                    {
                        ioResult.ResultTasks.Add(new SerializableTask()
                        {
                            Title = mailVM.Title,
                            Description = mailVM.Description,
                            AttachmentPaths = mailVM.AttachmentPaths
                        });
                    }
                }
            }
            catch (Exception outlookException)
            {
                // COM errors get a localized hint to run Outlook, with OverrideExceptionMessage
                // set; other exceptions are wrapped unchanged.
                if (outlookException is COMException)
                {
                    ioResult = new IOActionResult(new InvalidOperationException(ResourceManager.Current.GetString("try_run_outlook")));
                    ioResult.OverrideExceptionMessage = true;
                }
                else
                {
                    ioResult = new IOActionResult(outlookException);
                }
                
            }
            return ioResult;
        }

        /// <summary>
        /// Opens a new Outlook mail draft for task t without sending it. A header block with the
        /// board, task link, due date and category goes at the start of the body, the description
        /// converted from XAML follows, and a signature goes at the end.
        /// </summary>
        public void SendTaskToOutlook(Task t, string boardName, string taskId, string recipient,
            DateTime? dueDate, string categoryName, string description, List<string> attachmentUrls, string workspaceUrl)
        {
            // Throws InvalidOperationException if Outlook is not running; this method never starts
            // it, so KillOlProcess ends up false.
            RetrieveOutlookProcessHandle(true);
            MailItem mi = olApp.CreateItem(OlItemType.olMailItem) as MailItem;
            if (!string.IsNullOrEmpty(recipient))
                mi.Recipients.Add(recipient);
            mi.Subject = GetSubjectLine(taskId, t.Name, dueDate);

            StringBuilder sb = new StringBuilder();
            string signature = string.Format(ResourceManager.Current.GetString("sent_from_velrevio_html"),
                $"<a href=\"www.velrevio.com/?utm_source=ey&utm_medium=fa&utm_campaign=mail_fa\">{"www.velrevio.com"}</a>");
            string htmlBody = HtmlFromXamlConverter.ConvertXamlToHtml(description);
            // An empty conversion is replaced by an empty html skeleton so the body-tag
            // replacements below have tags to match.
            htmlBody = string.IsNullOrEmpty(htmlBody) ? "<html><body></body></html>" : htmlBody;

            htmlBody = htmlBody.Replace("</body>", "<div>" + signature + "</div></body>");

            sb.AppendLine($"{ResourceManager.Current.GetString("board")}: {boardName} <br/>");
            sb.AppendLine($"URL: <a href=\"{LinkHelper.GetTaskLink(workspaceUrl, t.ItemId)}\">{LinkHelper.GetTaskLink(workspaceUrl, t.ItemId)}</a> <br/>");
            if (dueDate.HasValue)
                sb.AppendLine($"{ResourceManager.Current.GetString("email_due_date")}: {dueDate.Value.ToShortDateString()} <br/>");
            if (!string.IsNullOrEmpty(categoryName))
                sb.AppendLine($"{ResourceManager.Current.GetString("email_category")}: {categoryName} <br/>");
            // Only a label is written here; the description text itself is the converted XAML
            // already in htmlBody.
            if (!string.IsNullOrEmpty(description))
                sb.AppendLine($"{ResourceManager.Current.GetString("email_description")}: <br/>");

            // Matches only the exact text <body>, so a body tag written with attributes gets no
            // header block.
            htmlBody = htmlBody.Replace("<body>", "<body><div>" + sb.ToString() + "</div>");
            mi.HTMLBody = string.IsNullOrEmpty(htmlBody) ? signature : htmlBody;

            // Each path is attached by value, so the file content is copied into the mail;
            // attachmentUrls must not be null, or the foreach throws.
            foreach (string url in attachmentUrls)
            {
                mi.Attachments.Add(url, OlAttachmentType.olByValue, Type.Missing, Type.Missing);
            }

            // Display(false) shows the draft without blocking. The handles are released right
            // after, and since Outlook was already running, it stays open with the draft.
            mi.Display(false);
           ReleaseOutlookProcess();

            _eventAggregator.GetEvent<TraceEvent>().Publish("Outlook: " + htmlBody);
        }
        

       /// <summary>
       /// Reads the mails selected in Outlook's active explorer into view models and saves their
       /// attachments to disk; unlike the other paths, it may start Outlook and then kill it when
       /// done.
       /// </summary>
       public IEnumerable<MailItemVM> GetSelectedMailItem()
        {
            RetrieveOutlookProcessHandle(false);
            List<MailItemVM> mailItems = new List<MailItemVM>();
            Explorer explorer = olApp.ActiveExplorer();
            dynamic selection = explorer.Selection;
            MailItem mi;
            // Outlook collections are 1-based, so i runs from 1 to Count.
            for (int i = 1; selection.Count >= i; i++)
            {
                mi = (MailItem)selection[i];
                if (mi != null)
                {
                    // Description holds HTML for HTML-format mail and the plain body for any other
                    // format.
                    MailItemVM mailVM = new MailItemVM
                    {
                        Title = mi.Subject,
                        Description = mi.BodyFormat == OlBodyFormat.olFormatHTML ? mi.HTMLBody : mi.Body,
                    };                    
                    DownloadAttachments(mi, mailVM.AttachmentPaths);
                    mailItems.Add(mailVM);
                    // Each item is released once its attachments are saved and its data is copied.
                    Marshal.ReleaseComObject(mi);
                }                
            }

            Marshal.ReleaseComObject(olApp);
            Marshal.ReleaseComObject(explorer);
            Marshal.ReleaseComObject(olNS);

            // Kills the first OUTLOOK process only if this call started Outlook; when no process
            // is found, nothing is killed.
            Process outlookProcess = Process.GetProcessesByName("OUTLOOK").FirstOrDefault();
                        olApp = null;
            olNS = null;
            explorer = null;
            if (KillOlProcess && outlookProcess != null)
            {
                outlookProcess.Kill();
            }
            return mailItems;
        }

        /// <summary>
        /// Saves each attachment of mi into the attachments folder and adds the saved path to
        /// destination; a failure on one attachment is logged and the loop moves on to the next.
        /// </summary>
        public static void DownloadAttachments(MailItem mi, List<string> destination)
        {
            if (mi.Attachments.Count > 0)
            {
                // Attachments are indexed from 1.
                for (int j = 1; j <= mi.Attachments.Count; j++)
                {
                    try
                    {
                        string attName = Path.GetFileName(mi.Attachments[j].FileName);
                        // Rejects names that are blank or made only of dots: for example, ".."
                        // trims to an empty string.
                        if (string.IsNullOrWhiteSpace(attName) || attName.Trim('.').Length == 0)
                        {
                            throw new InvalidDataException("Invalid attachment file name");
                        }
                        string destPath = Path.Combine(VelrevioFileSystem.AttachmentsFolder, attName);
                        // Finds a free name by adding a counter prefix: if report.pdf exists it
                        // tries (1)report.pdf, then (2)report.pdf, and so on.
                        for (int i = 1; File.Exists(destPath); i++)
                        {
                            destPath = Path.Combine(VelrevioFileSystem.AttachmentsFolder, $"({i}){attName}");
                        }
                        mi.Attachments[j].SaveAsFile(destPath);
                        destination.Add(destPath);
                    }
                    catch (Exception ee)
                    {
                        ClientExceptionLogger.LogError(ee, "Failed to parse mail attachment");
                    }
                }
            }
        }

        /// <summary>
        /// Uses forceNewApp true, so import needs Outlook to be running; the view model gets the
        /// MAPI namespace, which ReleaseOutlookProcess later releases.
        /// </summary>
        private OutlookImportWindowVM BuildViewModel()
        {
            RetrieveOutlookProcessHandle(true);
            OutlookImportWindowVM vm = new OutlookImportWindowVM(olNS);
            return vm;
        }

        /// <summary>
        /// Retrieve the handle of Outlook process
        /// 1. If Outlook process is running, open the running process
        ///     otherwise, if forceNewApp is false, create the new process of Outlook
        /// 2. If the Outlook process is not created by Velrevio, KillOlProcess must be set to false
        /// </summary>
        /// <param name="forceNewApp">If set to true, will not create new Outlook process. Instead the method will
        /// throw InvalidOperationException if Outlook is not running</param>
        private void RetrieveOutlookProcessHandle(bool forceNewApp)
        {
            // Any running OUTLOOK process counts; the running instance is attached with
            // GetActiveObject and marked as not started here.
            if (Process.GetProcessesByName("OUTLOOK").Count() > 0)
            {
                olApp = Marshal.GetActiveObject("Outlook.Application") as Application;

                KillOlProcess = false;
            }
            else if (!forceNewApp)
            {
                // Creates a new COM instance from a fixed class id; setting KillOlProcess makes
                // the release paths kill it.
                Type t = Marshal.GetTypeFromCLSID(
                    new Guid("0006F03A-0000-0000-C000-000000000046"));
                olApp = (Application)Activator.CreateInstance(t);
                KillOlProcess = true;
            }                
            else
                throw new InvalidOperationException("Outlook must be running or invalid state");
            // Both fields are overwritten on each call.
            olNS = olApp.GetNamespace("MAPI");
        }

        /// <summary>
        /// FinalReleaseComObject drops every runtime reference to the COM objects and throws on
        /// null, so this needs a prior RetrieveOutlookProcessHandle; the fields are nulled at the
        /// end.
        /// </summary>
        private void ReleaseOutlookProcess()
        {
            Marshal.FinalReleaseComObject(olApp);
            Marshal.FinalReleaseComObject(olNS);
            Process outlookProcess = Process.GetProcessesByName("OUTLOOK").FirstOrDefault();
            if (KillOlProcess && outlookProcess != null)
            {
                outlookProcess.Kill();
            }
            olApp = null;
            olNS = null;
        }

        /// <summary>
        /// Runs action synchronously on the WPF dispatcher thread and returns after it completes;
        /// an exception thrown inside reaches the caller.
        /// </summary>
        private void ExecuteActionOnUIThread(Action action)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(
                () =>
                {
                    action();
                });
        }

    }
}
