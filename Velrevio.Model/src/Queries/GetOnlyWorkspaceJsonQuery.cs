/*
 * Fetches a workspace by exact name. For a remote context, GetOnlyWorkspace asks a gzipped service
 * operation for the workspace as compressed JSON and deserializes it. Otherwise it queries the
 * local context with boards and their sections loaded. GetOnlyWorkspaceJson loads a much larger
 * graph and serializes it with preserved references: members with lane limits, categories, and
 * boards with task references, sections, lanes, columns, rows and section rows.
 */
using System.Data.Objects;
using System.Data.Services.Client;
using System.Linq;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using Newtonsoft.Json;

namespace Velrevio.Model.Queries
{
    public class GetOnlyWorkspaceJsonQuery
    {
        public Workspace GetOnlyWorkspace(IObjectContext context, IVelrevioClientContext clientContext, string name)
        {
            if ( context is DataServiceContext)
            {
                // Single quotes are doubled so the name stays inside the quoted literal, and the
                // result is percent-encoded for the URL.
                name = System.Uri.EscapeDataString(name.Replace("'", "''"));
                var json = string.Empty;
                
                
                // The gzipped endpoint is always used here, so the reply is always decompressed,
                // whatever the client context reports.
                var url = string.Format("GetOnlyWorkspaceGzipJson?workspaceName='{0}'", name);
                var result = (context as DataServiceContext).Execute<string>(new System.Uri(url, System.UriKind.Relative)).FirstOrDefault();
                json = StringCompression.Decompress(result);
                
                var response = JsonConvert.DeserializeObject<Workspace>(json, new JsonSerializerSettings
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore
                });

                return response;
            }
            else
            {
                return GetOnlyWorkspaceFromLocalContext(context, name);
            }
        }

        public string GetOnlyWorkspaceJson(IObjectContext context, string name)
        {
            var oWork = context.GetRepository<Workspace>().AsQueryable() as ObjectSet<Workspace>;

            var allWorkspaces = oWork.Include("Members")
                .Include("Members.LaneLimits")
                .Include("Categories")
                .Include("Boards")
                .Include("Boards.TaskReferences")
                .Include("Boards.Sections")
                .Include("Boards.Sections.Lanes")
                .Include("Boards.Sections.Lanes.Columns")
                .Include("Boards.Rows")
                .Include("Boards.Rows.SectionRows")
                .Where(w => w.Name.Equals(name));

            // The first workspace with that exact name is taken. With no match, the serialized
            // result is the JSON text null.
            var workspace = allWorkspaces.FirstOrDefault();

            var json = JsonConvert.SerializeObject(workspace, Formatting.Indented, new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            });

            return json;
        }

        private Workspace GetOnlyWorkspaceFromLocalContext(IObjectContext context, string name)
        {
            // This guard limits the method to an Entity Framework context.
            if (context is DataServiceContext)
                throw new System.NotSupportedException();

            var oWork = context.GetRepository<Workspace>().AsQueryable() as ObjectSet<Workspace>;
            
            var allWorkspaces = oWork.Include("Boards")
                .Include("Boards.Sections")
                .Where(w => w.Name.Equals(name));

            var test = (allWorkspaces as ObjectQuery).ToTraceString();

            // Returns null when no workspace has the name.
            return allWorkspaces.FirstOrDefault();
        }
    }
}
