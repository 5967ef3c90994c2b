/*
 * Moves attachment bytes to and from a server through an IFileTransferService channel. Every call
 * resolves an IServiceAgentFactory from the Unity container and gets a channel for the stored
 * server URL and credentials. It then maps its arguments onto a DownloadRequest or RemoteFileInfo.
 */
using System;
using System.IO;
using System.Net;
using Microsoft.Practices.Unity;
using Velrevio.Communications;
using Velrevio.Communications.Client;

namespace Velrevio.Model.Attachments
{
    public class AttachmentsDispatcherRemote : IAttachmentsDispatcher
    {
        /// <summary>
        /// Dependency injection conatiner
        /// </summary>
        private readonly IUnityContainer container;

        /// <summary>
        /// The credentials and URL are fixed at construction and used for every channel request.
        /// </summary>
        private NetworkCredential networkCredential;
        private string serverUrl;

        public AttachmentsDispatcherRemote(IUnityContainer container, NetworkCredential networkCredential, string serverUrl)
        {
            this.container = container;
            this.serverUrl = serverUrl;
            this.networkCredential = networkCredential;
        }

        #region IAttachmentsDispatcher Members

        /// <summary>
        /// The stream from the service result is handed to the caller as is, and reading it is left
        /// to the caller.
        /// </summary>
        public void DownloadFile(Guid attachmentId, out Stream FileByteStream)
        {
            DownloadRequest downloadRequest = new DownloadRequest() { AttachmentId = attachmentId };
            var factory = container.Resolve<IServiceAgentFactory>();
            IFileTransferService channel = factory.GetService<IFileTransferService>(serverUrl,networkCredential);
            RemoteFileInfo result = channel.DownloadFile(downloadRequest);

            FileByteStream = result.FileByteStream;
        }

        /// <summary>
        /// The id goes into AttachmentId, and AddAttachment passes its content id here. Success is
        /// the IsSuccess flag of the service response.
        /// </summary>
        public bool UploadFile(Guid attachmentId, string FileName, long Length, Stream FileByteStream)
        {
            RemoteFileInfo uploadRequestInfo = new RemoteFileInfo();
            uploadRequestInfo.FileName = FileName;
            uploadRequestInfo.FileByteStream = FileByteStream;
            uploadRequestInfo.AttachmentId = attachmentId;
            uploadRequestInfo.FileLength = Length;

            var factory = container.Resolve<IServiceAgentFactory>();
            IFileTransferService channel = factory.GetService<IFileTransferService>(serverUrl, networkCredential);
            return channel.UploadFile(uploadRequestInfo).IsSuccess;
        }

        /// <summary>
        /// Builds the same request as UploadFile but sends it to the service's UpdateFile.
        /// </summary>
        public bool UpdateFile(Guid attachmentContentId, string FileName, long Length, Stream FileByteStream)
        {
            RemoteFileInfo uploadRequestInfo = new RemoteFileInfo();
            uploadRequestInfo.FileName = FileName;
            uploadRequestInfo.FileByteStream = FileByteStream;
            uploadRequestInfo.AttachmentId = attachmentContentId;
            uploadRequestInfo.FileLength = Length;

            var factory = container.Resolve<IServiceAgentFactory>();
            IFileTransferService channel = factory.GetService<IFileTransferService>(serverUrl, networkCredential);
            return channel.UpdateFile(uploadRequestInfo).IsSuccess;
        }

        #endregion
    }
}
