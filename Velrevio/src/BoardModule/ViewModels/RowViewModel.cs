/*
 * Bindable state of one board row and the sections under it. Most properties raise PropertyChanged
 * only on a real change. The date and limit pairs split this into a user path, which also fires an
 * event, and a Setter path, which does not. Collections and interaction requests start non-null,
 * and commands are assigned from outside.
 */
using Velrevio.Common;
using Velrevio.Nui.Behaviors;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    /// <summary>
    /// A board row. StartDate, EndDate and Limit raise their Changed events when the user edits them; the Setter properties take the stored value without raising them.
    /// </summary>
    public class RowViewModel : ViewModel
    {
        private Guid _Id;
        public Guid Id { get { return _Id; } set { if (_Id != value) { _Id = value; OnPropertyChanged(nameof(Id)); } } }
        private string _Name;
        public string Name { get { return _Name; } set { if (_Name != value) { _Name = value; OnPropertyChanged(nameof(Name)); } } }
        private int _Order;
        public int Order { get { return _Order; } set { if (_Order != value) { _Order = value; OnPropertyChanged(nameof(Order)); } } }
        private bool _IsHidden;
        public bool IsHidden { get { return _IsHidden; } set { if (_IsHidden != value) { _IsHidden = value; OnPropertyChanged(nameof(IsHidden)); } } }
        private bool _IsCollapsed;
        public bool IsCollapsed { get { return _IsCollapsed; } set { if (_IsCollapsed != value) { _IsCollapsed = value; OnPropertyChanged(nameof(IsCollapsed)); } } }
        private bool _IsDeleted;
        public bool IsDeleted { get { return _IsDeleted; } set { if (_IsDeleted != value) { _IsDeleted = value; OnPropertyChanged(nameof(IsDeleted)); } } }
        private bool _IsIntegrated;
        public bool IsIntegrated { get { return _IsIntegrated; } set { if (_IsIntegrated != value) { _IsIntegrated = value; OnPropertyChanged(nameof(IsIntegrated)); } } }
        /// <summary>
        /// Both date pickers start enabled; the class never disables them itself.
        /// </summary>
        private bool _IsStartDatePickerEnabled = true;
        public bool IsStartDatePickerEnabled { get { return _IsStartDatePickerEnabled; } set { if (_IsStartDatePickerEnabled != value) { _IsStartDatePickerEnabled = value; OnPropertyChanged(nameof(IsStartDatePickerEnabled)); } } }
        private bool _IsEndDatePickerEnabled = true;
        public bool IsEndDatePickerEnabled { get { return _IsEndDatePickerEnabled; } set { if (_IsEndDatePickerEnabled != value) { _IsEndDatePickerEnabled = value; OnPropertyChanged(nameof(IsEndDatePickerEnabled)); } } }
        /// <summary>
        /// The class does not compute this text or the overflow flag; its owner sets both.
        /// </summary>
        private string _ActualComparedToLimit;
        public string ActualComparedToLimit { get { return _ActualComparedToLimit; } set { if (_ActualComparedToLimit != value) { _ActualComparedToLimit = value; OnPropertyChanged(nameof(ActualComparedToLimit)); } } }
        private bool _RowCapacityOverflow;
        public bool RowCapacityOverflow { get { return _RowCapacityOverflow; } set { if (_RowCapacityOverflow != value) { _RowCapacityOverflow = value; OnPropertyChanged(nameof(RowCapacityOverflow)); } } }
        public event EventHandler StartDateChangedEvent;
        public event EventHandler EndDateChangedEvent;
        public event EventHandler LimitChanged;
        private DateTime? _StartDate;
        /// <summary>
        /// Assigning d2 over d1 goes through StartDateSetter, so the field and PropertyChanged are
        /// updated before StartDateChangedEvent fires, and handlers read d2; assigning d1 again
        /// does nothing at all.
        /// </summary>
        public DateTime? StartDate { get { return _StartDate; } set { if (_StartDate != value) { StartDateSetter = value; StartDateChangedEvent?.Invoke(this, EventArgs.Empty); } } }
        /// <summary>
        /// Raises PropertyChanged under StartDate, not StartDateSetter, so bindings to StartDate
        /// refresh while no Changed event fires; a stored date loaded this way does not set off the
        /// handlers.
        /// </summary>
        public DateTime? StartDateSetter { get { return _StartDate; } set { if (_StartDate != value) { _StartDate = value; OnPropertyChanged(nameof(StartDate)); } } }
        private DateTime? _EndDate;
        /// <summary>
        /// Works like StartDate: the event fires only after a differing value has been stored.
        /// </summary>
        public DateTime? EndDate { get { return _EndDate; } set { if (_EndDate != value) { EndDateSetter = value; EndDateChangedEvent?.Invoke(this, EventArgs.Empty); } } }
        public DateTime? EndDateSetter { get { return _EndDate; } set { if (_EndDate != value) { _EndDate = value; OnPropertyChanged(nameof(EndDate)); } } }
        private int? _Limit;
        /// <summary>
        /// Null is a valid value here; a change between a number and null also fires LimitChanged.
        /// </summary>
        public int? Limit { get { return _Limit; } set { if (_Limit != value) { LimitSetter = value; LimitChanged?.Invoke(this, EventArgs.Empty); } } }
        /// <summary>
        /// Like the other Setters, this notifies under the name Limit and fires no LimitChanged.
        /// </summary>
        public int? LimitSetter { get { return _Limit; } set { if (_Limit != value) { _Limit = value; OnPropertyChanged(nameof(Limit)); } } }
        /// <summary>
        /// Starts as an empty collection, so bindings and loops never meet null unless a caller
        /// assigns null.
        /// </summary>
        private ObservableCollection<RowSectionViewModel> _Sections = new ObservableCollection<RowSectionViewModel>();
        public ObservableCollection<RowSectionViewModel> Sections { get { return _Sections; } set { if (_Sections != value) { _Sections = value; OnPropertyChanged(nameof(Sections)); } } }
        /// <summary>
        /// Created for each row so the view can bind to the requests at once; replacing one raises
        /// PropertyChanged, so bindings move to the new instance.
        /// </summary>
        private InteractionRequest<object> _ActivateRequest = new InteractionRequest<object>();
        public InteractionRequest<object> ActivateRequest { get { return _ActivateRequest; } set { if (_ActivateRequest != value) { _ActivateRequest = value; OnPropertyChanged(nameof(ActivateRequest)); } } }
        private InteractionRequest<object> _EditRequest = new InteractionRequest<object>();
        public InteractionRequest<object> EditRequest { get { return _EditRequest; } set { if (_EditRequest != value) { _EditRequest = value; OnPropertyChanged(nameof(EditRequest)); } } }
        /// <summary>
        /// None of these commands is set here; each stays null until the owner assigns it.
        /// </summary>
        public ICommand InsertRowCommand { get; set; }
        public ICommand RenameCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand HideRowCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand ChangeLimitCommand { get; set; }
        public ICommand ArchiveRowTasksCommand { get; set; }
    }
}
