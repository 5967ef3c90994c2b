/*
 * Holds one subtask line for binding: its ID, the model task behind it, a name, an optional
 * colour, completion and display flags, an id text, and seven commands. Every setter notifies only
 * when the new value differs from the stored one.
 */
using Velrevio.Common;
using Velrevio.Model;
using System;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// A subtask line in the task details popup.
    /// </summary>
    public class SubtaskViewModel : ViewModel
    {
        private Guid _ID;
        public Guid ID { get { return _ID; } set { if (_ID != value) { _ID = value; OnPropertyChanged(nameof(ID)); } } }
        /// <summary>
        /// Task here is the model type from Velrevio.Model; System.Threading.Tasks is not imported,
        /// so the name does not refer to the async task type.
        /// </summary>
        private Task _Task;
        public Task Task { get { return _Task; } set { if (_Task != value) { _Task = value; OnPropertyChanged(nameof(Task)); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        /// <summary>
        /// Null and a number are distinct values: null to 0 notifies, and so does 0 to null.
        /// </summary>
        private int? _Color;
        public int? Color { get { return _Color; } set { if (_Color != value) { _Color = value; OnPropertyChanged(nameof(Color)); } } }
        private bool _IsComplete;
        public bool IsComplete { get { return _IsComplete; } set { if (_IsComplete != value) { _IsComplete = value; OnPropertyChanged(nameof(IsComplete)); } } }
        private bool _IsDefaultText;
        public bool IsDefaultText { get { return _IsDefaultText; } set { if (_IsDefaultText != value) { _IsDefaultText = value; OnPropertyChanged(nameof(IsDefaultText)); } } }
        private bool _IsIdVisible;
        public bool IsIdVisible { get { return _IsIdVisible; } set { if (_IsIdVisible != value) { _IsIdVisible = value; OnPropertyChanged(nameof(IsIdVisible)); } } }
        private string _TfsId;
        public string TfsId { get { return _TfsId; } set { if (_TfsId != value) { _TfsId = value; OnPropertyChanged(nameof(TfsId)); } } }
        /// <summary>
        /// Auto-properties: assigning them raises no notification.
        /// </summary>
        public ICommand DeepLinkCommand { get; set; }
        public ICommand ShowDetailsCommand { get; set; }
        public ICommand RenameCommand { get; set; }
        public ICommand SelectTaskCommand { get; set; }
        public ICommand DeleteSubtaskCommand { get; set; }
        public ICommand CompleteSubtaskCommand { get; set; }
        public ICommand UncompleteSubtaskCommand { get; set; }
    }
}
