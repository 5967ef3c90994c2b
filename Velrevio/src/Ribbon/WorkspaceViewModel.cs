/*
 * Represents one workspace with its location, id, pinned and selected state and the commands for
 * opening, removing, deleting and pinning it. The display name is computed from Url rather than
 * stored, so the Url setter announces both. As with the ribbon view model, the owner assigns
 * everything, and each notifying setter calls OnPropertyChanged only when the value actually
 * changes.
 */
namespace Velrevio.Ribbon
{
    using Velrevio.Common;
    using System;
    using System.IO;
    using System.Windows.Input;

    public class WorkspaceViewModel : ViewModel
    {
        private String _Url;
        private Guid _WorkspaceId;
        private Boolean _IsPinned;
        private ICommand _OpenCommand;
        private ICommand _RemoveCommand;
        private ICommand _DeleteCommand;
        private ICommand _PinCommand;
        private Boolean _IsSelected;

        /// <summary>
        /// Returns the last path segment of Url: "C:\Boards\Team" gives "Team"; a Url ending in a
        /// separator gives an empty string and a null Url gives null.
        /// </summary>
        public String WorkspaceName
        {
            get
            {
                return Path.GetFileName(this.Url);
            }
        }

        /// <summary>
        /// A plain auto-property with no notification, so a change made after a binding has read it
        /// does not reach the view.
        /// </summary>
        public Boolean IsAdmin { get; set; }

        public String Url
        {
            get
            {
                return this._Url;
            }

            set
            {
                if (this._Url != value)
                {
                    this._Url = value;
                    this.OnPropertyChanged("Url");
                    // WorkspaceName has no field of its own, so it is announced here; without this
                    // its bindings would keep the name derived from the old Url.
                    this.OnPropertyChanged("WorkspaceName");
                }
            }
        }

        public Guid WorkspaceId
        {
            get
            {
                return this._WorkspaceId;
            }

            set
            {
                // Guid comparison is by value, so assigning an equal id parsed elsewhere raises
                // nothing.
                if (this._WorkspaceId != value)
                {
                    this._WorkspaceId = value;
                    this.OnPropertyChanged("WorkspaceId");
                }
            }
        }

        public Boolean IsPinned
        {
            get
            {
                return this._IsPinned;
            }

            set
            {
                if (this._IsPinned != value)
                {
                    this._IsPinned = value;
                    this.OnPropertyChanged("IsPinned");
                }
            }
        }

        public ICommand OpenCommand
        {
            get
            {
                return this._OpenCommand;
            }

            set
            {
                // Compared by reference, as with every command here; a new command object is a
                // change even if it does the same thing.
                if (this._OpenCommand != value)
                {
                    this._OpenCommand = value;
                    this.OnPropertyChanged("OpenCommand");
                }
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                return this._RemoveCommand;
            }

            set
            {
                if (this._RemoveCommand != value)
                {
                    this._RemoveCommand = value;
                    this.OnPropertyChanged("RemoveCommand");
                }
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return this._DeleteCommand;
            }

            set
            {
                if (this._DeleteCommand != value)
                {
                    this._DeleteCommand = value;
                    this.OnPropertyChanged("DeleteCommand");
                }
            }
        }

        public ICommand PinCommand
        {
            get
            {
                return this._PinCommand;
            }

            set
            {
                if (this._PinCommand != value)
                {
                    this._PinCommand = value;
                    this.OnPropertyChanged("PinCommand");
                }
            }
        }

        public Boolean IsSelected
        {
            get
            {
                return this._IsSelected;
            }
            set
            {
                if (this._IsSelected != value)
                {
                    this._IsSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }
    }
}
