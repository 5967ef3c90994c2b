// Stand-in for the TFS identity types (Microsoft.TeamFoundation.Framework.Client and .Framework.Common),
// written from the project's calls. The identity service is only had from a connected collection,
// and no TFS server is reachable, so no identity is ever read.
using System;

namespace Microsoft.TeamFoundation.Framework.Common
{
    public enum IdentitySearchFactor
    {
        AccountName
    }

    public enum MembershipQuery
    {
        None,
        Expanded
    }

    public enum ReadIdentityOptions
    {
        None,
        TrueSid
    }

    public class IdentityDescriptor
    {
    }
}

namespace Microsoft.TeamFoundation.Framework.Client
{
    using Microsoft.TeamFoundation.Framework.Common;

    public interface IIdentityManagementService
    {
        string IdentityDomainScope { get; }
        TeamFoundationIdentity ReadIdentity(IdentitySearchFactor factor, string factorValue, MembershipQuery queryMembership, ReadIdentityOptions readOptions);
        TeamFoundationIdentity[] ReadIdentities(IdentityDescriptor[] descriptors, MembershipQuery queryMembership, ReadIdentityOptions readOptions);
    }

    public class TeamFoundationIdentity
    {
        public string DisplayName { get; private set; }
        public string UniqueName { get; private set; }
        public bool IsContainer { get; private set; }
        public IdentityDescriptor[] Members { get; private set; }
    }

    public class MultipleIdentitiesFoundException : Exception
    {
    }
}
