// Stand-in for the TFS client library (Microsoft.TeamFoundation.Client), written from the project's calls.
// No TFS server is reachable: authenticating or asking the collection for a service fails with
// TeamFoundationServiceUnavailableException, and the project picker finds no server, so it is cancelled.
using System;
using System.Net;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Framework.Client;

namespace Microsoft.TeamFoundation.Client
{
    public interface ICredentialsProvider
    {
    }

    public class UICredentialsProvider : ICredentialsProvider
    {
    }

    public class TfsTeamProjectCollection
    {
        public TfsTeamProjectCollection(Uri uri, NetworkCredential credentials, ICredentialsProvider credentialsProvider)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }

        /// <summary>The collection's name as the client makes it from its address: host\path.</summary>
        public string Name
        {
            get { return Uri.Host + Uri.AbsolutePath.TrimEnd('/').Replace('/', '\\'); }
        }

        public TeamFoundationIdentity AuthorizedIdentity
        {
            get { throw TeamFoundationServiceUnavailableException.For(Uri); }
        }

        public void EnsureAuthenticated()
        {
            throw TeamFoundationServiceUnavailableException.For(Uri);
        }

        public T GetService<T>()
        {
            throw TeamFoundationServiceUnavailableException.For(Uri);
        }
    }

    public enum TeamProjectPickerMode
    {
        SingleProject
    }

    public class ProjectInfo
    {
        public string Name { get; private set; }
    }

    /// <summary>The server and project picker: with no server to list, the dialog ends cancelled and nothing is selected.</summary>
    public class TeamProjectPicker
    {
        public TeamProjectPicker(TeamProjectPickerMode mode, bool disableCollectionChange, ICredentialsProvider credentialsProvider)
        {
            SelectedProjects = new ProjectInfo[0];
        }

        public ProjectInfo[] SelectedProjects { get; private set; }

        public TfsTeamProjectCollection SelectedTeamProjectCollection { get; private set; }

        public DialogResult ShowDialog()
        {
            return DialogResult.Cancel;
        }
    }
}
