/*
 * Holds one lane with an id, name, color, definition of done, a limit and actual count, a personal
 * limit and count, several flags, and its columns. IsToolTipVisible, IsPersonalLimitVisible and
 * PersonalLimitRemaining have no setter and are computed from stored fields. Setters that change
 * one of those inputs raise notifications for the computed properties as well. The personal limit
 * can be written two ways: PersonalLimit takes a nullable value, while PersonalLimitSetter uses 0
 * for no limit.
 */
using Velrevio.Common;
using System;
using System.Collections.ObjectModel;

namespace Velrevio.BoardModule.ViewModels
{
    public class LaneViewModel : ViewModel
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

        #region Color
        private string _Color;
        public string Color
        {
            get { return _Color; }
            set { if (_Color != value) { _Color = value; OnPropertyChanged(nameof(Color)); } }
        }
        #endregion Color

        #region DefinitionOfDone
        private string _DefinitionOfDone;
        public string DefinitionOfDone
        {
            get { return _DefinitionOfDone; }
            set {
                if (_DefinitionOfDone != value)
                {
                    _DefinitionOfDone = value;
                    OnPropertyChanged(nameof(DefinitionOfDone));
                    // IsToolTipVisible is derived from this value, so it is reported alongside it.
                    OnPropertyChanged(nameof(IsToolTipVisible));
                }
            }
        }
        #endregion

        #region IsTooltipVisible
        public bool IsToolTipVisible
        {
            get
            {
                // Null or empty hides the tooltip; whitespace-only text still counts, so " " makes
                // this true.
                return !string.IsNullOrEmpty(_DefinitionOfDone);
            }
        }
        #endregion

        #region Limit
        /// <summary>
        /// Null until assigned; nothing here compares it with ActualCount, and LaneCapacityOverflow
        /// is a separate flag assigned on its own.
        /// </summary>
        private int? _Limit;
        public int? Limit
        {
            get { return _Limit; }
            set { if (_Limit != value) { _Limit = value; OnPropertyChanged(nameof(Limit)); } }
        }
        #endregion Limit

        #region ActualCount

        private int _ActualCount;

        public int ActualCount
        {
            get { return _ActualCount; }
            set { if (_ActualCount != value) { _ActualCount = value; OnPropertyChanged(nameof(ActualCount)); } }
        }

        #endregion ActualCount

        #region PersonalLimit

        /// <summary>
        /// Backs both PersonalLimit and PersonalLimitSetter; null means no personal limit is set.
        /// </summary>
        private int? _PersonalLimit;

        /// <summary>
        /// Maps 0 to null in both directions: the getter returns 0 when unset and the setter stores
        /// null for 0. It has no equality check and raises for PersonalLimit and the two derived
        /// properties on every assignment. If PersonalLimit was set to 0 directly, this reads 0
        /// while IsPersonalLimitVisible is true.
        /// </summary>
        public int PersonalLimitSetter
        {
            get { return _PersonalLimit.HasValue ? _PersonalLimit.Value : 0; }
            set
            {
                if (value == 0)
                    _PersonalLimit = null;
                else
                    _PersonalLimit = value;

                OnPropertyChanged(nameof(PersonalLimit));
                OnPropertyChanged(nameof(IsPersonalLimitVisible));
                OnPropertyChanged(nameof(PersonalLimitRemaining));
            }

        }
      public int? PersonalLimit
        {
            get { return _PersonalLimit; }
            set
            {
                // Nullable comparison treats null to null as equal, so clearing an already cleared
                // limit raises nothing.
                if (_PersonalLimit != value)
                {
                    _PersonalLimit = value;
                    OnPropertyChanged(nameof(PersonalLimit));
                    OnPropertyChanged(nameof(IsPersonalLimitVisible));
                    OnPropertyChanged(nameof(PersonalLimitRemaining));
                }
            }

        }

        #endregion PersonalLimit

        #region PersonalLimitRemaining

        #region PersonalLimitRemaining Helpers
        public int PersonalLimitRemaining
        {
            // For limit 5 and count 3 the result is 2; with count 7 it is -2, since nothing clamps
            // it; with no limit set it is 0.
            get { return _PersonalLimit.HasValue ? _PersonalLimit.Value - PersonalCount : 0; }
        }
        #endregion PersonalLimitRemaining Helpers

        #endregion PersonalLimitRemaining

        #region PersonalCount

        private int _PersonalCount;

        public int PersonalCount
        {
            get { return _PersonalCount; }
            // Also raises PersonalLimitRemaining, which is computed from this count.
            set { if (_PersonalCount != value) { _PersonalCount = value; OnPropertyChanged(nameof(PersonalCount)); OnPropertyChanged(nameof(PersonalLimitRemaining)); } }
        }

        #endregion PersonalCount

        #region IsPersonalLimitVisible
        /// <summary>
        /// True for any stored value, including 0 assigned through PersonalLimit.
        /// </summary>
        public bool IsPersonalLimitVisible { get { return _PersonalLimit.HasValue; } }
        #endregion IsPersonalVisible

        #region LaneCapacityOverflow

        /// <summary>
        /// Set on its own; no other property here updates it.
        /// </summary>
        private bool _LaneCapacityOverflow = false;

        public bool LaneCapacityOverflow
        {
            get { return _LaneCapacityOverflow; }
            set { if (_LaneCapacityOverflow != value) { _LaneCapacityOverflow = value; OnPropertyChanged(nameof(LaneCapacityOverflow)); } }
        }

        #endregion LaneCapacityOverflow

        #region IsDetail
        /// <summary>
        /// Starts false; independent of IsBeforeDetail and AllowSubtasks.
        /// </summary>
        private bool _IsDetail = false;

        public bool IsDetail
        {
            get { return _IsDetail; }
            set { if (_IsDetail != value) { _IsDetail = value; OnPropertyChanged(nameof(IsDetail)); } }
        }
        #endregion

        #region AllowSubtasks
        private bool _AllowSubtasks = false;

        public bool AllowSubtasks
        {
            get { return _AllowSubtasks; }
            set { if (_AllowSubtasks != value) { _AllowSubtasks = value; OnPropertyChanged(nameof(AllowSubtasks)); } }
        }
        #endregion

        #region IsBeforeDetail
        private bool _IsBeforeDetail = false;

        public bool IsBeforeDetail
        {
            get { return _IsBeforeDetail; }
            set { if (_IsBeforeDetail != value) { _IsBeforeDetail = value; OnPropertyChanged(nameof(IsBeforeDetail)); } }
        }
        #endregion

        #region Columns
        /// <summary>
        /// Starts as an empty collection; replacing it is compared by reference, while adds and
        /// removes inside it do not pass through this setter.
        /// </summary>
        private ObservableCollection<ColumnViewModel> _Columns = new ObservableCollection<ColumnViewModel>();
        public ObservableCollection<ColumnViewModel> Columns
        {
            get { return _Columns; }
            set { if (_Columns != value) { _Columns = value; OnPropertyChanged(nameof(Columns)); } }
        }
        #endregion Columns
    }
}
