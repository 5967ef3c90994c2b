using System.Collections.ObjectModel;
using System.Windows.Input;
using Velrevio.Common;
using Velrevio.Ribbon;

namespace Velrevio.WellcomeScreen
{
    /// <summary>
    /// The welcome screen: new, open or connect, the pinned and recent workspaces, and the startup
    /// options the user can choose from.
    /// </summary>
    public class WellcomeScreenViewModel : ViewModel
    {
        public ICommand NewWorkspaceCommand { get; set; }
        public ICommand OpenWorkspaceCommand { get; set; }
        public ICommand ConnectCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public string[] StartupOptions { get; set; }

        private ObservableCollection<WorkspaceViewModel> _Workspaces;
        public ObservableCollection<WorkspaceViewModel> Workspaces
        {
            get { return _Workspaces; }
            set { if (_Workspaces != value) { _Workspaces = value; OnPropertyChanged("Workspaces"); } }
        }
    }
}
