/*
 * Holds the text, prompt and accept and cancel commands for the input dialog; every setter stores
 * the value and raises a change notification only when it differs from the current one.
 */
using Velrevio.Common;
using System.Windows.Input;

namespace Velrevio.Dialogs.InputBoxDialog
{
    public class InputBoxDialogViewModel : ViewModel
    {
        private string _Value;
        /// <summary>
        /// Value carries both the initial text and the user's edit, which is read back when the
        /// accept command runs.
        /// </summary>
        public string Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        private string _Prompt;
        public string Prompt
        {
            get { return _Prompt; }
            set
            {
                if (value == _Prompt)
                    return;
                _Prompt = value;
                OnPropertyChanged("Prompt");
            }
        }

        private ICommand _AcceptCommand;
        public ICommand AcceptCommand
        {
            get { return _AcceptCommand; }
            set
            {
                if (_AcceptCommand != value)
                {
                    _AcceptCommand = value;
                    OnPropertyChanged("AcceptCommand");
                }
            }
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get { return _CancelCommand; }
            set
            {
                if (_CancelCommand != value)
                {
                    _CancelCommand = value;
                    OnPropertyChanged("CancelCommand");
                }
            }
        }
    }
}
