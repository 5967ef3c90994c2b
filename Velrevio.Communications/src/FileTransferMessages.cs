using System;
using System.IO;
using System.ServiceModel;

namespace Velrevio.Communications
{
    /// <summary>
    /// A streamed file: its description travels in the headers, the contents in the body.
    /// </summary>
    [MessageContract]
    public class RemoteFileInfo
    {
        /// <summary>
        /// MustUnderstand makes a receiver that does not process this header fault the message
        /// instead of ignoring it.
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public string FileName { get; set; }

        [MessageHeader(MustUnderstand = true)]
        public long FileLength { get; set; }

        [MessageHeader(MustUnderstand = true)]
        public Guid AttachmentId { get; set; }

        /// <summary>
        /// The stream is the only body member, so the message can be streamed; everything else has
        /// to travel as headers.
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream { get; set; }
    }

    [MessageContract]
    public class DownloadRequest
    {
        [MessageBodyMember]
        public Guid AttachmentId { get; set; }
    }

    [MessageContract]
    public class UploadResponse
    {
        [MessageBodyMember]
        public bool IsSuccess { get; set; }
    }
}
