/*
 * Implements IFeedbackService by resolving ReportGenerator and FeedbackController from the
 * injected Unity container on each call. Each public entry point first builds a FeedbackReport,
 * either from an exception, from a user's text, or empty. It then passes the report to the
 * controller's modal Show. The exception overloads return Show's result, which is false if the
 * dialog could not be shown.
 */
using System;
using Microsoft.Practices.Unity;
using Velrevio.Common;

namespace Velrevio.Ribbon.FeedBack
{
    public class FeedbackService : IFeedbackService
    {
        private readonly IUnityContainer container;

        public bool HandleUnhandledException(Exception exception, string dumpFileUrl)
        {
            // The report is generated with an empty dump URL, and the caller's URL is assigned
            // afterwards; Email later reads and uploads that file.
            FeedbackReport report = GenerateReport(exception, String.Empty);
            report.DumpFileUrl = dumpFileUrl;
            return ShowFeedbackWindow(report);
        }

        public bool HandleUnhandledException(FeedbackReport report)
        {
            return ShowFeedbackWindow(report);
        }

        public void ShowFeedbackWindow()
        {
            // A null exception and an empty dump URL produce a plain feedback report with no
            // exception details.
            ShowFeedbackWindow(GenerateReport((Exception)null, String.Empty));
        }


        public void ShowFeedbackWindow(string UserFeedbackText)
        {
            ShowFeedbackWindow(GenerateReport(UserFeedbackText));
        }


        public FeedbackService(IUnityContainer container)
        {
            this.container = container;
        }

        bool ShowFeedbackWindow(FeedbackReport report)
        {
            return container.Resolve<FeedbackController>().Show(report);
        }

        FeedbackReport GenerateReport(Exception exception, string dumpFileUrl)
        {
            return container.Resolve<ReportGenerator>().GenerateReport(exception, dumpFileUrl);
        }

        FeedbackReport GenerateReport(string UserFeedbackText)
        {
            return container.Resolve<ReportGenerator>().GenerateReport(UserFeedbackText);
        }
    }
}
