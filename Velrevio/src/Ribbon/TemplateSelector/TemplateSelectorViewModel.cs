/*
 * Adds the board name and the confirm and cancel commands, which the controller assigns, to the
 * shared picker state. Each setter raises PropertyChanged only when the value actually changes.
 */
using System.Windows.Input;
using System.Windows.Controls;
using Velrevio.Common;

namespace Velrevio.Ribbon.TemplateSelector
{
    public class TemplateSelectorViewModel : TemplateSelectorViewModelBase
    {
        private string _BoardName;
        private ICommand _TemplateSelectedCommand;
        private ICommand _CancelTemplateSelectionCommand;

        /// <summary>
        /// Must be non-empty before the confirm command can run; the controller copies it into the
        /// event arguments.
        /// </summary>
        public string BoardName
        {
            get { return _BoardName; }
            set
            {
                if (_BoardName != value)
                {
                    _BoardName = value;
                    OnPropertyChanged("BoardName");
                }
            }
        }

        /// <summary>
        /// Assigned with a can-execute check, so the bound button follows the controller's rules
        /// for board name, template and URL.
        /// </summary>
        public ICommand TemplateSelectedCommand
        {
            get { return _TemplateSelectedCommand; }
            set
            {
                if (_TemplateSelectedCommand != value)
                {
                    _TemplateSelectedCommand = value;
                    OnPropertyChanged("TemplateSelectedCommand");
                }
            }
        }

        public ICommand CancelTemplateSelectionCommand
        {
            get { return _CancelTemplateSelectionCommand; }
            set
            {
                if (_CancelTemplateSelectionCommand != value)
                {
                    _CancelTemplateSelectionCommand = value;
                    OnPropertyChanged("CancelTemplateSelectionCommand");
                }
            }
        }
    }
}
