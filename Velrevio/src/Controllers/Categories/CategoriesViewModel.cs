/*
 * Holds the state of a workspace's category tree for the views that show it: the categories, the
 * selected one, the filter text and three flags. Each of these raises a change notice through Set.
 * The commands are plain slots that code elsewhere fills in, and this class runs none of them
 * itself. The command properties raise no notice, so a binding that reads one before it is
 * assigned will not see a later assignment.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Nui.Behaviors;

namespace Velrevio.ViewModels
{
    /// <summary>
    /// The category tree of a workspace as the side panel, the configuration tab and the task
    /// details show it, with its filter and the commands on it.
    /// </summary>
    public class CategoriesViewModel : ViewModel
    {
        /// <summary>
        /// Uses object.Equals, so strings compare by value and collections by reference. Setting
        /// FilterText to an equal string raises nothing, while a new ObservableCollection with the
        /// same items still notifies. A null replaced by null is also skipped.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(name);
        }

        private ObservableCollection<CategoryViewModel> _Categories;
        public ObservableCollection<CategoryViewModel> Categories { get { return _Categories; } set { Set(ref _Categories, value, "Categories"); } }

        private CategoryViewModel _SelectedCategory;
        public CategoryViewModel SelectedCategory { get { return _SelectedCategory; } set { Set(ref _SelectedCategory, value, "SelectedCategory"); } }

        /// <summary>
        /// Starts empty rather than null, though the setter will still store a null if one is
        /// assigned.
        /// </summary>
        private string _FilterText = string.Empty;
        public string FilterText { get { return _FilterText; } set { Set(ref _FilterText, value, "FilterText"); } }

        private bool _IsUncategorizedChecked;
        public bool IsUncategorizedChecked { get { return _IsUncategorizedChecked; } set { Set(ref _IsUncategorizedChecked, value, "IsUncategorizedChecked"); } }

        private bool _IsReadOnly;
        public bool IsReadOnly { get { return _IsReadOnly; } set { Set(ref _IsReadOnly, value, "IsReadOnly"); } }

        private bool _IsCollapseEnabled;
        public bool IsCollapseEnabled { get { return _IsCollapseEnabled; } set { Set(ref _IsCollapseEnabled, value, "IsCollapseEnabled"); } }

        public ICommand ClearFilterCommand { get; set; }
        public ICommand FilterCommand { get; set; }
        public ICommand ResetFilterCommand { get; set; }
        public ICommand CreateCategoryCommand { get; set; }
        public ICommand CreateRootCategoryCommand { get; set; }
        public ICommand RenameCategoryCommand { get; set; }
        public ICommand DeleteCategoryCommand { get; set; }
        public ICommand CollapseCommand { get; set; }
        public ICommand ExpandCommand { get; set; }
        public ITreeViewDragDropCommand DropCommand { get; set; }
        public ICommand IsUncategroziedChangedCommand { get; set; }
        public ICommand ShowCategoriesConfigCommand { get; set; }
    }
}
