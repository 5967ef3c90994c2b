/*
 * Shows a modal feedback dialog for a report and carries out the dialog's commands. The
 * constructor runs Initialize, which creates one view model and one window and wires Close, Copy,
 * Save and Email to private methods. Every command works on the same
 * FeedbackWindowViewModel.Report. Show stores the report and fills UserEmail from the config file.
 * It then shows the window modally and returns the view model's TryToContinue flag, or false if
 * anything throws. Email posts the report as form values to a fixed HTTPS endpoint and closes the
 * window only when the reply is exactly "OK". A closed WPF Window cannot be shown again, so each
 * controller instance supports one Show.
 */
using System.IO;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Common;
using System.Xml.Linq;
using System.Net;
using System.Collections.Specialized;

namespace Velrevio.Ribbon.FeedBack
{
    class FeedbackController
    {
        public FeedbackWindowViewModel FeedbackWindowViewModel { get; private set; }
        private FeedbackWindow FeedbackWindow { get; set; }

        public string EmailDefaultFrom = "noreply@feedback.example";
        public string EmailUser = string.Empty;
        public string EmailPassword = string.Empty;
        /// <summary>
        /// {0} receives Report.AppVersion in Email; for version 2.1 this gives "Version: 2.1. User
        /// feedback".
        /// </summary>
        public string FeedbackSubject = "Version: {0}. User feedback";
        /// <summary>
        /// {0} receives the app version and {1} the report's ExceptionType; used only when
        /// HasException is true.
        /// </summary>
        public string ExceptionSubject = "Version: {0}. Exception type: {1}";
        /// <summary>
        /// A relative path, resolved against the process's current directory. GetLastUsedEmail
        /// reads it and Email writes it.
        /// </summary>
        readonly string EmailFile = "feedbackcfg.xml";
        public int EmailPort = 25;

        public FeedbackController()
        {
            Initialize();
        }

        /// <summary>
        /// Builds the report with a null dump URL, using a new ReportGenerator directly rather than
        /// one from a container.
        /// </summary>
        public bool Show(System.Exception ex)
        {
            FeedbackReport report = new ReportGenerator().GenerateReport(ex, null);
            return Show(report);
        }
        
        public bool Show(FeedbackReport report)
        {
           
            try
            {
                FeedbackWindowViewModel.Report = report;
                // Overwrites any UserEmail the report already carried, with an empty string when
                // no remembered address exists.
                FeedbackWindowViewModel.Report.UserEmail = GetLastUsedEmail();
                // Set once the report is complete: the view model raises no change notifications.
                FeedbackWindow.DataContext = FeedbackWindowViewModel;
                // Setting Owner keeps the dialog tied to the main window while it blocks.
                FeedbackWindow.Owner = Application.Current.MainWindow;
                FeedbackWindow.ShowDialog();

                // Initialize sets this to true before the dialog opens. The catch below turns any
                // exception from building or showing the dialog into false.
                return FeedbackWindowViewModel.TryToContinue;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Must run before Show, because Show dereferences both the view model and the window
        /// created here.
        /// </summary>
        void Initialize()
        {
            FeedbackWindowViewModel = new FeedbackWindowViewModel();
            FeedbackWindowViewModel.TryToContinue = true;
            FeedbackWindowViewModel.CloseCommand = new DelegateCommand<object>(o => Close());
            FeedbackWindowViewModel.CopyCommand = new DelegateCommand<object>(o => Copy());
            FeedbackWindowViewModel.SaveCommand = new DelegateCommand<object>(o => Save());
            FeedbackWindowViewModel.EmailCommand = new DelegateCommand<object>(o => Email());
            FeedbackWindow = new FeedbackWindow();
        }

        void Save()
        {
            string report = new ReportGenerator().ReportToString(FeedbackWindowViewModel.Report);

            var sfd = new Microsoft.Win32.SaveFileDialog
            {
                FileName = "Velrevio usage feedback.txt",
                Filter = "Text document (.txt)|*.txt|All Files|*.*"
            };

            var result = sfd.ShowDialog();
            // SaveFileDialog.ShowDialog returns a nullable bool, so only an explicit confirmation
            // writes the file. Write errors propagate out of the command.
            if (result == true)
            {
                string fileName = sfd.FileName;
                File.WriteAllText(fileName, report);
            }
        }

        void Copy()
        {
            string report = new ReportGenerator().ReportToString(FeedbackWindowViewModel.Report);
            Clipboard.SetText(report);
        }

        void Close()
        {
            FeedbackWindow.Close();
        }

        /// <summary>
        /// Expects the shape Email writes, a config root with one mail element. It returns empty
        /// when the file is missing or cannot be parsed as XML.
        /// </summary>
        string GetLastUsedEmail()
        {
            if (!File.Exists(EmailFile)) return string.Empty;
            XElement root;
            try
            {
                root = XElement.Load(EmailFile);
            }
            catch
            {
                return string.Empty;
            }

            return root.Element("mail").Value;
        }
 
        void Email()
        {
            // With no address entered, the user answers a localized yes/no prompt; No cancels
            // sending before anything is saved or posted.
            if (string.IsNullOrEmpty(FeedbackWindowViewModel.Report.UserEmail))
            {
                if (MessageBox.Show(Common.Localization.ResourceManager.Current.GetString("email_not_entered"),
                                    Common.Localization.ResourceManager.Current.GetString("attention"),
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Asterisk) == MessageBoxResult.No)
                    return;
            }

            string report = new ReportGenerator().ReportToString(FeedbackWindowViewModel.Report);

            string fromEmail = string.IsNullOrEmpty(FeedbackWindowViewModel.Report.UserEmail) ? EmailDefaultFrom : FeedbackWindowViewModel.Report.UserEmail;

            // Only an address the user actually entered is remembered. Save errors are swallowed
            // so that the feedback is still sent.
            if (!string.IsNullOrEmpty(FeedbackWindowViewModel.Report.UserEmail))
            {
                XElement last = new XElement("config",
                    new XElement("mail", fromEmail));

                try
                {
                    last.Save(EmailFile);
                }
                catch
                {
                }
            }

            string subject = string.Empty;
            // HasException is true when the report's ExceptionText is non-empty, which selects the
            // exception subject format.
            if (FeedbackWindowViewModel.HasException)
            {
                subject = string.Format(ExceptionSubject, FeedbackWindowViewModel.Report.AppVersion, FeedbackWindowViewModel.Report.ExceptionType);
            }
            else
                subject = string.Format(FeedbackSubject, FeedbackWindowViewModel.Report.AppVersion);

            var url = "https://get.feedback.example/Feedback/FeedbackRecipient.ashx";

            WebClient w = new WebClient();
            var data = new NameValueCollection();

            data.Add("subject", subject);
            data.Add("from", string.IsNullOrEmpty(FeedbackWindowViewModel.Report.UserEmail) ? EmailDefaultFrom : FeedbackWindowViewModel.Report.UserEmail);
            data.Add("content", report);
            // The whole dump file is read into memory and sent base64-encoded in the "file" field,
            // which grows it by a third: 3 bytes become 4 characters.
            MemoryStream ms = new MemoryStream();
            if (!string.IsNullOrEmpty(FeedbackWindowViewModel.Report.DumpFileUrl))
            {

                System.IO.FileInfo file = new System.IO.FileInfo(FeedbackWindowViewModel.Report.DumpFileUrl);

                using (System.IO.FileStream reader = file.OpenRead())
                {
                    CopyStream(reader, ms);
                }

                string buffer = System.Convert.ToBase64String(ms.ToArray());
                data.Add("file", buffer);
            }


            string result;
            try
            {
                // UploadValues posts the collection as a URL-encoded form and returns the response
                // body, which is decoded as UTF-8. A network error's message takes the body's
                // place, so it can never equal "OK".
                result = System.Text.Encoding.UTF8.GetString(w.UploadValues(url, data));
            }
            catch (System.Exception ex)
            {
                result = ex.Message;
            }


            // Success needs the exact body "OK". On any other reply the window stays open, so the
            // user can retry, save or copy.
            if (result != "OK")
                MessageBox.Show(Common.Localization.ResourceManager.Current.GetString("email_not_sent"),
                                    Common.Localization.ResourceManager.Current.GetString("attention"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk);
            else
            {
                MessageBox.Show(Common.Localization.ResourceManager.Current.GetString("email_sent"),
                                    Common.Localization.ResourceManager.Current.GetString("attention"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk);
                ms.Close();
                Close();
            }


        }

        /// <summary>
        /// Copies in 8192-byte chunks until Read returns 0. For example, 20000 bytes are written as
        /// 8192, 8192 and 3616. Neither stream is rewound or closed.
        /// </summary>
        public static void CopyStream(Stream sourceStream, Stream destinationStream)
        {
            int ReadBuffer = 0;
            byte[] buffer = new byte[8192];

            while ((ReadBuffer = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                destinationStream.Write(buffer, 0, ReadBuffer);

        }
    }
}
