using System;
using System.Collections.Generic;

namespace Velrevio.BoardModule.Attachments
{
    /// <summary>
    /// The local paths of the downloaded attachments of a task, and the failure that stopped the download, if any.
    /// </summary>
    public class AttachmentResult
    {
        public List<string> FileUrls { get; set; } = new List<string>();
        public Exception Exception { get; set; }
    }
}
