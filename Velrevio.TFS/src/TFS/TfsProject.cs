/*
 * Wraps one TFS team project, addressed by URI, and connects to its project collection with the
 * given credentials. The collection connection and the services taken from it (work item store,
 * identity and group security) are created on first access and cached in fields. The first
 * property read makes the connection, and later reads reuse it. Both the collection address and
 * the project name come from the project URI.
 */
using Microsoft.TeamFoundation;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Framework.Client;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System;
using System.Linq;
using System.Net;

namespace Velrevio.TFS.TFS
{
    public class TfsProject 
    {
        private NetworkCredential credentials;
        private TfsTeamProjectCollection projectCollection;
        private WorkItemStore workItemStore;

        private IIdentityManagementService _IMS;
        private IGroupSecurityService _GSS;

        public Uri ProjectUri { get; set; }

        public Uri CollectionUri
        {
            get { return new Uri(this.ProjectUri, "."); }
        }

        /// <summary>
        /// Unescapes the last segment, so the URI in the example above yields "My Proj".
        /// </summary>
        public string ProjectName { get { return Uri.UnescapeDataString(this.ProjectUri.Segments.Last()); } }

        public TfsProject(Uri uri, NetworkCredential credentials)
        {
            this.ProjectUri = uri;
            this.credentials = credentials;
        }

        public TfsTeamProjectCollection ProjectCollection
        {
            get
            {
                // UICredentialsProvider allows an interactive credential prompt if the supplied
                // credentials are rejected.
                if (projectCollection == null)
                    projectCollection = new TfsTeamProjectCollection(this.CollectionUri, credentials, new UICredentialsProvider());
                return projectCollection;
            }
        }

        public Project Project
        {
            get { return WorkItemStore.Projects[this.ProjectName]; }
        }

        public WorkItemStore WorkItemStore
        {
            get
            {
                if (workItemStore == null)
                    workItemStore = ProjectCollection.GetService<WorkItemStore>();
                return workItemStore;
            }
        }

        public WorkItem GetWorkItem(int id)
        {
            string query = string.Format("Select ID from WorkItems where [ID] = {0}", id);
            var workItemCollection = this.WorkItemStore.Query(query); ;

            // Returns the first match, or null when no work item has that ID.
            if (workItemCollection.Count > 0)
                return workItemCollection[0];
            return null;
        }

        public IIdentityManagementService IMS
        {
            get
            {
                if (_IMS == null)
                    _IMS = ProjectCollection.GetService<IIdentityManagementService>();

                return _IMS;
            }
        }

        public IGroupSecurityService GSS
        {
            get
            {
                if (_GSS == null)
                    _GSS = ProjectCollection.GetService<IGroupSecurityService>();
                
                return _GSS;
            }
        }

    }
}
