// Stand-in for the TFS server proxies (Microsoft.TeamFoundation.Server), written from the project's calls.
// These services are only had from a connected collection, and no TFS server is reachable.
using System.Xml;

namespace Microsoft.TeamFoundation.Server
{
    public enum SearchFactor
    {
        DistinguishedName
    }

    public enum QueryMembership
    {
        Expanded
    }

    public class Identity
    {
        public string AccountName { get; private set; }
    }

    public interface IGroupSecurityService
    {
        Identity ReadIdentity(SearchFactor factor, string factorValue, QueryMembership queryMembership);
    }

    public interface ICommonStructureService3
    {
        XmlElement GetNodesXml(string[] nodeUris, bool childNodes);
    }
}
