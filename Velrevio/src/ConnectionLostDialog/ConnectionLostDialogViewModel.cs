using System.Windows.Input;
using Velrevio.Common;

namespace Velrevio.ConnectionLostDialog
{
    /// <summary>
    /// The connection-lost dialog's choices: reconnect to the workspace or close it.
    /// </summary>
    public class ConnectionLostDialogViewModel : ViewModel
    {
        public ICommand CloseCommand { get; set; }
        public ICommand ReconnectCommand { get; set; }
    }
}
