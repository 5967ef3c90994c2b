using Velrevio.Common;

namespace Velrevio.Ribbon.ServerConfigure
{
    /// <summary>The server admin tab: the server of the open workspace and its version.</summary>
    public class ServerConfigureViewModel : ViewModel
    {
        private string _ServerUrl;
        public string ServerUrl
        {
            get { return _ServerUrl; }
            set { if (_ServerUrl != value) { _ServerUrl = value; OnPropertyChanged("ServerUrl"); } }
        }

        private string _ServerVersion;
        public string ServerVersion
        {
            get { return _ServerVersion; }
            set { if (_ServerVersion != value) { _ServerVersion = value; OnPropertyChanged("ServerVersion"); } }
        }
    }
}
