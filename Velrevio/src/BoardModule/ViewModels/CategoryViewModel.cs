/*
 * Represents one node of a category tree with a name, an id, colors, selection, expansion and edit
 * flags, and slots for the commands a view binds to for selecting, creating, renaming, deleting
 * and saving colors. ChildCategories holds nested instances of the same type, so the tree can nest
 * to any depth, and it starts null rather than empty. The command properties are auto-properties
 * that raise no change notification when reassigned. Setting Color also resets NewColor to the
 * same value, so an edit of NewColor always starts from the current color.
 */
using Velrevio.Common;
using Velrevio.Nui.Behaviors;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Velrevio.BoardModule.ViewModels
{
    public class CategoryViewModel : ViewModel
    {
        #region Name
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                // The early return skips both the store and the notification when the name is
                // unchanged; strings compare by value here.
                if (value == _Name) return;
                _Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        #endregion

        #region SelectCommand
        /// <summary>
        /// Auto-property with no notification; it is null until assigned.
        /// </summary>
        public ICommand SelectCommand { get; set; }
        #endregion

        #region SelectCommandInConfigView
        /// <summary>
        /// A separate slot from SelectCommand; the two can hold different commands.
        /// </summary>
        public ICommand SelectInConfigViewCommand { get; set; }
        #endregion SelectCommandInConfigView

        #region CreateCategoryCommand
        public ICommand CreateCategoryCommand { get; set; }
        #endregion

        #region CreateSiblingCategoryCommand
        public ICommand CreateSiblingCategoryCommand { get; set; }
        #endregion

        #region RenameCategoryCommand
        public ICommand RenameCategoryCommand { get; set; }
        #endregion

        #region RenameCategoryAcceptCommand
        public ICommand RenameCategoryAcceptCommand { get; set; }
        #endregion

        #region DeleteCategoryCommand
        public ICommand DeleteCategoryCommand { get; set; }
        #endregion

        #region Id
        private Guid _Id;
        public Guid Id
        {
            get { return _Id; }
            // The notification passes the literal "Id", so renaming the property also needs this
            // string updated.
            set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } }
        }
        #endregion

        #region NewColor
        /// <summary>
        /// NewColor can change on its own without touching Color, so Color keeps its value until
        /// something assigns it.
        /// </summary>
        private string _NewColor;
        public string NewColor
        {
            get { return _NewColor; }
            set { if (_NewColor != value) { _NewColor = value; OnPropertyChanged(nameof(NewColor)); } }
        }
        #endregion

        #region Color
        private string _Color;
        public string Color
        {
            get { return _Color; }
            set
            {
                if (_Color != value)
                {
                    _Color = value;
                    _NewColor = value;// when category color is set, setting default value for new color.
                    // Writing the _NewColor field bypasses NewColor's own setter, so both
                    // notifications are raised here. For example, changing Color from A to B
                    // leaves both properties reading B and raises two events, even if NewColor
                    // already held B.
                    OnPropertyChanged(nameof(Color));
                    OnPropertyChanged(nameof(NewColor));
                }
            }
        }
        #endregion

        #region IsOpen
        /// <summary>
        /// Raises with the literal "IsOpen"; it is a plain flag independent of ShowColor.
        /// </summary>
        private bool _IsOpen;
        public bool IsOpen
        {
            get { return _IsOpen; }
            set
            {
                if (_IsOpen != value)
                {
                    _IsOpen = value;
                    OnPropertyChanged("IsOpen");
                }
            }
        }
        #endregion

        #region ClosePopup
        public ICommand ClosePopup { get; set; }
        #endregion

        #region ShowColor
        /// <summary>
        /// Independent of IsOpen; setting one does not change the other.
        /// </summary>
        private bool _ShowColor;
        public bool ShowColor
        {
            get { return _ShowColor; }
            set
            {
                if (_ShowColor != value)
                {
                    _ShowColor = value;
                    OnPropertyChanged("ShowColor");
                }
            }
        }
        #endregion ShowColor

        #region SaveColor
        /// <summary>
        /// Auto-property with no notification; it does not copy NewColor into Color by itself.
        /// </summary>
        public ICommand SaveColor { get; set; }
        #endregion

        #region IsExpanded
        private bool _IsExpanded;
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set
            {
                // Early return on equal value, so repeated expand or collapse requests raise
                // nothing.
                if (value == _IsExpanded) return;
                _IsExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
        #endregion

        #region IsSelected
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // Independent of IsSelectedInConfigView; the two selections are tracked
                // separately.
                if (value == _IsSelected) return;
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion IsSelected

        #region IsSelectedInConfigView
        private bool _IsSelectedInConfigView;
        public bool IsSelectedInConfigView
        {
            get { return _IsSelectedInConfigView; }
            set
            {
                // Same early-return rule as IsSelected.
                if (value == _IsSelectedInConfigView) return;
                _IsSelectedInConfigView = value;
                OnPropertyChanged("IsSelectedInConfigView");
            }
        }
        #endregion IsSelectedInConfigView

        #region IsInEditMode
        private bool _IsInEditMode;
        public bool IsInEditMode
        {
            get { return _IsInEditMode; }
            set
            {
                // No equality check, so every assignment raises a notification even if the value
                // is unchanged.
                _IsInEditMode = value;
                OnPropertyChanged("IsInEditMode");
            }
        }
        #endregion

        #region ChildCategories
        /// <summary>
        /// Starts null, so code walking the tree must check for null before iterating the children.
        /// </summary>
        private ObservableCollection<CategoryViewModel> _ChildCategories;
        public ObservableCollection<CategoryViewModel> ChildCategories
        {
            get { return _ChildCategories; }
            set
            {
                if (value == _ChildCategories) return;
                _ChildCategories = value;
                OnPropertyChanged("ChildCategories");
            }
        }
        #endregion

        #region IsVisibile
        private bool _IsVisibile;
        public bool IsVisibile
        {
            get
            {
                return _IsVisibile;
            }
            set
            {
                // No equality check, so each assignment raises a notification; the property name
                // is used as spelled.
                _IsVisibile = value;
                OnPropertyChanged(nameof(IsVisibile));
            }
        }
        #endregion

        public override string ToString()
        {
            // Appends the name in brackets to the base text; a null Name gives an empty pair of
            // brackets, because interpolation turns null into an empty string.
            return $"{base.ToString()} [{Name}]";
        }
    }
}
