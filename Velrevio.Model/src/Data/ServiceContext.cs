using System;
using System.Data.Services.Client;
using System.Net;

namespace Velrevio.Model.Data
{
    /// <summary>
    /// The server store as the client reads it: the server's DataService.svc (WCF Data Services);
    /// each repository queries the entity set registered for its type. Writes go through
    /// Command.svc, so this context only reads.
    /// </summary>
    public class ServiceContext : DataServiceContext, IObjectContext
    {
        private readonly IObjectContextConfiguration configuration;

        public ServiceContext(Uri serverUri, NetworkCredential networkCredential, IObjectContextConfiguration configuration)
            : base(serverUri)
        {
            this.configuration = configuration;
            Credentials = networkCredential;
            IgnoreMissingProperties = true;
        }

        public IRepository<T> GetRepository<T>() where T : class
        {
            return new ServiceRepository<T>(CreateQuery<T>(configuration.Repositories[typeof(T)]));
        }

        void IObjectContext.SaveChanges()
        {
            SaveChanges();
        }

        public void Dispose()
        {
        }

        public string WorkspaceUrl
        {
            get { throw new NotSupportedException("Service context does not have workspaceUrl"); }
        }
    }
}
