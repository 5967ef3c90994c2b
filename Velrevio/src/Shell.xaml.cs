using System.Windows;

namespace Velrevio
{
    /// <summary>
    /// The main window: the tabs, ribbon and commands of VelrevioViewModel, and the regions the
    /// program shows its views in.
    /// </summary>
    public partial class Shell : Window
    {
        public Shell()
        {
            InitializeComponent();
        }
    }
}
