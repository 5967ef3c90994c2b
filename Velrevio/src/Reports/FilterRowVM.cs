/*
 * Bindable pair of a row name and its Guid for the report row filter; the setters notify only on a
 * real change.
 */
using System;
using Velrevio.Common;
using Velrevio.Reports;

namespace Velrevio.Reports
{
    public class FilterRowVM : ViewModel
    {
        private string _RowName;
        public string RowName
        {
            get { return _RowName; }
            set { if (_RowName != value) { _RowName = value; OnPropertyChanged("RowName"); } }
        }

        private Guid _ID;
        public Guid ID
        {
            get { return _ID; }
            set { if (_ID != value) { _ID = value; OnPropertyChanged("ID"); } }
        }

    }
}
