/*
 * WCF contract for moving files. Upload and update send a RemoteFileInfo and get an UploadResponse
 * back, while download sends a DownloadRequest and returns a RemoteFileInfo.
 */
namespace Velrevio.Communications
{
    [System.ServiceModel.ServiceContract]
    public interface IFileTransferService
    {
        [System.ServiceModel.OperationContract]
        UploadResponse UploadFile(RemoteFileInfo request);

        [System.ServiceModel.OperationContract]
        UploadResponse UpdateFile(RemoteFileInfo request);

        [System.ServiceModel.OperationContract(IsOneWay = false)]
        RemoteFileInfo DownloadFile(DownloadRequest request);
    }
}
