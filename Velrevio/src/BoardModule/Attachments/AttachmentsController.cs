/*
 * Manages task attachments for the board. It builds one view model per attachment and wires that
 * view model's commands back to this controller's methods. It downloads content into a local file
 * cache or to a path the user picks, opens files with the shell, and uploads edited local copies.
 * Downloads and uploads started from the UI run on a BackgroundWorker and report percentages
 * through the caller's callback, while DownloadFile blocks the thread that calls it.
 * AttachmentPathProvider records which content id has a local copy: an entry is added after a
 * download completes and repointed when a cached copy is copied elsewhere, and each view model's
 * RecentPath names the local file that an update uploads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Velrevio.Model;
using Velrevio.Model.DTOs;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Common.FileCaching;
using Velrevio.Common.FileSystem;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model.Attachments;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Common.Events;
using Velrevio.Model.Commands.AttachmentCommands;

namespace Velrevio.BoardModule.Attachments
{
    public class AttachmentsController
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IUnityContainer _unity;

        /// <summary>
        /// Holds one view model per attachment Id, so repeated BuildAttachmentVM calls for the same
        /// attachment return the same instance with its commands and handlers; entries leave on
        /// delete or when the workspace closes.
        /// </summary>
        private List<AttachmentViewModel> vmCache = new List<AttachmentViewModel>();
        
        public AttachmentsController(IUnityContainer unity, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _unity = unity;

            // When the workspace closes, every cached view model is cleaned up and the list
            // is emptied.
            eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(a =>
            {
                if (vmCache != null)
                {
                    vmCache.Do(vm => vm.CleanUp());
                    vmCache.Clear();
                }
            });
        }

        /// <summary>
        /// When no name is given, lets the user pick one file, then hands the name and progress
        /// callback to AttachmentsCommands.AddAttachment; a cancelled dialog passes an empty name
        /// on to that command.
        /// </summary>
        public void AddAttachment(IVelrevioWorkspaceContext context, Guid taskId, Guid userId, string filename, Action<int> percentsChanged)   
        {
            var id = Guid.NewGuid();
            var contentId = Guid.NewGuid();

            if (string.IsNullOrEmpty(filename))
            {
                var dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Title = ResourceManager.Current.GetString("select_files");
                dlg.Multiselect = false;
                dlg.Filter = Common.Localization.ResourceManager.Current.GetString("all_files") + "|*.*";
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filename = dlg.FileName;
                }
                else filename = string.Empty;
            }

            AttachmentsCommands.AddAttachment(context, _eventAggregator, taskId, filename, percentsChanged);
        }

        /// <summary>
        /// Opens the local copy at once when the cache has one for this name and content id;
        /// otherwise starts an asynchronous download with launch set, so the file is opened once
        /// the transfer completes.
        /// </summary>
        public void LaunchAttachment(IVelrevioWorkspaceContext context, AttachmentViewModel attachmentVM, Action<int> percentsChanged)
        {
            string path = string.Empty;
            if (AttachmentPathProvider.TryGetFromCache(out path, attachmentVM.Name, attachmentVM.ContentId))
                Process.Start(path);
            else
                DownloadAttachment(context, attachmentVM, percentsChanged, path, true, false);  
        }

        /// <summary>
        /// Blocking variant: the guid is used as the content id, DownloadFile returns the cached or
        /// freshly written path, and the shell opens it.
        /// </summary>
        public void LaunchAttachment(IVelrevioWorkspaceContext context, Guid attachmentId, string fileName)
        {
            Process.Start(DownloadFile(context, attachmentId, fileName));
        }     

        /// <summary>
        /// Proposes the attachment's own name as the target; after confirmation the content goes to
        /// the chosen path without being launched, copied from the cache when a local copy exists.
        /// </summary>
        public void SaveAttachment(IVelrevioWorkspaceContext context, AttachmentViewModel attachmentVM, Action<int> percentsChanged)
        {
            var dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Title = ResourceManager.Current.GetString("save_attachment");
            dlg.FileName = attachmentVM.Name;
            dlg.Filter = Common.Localization.ResourceManager.Current.GetString("all_files") + "|*.*";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) //if not canceled
            {
                DownloadAttachment(context, attachmentVM, percentsChanged, dlg.FileName, false, dlg.OverwritePrompt);
            }
        }

        /// <summary>
        /// Serves the request from the cache when possible, otherwise streams the content to path
        /// on a BackgroundWorker; launch only affects what happens after a completed download.
        /// </summary>
        public void DownloadAttachment(IVelrevioWorkspaceContext context, AttachmentViewModel attachmentVM, Action<int> percentsChanged, string path, bool launch, bool overridePath)
        {
            string cachedPath = path;
            if (AttachmentPathProvider.TryGetFromCache(
                out cachedPath, attachmentVM.Name, attachmentVM.ContentId))
            {
                // Same target as the cached copy: just open it. Different target: the cached
                // copy is copied to the new path and the cache entry is repointed.
                if (cachedPath == path)
                    Process.Start(path);
                else
                {
                    // The third argument lets the copy replace a file already at path, such as one
                    // the user confirmed in the save dialog.
                    File.Copy(cachedPath, path, true);
                    AttachmentPathProvider.UpdateCache(attachmentVM.ContentId, path);
                }
                attachmentVM.RecentPath = path;
                return;
            }

            // An empty path means the caller chose no target, so the file goes to a free name in
            // the attachments folder.
            if (string.IsNullOrEmpty(path))
                path = GetAttachmentsFolderPath(attachmentVM.Name);

            // The cache entry is recorded only once the transfer completes without error.
            attachmentVM.RecentPath = path;
            // The download's own writes are no change: the copy is watched once it has completed.
            attachmentVM.CleanUp();

            Stream src;
            context.ClientContext.AttachmentsDispatcher.DownloadFile(attachmentVM.ContentId, out src);
            // Length is the divisor for progress percentages and must be nonzero: with zero, the
            // division in DoWork throws and the completion handler sees an error.
            var length = attachmentVM.Length;

            var bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = false;
            bw.WorkerReportsProgress = true;
            if (percentsChanged != null)
            bw.ProgressChanged += (o, e) => 
            {
                percentsChanged(e.ProgressPercentage);
            };

            bw.DoWork += (s, e) =>
            {
                using (src)
                using (var fout = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    // Copies in 1536-byte chunks and flushes each one before reporting progress;
                    // with Length 3000, the first chunk reports 1536 * 100 / 3000 = 51.
                    var maxLength = 1536;
                    var buffer = new byte[maxLength];
                    while (true)
                    {
                        var read = src.Read(buffer, 0, maxLength);
                        if (read == 0)
                        {
                            break;
                        }

                        fout.Write(buffer, 0, read);
                        fout.Flush();
                        bw.ReportProgress((int)((fout.Position * 100) / length));
                    }
                    fout.Close();
                }
            };


            // Runs on the thread that started the worker; when DoWork threw, nothing is cached,
            // reported or launched.
            bw.RunWorkerCompleted += (o, e) =>
            {
                if (e.Error != null)
                    return;

                AttachmentPathProvider.AddToCache(attachmentVM.ContentId, path);

                if (percentsChanged != null)
                    percentsChanged(100);

                if (launch)
                    Process.Start(path);

                attachmentVM.RecentPath = path;
            };
        
            bw.RunWorkerAsync();
        
        }

        /// <summary>
        /// Runs on a task from Task.Factory.StartNew and downloads every attachment of the task in
        /// turn through the blocking DownloadFile; the first failure ends the loop and is stored in
        /// Exception, while FileUrls keeps the paths obtained before it.
        /// </summary>
        public Task<AttachmentResult> DownloadAllAttachmentsForTask(IVelrevioWorkspaceContext context, Velrevio.Model.Task task)
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var result = new AttachmentResult();
                try
                {
                    task.Attachments.Do(a => result.FileUrls.Add(DownloadFile(context, a.ContentId, a.FileName)));
                }
                catch (Exception e) 
                {
                    result.Exception = e;
                }

                return result;
            });        
        }

        /// <summary>
        /// Uploads the file named by RecentPath as the attachment's new content; with no recent
        /// path nothing is sent, and a file above AttachmentsCommands.MAX_FILE_LENGTH is refused
        /// with a warning before any command runs.
        /// </summary>
        public void UpdateAttachment(IVelrevioWorkspaceContext context, AttachmentViewModel vm, Guid taskId, Guid userId, Action<int> percentsChanged)
        {
            if (string.IsNullOrEmpty(vm.RecentPath))
            {
                return;
            }

            if (new FileInfo(vm.RecentPath).Length > AttachmentsCommands.MAX_FILE_LENGTH)
            {
                System.Windows.MessageBox.Show(string.Format(Common.Localization.ResourceManager.Current.GetString("limit_exceeded"), 200),
                    Common.Localization.ResourceManager.Current.GetString("attention"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            var bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;

            if (percentsChanged != null)
            bw.ProgressChanged += (o, e) =>
            {
                percentsChanged(e.ProgressPercentage);
            };

            // Shared by DoWork and RunWorkerCompleted through their closures; either catch sets it
            // so the completion handler knows the upload did not go through.
            var isCanceled = false;

            var updateAttachmentCMD = new UpdateAttachmentCI(context, _eventAggregator);
            var attachment = context.MemoryContext.GetRepository<Attachment>().Exact(vm.Id);
            // The update command is issued here with true, using the stored name and length, and
            // again with false in the completion handler with the local file's name and length,
            // whatever the outcome.
            updateAttachmentCMD.Do(vm.Id, vm.ContentId, taskId, attachment.FileName, userId, attachment.Length, true);

            bw.DoWork += (o, e) =>
            {
                // Cleared again in the inner catch and in the completion handler, so the flag
                // stays true only while the transfer runs.
                GlobalStaticVars.UPLOAD_IN_PROGRESS = true;
                var worker = o as BackgroundWorker;

                var fi = new FileInfo(vm.RecentPath);

                try
                {
                    // Opened for reading with ReadWrite sharing so the upload can proceed while
                    // an editor still holds the file open.
                    using (var fs = new FileStream(vm.RecentPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (var stream = new StreamWithProgress(fs))
                        {
                            if (percentsChanged != null)
                            {
                                stream.ProgressChanged += (s, e2) =>
                                {
                                    // An empty file cannot be divided by, so it reports 100
                                    // outright; otherwise 512 of 2048 bytes reports 25.
                                    if (e2.Length > 0)
                                        worker.ReportProgress((int)((e2.BytesRead * 100) / e2.Length));
                                    else
                                        worker.ReportProgress(100);
                                };
                            }
                            try
                            {
                                var updated = context.ClientContext.AttachmentsDispatcher.UpdateFile(vm.ContentId, fi.Name, fi.Length, stream);
                                // A false result is turned into an exception so it takes the same
                                // path as a thrown error.
                                if (!updated) throw new InvalidOperationException("File update failed");
                            }
                            catch (Exception ex)
                            {
                                // Only OutOfMemoryException gets its own warning; every failure
                                // here, that one included, also sets isCanceled, which makes the
                                // completion handler show the close-file message.
                                bw.CancelAsync();
                                isCanceled = true;
                                GlobalStaticVars.UPLOAD_IN_PROGRESS = false;
                                if (ex is OutOfMemoryException)
                                    System.Windows.MessageBox.Show(string.Format(Common.Localization.ResourceManager.Current.GetString("message_server_limit_exceeded"), 200),
                                        Common.Localization.ResourceManager.Current.GetString("attention"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Reached when the file cannot be opened or read, for example when another
                    // process holds it without read sharing; the completion handler then shows the
                    // close-file message.
                    isCanceled = true;
                }
            };

            bw.RunWorkerCompleted += (o, e) =>
            {
                GlobalStaticVars.UPLOAD_IN_PROGRESS = false;
                if (percentsChanged != null)
                    percentsChanged(100);

                var attach = new FileInfo(vm.RecentPath);
                if (!isCanceled)
                {
                    // Clearing HasChanges also makes the UpdateCommand's can-execute condition
                    // false until the next change.
                    vm.HasChanges = false;
                }
                else
                {
                    // Dispatcher.Invoke shows the message box on the UI thread, owned by the main
                    // window, whichever thread runs this handler.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, Common.Localization.ResourceManager.Current.GetString("close_file_to_proceed"),
                                Common.Localization.ResourceManager.Current.GetString("attention"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        });
                }
                updateAttachmentCMD = new UpdateAttachmentCI(context, _eventAggregator);
                updateAttachmentCMD.Do(vm.Id, vm.ContentId, taskId, attach.Name, userId, attach.Length, false);
            };
        
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Returns the cached view model for this attachment Id if there is one; otherwise builds
        /// one from the model, binds its name, length and upload state to the model's, wires its
        /// commands to this controller and caches it.
        /// </summary>
        public AttachmentViewModel BuildAttachmentVM(IVelrevioWorkspaceContext context, 
            Attachment attachment, Action<int> percentsChanged)
        {

            if (vmCache.Any(a => a.Id.Equals(attachment.Id)))
            {
                // Single cannot meet two matches here, because a view model is added only after
                // this check finds none for its Id.
                return vmCache.Single(a => a.Id.Equals(attachment.Id));
            }

            var recentPath = string.Empty;
            // When the cache has a local copy, its path becomes RecentPath, the file
            // UpdateAttachment uploads.
            AttachmentPathProvider.TryGetFromCache(out recentPath, attachment.FileName, attachment.ContentId);

            var vm = new AttachmentViewModel();
            vm.Id = attachment.Id;
            vm.ContentId = attachment.ContentId;
            vm.Name = attachment.FileName;
            vm.Length = attachment.Length;
            vm.RecentPath = recentPath;
            vm.FileLength = attachment.Length;
            ExpressionHelper.Bind(() => vm.Name, () => attachment.FileName, vm, attachment);
            ExpressionHelper.Bind(() => vm.Length, () => attachment.Length, vm, attachment);
            ExpressionHelper.Bind(() => vm.IsUploading, () => attachment.IsUploading, vm, attachment);

            vm.DeleteCommand = new DelegateCommand(() => DeleteAttachment(context, vm, attachment.TaskId));
            vm.LaunchCommand = new DelegateCommand(() => LaunchAttachment(context, vm, percentsChanged));
            vm.SaveCommand = new DelegateCommand(() => SaveAttachment(context, vm, percentsChanged));
            // The second lambda is the can-execute condition: manual update is offered only when
            // automatic upload is off and the view model has changes.
            vm.UpdateCommand = new Command<object>(a => 
                UpdateAttachment(context, vm, attachment.TaskId, context.ClientContext.CurrentUser.Id, percentsChanged),
                a => !UserSettings.IsAutoUploadAttachments && vm.HasChanges);
            vm.AddAttachmentCommand = new DelegateCommand(() => AddAttachment(context, attachment.TaskId, context.ClientContext.CurrentUser.Id, string.Empty, percentsChanged));
            // A change of the watched file is uploaded at once when the user chose automatic upload.
            vm.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(vm.HasChanges) && vm.HasChanges && UserSettings.IsAutoUploadAttachments)
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        UpdateAttachment(context, vm, attachment.TaskId, context.ClientContext.CurrentUser.Id, percentsChanged));
            };

            vmCache.Add(vm);
            return vm;
        }

        /// <summary>
        /// Cleans up the view model and drops it from the cache before the delete command runs, so
        /// a later BuildAttachmentVM for the same Id creates a new instance.
        /// </summary>
        public void DeleteAttachment(IVelrevioWorkspaceContext context, 
            AttachmentViewModel attachmentVM, Guid taskId)
        {
            attachmentVM.CleanUp();
            vmCache.Remove(attachmentVM);
            new DeleteAttachmentCI(context, _eventAggregator).Do(attachmentVM.Id, taskId);
        }

        /// <summary>
        /// Blocking counterpart of the worker in DownloadAttachment: returns the cached path when
        /// there is one, otherwise writes the content to a free name in the attachments folder and
        /// records it in the cache only after the copy completes; an exception during the transfer
        /// leaves no cache entry.
        /// </summary>
        private string DownloadFile(IVelrevioWorkspaceContext context, Guid contentId, string fileName)
        {
            string path = string.Empty;
            if (AttachmentPathProvider.TryGetFromCache(out path, fileName, contentId))
                return path;

            path = GetAttachmentsFolderPath(fileName);

            Stream src;
            context.ClientContext.AttachmentsDispatcher.DownloadFile(contentId, out src);
            using (src)
            using (var fout = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                var buffer = new byte[1536];
                while (true)
                {
                    var read = src.Read(buffer, 0, 1536);
                    if (read == 0)
                    {
                        break;
                    }

                    fout.Write(buffer, 0, read);
                    fout.Flush();
                }
                fout.Close();
            }

            AttachmentPathProvider.AddToCache(contentId, path);
            return path;
        }

        private static string GetAttachmentsFolderPath(string fileName)
        {
            // Only the bare file name is kept, so directory parts in a server-supplied name cannot
            // place the file outside the attachments folder. A name already taken there gets a
            // number, so another attachment's copy is not overwritten.
            var name = Path.GetFileName(fileName);
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
                throw new ArgumentException("Invalid attachment file name", "fileName");

            return NextAvailableFilename(Path.Combine(VelrevioFileSystem.AttachmentsFolder, name));
        }

        /// <summary>
        /// Picks the largest unit the value exceeds, dividing the threshold by 1024 per step; 1536
        /// is not above 1024^3 or 1024^2 but is above 1024, giving "1.5 KB".
        /// </summary>
        public static string FormatBytes(long bytes)
        {
            string[] Suffix = new string[] {"GB", "MB", "KB", "Bytes"}; //longs run out around EB
            long l = (long)Math.Pow(1024, Suffix.Length - 1);
            foreach (string i in Suffix)
            {
                if (bytes > l)
                    return string.Format("{0:##.##} {1}", decimal.Divide(bytes, l), i);
                l /= 1024;
            }
            return "0 Bytes";
        }
    
        private static string numberPattern = " ({0})";
        /// <summary>
        /// Returns path unchanged when free; otherwise a taken "report.pdf" becomes the pattern
        /// "report ({0}).pdf" and GetNextFilename fills in the first free number it finds.
        /// </summary>
        public static string NextAvailableFilename(string path)
        {
            // Short-cut if already available
            if (!File.Exists(path))
                return path;

            // If path has extension then insert the number pattern just before the extension and return next filename
            if (Path.HasExtension(path))
                return GetNextFilename(path.Insert(path.LastIndexOf(Path.GetExtension(path)), numberPattern));

            // Otherwise just append the pattern to the path and return next filename
            return GetNextFilename(path + numberPattern);
        }

        /// <summary>
        /// Doubles the candidate number while files exist, then bisects between the last taken and
        /// first free number: with (1), (2) and (3) taken, max goes 2 then 4, pivot 3 is taken, and
        /// (4) is returned. The search expects the taken numbers to run unbroken from 1; with gaps
        /// it returns a free number that follows a taken one, not necessarily the lowest.
        /// </summary>
        private static string GetNextFilename(string pattern)
        {
            string tmp = string.Format(pattern, 1);
            // A pattern without a {0} placeholder formats to itself, which would make every
            // candidate the same name.
            if (tmp == pattern)
                throw new ArgumentException("The pattern must include an index place-holder", "pattern");

            if (!File.Exists(tmp))
                return tmp; // short-circuit if no matches

            int min = 1, max = 2;

            while (File.Exists(string.Format(pattern, max)))
            {
                min = max;
                max *= 2;
            }

            while (max != min + 1)
            {
                int pivot = (max + min) / 2;
                if (File.Exists(string.Format(pattern, pivot)))
                    min = pivot;
                else
                    max = pivot;
            }

            return string.Format(pattern, max);
        }
    }
}
