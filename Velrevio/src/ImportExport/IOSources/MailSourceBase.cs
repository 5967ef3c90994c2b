/*
 * Builds the shared mail subject "[#id] name", with the due date in brackets between them when one
 * is given, for example "[#42] Fix login".
 */
using Velrevio.Model;

namespace Velrevio.ImportExport.IOSources
{
    public abstract class MailSourceBase : IOSourceBase
    {
        public MailSourceBase()
        {
        }

        protected string GetSubjectLine(string taskId, string taskName, System.DateTime? dueDate)
        {
            if (dueDate != null)
                return string.Format("[#{0}] [{1}] {2}", taskId, dueDate.Value, taskName);
            else
                return string.Format("[#{0}] {1}", taskId, taskName);
        }
    }
}
