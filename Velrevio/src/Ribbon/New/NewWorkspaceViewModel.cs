using System.Windows.Input;
using Velrevio.Common;

namespace Velrevio.Ribbon.New
{
    /// <summary>The File tab's New page: the new workspace's name and the command that creates it.</summary>
    public class NewWorkspaceViewModel : ViewModel
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { if (_Name != value) { _Name = value; OnPropertyChanged("Name"); } }
        }

        public ICommand CreateCommand { get; set; }
    }
}
