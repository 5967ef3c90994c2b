/*
 * Loads every task of a workspace with its fields, comments, attachments and member maps. For a
 * remote context, GetWorkspaceTasks deserializes the compressed JSON returned by a service
 * operation into a Task array. Otherwise it runs the query on the local context.
 * GetWorkspaceTasksJson runs the same query and serializes the tasks with preserved references.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.Services.Client;
using System.Linq;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using Newtonsoft.Json;

namespace Velrevio.Model.Queries
{
    public class GetWorkspaceTasksJsonQuery
    {
        public IEnumerable<Task> GetWorkspaceTasks(IObjectContext context, IVelrevioClientContext clientContext, Guid workspaceId)
        {
            var json = string.Empty;
            if (context is DataServiceContext)
            {
                var url = string.Format("GetWorkspaceTasksJson?workspaceId='{0}'", workspaceId);

                var result = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();
                // The reply is always decompressed, whether or not the client context reports gzip
                // support.
                json = StringCompression.Decompress(result);

                var response = JsonConvert.DeserializeObject<Task[]>(json, new JsonSerializerSettings
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore
                });

                return response;
            }
            else
            {
                return GetWorkspaceFromLocalContext(context, workspaceId);
            }
        }

        public string GetWorkspaceTasksJson(IObjectContext context, Guid workspaceId)
        {

            var oWork = ((context.GetRepository<Task>().AsQueryable() as ObjectSet<Task>)
                .Include("Fields")
                .Include("Comments")
                .Include("Attachments")
                .Include("MemberMaps"));

            var dbAllTasks = oWork.Where(t => t.WorkspaceId == workspaceId);

            // ToArray runs the query once with all four related collections loaded, before
            // serialization walks the graph.
            var allTasks = dbAllTasks.ToArray();

            var json = JsonConvert.SerializeObject(allTasks, Formatting.Indented, new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            });

            return json;
        }

        private IEnumerable<Task> GetWorkspaceFromLocalContext(IObjectContext context, Guid workspaceId)
        {
            // This guard limits this path to an Entity Framework context.
            if (context is DataServiceContext)
                throw new NotSupportedException();

            var oWork = ((context.GetRepository<Task>().AsQueryable() as ObjectSet<Task>)
                .Include("Fields")
                .Include("Comments")
                .Include("Attachments")
                .Include("MemberMaps"));

            var dbAllTasks = oWork.Where(t => t.WorkspaceId == workspaceId);

            var user = (dbAllTasks as ObjectQuery).ToTraceString();
            // The query is materialized here, so the caller receives loaded tasks rather than a
            // deferred query.
            return dbAllTasks.ToArray();
        }
    }
}
