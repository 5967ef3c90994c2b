/*
 * Returns all groups with their Users loaded. A remote context gets a WCF Data Services query with
 * Users expanded, and any other context gets an Entity Framework query that includes Users.
 * Neither query runs until the caller enumerates it.
 */
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.Services.Client;
using Velrevio.Common;
using Velrevio.Model.Data;

namespace Velrevio.Model.Queries
{
    public class GetGroupsQuery
    {
        public IEnumerable<Group> GetGroups(IObjectContext context)
        {
            if (context is DataServiceContext)
            {
                var allGroups = (context as DataServiceContext).CreateQuery<Group>("Group").Expand("Users");
                return allGroups;
            }
            var allGroups2 = (context.GetRepository<Group>().AsQueryable() as ObjectSet<Group>).Include("Users");
            var user = allGroups2.ToTraceString();
            return allGroups2;
        }
    }
}
