using Velrevio.Common;
using System;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// A row in the scope popup: whether it is shown on the board, and the value it had when the popup opened.
    /// </summary>
    public class ScopeRowViewModel : ViewModel
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged(nameof(Id)); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        private bool _IsInScope;
        public bool IsInScope { get { return _IsInScope; } set { if (_IsInScope != value) { _IsInScope = value; OnPropertyChanged(nameof(IsInScope)); } } }
        private bool _OriginalScopeValue;
        public bool OriginalScopeValue { get { return _OriginalScopeValue; } set { if (_OriginalScopeValue != value) { _OriginalScopeValue = value; OnPropertyChanged(nameof(OriginalScopeValue)); } } }
        private bool _IsVisible = true;
        public bool IsVisible { get { return _IsVisible; } set { if (_IsVisible != value) { _IsVisible = value; OnPropertyChanged(nameof(IsVisible)); } } }
    }
}
