namespace Velrevio.ImportExport.Dialogs
{    
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;

    using Velrevio.Common;
    using Microsoft.Practices.Prism.Commands;
    
    /// <summary>
    /// Represents a Outlook mail which can be attached to Task.
    /// </summary>
    public class MailItemVM : Velrevio.Common.ViewModel
    {
        public Action DownloadAttachments;
        private bool _IsSelected;

        #region Properties

        public string Title { get; set; }

        /// <summary>
        /// Name of email sender.
        /// </summary>
        public string From { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Email received time.
        /// </summary>
        public DateTime DateReceived { get; set; }

        /// <summary>
        /// EntryID of email in Outlook.
        /// </summary>
        public string EntryID { get; set; }

        public ICommand SelectCommand { get; set; }

        /// <summary>
        /// Used to determinate selection of item.
        /// </summary>
        public bool IsSelected
        {
            get { return this._IsSelected; }
            set
            {
                // Notifies only on a real change, so setting the same value raises no
                // PropertyChanged.
                if (this._IsSelected != value)
                {
                    this._IsSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }
        /// <summary>
        /// Created once per item and never replaced, so callers add paths to this list.
        /// </summary>
        public List<string> AttachmentPaths { get; } = new List<string>();

        #endregion
    }
}
