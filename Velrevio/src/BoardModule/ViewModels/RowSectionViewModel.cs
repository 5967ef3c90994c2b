/*
 * Wraps one collection of SectionRowViewModel items that starts empty. Replacing the collection
 * raises a change for SectionRows, while adds and removes are reported by the ObservableCollection
 * itself.
 */
using Velrevio.Common;
using System.Collections.ObjectModel;

namespace Velrevio.BoardModule.ViewModels
{
    public class RowSectionViewModel : ViewModel
    {
        #region SectionRows

        private ObservableCollection<SectionRowViewModel> _SectionRows = new ObservableCollection<SectionRowViewModel>();

        public ObservableCollection<SectionRowViewModel> SectionRows
        {
            get { return _SectionRows; }
            set { if (_SectionRows != value) { _SectionRows = value; OnPropertyChanged(nameof(SectionRows)); } }
        }

        #endregion SectionRows
    }
}
