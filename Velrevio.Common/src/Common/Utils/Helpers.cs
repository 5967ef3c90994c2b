using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using Velrevio.Common.FileSystem;

namespace Velrevio.Common.Utils
{
    /// <summary>
    /// Process-wide flags.
    /// </summary>
    public static class GlobalStaticVars
    {
        public static bool IS_BOARD_MODE = true;
        public static bool IS_FIRSTTIME_USE;
        public static bool IS_IMPORT_IN_PROGRESS;
        public static bool TRIAL_WINDOW_VISIBLE;
        public static bool UPLOAD_IN_PROGRESS;
    }

    /// <summary>
    /// A workspace url is the server url (ending in '/') followed by the workspace name, or
    /// "local://" and the name for a workspace on this computer, whose server url is null.
    /// </summary>
    public static class WorkspaceUrlHelper
    {
        public const string LocalPrefix = "local://";

        public static string BuildWorkspaceUrl(string serverUrl, string workspaceName)
        {
            return string.IsNullOrEmpty(serverUrl) ? LocalPrefix + workspaceName : serverUrl.TrimEnd('/') + "/" + workspaceName;
        }

        public static string GetServerUrl(string workspaceUrl)
        {
            return workspaceUrl.StartsWith(LocalPrefix) ? null : workspaceUrl.Substring(0, workspaceUrl.TrimEnd('/').LastIndexOf('/') + 1);
        }

        public static string GetWorkspaceName(string workspaceUrl)
        {
            var url = workspaceUrl.StartsWith(LocalPrefix) ? workspaceUrl.Substring(LocalPrefix.Length) : workspaceUrl.TrimEnd('/');
            return url.Substring(url.LastIndexOf('/') + 1);
        }
    }

    /// <summary>
    /// Links that open a workspace or a task in the program: velrevio://&lt;url without http://&gt;[#&lt;task id&gt;],
    /// read back by the "-open" start parameter.
    /// </summary>
    public static class LinkHelper
    {
        public static string GetWorkspaceLink(string workspaceUrl)
        {
            return "velrevio://" + (workspaceUrl.StartsWith("http://") ? workspaceUrl.Substring("http://".Length) : workspaceUrl);
        }

        public static string GetTaskLink(string workspaceUrl, int itemId)
        {
            return GetWorkspaceLink(workspaceUrl) + "#" + itemId;
        }
    }

    public static class VersionHelper
    {
        public static string GetCurrentAssemblyVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
        }

        /// <summary>
        /// Above 0 when a is the later version, below 0 when b is, 0 when equal or either does not parse.
        /// </summary>
        public static int CompareVersions(string a, string b)
        {
            Version va, vb;
            if (!Version.TryParse(a, out va) || !Version.TryParse(b, out vb))
                return 0;
            return va.CompareTo(vb);
        }
    }

    /// <summary>
    /// Server features by server version: servers after 1.5.52.425 (the updated repository that
    /// 001's WorkspaceAreaController also checks for) serve the new tasks query and gzipped APIs.
    /// </summary>
    public static class CompatibilityHelper
    {
        public static bool SupportsNewTasksQuery(string serverVersion)
        {
            return VersionHelper.CompareVersions(serverVersion, "1.5.52.425") > 0;
        }

        public static bool SupportsGzippedApis(string serverVersion)
        {
            return VersionHelper.CompareVersions(serverVersion, "1.5.52.425") > 0;
        }
    }

    public static class WebClientHelper
    {
        /// <summary>Posts the form values to the url and returns the response body.</summary>
        public static byte[] GetResponse(string url, NameValueCollection postData)
        {
            using (var client = new WebClient())
                return client.UploadValues(url, postData);
        }
    }

    public static class Validator
    {
        private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsEmailValid(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Email.IsMatch(email.Trim());
        }
    }

    public static class FilesHelper
    {
        /// <summary>The encoding named by the file's byte order mark; UTF-8 when it has none or does not exist.</summary>
        public static Encoding GetEncoding(string path)
        {
            if (!File.Exists(path))
                return Encoding.UTF8;
            using (var reader = new StreamReader(path, Encoding.UTF8, true))
            {
                reader.Peek();
                return reader.CurrentEncoding;
            }
        }
    }

    /// <summary>
    /// Copies of objects as XAML text.
    /// </summary>
    public static class XamlSerialization
    {
        public static string Serialize(object value)
        {
            return XamlWriter.Save(value);
        }

        public static object Deserialize(string xaml)
        {
            return XamlReader.Parse(xaml);
        }
    }

    /// <summary>
    /// The log of the service side, in the same logs folder as the client's.
    /// </summary>
    public static class ExceptionLoggerServer
    {
        private static readonly Lazy<LoggerBase> logger = new Lazy<LoggerBase>(() => new LoggerBase(VelrevioFileSystem.LogsFolder));

        public static void LogError(Exception exception)
        {
            logger.Value.ProcessUnhandledException(exception);
        }

        public static void LogError(string message)
        {
            logger.Value.LogError(message);
        }
    }
}
