/*
 * Holds one lane of a section row for binding: its name, a details-lane flag, its cells in
 * Columns, and two commands.
 */
using Velrevio.Common;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// One lane within a row: its cells (one per column of the lane).
    /// </summary>
    public class SectionRowLaneViewModel : ViewModel
    {
        private string _LaneName;
        public string LaneName { get { return _LaneName; } set { if (_LaneName != value) { _LaneName = value; OnPropertyChanged(nameof(LaneName)); } } }
        private bool _IsDetailsLane;
        public bool IsDetailsLane { get { return _IsDetailsLane; } set { if (_IsDetailsLane != value) { _IsDetailsLane = value; OnPropertyChanged(nameof(IsDetailsLane)); } } }
        /// <summary>
        /// Starts empty so cells can be added right away. Replacing the whole list notifies, and
        /// changes inside it are reported by the collection.
        /// </summary>
        private ObservableCollection<SectionRowColumnViewModel> _Columns = new ObservableCollection<SectionRowColumnViewModel>();
        public ObservableCollection<SectionRowColumnViewModel> Columns { get { return _Columns; } set { if (_Columns != value) { _Columns = value; OnPropertyChanged(nameof(Columns)); } } }
        /// <summary>
        /// Auto-properties without change notification.
        /// </summary>
        public ICommand AddTaskCommand { get; set; }
        public ICommand ArrangeTasks { get; set; }
    }
}
