/*
 * Builds WCF channels for TChannel with Windows client credentials fixed at construction: either
 * the current process's default network credentials or a supplied credential. With a supplied
 * credential on a BasicHttpBinding using Basic transport security, it also fills the user name and
 * password credentials. The explicit CreateChannel lets callers holding only IChannelFactory get a
 * channel from the base factory.
 */
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// 创建一个新ChannelFactory
    /// </summary>
    public class ChannelFactory<TChannel> : System.ServiceModel.ChannelFactory<TChannel>, IChannelFactory<TChannel>
    {
        public ChannelFactory(Binding binding, string remoteAddress)
            : base(binding, remoteAddress)
        {
            Credentials.Windows.ClientCredential = CredentialCache.DefaultNetworkCredentials;
        }

        public ChannelFactory(Binding binding, string remoteAddress, NetworkCredential networkCredential)
            : base(binding, remoteAddress)
        {
            var httpBinding = binding as BasicHttpBinding;
            // Basic credentials are filled only when every condition holds. For example, domain
            // "CORP" and user "bob" become user name "CORP\bob"; with an empty domain the user
            // name alone is used.
            if (networkCredential != null && !string.IsNullOrEmpty(networkCredential.UserName) && httpBinding != null && httpBinding.Security.Transport.ClientCredentialType == HttpClientCredentialType.Basic)
            {
                var clientCredential = Endpoint.Behaviors.Find<ClientCredentials>();

                if (!string.IsNullOrEmpty(networkCredential.Domain))
                    clientCredential.UserName.UserName = string.Format("{0}\\{1}", networkCredential.Domain, networkCredential.UserName);
                else
                    clientCredential.UserName.UserName = networkCredential.UserName;
                clientCredential.UserName.Password = networkCredential.Password;
            }
            // Set on every path, even when networkCredential is null or the Basic branch was
            // skipped.
            Credentials.Windows.ClientCredential = networkCredential;
        }

        #region IChannelFactory<TChannel> Members

        TChannel IChannelFactory<TChannel>.CreateChannel()
        {
            return CreateChannel();
        }

        #endregion
    }
}
