/*
 * Asks the server's TestServer operation for its status, publishes the raw reply as a trace event
 * and deserializes it into a FetchDto. Any failure is logged together with whatever reply was
 * received and yields an empty FetchDto instead of an exception. This includes a context that is
 * not a DataServiceContext, because the cast then gives null.
 */
using System;
using System.Data.Services.Client;
using System.Linq;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Model.DTOs;
using Microsoft.Practices.Prism.Events;
using Newtonsoft.Json;

namespace Velrevio.Model.Queries
{
    public class GetServerStatusQuery
    {
        public FetchDto GetServerStatus(IVelrevioClientContext velrevioClientContext, IEventAggregator eventAggregator)
        {
            var context = velrevioClientContext.GetObjectContext();
            var url = string.Format("TestServer");

            var result = string.Empty;

            try
            {
                result = (context as DataServiceContext).Execute<string>(new Uri(url, UriKind.Relative)).FirstOrDefault();

                eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Server status: {0}", result));
                var response = JsonConvert.DeserializeObject<FetchDto>(result, new JsonSerializerSettings
                    {
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });

                return response;
            }
            catch (Exception ex)
            {
                ClientExceptionLogger.LogError(ex, "Failed to retrive server status" + result);

                return new FetchDto();
            }
        }
    }
}
