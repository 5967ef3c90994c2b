/*
 * Loads RemainingWorkChange rows for one workspace. A DataServiceContext asks the
 * GetRemainingWorkChangesJson service operation for a JSON string and deserializes it. Any other
 * context queries its repository through Entity Framework, filtered by WorkspaceId.
 * GetRemainingWorkChangesJson runs that same local query and serializes the result with object
 * references preserved.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;

using Velrevio.Model.Data;
using Newtonsoft.Json;

namespace Velrevio.Model.Queries
{
	public class GetRemainingWorkChangesQuery
	{
		public IEnumerable<RemainingWorkChange> GetRemainingWorkChanges(IVelrevioClientContext velrevioClientContext, Guid workspaceId)
		{
			IObjectContext context = velrevioClientContext.GetObjectContext();

			if (context is DataServiceContext)
			{
				// The Guid is formatted with hyphens inside single quotes, for example
				// workspaceId='0f8fad5b-d9cb-469f-a165-70867728950e'.
				string url = string.Format("GetRemainingWorkChangesJson?workspaceId='{0}'", workspaceId);
				// Only the first string of the response is used; the operation is expected to
				// return the whole list as one JSON value.
				string json = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();
				// JSON properties with no matching RemainingWorkChange member are skipped instead
				// of raising an error.
				IEnumerable<RemainingWorkChange> result = JsonConvert.DeserializeObject<IEnumerable<RemainingWorkChange>>(json, new JsonSerializerSettings() { MissingMemberHandling = MissingMemberHandling.Ignore } );
				return result;
			}
			else
			{
				return GetRemainingWorkChangesFromLocalContext(context, workspaceId);
			}
		}

		public string GetRemainingWorkChangesJson(IObjectContext context, Guid workspaceId)
		{
			IEnumerable<RemainingWorkChange> result = GetRemainingWorkChangesFromLocalContext(context, workspaceId);
			// PreserveReferencesHandling.Objects writes $id on each object and $ref for repeats,
			// so an object reached twice is serialized once.
			string json = JsonConvert.SerializeObject(result, Formatting.Indented, new JsonSerializerSettings() { PreserveReferencesHandling = PreserveReferencesHandling.Objects });
			return json;
		}

		private IEnumerable<RemainingWorkChange> GetRemainingWorkChangesFromLocalContext(IObjectContext context, Guid workspaceId)
		{
			// Requires the repository to expose an Entity Framework ObjectSet. The query is
			// deferred and runs against the database only when the caller enumerates it.
			var query = from a in context.GetRepository<RemainingWorkChange>().AsQueryable() as System.Data.Objects.ObjectSet<RemainingWorkChange> where a.WorkspaceId.Equals(workspaceId) select a;
			string queryString = ((System.Data.Objects.ObjectQuery)query).ToTraceString();
			return query;
		}
	}
}
