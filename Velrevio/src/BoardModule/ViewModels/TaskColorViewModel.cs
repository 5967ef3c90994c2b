using Velrevio.Common;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// One of the twelve task colours offered in the task details popup.
    /// </summary>
    public class TaskColorViewModel : ViewModel
    {
        private int _Color;
        public int Color { get { return _Color; } set { if (_Color != value) { _Color = value; OnPropertyChanged(nameof(Color)); } } }
        public ICommand ChangeTaskColorCommand { get; set; }
    }
}
