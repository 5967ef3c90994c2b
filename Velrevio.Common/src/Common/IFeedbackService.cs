using System;

namespace Velrevio.Common
{
    /// <summary>Reports errors and user feedback through the feedback window.</summary>
    public interface IFeedbackService
    {
        bool HandleUnhandledException(Exception exception, string dumpFileUrl);
        bool HandleUnhandledException(FeedbackReport report);
        void ShowFeedbackWindow();
        void ShowFeedbackWindow(string userFeedbackText);
    }
}
