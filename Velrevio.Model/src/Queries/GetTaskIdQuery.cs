/*
 * Looks up a task by its Guid and returns its integer ItemId. A remote context runs a WCF Data
 * Services query on the Task set, and any other context runs an Entity Framework query.
 */
using System;
using System.Data.Objects;
using System.Data.Services.Client;
using System.Linq;
using Velrevio.Model.Data;

namespace Velrevio.Model.Queries
{
    /// <summary>
    ///     Gets the task identifier from server.
    /// </summary>
    public class GetTaskIdQuery
    {
        public int GetTaskItemId(IVelrevioClientContext velrevioClientContext, Guid taskId)
        {
            Task task;

            var context = velrevioClientContext.GetObjectContext();

            if (context is DataServiceContext)
            {
                var query = (context as DataServiceContext)
                    .CreateQuery<Task>("Task").Where(t => t.Id.Equals(taskId));

                task = query.FirstOrDefault();
            }
            else
            {
                var query = (context.GetRepository<Task>().AsQueryable() as ObjectSet<Task>)
                    .Where(
                    t => t.Id.Equals(taskId));

                var test = (query as ObjectQuery).ToTraceString();
                task = query.FirstOrDefault();
            }

            // A missing task throws InvalidOperationException naming the id, rather than returning
            // a default item id.
            if (task == null)
                throw new InvalidOperationException("Task not found for id: " + taskId.ToString());

            return task.ItemId;
        }
    }
}
