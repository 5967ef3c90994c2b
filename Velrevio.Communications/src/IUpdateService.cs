/*
 * WCF contract for reading and changing a server's update state: versions, status, the autoupdate
 * flag, applying a server update and fetching the client update package.
 */
using System.ServiceModel;

namespace Velrevio.Communications
{
    [ServiceContract]
    public interface IUpdateService
    {
        [OperationContract]
        void ChangeAutoupdateStatus(bool status);

        [OperationContract]
        bool GetAutoupdateStatus();

        [OperationContract]
        string GetServerVersion();

        [OperationContract]
        string GetServerStatus();

        [OperationContract]
        void SetServerStatus(string status);

        [OperationContract]
        string GetLatestAvailableServerVersion();

        [OperationContract]
        string GetLatestAvailableClientVersion();

        /// <summary>
        /// UpdateServiceAgent passes all three arguments through unchanged and returns the
        /// service's boolean as is.
        /// </summary>
        [OperationContract]
        bool UpdateServer(string licenseKey, string version, string serverUrl);

        [OperationContract]
        string GetMinimalCompatibleClientVersion();

        [OperationContract]
        byte[] GetLatestClientUpdate();
    }
}
