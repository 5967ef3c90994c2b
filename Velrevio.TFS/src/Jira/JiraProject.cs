/*
 * Keeps a Jira project URI, taking the project name from its last path segment and the server base
 * URI from the text before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.TFS.Jira
{
    public class JiraProject : JiraConnection
    {
        public JiraProject(Uri uri)
            : base(uri)
        {
            ProjectUri = uri;
            var s = Uri.UnescapeDataString(uri.ToString());
            BaseUri = new Uri(s.Remove(s.LastIndexOf(ProjectName)));
        }

        public Uri ProjectUri { get; set; }

        public string ProjectName { get { return  Uri.UnescapeDataString(ProjectUri.Segments.Last()); } }

        public RemoteProject Project { get; set; }
    }
}
