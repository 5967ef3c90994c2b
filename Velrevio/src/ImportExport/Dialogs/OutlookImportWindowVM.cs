namespace Velrevio.ImportExport.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Practices.Prism.Commands;
    using Velrevio.Common;
    using Velrevio.ImportExport.IOSources;

    /// <summary>
    /// Drives the Outlook import window: the folder tree of the MAPI namespace, the mails of the
    /// chosen folder a page at a time (newest first), and the mails the user picks. A mail's
    /// attachments are saved when it is picked, because Outlook is released as soon as the window
    /// closes.
    /// </summary>
    public class OutlookImportWindowVM : ViewModel
    {
        private const int PAGE_SIZE = 20;
        private readonly List<MailItemVM> selectedMails = new List<MailItemVM>();
        private FolderItemVM _SelectedFolder;
        private List<MailItemVM> _Mails = new List<MailItemVM>();
        private _Items folderItems;

        public OutlookImportWindowVM(NameSpace nameSpace)
        {
            Folders = FolderItemVM.Build(nameSpace.Folders);
            Pages = new ObservableCollection<PageItemVM>();
        }

        public List<FolderItemVM> Folders { get; private set; }

        public ObservableCollection<PageItemVM> Pages { get; private set; }

        public IEnumerable<MailItemVM> SelectedMails
        {
            get { return selectedMails; }
        }

        public List<MailItemVM> Mails
        {
            get { return _Mails; }
            private set { _Mails = value; OnPropertyChanged("Mails"); }
        }

        /// <summary>
        /// Bound to the tree's SelectedItem_; choosing a folder shows its first page.
        /// </summary>
        public FolderItemVM SelectedFolder
        {
            get { return _SelectedFolder; }
            set
            {
                if (_SelectedFolder == value) return;
                _SelectedFolder = value;
                OnPropertyChanged("SelectedFolder");
                folderItems = value == null ? null : value.Folder.Items;
                if (folderItems != null)
                    folderItems.Sort("[ReceivedTime]", true);
                int count = folderItems == null ? 0 : folderItems.Count;
                Pages.Clear();
                for (int i = 0; i * PAGE_SIZE < count; i++)
                {
                    int index = i;
                    Pages.Add(new PageItemVM { Title = (i + 1).ToString(), PageIndex = i, PageSelectCommand = new DelegateCommand(() => ShowPage(index)) });
                }
                ShowPage(0);
            }
        }

        private void ShowPage(int pageIndex)
        {
            var mails = new List<MailItemVM>();
            int count = folderItems == null ? 0 : folderItems.Count;
            // Outlook collections are 1-based; items that are not mails are skipped.
            for (int i = pageIndex * PAGE_SIZE + 1; i <= Math.Min(count, (pageIndex + 1) * PAGE_SIZE); i++)
            {
                var mi = folderItems.Item(i) as MailItem;
                if (mi != null)
                    mails.Add(BuildMail(mi));
            }
            Pages.ToList().ForEach(p => p.IsEnabled = p.PageIndex != pageIndex);
            Mails = mails;
        }

        private MailItemVM BuildMail(MailItem mi)
        {
            var vm = new MailItemVM
            {
                Title = mi.Subject,
                From = mi.SenderName,
                DateReceived = mi.ReceivedTime,
                EntryID = mi.EntryID,
                Description = mi.BodyFormat == OlBodyFormat.olFormatHTML ? mi.HTMLBody : mi.Body
            };
            var picked = selectedMails.FirstOrDefault(m => m.EntryID == vm.EntryID);
            if (picked != null)
                return picked;
            vm.DownloadAttachments = () => OutlookSource.DownloadAttachments(mi, vm.AttachmentPaths);
            vm.SelectCommand = new DelegateCommand(() => ToggleMail(vm));
            return vm;
        }

        private void ToggleMail(MailItemVM vm)
        {
            vm.IsSelected = !vm.IsSelected;
            if (!vm.IsSelected)
            {
                selectedMails.Remove(vm);
                return;
            }
            selectedMails.Add(vm);
            // Attachments are saved once, the first time the mail is picked.
            if (vm.DownloadAttachments != null)
                vm.DownloadAttachments();
            vm.DownloadAttachments = null;
        }
    }

    /// <summary>
    /// One Outlook folder in the import window's tree; its subfolders are read when first shown.
    /// </summary>
    public class FolderItemVM
    {
        private List<FolderItemVM> _Children;

        public MAPIFolder Folder { get; private set; }

        public string Title { get; private set; }

        public List<FolderItemVM> Children
        {
            get { return _Children ?? (_Children = Build(Folder.Folders)); }
        }

        internal static List<FolderItemVM> Build(Folders folders)
        {
            var result = new List<FolderItemVM>();
            for (int i = 1; i <= folders.Count; i++)
            {
                var folder = folders.Item(i);
                result.Add(new FolderItemVM { Folder = folder, Title = folder.Name });
            }
            return result;
        }
    }
}
