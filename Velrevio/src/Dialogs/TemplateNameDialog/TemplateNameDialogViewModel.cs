/*
 * Holds the values bound to a dialog that asks for a template name: the name, whether to overwrite
 * existing templates, a flag saying the name is already taken, and accept and cancel commands.
 * Each setter returns early when the value is unchanged and otherwise raises a notification with
 * the property's name. No property affects another; the duplicate-name flag and the commands are
 * all set from outside.
 */
using Velrevio.Common;
using System.Windows.Input;

namespace Velrevio.Dialogs.TemplateNameDialog
{
    public class TemplateNameDialogViewModel : ViewModel
    {
        private string _TemplateName;
        public string TemplateName
        {
            get { return _TemplateName; }
            set
            {
                if (_TemplateName == value) return;
                _TemplateName = value;
                OnPropertyChanged("TemplateName");
            }
        }

        private bool _OverwriteTemplates;
        public bool OverwriteTemplates
        {
            get { return _OverwriteTemplates; }
            set
            {
                if (_OverwriteTemplates == value) return;
                _OverwriteTemplates = value;
                OnPropertyChanged("OverwriteTemplates");
            }
        }

        private ICommand _AcceptCommand;
        public ICommand AcceptCommand
        {
            get
            {
                return (_AcceptCommand);
            }
            set
            {
                if (_AcceptCommand == value) return;
                _AcceptCommand = value;
                OnPropertyChanged("AcceptCommand");
            }
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return (_CancelCommand);
            }
            set
            {
                if (_CancelCommand == value) return;
                _CancelCommand = value;
                OnPropertyChanged("CancelCommand");
            }
        }


        /// <summary>
        /// Assigned from outside rather than computed from TemplateName, so editing the name here
        /// does not change it by itself.
        /// </summary>
        private bool _TemplateNameAlreadyExists;
        public bool TemplateNameAlreadyExists
        {
            get { return _TemplateNameAlreadyExists; }
            set
            {
                if (_TemplateNameAlreadyExists == value) return;
                _TemplateNameAlreadyExists = value;
                OnPropertyChanged("TemplateNameAlreadyExists");
            }
        }
    }
}
