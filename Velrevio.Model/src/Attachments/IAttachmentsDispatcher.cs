/*
 * Contract for storing, replacing and reading attachment content keyed by a content Guid; upload
 * and update return a success flag.
 */
using System.IO;

namespace Velrevio.Model.Attachments {

    public interface IAttachmentsDispatcher {
        bool UploadFile(System.Guid attachmentContentId, string FileName, long Length, Stream FileByteStream);
        bool UpdateFile(System.Guid attachmentContentId, string FileName, long Length, Stream FileByteStream);
        void DownloadFile(System.Guid attachmentContentId, out Stream FileByteStream);
    }
}
