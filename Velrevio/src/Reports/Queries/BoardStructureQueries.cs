/*
 * Extension methods on an object context that look up a board task by id and give its name,
 * falling back to a localized deleted-task text when no task matches.
 */
using System;
using System.Linq;
using Velrevio.Common;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Reports.TimeReport.Models;

namespace Velrevio.Reports.Queries
{
    public static class BoardStructureQueries
    {
        // given a task id, get the task (or null if it doesn't exist)
        public static Task GetTask(this IObjectContext context, Guid taskId)
        {
            // SingleOrDefault throws if more than one task has the same id.
            return context.GetRepository<Task>().Find(t => t.Id.Equals(taskId)).SingleOrDefault();
        }

        public static string GetTaskName(this IObjectContext context, Guid taskId)
        {
            var task = GetTask(context, taskId);
            return task != null ? task.Name : ResourceManager.Current.GetString("deleted_task");
        }
    }
}
