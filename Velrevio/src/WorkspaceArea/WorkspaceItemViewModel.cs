/*
 * Holds bindable state for one item in the workspace area: its display name, a board Guid,
 * selection and check flags, and commands for selecting, checking and dropping. Each setter stores
 * the value and reports it through OnPropertyChanged only when it differs. The class has no logic
 * of its own, so the code that creates each item supplies all state and commands.
 */
using System;
using System.Windows.Input;

namespace Velrevio.WorkspaceArea
{
    public class WorkspaceItemViewModel : Common.ViewModel
    {
        #region Properties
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
        /// Guid compares by value, so assigning an equal Guid taken from another object raises
        /// nothing.
        /// </summary>
        private Guid _BoardId;
        public Guid BoardId
        {
            get { return _BoardId; }
            set
            {
                if (_BoardId != value)
                {
                    _BoardId = value;
                    OnPropertyChanged("BoardId");
                }
            }
        }

        /// <summary>
        /// IsSelected and IsChecked are separate states; changing one never touches the other.
        /// </summary>
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                if (_IsChecked != value)
                {
                    _IsChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Commands compare by reference: the same instance assigned again does not notify, but a
        /// new instance always does.
        /// </summary>
        private ICommand _SelectCommand;
        public ICommand SelectCommand
        {
            get { return _SelectCommand; }
            set
            {
                if (_SelectCommand != value)
                {
                    _SelectCommand = value;
                    OnPropertyChanged("SelectCommand");
                }
            }
        }

        private ICommand _CheckItemCommand;
        public ICommand CheckItemCommand
        {
            get
            {
                return _CheckItemCommand;
            }
            set
            {
                if (_CheckItemCommand != value)
                {
                    _CheckItemCommand = value;
                    OnPropertyChanged("CheckItemCommand");
                }
            }
        }
        private ICommand _DropCommand;
        public ICommand DropCommand
        {
            get { return _DropCommand; }
            set
            {
                if (_DropCommand != value)
                {
                    _DropCommand = value;
                    OnPropertyChanged("DropCommand");
                }
            }
        }

        #endregion
    }
}
