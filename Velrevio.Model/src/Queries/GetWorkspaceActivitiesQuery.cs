/*
 * Loads LoggedActivity records for one workspace. A DataServiceContext with gzip support calls
 * GetLoggedActivitiesGzipJson once, then decompresses and deserializes the reply. Without gzip
 * support it returns a deferred OData query on the LoggedActivity entity set. Any other context
 * queries Entity Framework by WorkspaceId. GetWorkspaceActivitiesJson serializes that local query
 * with object references preserved.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;

using Velrevio.Model.Data;
using Velrevio.Communications;
using Velrevio.Model.Utils;
using Newtonsoft.Json;


namespace Velrevio.Model.Queries
{
    public class GetWorkspaceActivitiesQuery
    {
        /// <summary>
        /// The object context is passed in directly; velrevioClientContext is only read for
        /// SupportsGzippedApi on the remote path.
        /// </summary>
        public IEnumerable<LoggedActivity> GetWorkspaceActivities(IObjectContext context, IVelrevioClientContext velrevioClientContext, Guid workspaceId)
        {
            if (context is DataServiceContext)
            {
                string json = string.Empty;

                // The gzipped branch transfers everything in one compressed call with no paging.
                // The other branch sends nothing yet: its Where clause is carried into the OData
                // request, which is sent only when the caller enumerates the result.
                if (velrevioClientContext.SupportsGzippedApi)
                {
                    // Build URI
                    string url = string.Format("GetLoggedActivitiesGzipJson?workspaceId='{0}'", workspaceId);

                    //Execute query
                    string compressedJson = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();

                    // Decompress
                    json = StringCompression.Decompress(compressedJson);

                    // Deserialize
                    IEnumerable<LoggedActivity> results =
                        JsonConvert.DeserializeObject<IEnumerable<LoggedActivity>>(json,
                                                                  new JsonSerializerSettings()
                                                                  {
                                                                      MissingMemberHandling =
                                                                          MissingMemberHandling
                                                                          .Ignore
                                                                  });

                    // Deserialization skips JSON properties that LoggedActivity lacks, so extra
                    // server fields cause no error.
                    return results;
                }
                else
                {
                    // Return results
                    return
                        ((context as DataServiceContext).CreateQuery<LoggedActivity>("LoggedActivity") as IQueryable<LoggedActivity>).Where(a => a.WorkspaceId.Equals(workspaceId));
                }
            }
            else
            {
                // Any non-DataServiceContext is treated as a direct Entity Framework context.
                return GetWorkspaceActivitiesFromLocalContext(context, workspaceId);
            }
        }

        public string GetWorkspaceActivitiesJson(IObjectContext context, Guid workspaceId)
        {
            IEnumerable<LoggedActivity> activities = GetWorkspaceActivitiesFromLocalContext(context, workspaceId);
            // Repeated objects are written once with $id and referenced afterwards by $ref.
            string json = JsonConvert.SerializeObject(activities, Formatting.Indented, new JsonSerializerSettings() { PreserveReferencesHandling = PreserveReferencesHandling.Objects });
            return json;
        }

        private IEnumerable<LoggedActivity> GetWorkspaceActivitiesFromLocalContext(IObjectContext context, Guid workspaceId)
        {
            // Requires an Entity Framework ObjectSet behind the repository. The returned query is
            // deferred until enumeration.
            var query = from a in context.GetRepository<LoggedActivity>().AsQueryable() as System.Data.Objects.ObjectSet<LoggedActivity> where a.WorkspaceId.Equals(workspaceId) select a;
            string queryString = ((System.Data.Objects.ObjectQuery)query).ToTraceString();
            return query;
        }
    }
}
