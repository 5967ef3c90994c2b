using System.Windows;

namespace Velrevio.Common.VelrevioConsole
{
    /// <summary>The diagnostics window: the trace events VelrevioConsole collects.</summary>
    public partial class VelrevioConsoleWindow : Window
    {
        public VelrevioConsoleWindow()
        {
            InitializeComponent();
        }
    }
}
