/*
 * Holds the loader overlay's visibility and message for binding. Each setter notifies only on a
 * real change, so repeated assignments of the same value cause no refresh.
 */
using Velrevio.Common;

namespace Velrevio.ViewModels
{
    /// <summary>The loader overlay: whether it shows and the message under it.</summary>
    public class LoaderViewModel : ViewModel
    {
        private bool _ShowLoader;
        public bool ShowLoader
        {
            get { return _ShowLoader; }
            set
            {
                if (_ShowLoader != value)
                {
                    _ShowLoader = value;
                    OnPropertyChanged("ShowLoader");
                }
            }
        }

        private string _LoaderMessage;
        public string LoaderMessage
        {
            get { return _LoaderMessage; }
            set
            {
                // Uses string value equality, so assigning an equal string does not notify.
                if (_LoaderMessage != value)
                {
                    _LoaderMessage = value;
                    OnPropertyChanged("LoaderMessage");
                }
            }
        }
    }
}
