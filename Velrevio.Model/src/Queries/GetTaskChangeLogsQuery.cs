/*
 * Fetches TaskChangeLog records for one workspace in one of three ways. A DataServiceContext with
 * gzip support pages through GetChangeLogsGzipJson, decompressing and deserializing each page and
 * appending it to one list. A DataServiceContext without gzip support makes a single
 * GetChangeLogsJson call. Any other context queries Entity Framework directly, limited to entries
 * newer than two years and ordered by date. GetChangeLogsJson serializes one page of that local
 * query.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;

using Velrevio.Model.Data;
using Velrevio.Common.Events;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using Velrevio.Model.Entities;
using Newtonsoft.Json;

namespace Velrevio.Model.Queries
{
    public class GetTaskChangeLogsQuery
    {
        public IEnumerable<TaskChangeLog> GetChangeLogs(IVelrevioClientContext velrevioClientContext, IEventAggregator eventAggregator, Guid workspaceId)
        {
            IObjectContext context = velrevioClientContext.GetObjectContext();

            if (context is DataServiceContext)
            {
                string json = string.Empty;

                // The client context's capability flag decides between paged compressed transfer
                // and one uncompressed call.
                if (velrevioClientContext.SupportsGzippedApi)
                {
                    eventAggregator.GetEvent<TraceEvent>().Publish("Using gzipped api to fetch changelogs ");

                    // take is the page size and skip is the offset already consumed; both go into
                    // each request URL.
                    int take = 5000;
                    int skip = 0;
                    bool fetch = true;
                    IEnumerable<TaskChangeLog> chunkedLogs = new List<TaskChangeLog>();
                    List<TaskChangeLog> allLogs = new List<TaskChangeLog>();

                    do
                    {
                        // Only OutOfMemoryException is caught; any other failure in this block
                        // leaves the method, discarding the pages already collected.
                        try
                        {
                            // The first request asks for take=5000&skip=0; after a full page, the
                            // next asks for take=5000&skip=5000.
                            string url = string.Format("GetChangeLogsGzipJson?workspaceId='{0}'&take={1}&skip={2}", workspaceId, take, skip);
                            string compressedJson = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();
                            eventAggregator.GetEvent<TraceEvent>().Publish("Received change logs, length: " + compressedJson.Length);

                            // Decompress
                            json = StringCompression.Decompress(compressedJson);

                            // Deserialize
                            chunkedLogs =
                                JsonConvert.DeserializeObject<IEnumerable<TaskChangeLog>>(json,
                                                                          new JsonSerializerSettings()
                                                                          {
                                                                              MissingMemberHandling =
                                                                                  MissingMemberHandling
                                                                                  .Ignore
                                                                          });
                            allLogs.AddRange(chunkedLogs);
                            // The offset is the running total, so the next page starts right after
                            // the last record received.
                            skip = allLogs.Count;
                            // Paging continues only after a full page. With take 5000, a page of
                            // 3200 ends the loop. After take has been reduced to 4000 by a memory
                            // failure, the smaller size stays in use, and a page of 4000 continues
                            // the loop.
                            fetch = chunkedLogs.Count() == take;
                        }
                        catch (OutOfMemoryException ex)
                        {
                            // On OutOfMemoryException, skip is unchanged and the same page is
                            // retried smaller: 5000, 4000, 3000, 2000, 1000, then 100. A failure
                            // at 100 ends the fetch with the logs read so far.
                            if (take > 1000)
                            {
                                take = take - 1000;
                            }
                            else
                            {
                                take = take > 100 ? 100 : 0;
                            }
                        }

                    } while (take > 0 & fetch == true);

                    // May be partial if the memory back-off reached zero before a short page
                    // arrived.
                    return allLogs;
                }
                else
                {                   
                    // use old api if not compatible

                    eventAggregator.GetEvent<TraceEvent>().Publish("Using non-zipped api to fetch changelogs ");

                    // A single unpaged request; the server decides how many logs it returns.
                    string url = string.Format("GetChangeLogsJson?workspaceId='{0}'", workspaceId);
                    json = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();

                    // Unmatched JSON properties are ignored, as in the gzipped branch.
                    IEnumerable <TaskChangeLog> result = JsonConvert.DeserializeObject<IEnumerable<TaskChangeLog>>(json, new JsonSerializerSettings() { MissingMemberHandling = MissingMemberHandling.Ignore } );
                    return result;


                }
            }
            else
            {
                // take 0 disables paging, so every entry within the two-year window is returned.
                return GetChangeLogsFromLocalContext(context, workspaceId, 0, 0);
            }
        }

        /// <summary>
        /// take and skip go straight to the local query, so take 0 returns the whole window and
        /// ignores skip.
        /// </summary>
        public string GetChangeLogsJson(IObjectContext context, Guid workspaceId, int take, int skip)
        {
            IEnumerable<TaskChangeLog> logs = GetChangeLogsFromLocalContext(context, workspaceId, take, skip);
            string json = JsonConvert.SerializeObject(logs, Formatting.Indented, new JsonSerializerSettings() { PreserveReferencesHandling = PreserveReferencesHandling.Objects });
            return json;
        }

        /// <summary>
        /// Both defaults are 0, which means no paging.
        /// </summary>
        private IEnumerable<TaskChangeLog> GetChangeLogsFromLocalContext(IObjectContext context, Guid workspaceId, int take = 0, int skip = 0)
        {
            // filter out everything older than 2 years
            DateTime dateFilter = DateTime.Now.AddYears(-2);

            System.Data.Objects.ObjectSet<TaskChangeLog> changeLogs = context.GetRepository<TaskChangeLog>().AsQueryable() as System.Data.Objects.ObjectSet<TaskChangeLog>;
            // Only dates strictly after now minus two years pass. Ordering by Date gives Skip a
            // defined order, which LINQ to Entities requires before it will translate Skip.
            IQueryable<TaskChangeLog> allChangeLogsByDate = changeLogs.Where(a => a.WorkspaceId.Equals(workspaceId)).Where(a => a.Date > dateFilter).OrderBy(l => l.Date);

            IQueryable<TaskChangeLog> query;
            // When take is 0, skip is ignored entirely; for example, take 0 with skip 100 still
            // returns every row.
            if (take == 0)
            {
                query = allChangeLogsByDate;
            }
            else
            {
                // For example, skip 5000 with take 5000 yields the 5001st through 10000th entries
                // in date order.
                query = allChangeLogsByDate.Skip(skip).Take(take);
            }

            string queryString = ((System.Data.Objects.ObjectQuery)query).ToTraceString();

            return query;
        }
    }
}
