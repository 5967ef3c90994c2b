/*
 * Pairs an id with a name, and each setter stores and reports a value only when it differs from
 * the current one.
 */
using Velrevio.Common;
using System;

namespace Velrevio.BoardModule.ViewModels
{
    public class ContextMenuBoardViewModel : ViewModel
    {
        #region Id
        private Guid _Id;
        public Guid Id
        {
            get { return _Id; }
            set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } }
        }
		#endregion Id

		#region Name
		private string _Name;
        public string Name
        {
            get { return _Name; }
            set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } }
        }
        #endregion Name
    }
}
