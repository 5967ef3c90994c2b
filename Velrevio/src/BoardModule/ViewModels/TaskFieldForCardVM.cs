/*
 * Holds one field name and its value as strings for a card; either may be null, and each setter
 * notifies only when the text changes.
 */
using Velrevio.Common;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// An additional field shown on the card.
    /// </summary>
    public class TaskFieldForCardVM : ViewModel
    {
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        private string _Value;
        public string Value { get { return _Value; } set { if (_Value != value) { _Value = value; OnPropertyChanged(nameof(Value)); } } }
    }
}
