/*
 * Derives a Jira SOAP endpoint from a base URI and gets a login token by publishing an event
 * through Prism's event aggregator, storing the token for later calls.
 */
using Velrevio.TFS.Events;
using Microsoft.Practices.Prism.Events;
using System;

namespace Velrevio.TFS.Jira
{
    public class JiraConnection
    {
        public Uri BaseUri { get; set; }

        public JiraConnection(Uri uri)
        {
            this.BaseUri = uri;
        }

        public Uri ServiceUri
        {
            get { return new Uri(Uri.UnescapeDataString(this.BaseUri.ToString()) + "rpc/soap/jirasoapservice-v2"); }
        }

        public JiraSoapServiceService GetSoapService()
        {
            JiraSoapServiceService jiraSoapService = new JiraSoapServiceService(Uri.UnescapeDataString(this.ServiceUri.ToString()));
            return jiraSoapService;
        }

        public string LoginToken { get; private set; }

        public bool Login(JiraSoapServiceService jiraSoapService, IEventAggregator eventAggregator)
        {
            JiraLoginEventArgs eventArgs = new JiraLoginEventArgs()
            {
                ServerUrl = Uri.UnescapeDataString(this.ServiceUri.ToString()),
                AllowCreateNewUser = false
            };

            // The token is read straight after Publish, so a subscriber must set LoginToken on the
            // args synchronously.
            eventAggregator.GetEvent<JiraLoginFailedEvent>().Publish(eventArgs);

            // A null or empty token returns false and leaves any earlier LoginToken in place.
            if (string.IsNullOrEmpty(eventArgs.LoginToken)) return false;
            this.LoginToken = eventArgs.LoginToken;
            return true;
        }
    }
}
