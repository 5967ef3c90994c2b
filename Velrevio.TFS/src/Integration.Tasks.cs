using System.Linq;
using Task = Velrevio.Model.Task;

namespace Velrevio.TFS
{
    public abstract partial class Integration
    {
        /// <summary>
        /// The workspace's card whose sync id carries this work item id: a child card when isTask,
        /// else a card with no parent. Null when the sync has not made one yet.
        /// </summary>
        protected Task GetTask(string sourceId, bool isTask)
        {
            return context.MemoryContext.GetRepository<Task>()
                .FirstOrDefault(t => t.ParentTaskId.HasValue == isTask && t.SyncId.GetSyncParameter(SyncHelpers.SourceId) == sourceId);
        }
    }
}
