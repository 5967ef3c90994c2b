using Velrevio.Common;
using System.Windows;
using System.Windows.Controls;

namespace Velrevio.TFS.ConfigEditor
{
    /// <summary>
    /// Config editor
    /// </summary>
    public partial class ConfigEditorDialog : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigEditorDialog" /> class.
        /// </summary>
        public ConfigEditorDialog()
        {
            // Builds the controls declared in the XAML; the constructor does nothing else.
            InitializeComponent();
        }
    }
}
