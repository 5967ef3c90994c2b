/*
 * Describes one column by an id and two independent flags, separator and queue; each setter stores
 * and reports a value only when it differs from the current one. LaneViewModel keeps instances of
 * it in its Columns collection.
 */
using Velrevio.Common;
using System;

namespace Velrevio.BoardModule.ViewModels
{
    public class ColumnViewModel : ViewModel
    {
        #region Id
        private Guid _Id;
        public Guid Id
        {
            get { return _Id; }
            // Notifies with the literal "Id", so a rename must update this string too.
            set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } }
        }
        #endregion

        #region IsSeparator
        private bool _IsSeparator;
        public bool IsSeparator
        {
            get { return _IsSeparator; }
            set { if (_IsSeparator != value) { _IsSeparator = value; OnPropertyChanged(nameof(IsSeparator)); } }
        }
        #endregion

        #region IsQueue
        private bool _IsQueue;
        public bool IsQueue
        {
            get { return _IsQueue; }
            set { if (_IsQueue != value) { _IsQueue = value; OnPropertyChanged(nameof(IsQueue)); } }
        }
        #endregion
    }
}
