/*
 * Loads one archived task together with its child archived tasks, comments, attachments and logged
 * activities as an ArchivedTaskDetailsDto. GetArchivedTaskDetails chooses a path from the kind of
 * object context. A DataServiceContext calls a remote service operation and deserializes the JSON
 * string it returns. Any other context runs the entity queries directly through
 * GetArchivedTaskDetailsFromLocalContext. GetArchivedTaskDetailsJson runs the same local queries
 * and writes the result as indented JSON with object references preserved.
 */
using System;
using System.Data.Objects;
using System.Data.Services.Client;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.DTOs;
using Newtonsoft.Json;

namespace Velrevio.Model.Queries
{
    public class GetArchivedTaskDetailsQuery
    {
        public ArchivedTaskDetailsDto GetArchivedTaskDetails(IVelrevioClientContext velrevioClientContext,
            Guid archivedTaskId)
        {
            var context = velrevioClientContext.GetObjectContext();

            // A remote context only sends the id and receives a JSON string, so no entity queries
            // run on the client.
            if (context is DataServiceContext)
            {
                // The Guid is written inside single quotes as a string literal in the query
                // string.
                var url = string.Format("GetArchivedTaskDetailsJson?archivedTaskId='{0}'", archivedTaskId);
                
                var result = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();

                // JSON members that have no matching DTO property are skipped instead of failing.
                // If the service returns no value, result is null and Json.NET throws
                // ArgumentNullException.
                var archivedTaskDetail = JsonConvert.DeserializeObject<ArchivedTaskDetailsDto>(result, new JsonSerializerSettings
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore
                });
                
                return archivedTaskDetail;
            }
            else
            {
                return GetArchivedTaskDetailsFromLocalContext(context, archivedTaskId);
            }
            
        }

        public string GetArchivedTaskDetailsJson(IObjectContext context, Guid archivedTaskId)
        {
            var archivedTaskDetail = GetArchivedTaskDetailsFromLocalContext(context, archivedTaskId);

            // PreserveReferencesHandling.Objects writes an $id on each object and a $ref for later
            // repeats, so an entity reached twice through navigation properties is written once
            // and cycles do not recurse.
            var json = JsonConvert.SerializeObject(archivedTaskDetail, Formatting.Indented, new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            });

            return json;
        }

        private ArchivedTaskDetailsDto GetArchivedTaskDetailsFromLocalContext(IObjectContext context,
            Guid archivedTaskId)
        {
            var archivedTaskDetail = new ArchivedTaskDetailsDto();

            // Single needs exactly one row with this id that also has IsDeleted set. No match or
            // several matches throw, so the other collections are never filled for an unknown id.
            archivedTaskDetail.ArchivedTask =
                (context.GetRepository<ArchivedTask>().AsQueryable() as ObjectSet<ArchivedTask>)
                    .Single(t => t.Id.Equals(archivedTaskId) && t.IsDeleted);

            // Children are matched by ParentTaskId only, without the IsDeleted test used for the
            // task itself. Each ToArray runs its query at once.
            archivedTaskDetail.ArchivedTasks =
                (context.GetRepository<ArchivedTask>().AsQueryable() as ObjectSet<ArchivedTask>)
                    .Where(t => t.ParentTaskId == archivedTaskId)
                    .ToArray();

            archivedTaskDetail.Comments =
                (context.GetRepository<ArchivedComment>().AsQueryable() as ObjectSet<ArchivedComment>)
                    .Where(
                        t => t.TaskId == archivedTaskId)
                    .ToArray();

            archivedTaskDetail.Attachments =
                (context.GetRepository<ArchivedAttachment>().AsQueryable() as ObjectSet<ArchivedAttachment>)
                    .Where(
                        t => t.ArchivedTaskId == archivedTaskId)
                    .ToArray();

            archivedTaskDetail.LoggedActivities =
                (context.GetRepository<ArchivedLoggedActivity>().AsQueryable() as ObjectSet<ArchivedLoggedActivity>)
                    .Where(t => t.TaskId == archivedTaskId)
                    .ToArray();

            return archivedTaskDetail;
        }
    }
}
