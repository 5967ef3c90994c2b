/*
 * Builds FeedbackReport objects from the running assembly, the machine and an optional exception
 * and feedback text, and renders them as plain text. Each GenerateReport overload ends in the
 * two-argument one, passing null for a missing exception. ReportToString only reads the report,
 * adds the OS version when it renders, and skips the e-mail, feedback and exception blocks when
 * those fields are null or empty. The exception block comes from ExceptionHierarchyToString, which
 * walks the InnerException chain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Microsoft.Practices.Unity;
using Velrevio.Common;

namespace Velrevio.Ribbon.FeedBack
{
    class ReportGenerator
    {

        /// <summary>
        /// The feedback text is set to an empty string rather than null, so ReportToString omits it
        /// just as it would omit null.
        /// </summary>
        public FeedbackReport GenerateReport(Exception exception)
        {
            return GenerateReport(exception, String.Empty);
        }

        /// <summary>
        /// The cast picks the one-argument Exception overload over the string one, so the report
        /// gets no exception fields and empty feedback text.
        /// </summary>
        public FeedbackReport GenerateReport()
        {
            return GenerateReport((System.Exception)null);
        }

        public FeedbackReport GenerateReport(string UserFeedbackText)
        {
            return GenerateReport((System.Exception)null, UserFeedbackText);
        }

        /// <summary>
        /// The second argument is stored as feedback text.
        /// </summary>
        public FeedbackReport GenerateReport(Exception exception, string UserFeedbackText)
        {
            FeedbackReport report = new FeedbackReport();

            Assembly assembly = Assembly.GetExecutingAssembly();
            // GetExecutingAssembly returns the assembly that holds this class, so the version
            // shown is that assembly's version.
            report.AppVersion = assembly.GetName().Version.ToString();
            // Local time is stored, although the report labels it as a UTC date.
            report.ReportDate = DateTime.Now;
            report.MachineName = Environment.MachineName;

            report.UserFeedbackText = UserFeedbackText;

            // With no exception, ExceptionTitle, ExceptionText and ExceptionType are left
            // untouched, and ReportToString then prints no exception block.
            if (exception != null)
            {
                report.ExceptionTitle = exception.Message;
                report.ExceptionText = ExceptionHierarchyToString(exception);
                // ToString on a Type gives the full name, such as
                // System.InvalidOperationException, which FeedbackController puts into the e-mail
                // subject.
                report.ExceptionType = exception.GetType().ToString();
            }
            return report;
        }

        public string ReportToString(FeedbackReport report)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("Application version: {0}", report.AppVersion);
            builder.AppendLine();
            // ReportDate is printed in the current culture's default date and time format.
            builder.AppendFormat("Report UTC date: {0}", report.ReportDate);
            builder.AppendLine();
            builder.AppendFormat("Machine name: {0}", report.MachineName);
            builder.AppendLine();
            builder.AppendFormat("OS: {0}", Environment.OSVersion.VersionString);
            builder.AppendLine();

            if (!String.IsNullOrEmpty(report.UserEmail))
            {
                builder.AppendFormat("User email: {0}", report.UserEmail);
                builder.AppendLine();
            }

            // The extra AppendLine puts one blank line between the header fields and the feedback
            // text.
            if (!string.IsNullOrEmpty(report.UserFeedbackText))
            {
                builder.AppendLine();
                builder.AppendLine("User feedback text:");
                // write UserFeedbackText
                builder.AppendLine(report.UserFeedbackText);
            }

            // The exception block follows the feedback text with no blank line between them.
            if (!String.IsNullOrEmpty(report.ExceptionText))
            {
                builder.AppendLine("Exception: ");
                builder.Append(report.ExceptionText);
            }

            return builder.ToString();
        }

        string ExceptionHierarchyToString(Exception exception)
        {
            Exception current = exception;
            StringBuilder sb = new StringBuilder();

            int num = 0;
            while (current != null)
            {
                // The first pass writes the top-level heading; inner exceptions are then numbered
                // from 1.
                if (num++ == 0)
                    sb.AppendLine("Top-level Exception");
                else
                    sb.AppendLine("Inner Exception " + (num - 1));

                sb.AppendLine("Type:        " + current.GetType())

                  .AppendLine("Message:     " + current.Message)
                  .AppendLine("Source:      " + current.Source);

                // StackTrace is null for an exception that was created but never thrown, and the
                // stack line is then left out.
                if (current.StackTrace != null)
                    sb.AppendLine("Stack Trace: " + current.StackTrace.Trim());

                sb.AppendLine();
                current = current.InnerException;
            }

            string exceptionText = sb.ToString();
            // An empty char array makes TrimEnd remove trailing whitespace, including the final
            // blank line.
            return exceptionText.TrimEnd(new char[] { });
        }
    }
}
