/*
 * Holds the bindable state of one workspace in the configure view: its id and name, the list of
 * BoardViewModel items, commands for adding, removing and renaming, a ListDropCommand for dropped
 * boards, and the selected option. Each setter except RenameWorkspaceCommand raises a change
 * notification through the base class, and only when the new value differs. Commands are supplied
 * from outside and never created or run here.
 */
using System;
using System.Collections.ObjectModel;
using Velrevio.Nui.Behaviors;
using System.Windows.Input;

namespace Velrevio.Ribbon.Configure
{
    public class ConfigureWorkspaceViewModel : BaseStructureViewModel
    {
        #region Private Fields
    
        Guid _Id;

        string _Name;    
        /// <summary>
        /// Starts as an empty collection, so a view bound to Boards sees an empty list rather than
        /// null until another is assigned.
        /// </summary>
        ObservableCollection<BoardViewModel> _Boards = new ObservableCollection<BoardViewModel>();
        ICommand _AddBoard;
        ICommand _RemoveBoard;
        ListDropCommand _DropBoardCommand;
        object _SelectedOption;

        #endregion Private Fields

        #region Public Properties

        public Guid Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    OnPropertyChanged("Id");
                }
            }
        }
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
        /// Replacing the collection raises Boards. Adding or removing items in the same instance is
        /// reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<BoardViewModel> Boards
        {
            get { return _Boards; }
            set
            {
                if (_Boards != value)
                {
                    _Boards = value;
                    OnPropertyChanged("Boards");
                }
            }
        }
        public ICommand AddBoard
        {
            get { return _AddBoard; }
            set
            {
                if (_AddBoard != value)
                {
                    _AddBoard = value;
                    OnPropertyChanged("AddBoard");
                }
            }
        }
        public ICommand RemoveBoard
        {
            get { return _RemoveBoard; }
            set
            {
                if (_RemoveBoard != value)
                {
                    _RemoveBoard = value;
                    OnPropertyChanged("RemoveBoard");
                }
            }
        }
        public ListDropCommand DropBoardCommand
        {
            get { return _DropBoardCommand; }
            set
            {
                if (_DropBoardCommand != value)
                {
                    _DropBoardCommand = value;
                    OnPropertyChanged("DropBoardCommand");
                }
            }
        }

        /// <summary>
        /// Auto-property with no change notification, so a binding keeps the old value if it is
        /// assigned after the view has read it.
        /// </summary>
        public  ICommand RenameWorkspaceCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Compared by reference, so assigning an equal but distinct object still raises
        /// SelectedOption.
        /// </summary>
        public object SelectedOption
        {
            get { return _SelectedOption; }
            set
            {
                if (_SelectedOption != value)
                {
                    _SelectedOption = value;
                    OnPropertyChanged("SelectedOption");
                }
            }
        }

        #endregion Public Properties
    }
}
