/*
 * Holds bindable state for an area that shows a named set of workspace items and members. It
 * carries flags for item visibility, window size state, multi-board mode and a member filter.
 * Guarded properties report changes through OnPropertyChanged only when the value differs. The
 * commands declared as auto-properties report nothing when replaced. Items and Members start as
 * empty collections, so bindings find them non-null until they are reassigned.
 */
using System.Collections.ObjectModel;
using System.Net.Mime;
using System.Windows.Input;

namespace Velrevio.WorkspaceArea
{
    public class WorkspaceAreaViewModel : Common.ViewModel
    {
        #region Properties
        /// <summary>
        /// Auto-properties raise no change notification. If one of these commands is assigned after
        /// a binding has read it, the binding is not told.
        /// </summary>
        public ICommand ShowTeamConfigCommand { get; set; }
        public ICommand ClearCheckedItems { get; set; }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Starts empty. Adding items raises the collection's own events, while replacing the
        /// collection notifies Items.
        /// </summary>
        private ObservableCollection<WorkspaceItemViewModel> _Items = new ObservableCollection<WorkspaceItemViewModel>();
        public ObservableCollection<WorkspaceItemViewModel> Items
        {
            get { return _Items; }
            set
            {
                if (_Items != value)
                {
                    _Items = value;
                    OnPropertyChanged("Items");
                }
            }
        }
        private bool _ShowItems;
        public bool ShowItems
        {
            get { return _ShowItems; }
            set
            {
                if (_ShowItems != value)
                {
                    _ShowItems = value;
                    OnPropertyChanged("ShowItems");
                }
            }
        }

        /// <summary>
        /// Same pattern as Items: it starts empty, and only assigning a new collection raises
        /// Members.
        /// </summary>
        private ObservableCollection<WorkspaceMemberViewModel> _Members = new ObservableCollection<WorkspaceMemberViewModel>();
        public ObservableCollection<WorkspaceMemberViewModel> Members
        {
            get { return _Members; }
            set
            {
                if (_Members != value)
                {
                    _Members = value;
                    OnPropertyChanged("Members");
                }
            }
        }
        private bool _ChangeStatusTogle;
        public bool ChangeStatusTogle
        {
            get { return _ChangeStatusTogle; }
            set
            {
                if (_ChangeStatusTogle != value)
                {
                    _ChangeStatusTogle = value;
                    OnPropertyChanged("ChangeStatusTogle");
                }
            }
        }

        /// <summary>
        /// IsMaximized and IsMinimized are independent; nothing here stops both from being true at
        /// once.
        /// </summary>
        private bool _IsMaximized;
        public bool IsMaximized
        {
            get { return _IsMaximized; }
            set
            {
                if (_IsMaximized != value)
                {
                    _IsMaximized = value;
                    OnPropertyChanged("IsMaximized");
                }
            }
        }
        private bool _IsMinimized;
        public bool IsMinimized
        {
            get { return _IsMinimized; }
            set
            {
                if (_IsMinimized != value)
                {
                    _IsMinimized = value;
                    OnPropertyChanged("IsMinimized");
                }
            }
        }

        private bool _IsMultiBoard;
        public bool IsMultiBoard
        {
            get { return _IsMultiBoard; }
            set
            {
                if (_IsMultiBoard != value)
                {
                    _IsMultiBoard = value;
                    OnPropertyChanged("IsMultiBoard");
                }
            }
        }

        private ICommand _ChangeMembersToolbarStatus;
        public ICommand ChangeMembersToolbarStatus
        {
            get { return _ChangeMembersToolbarStatus; }
            set
            {
                if (_ChangeMembersToolbarStatus != value)
                {
                    _ChangeMembersToolbarStatus = value;
                    OnPropertyChanged("ChangeMembersToolbarStatus");
                }
            }
        }

        /// <summary>
        /// Like the commands at the top, this one and the filter commands below are plain
        /// auto-properties and raise nothing when replaced.
        /// </summary>
        public ICommand IsUncategroziedChangedCommand { get; set; }

        public ICommand ClearFilterCommand { get; set; }

        private bool _IsUncategorizedMemberSelected;
        public bool IsUncategorizedMemberSelected
        {
            get { return _IsUncategorizedMemberSelected; }
            set
            {
                // The early return works like the guarded setters above: an unchanged value raises
                // nothing.
                if (value == _IsUncategorizedMemberSelected) return;
                _IsUncategorizedMemberSelected = value;
                OnPropertyChanged("IsUncategorizedMemberSelected");
            }
        }

        public ICommand FilterCommand { get; set; }

        public ICommand ResetFilterCommand { get; set; }

        private string _FilterText;
        public string FilterText
        {
            get { return _FilterText; }
            set
            {
                // This setter only stores and reports the text; it runs no filtering itself.
                if (value == _FilterText) return;
                _FilterText = value;
                OnPropertyChanged("FilterText");
            }
        }


        #endregion

    }
}
