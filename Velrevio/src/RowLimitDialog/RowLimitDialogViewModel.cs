/*
 * Bindable state for the row limit dialog: save and cancel commands, the row name and an optional
 * limit. Each setter raises PropertyChanged through the ViewModel base when its value changes.
 */
using System.Windows.Input;
using Velrevio.Common;

namespace Velrevio.RowLimitDialog
{
    public class RowLimitDialogViewModel : ViewModel
    {
        private ICommand _SaveChangesCommand;
        /// <summary>
        /// Notifies only when a different command instance is assigned.
        /// </summary>
        public ICommand SaveChangesCommand
        {
            get { return _SaveChangesCommand; }
            set
            {
                if (_SaveChangesCommand != value)
                {
                    _SaveChangesCommand = value;
                    OnPropertyChanged("SaveChangesCommand");
                }
            }
        }
        private ICommand _CancelChangesCommand;
        public ICommand CancelChangesCommand
        {
            get { return _CancelChangesCommand; }
            set
            {
                if (_CancelChangesCommand != value)
                {
                    _CancelChangesCommand = value;
                    OnPropertyChanged("CancelChangesCommand");
                }
            }
        }

        private int? _Limit;
        public int? Limit
        {
            get { return _Limit; }
            set
            {
                // Accepts null or values below 100; 100 and above are ignored with no change
                // notification. A negative value such as -5 is stored as 5.
                if (_Limit != value && (value < 100 || !value.HasValue))
                {
                    _Limit = value;
                    if (_Limit < 0)
                        _Limit = -1 * _Limit;
                    OnPropertyChanged("Limit");
                }
            }
        }

        private string _RowName;
        public string RowName
        {
            get { return _RowName; }
            set
            {
                if (_RowName != value)
                {
                    _RowName = value;
                    OnPropertyChanged("RowName");
                }
            }
        }
    }
}
