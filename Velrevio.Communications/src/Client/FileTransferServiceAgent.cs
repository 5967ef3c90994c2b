/*
 * Client-side IFileTransferService: each operation hands a lambda to the base Execute, which
 * supplies the channel.
 */
namespace Velrevio.Communications.Client
{
    public class FileTransferServiceAgent: ServiceAgent<IFileTransferServiceChannel>, IFileTransferService
    {
        public FileTransferServiceAgent(ChannelFactory<IFileTransferServiceChannel> channelFactory)
            : base(channelFactory)
        {
        }

        #region IFileTransferService Members

        public RemoteFileInfo DownloadFile(DownloadRequest request)
        {
            // The lambda captures request and passes it to the channel unchanged.
            return Execute(c => c.DownloadFile(request));
        }

        public UploadResponse UploadFile(RemoteFileInfo request)
        {
            return Execute(c => c.UploadFile(request));
        }

        public UploadResponse UpdateFile(RemoteFileInfo request)
        {
            return Execute(c => c.UpdateFile(request));
        }

        #endregion
    }
}
