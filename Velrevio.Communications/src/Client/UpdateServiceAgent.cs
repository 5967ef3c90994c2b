/*
 * Client-side IUpdateService implementation that forwards each operation to the update service
 * over its own channel. ServiceAgent.Execute creates and opens the channel, invokes the matching
 * contract method, and force-closes the channel even when the call throws, aborting it if faulted.
 */
namespace Velrevio.Communications.Client
{
    /// <summary>
    /// None of these methods use Retry, so a timeout or communication failure reaches the caller on
    /// the first attempt.
    /// </summary>
    public class UpdateServiceAgent : ServiceAgent<IUpdateServiceChannel>, IUpdateService
    {
        public UpdateServiceAgent(ChannelFactory<IUpdateServiceChannel> channelFactory) : base(channelFactory)
        {
        }

        public void ChangeAutoupdateStatus(bool status)
        {
            Execute(c => c.ChangeAutoupdateStatus(status));
        }

        public bool GetAutoupdateStatus()
        {
            return Execute(c => c.GetAutoupdateStatus());
        }

        public string GetServerVersion()
        {
            return Execute(c => c.GetServerVersion());
        }

        public string GetServerStatus()
        {
            return Execute(c => c.GetServerStatus());
        }

        public string GetLatestAvailableServerVersion()
        {
            return Execute(c => c.GetLatestAvailableServerVersion());
        }

        public string GetLatestAvailableClientVersion()
        {
            return Execute(c => c.GetLatestAvailableClientVersion());
        }

        public bool UpdateServer(string licenseKey, string version, string serverUrl)
        {
            return Execute(c => c.UpdateServer(licenseKey, version, serverUrl));
        }

        public string GetMinimalCompatibleClientVersion()
        {
            return Execute(c => c.GetMinimalCompatibleClientVersion());
        }

        /// <summary>
        /// The whole update arrives as one byte array from a single Execute call, with no chunking.
        /// </summary>
        public byte[] GetLatestClientUpdate()
        {
            return Execute(c => c.GetLatestClientUpdate());
        }

        public void SetServerStatus(string status)
        {
            Execute(c => c.SetServerStatus(status));
        }
    }
}
