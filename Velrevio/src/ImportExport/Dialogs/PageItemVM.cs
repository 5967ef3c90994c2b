/*
 * View model for one pager entry, holding its title, page index and select command. IsEnabled
 * raises a change notification only when the value really changes, so bindings update without
 * redundant events.
 */
namespace Velrevio.ImportExport.Dialogs
{
    using Velrevio.Common;
    using System.Windows.Input;

    /// <summary>
    /// UI representation of pager item.
    /// </summary>
    public class PageItemVM : ViewModel
    {
        #region Privates
        private bool _IsEnabled;        
        #endregion

        #region Publics

        public string Title { get; set; }

        public int PageIndex { get; set; }

        public ICommand PageSelectCommand { get; set; }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if (_IsEnabled != value)
                {
                    _IsEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }
        #endregion
    }
}
