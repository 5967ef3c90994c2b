/*
 * Holds what the Open page binds to. The four lists are created once and never replaced, so the
 * controller refreshes them in place with Clear and Add, and bound views follow through collection
 * change events. The text and flag properties notify only when the value actually changes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velrevio.Common;

namespace Velrevio.Ribbon.Open
{
    /// <summary>The File tab's Open page: pinned and recent workspaces, the servers and the workspaces of the selected one.</summary>
    public class OpenWorkspaceViewModel : ViewModel
    {
        public ObservableCollection<string> PinnedWorkspaces { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> RecentWorkspaces { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> Servers { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> ServerWorkspaces { get; } = new ObservableCollection<string>();

        /// <summary>
        /// The address as typed into the connect box; ConnectCommand publishes it unchanged.
        /// </summary>
        private string _ServerUrl;
        public string ServerUrl
        {
            get { return _ServerUrl; }
            set { if (_ServerUrl != value) { _ServerUrl = value; OnPropertyChanged("ServerUrl"); } }
        }

        /// <summary>
        /// Set by the controller after normalising, so a non-empty value ends with "/" and can be
        /// compared with the normalised server entries.
        /// </summary>
        private string _SelectedServer;
        public string SelectedServer
        {
            get { return _SelectedServer; }
            set { if (_SelectedServer != value) { _SelectedServer = value; OnPropertyChanged("SelectedServer"); } }
        }

        /// <summary>
        /// Set to true when OpenConnectToServerTabEvent arrives; nothing in the shown controller
        /// sets it back to false.
        /// </summary>
        private bool _IsConnectToServerSelected;
        public bool IsConnectToServerSelected
        {
            get { return _IsConnectToServerSelected; }
            set { if (_IsConnectToServerSelected != value) { _IsConnectToServerSelected = value; OnPropertyChanged("IsConnectToServerSelected"); } }
        }

        public ICommand OpenCommand { get; set; }
        public ICommand PinCommand { get; set; }
        public ICommand UnpinCommand { get; set; }
        public ICommand ConnectCommand { get; set; }
        public ICommand SelectServerCommand { get; set; }
        public ICommand RemoveServerCommand { get; set; }
    }
}
