/*
 * One grid cell: a time value and a blocked time that notify on change, a cycle flag fixed when
 * the row is built, and a selection flag that starts true and is copied from its column.
 */
using Velrevio.Common;
using System;

namespace Velrevio.Reports.LeadCycleGrid.ViewModels
{
    public class CellVM : ViewModel
    {
        private bool _IsSelected = true;
        private TimeSpan _Value;
        private TimeSpan _BlockedTime;

        public TimeSpan Value { get { return _Value; } set { if (_Value != value) { _Value = value; OnPropertyChanged("Value"); } } }
        public TimeSpan BlockedTime { get { return _BlockedTime; } set { if (_BlockedTime != value) { _BlockedTime = value; OnPropertyChanged("BlockedTime"); } } }

        public bool IsCycle { get; set; }
        public bool IsSelected { get { return _IsSelected; } set { if (_IsSelected != value) { _IsSelected = value; OnPropertyChanged("IsSelected"); } } }
    }
}
