/*
 * Adds a file attachment to a task and uploads its bytes in the background. AddAttachment rejects
 * files over the size limit, records the attachment through AddAttachmentCI and caches its local
 * path, then starts a BackgroundWorker that streams the file to the client context's attachments
 * dispatcher. Progress flows from StreamWithProgress through the worker to the percentsChanged
 * callback. On failure the add command is undone and the cache entry removed; on success
 * AttachmentUploadedCI runs on the application dispatcher. GlobalStaticVars.UPLOAD_IN_PROGRESS is
 * raised while the worker runs and cleared when it ends.
 */
using Velrevio.Common.Events;
using Velrevio.Common.FileCaching;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model.Commands.AttachmentCommands;
using System;
using System.IO;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using System.ComponentModel;
using System.Windows.Threading;
using Windows = System.Windows.Application;

namespace Velrevio.Model.Attachments
{
    public class AttachmentsCommands
    {
        /// <summary>
        /// Byte limit derived from the megabyte limit: 200 * 1024 * 1024 = 209,715,200 bytes.
        /// </summary>
        public static int MAX_FILE_LENGTH = MB_SIZE_LIMIT * 1024 * 1024;

        public const int MB_SIZE_LIMIT = 200;

        /// <summary>
        /// percentsChanged may be null. When it is given, it receives values from 0 to 100, and it
        /// receives 100 once more when the worker completes, whether the upload succeeded or
        /// failed. The method returns as soon as the worker starts, before the upload finishes.
        /// </summary>
        public static void AddAttachment(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator, Guid taskId, string filename, Action<int> percentsChanged)
        {
            // attachmentId names the attachment record, while attachmentContentId keys the stored
            // bytes and the local path cache.
            var attachmentId = Guid.NewGuid();
            var attachmentContentId = Guid.NewGuid();

            // A null or empty filename does nothing: it creates no record, starts no upload and
            // makes no callback.
            if (!string.IsNullOrEmpty(filename))
            {
                // A file of exactly MAX_FILE_LENGTH bytes is accepted. One byte more shows the
                // warning and returns before any record exists.
                if (new FileInfo(filename).Length > MAX_FILE_LENGTH)
                {
                    MessageBox.Show(string.Format(ResourceManager.Current.GetString("limit_exceeded"), MB_SIZE_LIMIT),
                        ResourceManager.Current.GetString("attention"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Cancellation support is needed for the CancelAsync call in the failure path,
                // which throws without it.
                var bw = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
                if (percentsChanged != null)
                    bw.ProgressChanged += (o, e) => percentsChanged(e.ProgressPercentage);

                var addAttachmentCMD = new AddAttachmentCI(context, eventAggregator);
                bool attachmentAdded = false;
                bool isCanceled = false;

                bw.DoWork +=
                    (o, e) =>
                    {
                        GlobalStaticVars.UPLOAD_IN_PROGRESS = true;

                        var worker = o as BackgroundWorker;

                        var fi = new FileInfo(filename);

                        // FileShare.ReadWrite lets the file be opened even while another process
                        // has it open for writing.
                        using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (StreamWithProgress fileStreamWithProgress = new StreamWithProgress(fileStream))
                            {
                                if (percentsChanged != null)
                                    fileStreamWithProgress.ProgressChanged += (s, e2) =>
                                    {
                                        // The percentage is BytesRead * 100 / Length in long
                                        // arithmetic, so 50 MB read of 200 MB gives 25. A zero
                                        // length reports 100 instead of dividing by zero.
                                        if (e2.Length > 0)
                                            worker.ReportProgress((int)(e2.BytesRead * 100 / e2.Length));
                                        else
                                            worker.ReportProgress(100);
                                    };

                                try
                                {
                                    // The dispatcher reads this stream, which raises the progress
                                    // events above. A false return is turned into an exception so
                                    // both kinds of failure go through the catch below.
                                    var isUploadingFile = context.ClientContext.AttachmentsDispatcher.UploadFile(
                                        attachmentContentId, fi.Name, fi.Length, fileStreamWithProgress);

                                    if (!isUploadingFile)
                                        throw new InvalidOperationException("File upload failed");
                                }
                                catch (Exception exc)
                                {
                                    // The exception is swallowed here, so e.Error stays null.
                                    // isCanceled is what tells RunWorkerCompleted to take the
                                    // failure branch.
                                    bw.CancelAsync();
                                    isCanceled = true;

                                    ClientExceptionLogger.LogError(exc);

                                    eventAggregator.GetEvent<TraceEvent>().Publish("Attachment upload failed");
                                    // attachmentAdded is set before RunWorkerAsync, so the record
                                    // created before the upload is undone here.
                                    if (attachmentAdded)
                                    {
                                        addAttachmentCMD.Undo();
                                        AttachmentPathProvider.RemoveCache(
                                            attachmentContentId);
                                    }

                                    GlobalStaticVars.UPLOAD_IN_PROGRESS = false;

                                    // An out-of-memory failure also shows the size-limit warning.
                                    // Every failure still gets the generic message from
                                    // RunWorkerCompleted.
                                    if (exc is OutOfMemoryException)
                                        MessageBox.Show(
                                            string.Format(ResourceManager.Current.GetString(
                                                "message_server_limit_exceeded"), MB_SIZE_LIMIT),
                                            ResourceManager.Current.GetString("attention"),
                                            MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                        }
                    };

                bw.RunWorkerCompleted +=
                    (o, e) =>
                    {
                        GlobalStaticVars.UPLOAD_IN_PROGRESS = false;

                        if (percentsChanged != null) percentsChanged(100);

                        // An exception thrown outside the upload's own handling, such as when
                        // opening the file, arrives here and is treated as a failed upload.
                        if (e.Error != null && !isCanceled)
                        {
                            // Marking the upload canceled sends this case to the failure message
                            // below rather than the uploaded command.
                            isCanceled = true;
                            ClientExceptionLogger.LogError(e.Error);
                            eventAggregator.GetEvent<TraceEvent>().Publish("Attachment upload failed");
                            if (attachmentAdded)
                            {
                                addAttachmentCMD.Undo();
                                AttachmentPathProvider.RemoveCache(attachmentContentId);
                            }
                        }

                        // Both outcomes run through the application's Dispatcher.Invoke, so they
                        // execute on the UI thread and this handler waits for them.
                        if (!isCanceled)
                        {
                            Windows.Current.Dispatcher.Invoke(() =>
                            {
                                new AttachmentUploadedCI(context, eventAggregator).Do(attachmentId);
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBox.Show(Application.Current.MainWindow, "Attachment upload failed, try uploading once more or check server status/version",
                                                ResourceManager.Current.GetString("attention"),
                                                MessageBoxButton.OK, MessageBoxImage.Error);
                            }));
                        }
                    };

                var fileInfo = new FileInfo(filename);

                // The cache entry and the add command come before the worker starts, so the record
                // already exists while the bytes upload. If Do throws, no upload starts.
                AttachmentPathProvider.AddToCache(attachmentContentId, filename);
                addAttachmentCMD.Do(attachmentId, attachmentContentId, taskId, fileInfo.Name, context.ClientContext.CurrentUser.Id, DateTime.Now, fileInfo.Length);
                attachmentAdded = true;
                bw.RunWorkerAsync();
            }
        }
        
    }
}
