/*
 * Composes a plain-text email about a task and hands it to a MAPI object, which shows it as a mail
 * popup. The body lists the board name and the task link, then the due date, category and
 * description when they are present, and ends with a localized footer. The subject comes from
 * GetSubjectLine in the base class, and the finished body is also published as a TraceEvent before
 * sending.
 */
using Velrevio.Common.Events;
using Velrevio.Model;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Text;
using Velrevio.Common;
using Velrevio.Common.Extensions;
using Velrevio.Common.Utils;

namespace Velrevio.ImportExport.IOSources
{
    public class MAPISource : MailSourceBase
    {
        private readonly IEventAggregator _eventAggregator;

        public MAPISource(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// A null or empty recipient adds no To address. Each entry in attachmentUrls is added as
        /// an attachment, so the list must not be null.
        /// </summary>
        public void SendTaskToEmail(Task t, string boardName, string taskId, string recipient, DateTime? dueDate, string categoryName, string description, List<string> attachmentUrls, string workspaceUrl)
        {
            var mapi = new MAPI();

            if (!string.IsNullOrEmpty(recipient))
                mapi.AddRecipientTo(recipient);

            foreach (var a in attachmentUrls)
                mapi.AddAttachment(a);

            var bodyBuilder = new StringBuilder();

            bodyBuilder.AppendLine(string.Format("{0}: {1}", Common.Localization.ResourceManager.Current.GetString("board"), boardName));
            bodyBuilder.AppendLine(string.Format("URL: {0}", LinkHelper.GetTaskLink(workspaceUrl, t.ItemId)));
            if (dueDate != null)
                bodyBuilder.AppendLine(string.Format("{0}: {1}", Common.Localization.ResourceManager.Current.GetString("email_due_date"), dueDate.Value.ToShortDateString()));
            if (!string.IsNullOrEmpty(categoryName))
                bodyBuilder.AppendLine(string.Format("{0}: {1}", Common.Localization.ResourceManager.Current.GetString("email_category"),
                 categoryName));
            if (!string.IsNullOrEmpty(description))
            {
                bodyBuilder.AppendLine(string.Format("{0}:", Common.Localization.ResourceManager.Current.GetString("email_description")));
                // The description is converted from XAML to plain text, stripped of HTML and then
                // trimmed.
                bodyBuilder.AppendLine(description.XamlToPlainText().ClearHTML().Trim());
            }
            if (bodyBuilder.Length == 0)
                bodyBuilder.AppendLine(Common.Localization.ResourceManager.Current.GetString("sent_from_velrevio"));
            else
            {
                // Puts blank lines between the task details and the footer.
                bodyBuilder.AppendLine(Environment.NewLine);
                bodyBuilder.AppendLine(Common.Localization.ResourceManager.Current.GetString("sent_from_velrevio"));
            }

            _eventAggregator.GetEvent<TraceEvent>().Publish("MAPI: " + bodyBuilder.ToString());

            mapi.SendMailPopup(GetSubjectLine(taskId, t.Name, dueDate), bodyBuilder.ToString());
        }
        
    }
}
