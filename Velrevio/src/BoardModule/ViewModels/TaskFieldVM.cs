using Velrevio.Common;
using System;
using System.Globalization;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// An additional field in the task details popup. A change of Value by the user raises PropertyUpdated (which saves it); ValueSetter takes the stored value without raising it. IsValid tells whether Value parses as the field's Type.
    /// </summary>
    public class TaskFieldVM : ViewModel
    {
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        private string _Type;
        public string Type { get { return _Type; } set { if (_Type != value) { _Type = value; OnPropertyChanged(nameof(Type)); } } }
        private bool _AllowHtml;
        public bool AllowHtml { get { return _AllowHtml; } set { if (_AllowHtml != value) { _AllowHtml = value; OnPropertyChanged(nameof(AllowHtml)); } } }
        public event EventHandler PropertyUpdated;
        private string _Value;
        public string Value { get { return _Value; } set { if (_Value != value) { ValueSetter = value; PropertyUpdated?.Invoke(this, EventArgs.Empty); } } }
        public string ValueSetter { get { return _Value; } set { if (_Value != value) { _Value = value; OnPropertyChanged(nameof(Value)); OnPropertyChanged(nameof(IsValid)); } } }
        public bool IsValid
        {
            get
            {
                if (string.IsNullOrEmpty(_Value)) return true;
                switch (Type)
                {
                    case "Integer": return int.TryParse(_Value, out _);
                    case "Double": return double.TryParse(_Value, NumberStyles.Any, CultureInfo.CurrentCulture, out _);
                    case "DateTime": return DateTime.TryParse(_Value, out _);
                    default: return true;
                }
            }
        }
    }
}
