using System.Windows.Controls;

namespace Velrevio.Ribbon.TemplateSelector
{
    /// <summary>
    /// The board template picker, shown in the top layer region.
    /// </summary>
    public partial class TemplateSelectorView : UserControl
    {
        public TemplateSelectorView()
        {
            InitializeComponent();
        }
    }
}
