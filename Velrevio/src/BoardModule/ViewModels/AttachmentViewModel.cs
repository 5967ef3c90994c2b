/*
 * Bindable state of one attachment, with its commands assigned from outside. Plain properties
 * raise PropertyChanged only when their value differs. RecentPath also owns a file watcher that
 * lives from one RecentPath set until the next set or a CleanUp call.
 */
using Velrevio.Common;
using System;
using System.IO;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// An attachment of a task. While RecentPath names a local copy, a change of that file sets HasChanges; setting it, even to the same path, watches the file anew, and CleanUp stops the watching.
    /// </summary>
    public class AttachmentViewModel : ViewModel
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged(nameof(Id)); } } }
        private Guid _ContentId;
        public Guid ContentId { get { return _ContentId; } set { if (_ContentId != value) { _ContentId = value; OnPropertyChanged(nameof(ContentId)); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        private long _Length;
        public long Length { get { return _Length; } set { if (_Length != value) { _Length = value; OnPropertyChanged(nameof(Length)); } } }
        private long _FileLength;
        public long FileLength { get { return _FileLength; } set { if (_FileLength != value) { _FileLength = value; OnPropertyChanged(nameof(FileLength)); } } }
        private bool _IsUploading;
        public bool IsUploading { get { return _IsUploading; } set { if (_IsUploading != value) { _IsUploading = value; OnPropertyChanged(nameof(IsUploading)); } } }
        private bool _HasChanges;
        public bool HasChanges { get { return _HasChanges; } set { if (_HasChanges != value) { _HasChanges = value; OnPropertyChanged(nameof(HasChanges)); } } }
        private FileSystemWatcher _watcher;
        private string _RecentPath;
        public string RecentPath
        {
            get { return _RecentPath; }
            set
            {
                if (_RecentPath != value) { _RecentPath = value; OnPropertyChanged(nameof(RecentPath)); }
                // Dropping the previous watcher first keeps at most one watcher alive, so after a
                // switch from file A to file B, changes to A no longer reach HasChanges.
                CleanUp();
                // Null, empty or not yet existing files leave no watcher; a file created later at
                // that path goes unnoticed until RecentPath is set again.
                if (string.IsNullOrEmpty(value) || !File.Exists(value)) return;
                // Watches the containing folder, filtered by the file name; only write-time or
                // size changes raise Changed, so a rename or an attribute edit does not.
                _watcher = new FileSystemWatcher(Path.GetDirectoryName(value), Path.GetFileName(value)) { NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size };
                // HasChanges only ever turns true here; nothing in this class clears it.
                _watcher.Changed += (o, e) => HasChanges = true;
                _watcher.EnableRaisingEvents = true;
            }
        }
        public void CleanUp()
        {
            if (_watcher == null) return;
            // Events are switched off before Dispose, and the null makes repeated CleanUp calls
            // harmless.
            _watcher.EnableRaisingEvents = false;
            _watcher.Dispose();
            _watcher = null;
        }
        public ICommand AddAttachmentCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand LaunchCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
    }
}
