/*
 * Reads a workspace's task move logs either from a remote data service or from a local object
 * context. GetMoveLogs checks the context it gets from the client context: for a
 * DataServiceContext it calls a service operation that returns JSON text, gzipped and paged or
 * plain in one response, and deserializes it into TaskMoveLog objects. Any other context is
 * queried directly through GetMoveLogsFromLocalContext. GetMoveLogsJson uses that same local query
 * to turn one page of logs into indented JSON text.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.Services.Client;
using System.Linq;
using Velrevio.Common.Events;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;
using Newtonsoft.Json;
using StringCompression = Velrevio.Model.Utils.StringCompression;

namespace Velrevio.Model.Queries
{
    public class GetMoveLogsQuery
    {
        public IEnumerable<TaskMoveLog> GetMoveLogs(IVelrevioClientContext velrevioClientContext, IEventAggregator eventAggregator, Guid workspaceId)
        {
            var context = velrevioClientContext.GetObjectContext();
            IEnumerable<TaskMoveLog> allLogs;

            if (context is DataServiceContext)
            {
                var json = string.Empty;

                if (velrevioClientContext.SupportsGzippedApi)
                {
                    // Pages of 9000 logs are requested; after an OutOfMemoryException the page
                    // shrinks by 1000 and the same skip is retried.
                    var take = 9000;
                    var skip = 0;
                    var partial = new List<TaskMoveLog>();

                    var moveLogs = new List<TaskMoveLog>();
                    // The loop stops when a page holds fewer logs than take, which marks the last
                    // page, or when take reaches zero. For example, 20000 logs at take 9000 arrive
                    // as 9000, 9000 and then 2000, and 2000 ends the loop. If the total is an
                    // exact multiple of take, one more request returns an empty page.
                    do
                    {
                        try
                        {
                            var url = string.Format("GetMoveLogsGzipJson?workspaceId='{0}'&take={1}&skip={2}",
                                workspaceId, take, skip);
                            // The service operation returns a single string, which is the
                            // compressed JSON for this page.
                            var result = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();
                            eventAggregator.GetEvent<TraceEvent>().Publish("Received move logs, length: " + result.Length);
                            json = StringCompression.Decompress(result);
                            // Ignoring missing members lets the JSON carry properties that
                            // TaskMoveLog lacks without deserialization failing.
                            partial = JsonConvert.DeserializeObject<IEnumerable<TaskMoveLog>>(json, new JsonSerializerSettings
                            {
                                MissingMemberHandling = MissingMemberHandling.Ignore
                            }).ToList();
                            moveLogs.AddRange(partial);

                            // Skip is the count received so far, so the next page starts right
                            // after the last log kept.
                            skip = moveLogs.Count;
                        }
                        catch (OutOfMemoryException)
                        {
                            take = take - 1000;
                            // Nulling partial makes the loop condition retry the same skip with
                            // the smaller take. After nine failures in a row take reaches 0, and
                            // whatever was gathered so far is returned.
                            partial = null;
                        }
                    } while (take > 0 && (partial == null || partial.Count() == take));

                    allLogs = moveLogs;
                }
                else
                {
                    var url = string.Format("GetMoveLogsJson?workspaceId='{0}'", workspaceId);
                    // Without gzip support, every log comes back in one uncompressed request with
                    // no paging.
                    json = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();
                    allLogs = JsonConvert.DeserializeObject<IEnumerable<TaskMoveLog>>(json, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });
                }
            }
            else
            {
                // Take of zero means no paging: every log for the workspace is returned unordered.
                allLogs = GetMoveLogsFromLocalContext(context, workspaceId, 0, 0);
            }

            return allLogs;
        }

        public string GetMoveLogsJson(IObjectContext context, Guid workspaceId, int take, int skip)
        {
            var result = GetMoveLogsFromLocalContext(context, workspaceId, take, skip);

            // Preserving object references writes $id and $ref markers, so an object reached twice
            // is serialized only once.
            var json = JsonConvert.SerializeObject(result, Formatting.Indented, new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            });

            return json;
        }

        private IEnumerable<TaskMoveLog> GetMoveLogsFromLocalContext(IObjectContext context, Guid workspaceId, int take,
            int skip)
        {
            // Only logs from the last two years, measured from local now, are ever returned.
            var dateFilter = DateTime.Now.AddYears( -2);
            IEnumerable<TaskMoveLog> logs;
            // Paged requests are ordered by date so that skip and take select the same window each
            // time they are applied.
            if (take == 0)
                logs = (context.GetRepository<TaskMoveLog>().AsQueryable() as ObjectSet<TaskMoveLog>)
                    .Where(
                        a => a.WorkspaceId.Equals(workspaceId))
                    .Where(
                        a => a.Date > dateFilter);
            else
                logs = (context.GetRepository<TaskMoveLog>().AsQueryable() as ObjectSet<TaskMoveLog>)
                    .Where(
                        a => a.WorkspaceId.Equals(workspaceId))
                    .Where(a => a.Date > dateFilter)                    
                    .OrderBy(l => l.Date)
                    .Skip(skip)
                    .Take(take);

            var user = (logs as ObjectQuery).ToTraceString();

            // The query is deferred and runs only when the caller enumerates it, for example
            // during serialization in GetMoveLogsJson.
            return logs;
        }
    }
}
