/*
 * Searches the archived tasks of a workspace by optional archive date range, item id, archiving
 * user and name fragment. For a remote context, GetArchivedTasks sends the search to a service
 * operation as query-string parameters. It decompresses the reply when the client supports the
 * gzipped API and deserializes the JSON into ArchivedTask objects. A local context runs
 * GetArchivedTasksFromLocalContext instead. GetArchivedTasksJson logs the date range, runs the
 * same local filter and returns indented JSON with preserved references.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.Services.Client;
using System.Linq;
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using Newtonsoft.Json;

namespace Velrevio.Model.Queries
{
    public class GetArchivedTasksQuery
    {
        public IEnumerable<ArchivedTask> GetArchivedTasks(IVelrevioClientContext velrevioClientContext,
            Guid workspaceId,
            DateTime? startDate,
            DateTime? endDate,
            int? itemId,
            string archivedByUserName,
            string nameContains)
        {
            var context = velrevioClientContext.GetObjectContext();

            if (context is DataServiceContext)
            {
                var url = string.Empty;
                var result = string.Empty;

                // The endpoint name and the decompression step further down both follow
                // SupportsGzippedApi, so they must change together.
                if (velrevioClientContext.SupportsGzippedApi)
                    url = string.Format("GetArchivedTasksGzipJson?workspaceId='{0}'", workspaceId);
                else
                    url = string.Format("GetArchivedTasksJson?workspaceId='{0}'", workspaceId);

                // Dates are sent as eight digits, year then month then day, with the time of day
                // dropped.
                if (startDate.HasValue)
                    url += string.Format("&startDate='{0}'", startDate.Value.ToString("yyyyMMdd"));

                if (endDate.HasValue)
                    url += string.Format("&endDate='{0}'", endDate.Value.ToString("yyyyMMdd"));

                // The item id goes unquoted as a numeric literal, unlike the other parameters.
                if (itemId.HasValue)
                    url += string.Format("&itemId={0}", itemId.Value);

                // A single quote is doubled so it stays inside the quoted literal rather than
                // ending it. The result is then percent-encoded for the URL.
                if (!string.IsNullOrEmpty(archivedByUserName))
                    url += string.Format("&archivedByUserName='{0}'", Uri.EscapeDataString(archivedByUserName.Replace("'", "''")));

                if (!string.IsNullOrEmpty(nameContains))
                    url += string.Format("&nameContains='{0}'", Uri.EscapeDataString(nameContains.Replace("'", "''")));
                

                result = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();

                if (velrevioClientContext.SupportsGzippedApi)
                    result = StringCompression.Decompress(result);

                // The JSON array is read as IEnumerable<ArchivedTask>, and unknown JSON members
                // are ignored.
                var archivedTask = JsonConvert.DeserializeObject<IEnumerable<ArchivedTask>>(result,
                    new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });

                return archivedTask;
            }
            else
            {
                return GetArchivedTasksFromLocalContext(context, workspaceId, startDate, endDate, itemId, archivedByUserName, nameContains);
            }
        }

        public string GetArchivedTasksJson(IObjectContext context,
            Guid workspaceId,
            DateTime? startDate,
            DateTime? endDate,
            int? itemId,
            string archivedByUserName,
            string nameContains)
        {
            var sd = startDate.HasValue ? startDate.Value.ToString() : string.Empty;
            var ed = endDate.HasValue ? endDate.Value.ToString() : string.Empty;
            
            // The search range is written through the error logger on every call. Empty text
            // stands for an absent bound.
            ExceptionLoggerServer.LogError(string.Format("Archive search: {0}, {1}", sd, ed));
           
            
            var archvedTasks = GetArchivedTasksFromLocalContext(context, workspaceId, startDate, endDate, itemId, archivedByUserName, nameContains);

            // The filtered query is not enumerated until serialization walks it, so the database
            // is queried here.
            var json = JsonConvert.SerializeObject(archvedTasks, Formatting.Indented, new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            });

            return json;
        }

        private IEnumerable<ArchivedTask> GetArchivedTasksFromLocalContext(IObjectContext context,
            Guid workspaceId,
            DateTime? startDate,
            DateTime? endDate,
            int? itemId,
            string archivedByUserName,
            string nameContains)
        {
            // Only rows with IsDeleted set belong to the archive result. Each later filter is
            // applied only when its parameter is given and narrows this one composed query.
            // Nothing runs until the caller enumerates it.
            var archiveTasks = (context.GetRepository<ArchivedTask>().AsQueryable() as ObjectSet<ArchivedTask>)
                .Where(
                    t => t.Workspace.Equals(workspaceId) && t.IsDeleted);

            if (startDate.HasValue)
            {
                // Only the date part is kept, so the start bound is inclusive from midnight of
                // that day.
                var sd = startDate.Value.Date;

                archiveTasks = archiveTasks.Where(t => t.ArchivedDate >= sd);
            }

            if (endDate.HasValue)
            {
                var ed = endDate.Value.Date;

                // The end bound is moved to 23:59:59 of its day. An end value of 14:30 becomes
                // 00:00 through .Date and then 23:59:59 of the same day, so tasks archived during
                // that day are kept.
                ed = new DateTime(ed.Year, ed.Month, ed.Day, 23, 59, 59);

                archiveTasks = archiveTasks.Where(t => t.ArchivedDate <= ed);
            }

            if (itemId.HasValue)
                archiveTasks = archiveTasks.Where(t => t.ItemId == itemId.Value);

            // The user name must match exactly, as the database compares it.
            if (!string.IsNullOrEmpty(archivedByUserName))
                archiveTasks = archiveTasks.Where(t => t.ArchivedBy == archivedByUserName);
            
            if (!string.IsNullOrEmpty(nameContains))
            {
                // Both sides are lowered, which makes the name test a case-insensitive substring
                // match. The parameter is lowered once, here.
                nameContains = nameContains.ToLower();
                archiveTasks = archiveTasks.Where(t => t.Name.ToLower().Contains(nameContains));
            }
            
            var sql = (archiveTasks as ObjectQuery).ToTraceString();

            return archiveTasks;
        }
    }
}
