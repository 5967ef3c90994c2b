using System.Windows.Input;
using Velrevio.Common;

namespace Velrevio.Help
{
    /// <summary>The Help tab: the program's version and the command that opens the help window.</summary>
    public class HelpViewModel : ViewModel
    {
        public string Version { get; set; }
        public ICommand ShowHelpCommand { get; set; }
    }
}
