/*
 * Finds a Workspace by name. GetWorkspace sends a DataServiceContext request to a gzipped or plain
 * JSON service operation and deserializes the reply into a Workspace. Any other context runs a
 * local Entity Framework query that loads only Boards and Boards.Sections. GetWorkspaceJson
 * instead eagerly loads a wide graph (members, categories, tasks with their fields, comments,
 * attachments and member maps, and boards down to columns and section rows) and serializes it with
 * references preserved.
 */
using Velrevio.Common.Utils;
using Microsoft.Practices.Prism.Events;
using System;
using System.Data.Services.Client;
using System.Linq;
using Velrevio.Model.Data;
using Velrevio.Communications;
using Velrevio.Model.Entities;
using Velrevio.Model.Utils;
using Newtonsoft.Json;


namespace Velrevio.Model.Queries
{
    public class GetWorkspaceJsonQuery
    {
        /// <summary>
        /// Only the remote path quotes and escapes the name. An apostrophe is doubled, as OData
        /// string literals require, before URI escaping, so "it's" is sent as it''s; a space
        /// becomes %20. The local path uses the name unchanged.
        /// </summary>
        public Workspace GetWorkspace(IObjectContext context, IVelrevioClientContext clientContext, string name)
        {
            if (context is DataServiceContext)
            {
                // encode any special characters
                name = Uri.EscapeDataString(name.Replace("'", "''"));

                string result = string.Empty;

                // Both branches leave a plain JSON string in result, so a single deserialization
                // step serves either transport.
                if (clientContext.SupportsGzippedApi)
                {
                    // Build URI
                    string url = string.Format("GetWorkspaceGzipJson?workspaceName='{0}'", name);

                    // Execute query
                    string compressedJson =
                        (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative))
                                                       .FirstOrDefault();

                    // Decompress
                    result = StringCompression.Decompress(compressedJson);

                }
                else
                {
                    // Build URI
                    string url = string.Format("GetWorkspaceJson?workspaceName='{0}'", name);

                    // Execute query
                    result =
                        (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();

                }

                //Deserialize
                Workspace workspace =
                    JsonConvert.DeserializeObject<Workspace>(result,
                                                             new JsonSerializerSettings()
                                                             {
                                                                 MissingMemberHandling =
                                                                     MissingMemberHandling
                                                                     .Ignore
                                                             });

                // The deserialized Workspace exists only in memory and is not tracked by the
                // context.
                return workspace;
            }
            else
            {
                // The returned entity has only Boards and Boards.Sections loaded; other navigation
                // properties are not populated by this query.
                return GetWorkspaceFromLocalContext(context, name);
            }
        }

        /// <summary>
        /// No escaping is applied here, so the name must match Workspace.Name exactly as stored.
        /// </summary>
        public string GetWorkspaceJson(IObjectContext context, string name)
        {
            // Run query
            var query =
                from w in (context.GetRepository<Workspace>().AsQueryable() as System.Data.Objects.ObjectSet<Workspace>)
                    .Include("Members")
                    .Include("Members.LaneLimits")
                    .Include("Categories")
                    .Include("Tasks")
                    .Include("Tasks.Fields")
                    .Include("Tasks.Comments")
                    .Include("Tasks.Attachments")
                    .Include("Tasks.MemberMaps")
                    .Include("Boards")
                    .Include("Boards.TaskReferences")
                    .Include("Boards.Sections")
                    .Include("Boards.Sections.Lanes")
                    .Include("Boards.Sections.Lanes.Columns")
                    .Include("Boards.Rows")
                    .Include("Boards.Rows.SectionRows") where w.Name.Equals(name) select w;

            // Yields null when no workspace has this name, and serializing null produces the text
            // "null".
            Workspace result = query.FirstOrDefault();
            // Reference preservation writes any object reachable by several include paths once,
            // then points to it by $ref, so shared entities are neither duplicated nor followed in
            // a loop.
            string json = JsonConvert.SerializeObject(result, Formatting.Indented, new JsonSerializerSettings() { PreserveReferencesHandling = PreserveReferencesHandling.Objects });
            return json;
        }



        /// <summary>
        /// GetWorkspace calls this only in its non-DataServiceContext branch, so the guard states a
        /// precondition.
        /// </summary>
        private Workspace GetWorkspaceFromLocalContext(IObjectContext context, string name)
        {
            if (context is DataServiceContext)
                throw new NotSupportedException();

            var query =
                from w in (context.GetRepository<Workspace>().AsQueryable() as System.Data.Objects.ObjectSet<Workspace>)
                    .Include("Boards")
                    .Include("Boards.Sections") where w.Name.Equals(name) select w;

            string queryString = ((System.Data.Objects.ObjectQuery)query).ToTraceString();

            // Returns null when no workspace with this exact name exists.
            return query.FirstOrDefault();
        }
    }
}
