/*
 * Bindable pair of a category name and its Guid for the report category filter; each setter
 * notifies only when the value actually changes.
 */
using System;
using Velrevio.Common;
using Velrevio.Reports;

namespace Velrevio.Reports
{
    public class FilterCategoryVM : ViewModel
    {
        private string _CategoryName;
        public string CategoryName
        {
            get { return _CategoryName; }
            set { if (_CategoryName != value) { _CategoryName = value; OnPropertyChanged("CategoryName"); } }
        }

        private Guid _ID;
        public Guid ID
        {
            get { return _ID; }
            set { if (_ID != value) { _ID = value; OnPropertyChanged("ID"); } }
        }

    }
}
