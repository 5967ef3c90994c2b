/*
 * Bindable state for the remaining-work dialog: save and cancel commands, task name, story points,
 * estimation hours and two visibility flags. Each setter stores the value and raises
 * PropertyChanged through the ViewModel base. The numeric setters turn negative input positive.
 */
using System.Windows.Input;
using Velrevio.Common;

namespace Velrevio.RemainingWorkDialog
{
    public class RemainingWorkDialogViewModel : ViewModel
    {
        private ICommand _SaveChangesCommand;
        public ICommand SaveChangesCommand
        {
            get { return _SaveChangesCommand; }
            set
            {
                // PropertyChanged is raised only when a different command instance is assigned.
                if (_SaveChangesCommand != value)
                {
                    _SaveChangesCommand = value;
                    OnPropertyChanged("SaveChangesCommand");
                }
            }
        }
        private ICommand _CancelChangesCommand;
        public ICommand CancelChangesCommand
        {
            get { return _CancelChangesCommand; }
            set
            {
                if (_CancelChangesCommand != value)
                {
                    _CancelChangesCommand = value;
                    OnPropertyChanged("CancelChangesCommand");
                }
            }
        }

        private double? _StoryPoints;
        public double? StoryPoints
        {
            get { return _StoryPoints; }
            set
            {
                if (_StoryPoints != value)
                {
                    _StoryPoints = value;

                    // Negative input is flipped, so -3 is stored as 3. The equality check above
                    // compares the raw value, so setting -3 while 3 is stored still raises the
                    // change. Null passes through unchanged, since null < 0 is false.
                    if (_StoryPoints < 0)
                        _StoryPoints = -1 * _StoryPoints;
                    OnPropertyChanged("StoryPoints");
                }
            }
        }

        private bool _StoryPointsVisible;
        public bool StoryPointsVisible
        {
            get { return _StoryPointsVisible; }
            set
            {
                if (_StoryPointsVisible != value)
                {
                    _StoryPointsVisible = value;                 
                    OnPropertyChanged("StoryPointsVisible");
                }
            }
        }

        /// <summary>
        /// Set from whether the task had an estimation; the controller uses it to choose which
        /// estimation to save.
        /// </summary>
        private bool _EstimationVisible;
        public bool EstimationVisible
        {
            get { return _EstimationVisible; }
            set
            {
                if (_EstimationVisible != value)
                {
                    _EstimationVisible = value;
                    OnPropertyChanged("EstimationVisible");
                }
            }
        }

        private double _EstimationHours;
        public double EstimationHoursInteger
        {
            get { return _EstimationHours; }
            set
            {
                // Unlike the other setters there is no equality check, so every assignment raises
                // PropertyChanged; -2.5 is stored as 2.5.
                _EstimationHours = value;

                if (_EstimationHours < 0)
                    _EstimationHours = -1 * _EstimationHours;

                OnPropertyChanged("EstimationHoursInteger");
            }
        }

        private string _TaskName;
        public string TaskName
        {
            get { return _TaskName; }
            set
            {
                if (_TaskName != value)
                {
                    _TaskName = value;
                    OnPropertyChanged("TaskName");
                }
            }
        }
    }
}
