/*
 * Maintains the category trees of an opened workspace and turns user actions on them into category
 * and task commands. Initialize subscribes to the event aggregator, and WorkspaceOpened then
 * builds two trees of view models from the workspace's categories. The main tree serves filtering
 * and the configuration view, and a cached second tree serves category assignment in task details.
 * The config commands share lastSelectedCategoryInConfigView, and the task details selection
 * shares openedTask. Whether a create, rename, delete or drop is allowed is asked through Can...
 * events whose handlers set Result; the change itself goes through a command object.
 */
namespace Velrevio.Controllers
{
    using Velrevio.BoardModule.Events;
    using Velrevio.BoardModule.ViewModels;
    using Velrevio.Common;
    using Velrevio.Common.Comparers;
    using Velrevio.Common.Events;
    using Velrevio.Common.Localization;
    using Velrevio.Common.Utils;
    using Velrevio.Events;
    using Velrevio.Model;
    using Velrevio.Model.Commands.CategoryCommands;
    using Velrevio.Model.Commands.TaskCommands;
    using Velrevio.Model.Data;
    using Velrevio.Model.Events;
    using Velrevio.Nui.Behaviors;
    using Velrevio.ViewModels;
    using Velrevio.WorkspaceArea;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Velrevio.Views.Board.Ribbon.SubViews;
    using Views;
    using Views.Configure;
    using Velrevio.Dialogs;
    using Velrevio.Ribbon.Events;

    public class CategoriesController 
    {
        /// <summary>
        /// Created on the first workspace open and kept afterwards; later workspaces only swap its
        /// DataContext to the new main view model.
        /// </summary>
        public CategoriesView CategoriesView { get; private set; }

        readonly IRegionService regionService;
        readonly IRegionManager regionManager;
        readonly IEventAggregator eventAggregator;
        readonly IUnityContainer unity;
        readonly IViewFactory viewFactory;
        
        /// <summary>
        /// Set by WorkspaceOpened; every builder and command handler reads repositories and the
        /// workspace through it, so none of them can run before a workspace has been opened.
        /// </summary>
        IVelrevioWorkspaceContext workspaceContext;
        /// <summary>
        /// Main tree: selecting a node publishes a category filter, and its nodes carry the full
        /// set of configuration commands.
        /// </summary>
        CategoriesViewModel categoriesViewModel;
        /// <summary>
        /// Task details tree: selecting a node assigns the category to openedTask. It is null while
        /// no task details view is built.
        /// </summary>
        CategoriesViewModel categorySelectViewModel;

        const string TASK_DETAILS_CATEGORIES_REGION = "TaskDetailsCategoriesRegion";
        const string CATGORIES_CONFIGURATION_REGION = "CategoriesConfigurationRegion";

        /// <summary>
        /// Kept when null is passed to TaskDetailsOpened, so a rebuilt select view can reapply this
        /// task's category. Cleared when details close, or when an assignment is refused because
        /// the task belongs to another board.
        /// </summary>
        TaskViewModel openedTask;
        /// <summary>
        /// Target of the toolbar-level create, rename and delete commands. It is reset on workspace
        /// open and after a delete, so those commands never act on a node from an old tree or on a
        /// deleted category.
        /// </summary>
        CategoryViewModel lastSelectedCategoryInConfigView;

        /// <summary>
        /// Resolved from resources once, when the controller is constructed, and offered as the
        /// prefilled name in the new category dialog.
        /// </summary>
        private string DEFAULT_NEW_CATEGORY_NAME = ResourceManager.Current.GetString("new_category");

        /// <summary>
        /// Set just before CreateCategoryCI runs and cleared by BuildCategoryViewModel the next
        /// time it builds a category view model.
        /// </summary>
        private bool isLocalCommandExecuted = false;

        CategorySelectInTaskDetailsView categorySelectInTaskDetailsView;

        CategoriesConfigurationView categoriesConfigurationView;

        /// <summary>
        /// Overwritten by both tree builders, so it refers to the root view of whichever tree was
        /// built last.
        /// </summary>
        ICollectionView CategoriesCollectionView;

        /// <summary>
        /// Makes the region factories get registered only on the first workspace open.
        /// </summary>
        bool viewsRegistered = false;

        /// <summary>
        /// Only stores the dependencies; nothing is subscribed until Initialize is called.
        /// </summary>
        public CategoriesController(IUnityContainer container, IRegionManager regionManager, IRegionService regionService, IViewFactory viewFactory, IEventAggregator eventAggregator)
        {
            this.regionManager = regionManager;
            this.regionService = regionService;
            this.eventAggregator = eventAggregator;
            this.unity = container;
            this.viewFactory = viewFactory;
        }        

        /// <summary>
        /// Must run before the first WorkspaceOpenedEvent is published, because the controller
        /// builds nothing until that event reaches it.
        /// </summary>
        public void Initialize()
        {
            eventAggregator.GetEvent<WorkspaceOpenedEvent>().Subscribe(w => WorkspaceOpened(w));
            eventAggregator.GetEvent<TaskDetailsOpenedEvent>().Subscribe(g => TaskDetailsOpened(g));
            eventAggregator.GetEvent<TaskDetailsClosedEvent>().Subscribe(g => TaskDetailsClosed(g));
            eventAggregator.GetEvent<Common.Events.CategoryMovedToTopEvent>().Subscribe(g => CategoryMovedToTop(g));
            eventAggregator.GetEvent<Common.Events.CategoryMovedToChildEvent>().Subscribe(g => CategoryMovedToChild(g));
            eventAggregator.GetEvent<Common.Events.ShowCategoryColorsChanged>().Subscribe(g => ShowCategoryColorsChanged());
        }

        void WorkspaceOpened(IVelrevioWorkspaceContext workspaceContext)
        {
            // Clearing the cache before BuildCategorySelectView below makes the select tree get
            // rebuilt from the new workspace rather than returned from the previous one.
            _cachedVM = null;
            this.workspaceContext = workspaceContext;
            categoriesViewModel = BuildCategoriesViewModel(true);
            this.lastSelectedCategoryInConfigView = null;

            if (CategoriesView == null)
                CategoriesView = BuildView();
            else
                CategoriesView.DataContext = categoriesViewModel;

            // Only views that a region has already requested are rebuilt here; views not yet
            // requested are built later by the region factories.
            if (categorySelectInTaskDetailsView != null)
                BuildCategorySelectView();
            
            if (categoriesConfigurationView != null)
                BuildConfigurationView();

            // The factories read the controller's fields when invoked, so registering them once
            // serves every later workspace.
            if (!viewsRegistered)
            {
                regionManager.RegisterViewWithRegion(TASK_DETAILS_CATEGORIES_REGION, () => BuildCategorySelectView());
                regionManager.RegisterViewWithRegion(CATGORIES_CONFIGURATION_REGION, () => BuildConfigurationView());
                viewsRegistered = true;
            }
        }      

        /// <summary>
        /// Only the main tree is updated; nodes of the select tree read
        /// UserSettings.ShowCategoryColors only when they are built.
        /// </summary>
        void ShowCategoryColorsChanged()
        {
            if(categoriesViewModel != null)
            {
                categoriesViewModel.Categories.Do(c => ChangeCategoryColorVisibility(c));
            }
        }

        /// <summary>
        /// Walks the whole subtree depth first so nested categories follow the setting too.
        /// </summary>
        void ChangeCategoryColorVisibility(CategoryViewModel cVM)
        {
            cVM.ShowColor = UserSettings.ShowCategoryColors;
            cVM.ChildCategories.Do(c => ChangeCategoryColorVisibility(c));
        }

        /// <summary>
        /// selectToFilter is passed down to every node: true makes a node's SelectCommand publish a
        /// filter, false makes it assign the category to the opened task.
        /// </summary>
        CategoriesViewModel BuildCategoriesViewModel(bool selectToFilter)
        {
            var vm = new CategoriesViewModel();

            var categoryRepo = workspaceContext.MemoryContext.GetRepository<Category>();

            vm.Categories = new ObservableCollection<CategoryViewModel>();

            // For an ObservableCollection CollectionViewSource returns a ListCollectionView, which
            // is why the cast below can set CustomSort on the root level.
            CategoriesCollectionView = CollectionViewSource.GetDefaultView(vm.Categories);

            (CategoriesCollectionView as ListCollectionView).CustomSort = new AlphanumComparer();

            CategoriesCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            vm.IsCollapseEnabled = UserSettings.CategoriesExpanded;

            // Publishing null on CategoryFilterSelectedEvent removes the category filter;
            // selections, text and the Uncategorized box are all reset with it.
            vm.ClearFilterCommand = new DelegateCommand(() =>
                {
                    UnselectAllCategories();
                    vm.FilterText = string.Empty;
                    eventAggregator.GetEvent<CategoryFilterSelectedEvent>().Publish(null);
                    vm.IsUncategorizedChecked = false;
                });

            vm.CreateCategoryCommand = new DelegateCommand(
                () => CreateCategoryExecute(lastSelectedCategoryInConfigView),
                () => CanCreateCategoryExecute(lastSelectedCategoryInConfigView));

            vm.CreateRootCategoryCommand = new DelegateCommand(
                () => CreateCategoryExecute(null),
                () => CanCreateCategoryExecute(null));

            vm.DropCommand = new TreeViewDragDropCommand(DropExecute, DropCanExecute);

            // Uncategorized and category selection exclude each other. Checking it clears every
            // selected node and publishes Guid.Empty instead of a category id; unchecking
            // publishes null.
            vm.IsUncategroziedChangedCommand = new DelegateCommand(() =>
                {
                    if (vm.IsUncategorizedChecked)
                    {
                        UnselectAllCategories();
                        eventAggregator.GetEvent<CategoryFilterSelectedEvent>().Publish(Guid.Empty);
                    }
                    else
                        eventAggregator.GetEvent<CategoryFilterSelectedEvent>().Publish(null);
                });

            // Only puts the node into edit mode; the rename itself is applied by that node's
            // RenameCategoryAcceptCommand.
            vm.RenameCategoryCommand = new Command<object>(
                o =>
                {
                    if (lastSelectedCategoryInConfigView != null)
                        lastSelectedCategoryInConfigView.IsInEditMode = true;
                },
                o => CanRenameCategoryExecute(lastSelectedCategoryInConfigView)
                );

            vm.DeleteCategoryCommand = new Command<object>(
                (o) => DeleteCategoryExecute(lastSelectedCategoryInConfigView),
                (o) => CanDeleteCategoryExecute(lastSelectedCategoryInConfigView));

            vm.ShowCategoriesConfigCommand = new DelegateCommand(()=>{
                eventAggregator.GetEvent<ShowCatagoriesConfigTabEvent>().Publish(null);
            });

            // Only categories without a parent become roots; deeper levels are bound recursively
            // inside BuildCategoryViewModel.
            CollectionObserver.BindCollection(vm.Categories, workspaceContext.Workspace.Categories, c => c.ParentCategory == null, n => BuildCategoryViewModel(n, selectToFilter, false));
            
            // Hides nodes whose names, and whose descendants' names, do not contain the filter
            // text.
            vm.FilterCommand = new DelegateCommand(() => 
                ToggleCategoriesVisibilityByName(vm.Categories, vm.FilterText));

            vm.ResetFilterCommand = new DelegateCommand(() => 
               {
                   vm.FilterText = string.Empty;
                   ToggleCategoriesVisibility(vm.Categories, true);
               });
            
            // Collapse and Expand also store the state in UserSettings, so nodes built later start
            // in the same state.
            vm.CollapseCommand = new DelegateCommand(() => 
                {
                    vm.Categories.Do(c => ChangeCategoryMode(false, c));
                    vm.IsCollapseEnabled = false;
                    UserSettings.CategoriesExpanded = false;
                });

            vm.ExpandCommand = new DelegateCommand(() => 
                {
                    vm.Categories.Do(c => ChangeCategoryMode(true, c));
                    vm.IsCollapseEnabled = true;
                    UserSettings.CategoriesExpanded = true;
                });

            // The whole tree is read-only as soon as any board in memory has a non-empty
            // IntegrationUrl.
            vm.IsReadOnly = workspaceContext.MemoryContext.GetRepository<Board>().Find(b => !string.IsNullOrEmpty(b.IntegrationUrl)).Count() > 0;

            return vm;
        }

        CategoriesViewModel _cachedVM;
        /// <summary>
        /// Builds the task details tree once and hands back the same instance until WorkspaceOpened
        /// clears _cachedVM.
        /// </summary>
        CategoriesViewModel BuildCategoriesViewModelForSelect()
        {
            // The early return skips all setup below, so commands and the collection binding are
            // created only once for each cached instance.
            if (_cachedVM == null)
                _cachedVM = new CategoriesViewModel();
            else return _cachedVM;

            _cachedVM.Categories = new ObservableCollection<CategoryViewModel>();

            CategoriesCollectionView = CollectionViewSource.GetDefaultView(_cachedVM.Categories);

            (CategoriesCollectionView as ListCollectionView).CustomSort = new AlphanumComparer();

            CategoriesCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            _cachedVM.CreateCategoryCommand = new DelegateCommand(
                () => CreateCategoryExecute(lastSelectedCategoryInConfigView),
                () => CanCreateCategoryExecute(lastSelectedCategoryInConfigView));

            _cachedVM.ShowCategoriesConfigCommand = new DelegateCommand(() => {
                eventAggregator.GetEvent<ShowCatagoriesConfigTabEvent>().Publish(null);
            });

            // lightVM is true, so these nodes get only a SelectCommand, and selectToFilter is
            // false, so selecting a node assigns its category.
            CollectionObserver.BindCollection(_cachedVM.Categories, workspaceContext.Workspace.Categories, c => c.ParentCategory == null, n => BuildCategoryViewModel(n, false, true));

            _cachedVM.IsReadOnly = workspaceContext.MemoryContext.GetRepository<Board>().Find(b => !string.IsNullOrEmpty(b.IntegrationUrl)).Count() > 0;

            return _cachedVM;
        }

        /// <summary>
        /// Sets the expansion state on the whole subtree, depth first.
        /// </summary>
        void ChangeCategoryMode(bool value, CategoryViewModel category)
        {
            category.IsExpanded = value;

            category.ChildCategories.Do(c => ChangeCategoryMode(value, c));
        }


        /// <summary>
        /// lightVM leaves out the popup, color and configuration commands; the select tree uses
        /// that. Each node is bound to its model so that later model changes reach it.
        /// </summary>
        CategoryViewModel BuildCategoryViewModel(Category category, bool selectToFilter, bool lightVM)
        {
            var categoryVM = new CategoryViewModel();
            categoryVM.ChildCategories = new ObservableCollection<CategoryViewModel>();
            categoryVM.IsExpanded = UserSettings.CategoriesExpanded;
            categoryVM.IsVisibile = true;

            // IsSelected is toggled before dispatching, so both handlers see the new state: a
            // second click on a node means it is being deselected.
            categoryVM.SelectCommand = new DelegateCommand(() =>
                {
                    categoryVM.IsSelected = !categoryVM.IsSelected;
                    if (selectToFilter)
                        CategorySelectToFilter(categoryVM);
                    else
                        CategorySelectToAssign(categoryVM);
                });

            if (!lightVM)
            {
                categoryVM.ClosePopup = new DelegateCommand(() => categoryVM.IsOpen = false);

                categoryVM.SaveColor = new DelegateCommand(() =>
                {
                    ChangeCategoryColor(categoryVM);
                    categoryVM.IsOpen = false;
                });

                // Keeps a single selection in the configuration view. It marks this node, unmarks
                // the previous one when it differs, and records this node for the toolbar
                // commands.
                categoryVM.SelectInConfigViewCommand = new DelegateCommand(
                    () =>
                    {
                        categoryVM.IsSelectedInConfigView = true;
                        if (lastSelectedCategoryInConfigView != null && lastSelectedCategoryInConfigView.IsSelectedInConfigView && lastSelectedCategoryInConfigView != categoryVM)
                            lastSelectedCategoryInConfigView.IsSelectedInConfigView = false;

                        if (categoryVM.IsSelectedInConfigView)
                            lastSelectedCategoryInConfigView = categoryVM;
                    });

                categoryVM.CreateCategoryCommand = new DelegateCommand(
                    () => CreateCategoryExecute(categoryVM),
                    () => CanCreateCategoryExecute(categoryVM));

                // The sibling's parent is looked up in the main tree; for a root category the
                // parent is null, so the new category is created at the root.
                categoryVM.CreateSiblingCategoryCommand = new DelegateCommand(
                    () => CreateCategoryExecute(category.ParentCategory != null ? FindCategoryVMInTree(categoriesViewModel.Categories, category.ParentCategory) : null),
                    () => CanCreateCategoryExecute(category.ParentCategory != null ? FindCategoryVMInTree(categoriesViewModel.Categories, category.ParentCategory) : null));

                categoryVM.RenameCategoryCommand = new DelegateCommand(
                    () =>
                    {
                        categoryVM.IsInEditMode = true;
                    },
                    () => CanRenameCategoryExecute(categoryVM));

                categoryVM.RenameCategoryAcceptCommand = new DelegateCommand<string>(s =>
                {
                    RenameCategoryAcceptExecute(categoryVM, s);
                });

                categoryVM.DeleteCategoryCommand = new Command<object>(
                    o => DeleteCategoryExecute(categoryVM),
                    (o) => CanDeleteCategoryExecute(categoryVM)
                    );
            }

            // Links the view model's Id, Name and Color to the same properties of the model
            // category.
            ExpressionHelper.Bind<Guid, CategoryViewModel, Category>(() => categoryVM.Id, () => category.Id, categoryVM, category);
            ExpressionHelper.Bind<string, CategoryViewModel, Category>(() => categoryVM.Name, () => category.Name, categoryVM, category);
            ExpressionHelper.Bind<string, CategoryViewModel, Category>(() => categoryVM.Color, () => category.Color, categoryVM, category);

            // Child levels sort by Name alone, whereas the root levels also set the
            // AlphanumComparer.
            CollectionViewSource.GetDefaultView(categoryVM.ChildCategories).SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // Children are built with the same flags, so a whole subtree is either full or light
            // and either filtering or assigning.
            CollectionObserver.BindCollection(categoryVM.ChildCategories, category.ChildCategories, n => BuildCategoryViewModel(n, selectToFilter, lightVM));

            categoryVM.ShowColor = UserSettings.ShowCategoryColors;

            if (isLocalCommandExecuted)
            {
                isLocalCommandExecuted = false;
            }

            return categoryVM;
        }

        CategoriesView BuildView()
        {
            var categoriesView = new CategoriesView();
            categoriesView.DataContext = categoriesViewModel;

            return categoriesView;
        }

        /// <summary>
        /// Each call makes a new view, but the view model may be the cached one.
        /// </summary>
        CategorySelectInTaskDetailsView BuildCategorySelectView()
        {
            categorySelectInTaskDetailsView = new CategorySelectInTaskDetailsView();

            categorySelectViewModel = BuildCategoriesViewModelForSelect();

            categorySelectInTaskDetailsView.DataContext = categorySelectViewModel;

            // Passing null keeps the stored openedTask, so the selection of an already open task
            // is applied to the new view.
            TaskDetailsOpened(null);

            return categorySelectInTaskDetailsView;
        }

        CategoriesConfigurationView BuildConfigurationView()
        {
            // The configuration view is reused. Setting DataContext to null first means that
            // assigning the same view model again is still seen as a change.
            if (categoriesConfigurationView == null)
                categoriesConfigurationView = new CategoriesConfigurationView();
            categoriesConfigurationView.DataContext = null;
            categoriesConfigurationView.DataContext = categoriesViewModel;

            return categoriesConfigurationView;
        }

        /// <summary>
        /// Drops the select view and its reference, but _cachedVM is kept, so the next task details
        /// view gets the same tree back.
        /// </summary>
        void TaskDetailsClosed(TaskDetailsViewModel taskVM)
        {
            openedTask = null;
            categorySelectViewModel = null;
            categorySelectInTaskDetailsView = null;
        }

        /// <summary>
        /// Clears the select tree and then either marks the task's category or checks
        /// Uncategorized. The task's category node is found by Id anywhere in the tree.
        /// </summary>
        void TaskDetailsOpened(TaskViewModel taskVM)
        {
            if (taskVM != null)
                openedTask = taskVM;

            if (openedTask != null && categorySelectViewModel != null)
            {
                categorySelectViewModel.Categories.Do(c => UnselectCategories(c));
                categorySelectViewModel.IsUncategorizedChecked = false;
                // A task with no category, or with one whose Id is Guid.Empty, is shown as
                // Uncategorized.
                if (openedTask.Category != null && openedTask.Category.Id != Guid.Empty)
                {
                    var categoryVM = FindCategoryVMInTree(categorySelectViewModel.Categories, openedTask.Category);

                    if (categoryVM != null)
                    {
                        categoryVM.IsSelected = true;
                        categorySelectViewModel.SelectedCategory = categoryVM;
                    }
                }
                else
                {
                    categorySelectViewModel.IsUncategorizedChecked = true;
                    categorySelectViewModel.SelectedCategory = null;
                }
            }
        }

        /// <summary>
        /// Called after the node's IsSelected was toggled. A node that is now selected assigns its
        /// category, and a node that is now deselected assigns null.
        /// </summary>
        void CategorySelectToAssign(CategoryViewModel selectedCategory)
        {
            // Reads the board that is selected in the workspace area at the moment of the click.
            Guid boardId = unity.Resolve<WorkspaceAreaController>().SelectedItem.BoardId;
            var taskReference = openedTask == null ? null : workspaceContext.MemoryContext.GetRepository<TaskReference>()
                                    .Find(t => t.Id == openedTask.TaskReferenceId).SingleOrDefault();

            // A task without a task reference is always assigned. A task with one is assigned only
            // when that reference is on the selected board; otherwise openedTask is forgotten.
            if (openedTask != null && (taskReference == null || taskReference.BoardId == boardId))
            {
                if (selectedCategory != null && selectedCategory.IsSelected)
                    new AssignTaskCategoryCI(workspaceContext, eventAggregator).Do(boardId, openedTask.Id, selectedCategory.Id, true);
                else
                    new AssignTaskCategoryCI(workspaceContext, eventAggregator).Do(boardId, openedTask.Id, null, true);
                eventAggregator.GetEvent<Common.Events.AnalyticsEvent>().Publish(new Common.Events.AnalyticsEventArgs { Title = "Categories", Url = "Board/Tasks/CategoryChanged" });
            }
            else
                openedTask = null;

            // Keeps one selected node in the select tree: selecting unmarks the previous node and
            // unchecks Uncategorized. Deselecting clears SelectedCategory only if it was this
            // node.
            if (categorySelectViewModel != null)
                if (selectedCategory.IsSelected)
                {
                    if (categorySelectViewModel.SelectedCategory != null && categorySelectViewModel.SelectedCategory != selectedCategory)
                        categorySelectViewModel.SelectedCategory.IsSelected = false;
                    categorySelectViewModel.SelectedCategory = selectedCategory;
                    categorySelectViewModel.IsUncategorizedChecked = false;
                }
                else
                {
                    if (categorySelectViewModel.SelectedCategory == selectedCategory)
                        categorySelectViewModel.SelectedCategory = null;
                }
        }

        /// <summary>
        /// Publishes the node's Id whether the click selected or deselected it, and always unchecks
        /// Uncategorized.
        /// </summary>
        void CategorySelectToFilter(CategoryViewModel selectedCategory)
        {
            eventAggregator.GetEvent<CategoryFilterSelectedEvent>().Publish(selectedCategory.Id);
            categoriesViewModel.IsUncategorizedChecked = false;
        }

        /// <summary>
        /// A category may be dropped onto another category or onto the root, and a task only onto a
        /// category. Every call expands the target category.
        /// </summary>
        bool DropCanExecute(object source, object target)
        {
            var sourceCategory = source as CategoryViewModel;
            var targetCategory = target as CategoryViewModel;

            // Reference inequality rules out dropping an item onto itself.
            bool canDrop = source != target;
            if (sourceCategory != null)
            {
                if (targetCategory != null)
                    canDrop = canDrop && targetCategory.Id != Guid.Empty;

                // A category cannot move under its own descendant: for A with child B and
                // grandchild C, dragging A onto C finds C below A, so canDrop is false.
                canDrop = canDrop && FindCategoryVMInTree(sourceCategory.ChildCategories, c => c == targetCategory) == null;

                if (canDrop)
                {
                    // After the local checks pass, subscribers make the final decision through
                    // e.Result; a null TargetCategoryId stands for the root.
                    var e = new CanDropCategoryEventArgs {SourceCategoryId = sourceCategory.Id, TargetCategoryId = targetCategory == null ? (Guid?)null : targetCategory.Id };
                    eventAggregator.GetEvent<CanDropCategoryEvent>().Publish(e);
                    canDrop = e.Result;
                }
            }
            else
            {
                // Anything that is neither a category nor a task is rejected, as is a task with no
                // target category.
                var task = source as TaskViewModel;
                if (task == null || targetCategory == null)
                    canDrop = false;
            }

            if (targetCategory != null)
                targetCategory.IsExpanded = true;

            return canDrop;
        }

        bool DropExecute(object source, object target)
        {
            var sourceCategory = source as CategoryViewModel;
            var targetCategory = target as CategoryViewModel;

            var taskViewModel = source as TaskViewModel;
            // The target's Id is passed as the new category unless it is Guid.Empty; in that case
            // null is passed, which removes the task's category.
            if (taskViewModel != null && targetCategory != null)
            {
                Guid? catId = null;
                if(targetCategory.Id != Guid.Empty)
                    catId = targetCategory.Id;

                Guid boardId = unity.Resolve<WorkspaceAreaController>().SelectedItem.BoardId;
                new AssignTaskCategoryCI(workspaceContext, eventAggregator).Do(boardId, taskViewModel.Id, catId, true);

                eventAggregator.GetEvent<Common.Events.AnalyticsEvent>().Publish(new Common.Events.AnalyticsEventArgs { Title = "Categories", Url = "Board/Tasks/AssignCategoryDrop" });
            }
            // A category dropped on another category becomes its child; dropped on the root (no
            // target category) it becomes a top level category.
            else if (sourceCategory != null)
                new MoveCategoryCI(workspaceContext, eventAggregator).Do(sourceCategory.Id, targetCategory == null ? (Guid?)null : targetCategory.Id);
            // This returns true for every drop, including ones that make no change.
            return true;
        }

        /// <summary>
        /// The answer comes from the handlers that set e.Result on CanCreateCategoryEvent; a null
        /// ParentCategoryId asks about a root category.
        /// </summary>
        bool CanCreateCategoryExecute(CategoryViewModel parentCategory)
        {
            var e = new CanCreateCategoryEventArgs { ParentCategoryId = parentCategory == null ? (Guid?)null : parentCategory.Id };
            eventAggregator.GetEvent<CanCreateCategoryEvent>().Publish(e);
            return e.Result;
        }

        void CreateCategoryExecute(CategoryViewModel parentCategory)
        {
            // A parent whose Id is Guid.Empty is treated as no parent, so the category is created
            // at the root.
            if (parentCategory != null && parentCategory.Id == Guid.Empty)
                parentCategory = null;

            var dialogController = unity.Resolve<DialogController>();
            // The dialog callback does the work. A valid name creates the category, and a null or
            // empty name shows an error message box instead.
            dialogController.ShowCategoryNameDialog(DEFAULT_NEW_CATEGORY_NAME, name => {
                if (IsCategoryNameValid(name))
                {
                    Guid? parentCatId = null;
                    if (parentCategory != null)
                        parentCatId = parentCategory.Id;
                    isLocalCommandExecuted = true;
                    // The color comes from UniqueColorProvider and is keyed on the current
                    // category count, read before the new category is added.
                    new CreateCategoryCI(workspaceContext, eventAggregator)
                        .Do(workspaceContext.Workspace.Id, name, null, parentCatId, UniqueColorProvider.GetUniqueColor(workspaceContext.Workspace.GetCategoryCount()));

                    eventAggregator.GetEvent<Common.Events.AnalyticsEvent>().Publish(new Common.Events.AnalyticsEventArgs { Title = "Categories", Url = "Configure/Categories/AddCategory" });
                    
                }
                else
                {
                    MessageBox.Show(ResourceManager.Current.GetString("message_invalid_cat"), ResourceManager.Current.GetString("message_error_cat"), MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }, null);
        }

        /// <summary>
        /// Returns false without asking subscribers when there is no node or the main tree has no
        /// root categories.
        /// </summary>
        bool CanDeleteCategoryExecute(CategoryViewModel categoryToDelete)
        {
            if(categoryToDelete == null)
                return false;
            
            if(categoriesViewModel.Categories.Count == 0)
                return false;
            
            var e = new CanDeleteCategoryEventArgs { CategoryId = categoryToDelete.Id };
            eventAggregator.GetEvent<CanDeleteCategoryEvent>().Publish(e);
            return e.Result;
        }

        /// <summary>
        /// Asks for confirmation first, using a different message when the category has child
        /// categories. Then the delete is run and the config view selection is cleared.
        /// </summary>
        void DeleteCategoryExecute(CategoryViewModel categoryToDelete)
        {
            string messageChild = string.Format(ResourceManager.Current.GetString("message_confirm_delete_child"), categoryToDelete.Name);
            string message = string.Format(ResourceManager.Current.GetString("message_confirm_delete"), categoryToDelete.Name);

            if (categoryToDelete != null && categoryToDelete.Id != Guid.Empty && MessageBox.Show(categoryToDelete.ChildCategories.Count > 0 ? messageChild : message, ResourceManager.Current.GetString("confirm"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                new DeleteCategoryCI(workspaceContext, eventAggregator)
                    .Do(categoryToDelete.Id, false);

                lastSelectedCategoryInConfigView = null;
                eventAggregator.GetEvent<Common.Events.AnalyticsEvent>().Publish(new Common.Events.AnalyticsEventArgs { Title = "Categories", Url = "Configure/Categories/DeleteCategory" });
            }
        }

        /// <summary>
        /// Nodes with an Id of Guid.Empty and empty trees are refused here; the other cases are
        /// decided by the CanRenameCategoryEvent handlers.
        /// </summary>
        bool CanRenameCategoryExecute(CategoryViewModel categoryVM)
        {
            bool res = categoryVM != null && categoryVM.Id != Guid.Empty;

            if (categoriesViewModel.Categories.Count == 0)
                return false;

            if (res)
            {
                var e = new CanRenameCategoryEventArgs { CategoryId = categoryVM.Id };
                eventAggregator.GetEvent<CanRenameCategoryEvent>().Publish(e);
                res = e.Result;
            }

            return res;
        }

        /// <summary>
        /// Renames only for a node with a real Id and a non-empty name. Edit mode is left in every
        /// case, so an empty name ends editing without renaming.
        /// </summary>
        void RenameCategoryAcceptExecute(CategoryViewModel categoryToRename, string newName)
        {
            if (categoryToRename != null && categoryToRename.Id != Guid.Empty && IsCategoryNameValid(newName))
            {
                new RenameCategoryCI(workspaceContext, eventAggregator).Do(categoryToRename.Id, newName);
                eventAggregator.GetEvent<Common.Events.AnalyticsEvent>().Publish(new Common.Events.AnalyticsEventArgs { Title = "Categories", Url = "Configure/Categories/RenameCategory" });

            }
            categoryToRename.IsInEditMode = false;
        }

        /// <summary>
        /// Sends an update only when a new color was picked and it differs from the stored one.
        /// Name and SyncId are passed through unchanged.
        /// </summary>
        void ChangeCategoryColor(CategoryViewModel categoryVM)
        {
            Category category = workspaceContext.MemoryContext.GetRepository<Category>().Exact(categoryVM.Id);
            if (categoryVM.NewColor != null && categoryVM.NewColor != category.Color)
            {
                new UpdateCategoryCI(workspaceContext, eventAggregator).Do(categoryVM.Id, categoryVM.Name, category.SyncId, categoryVM.NewColor);  
                eventAggregator.GetEvent<Common.Events.AnalyticsEvent>().Publish(new Common.Events.AnalyticsEventArgs { Title = "Categories", Url = "Configure/Categories/ChangeCategoryColor" });
            }
        }

        /// <summary>
        /// SelectedCategory is also unmarked on its own, besides the walk over the main tree.
        /// </summary>
        void UnselectAllCategories()
        {
            categoriesViewModel.Categories.Do(c => UnselectCategories(c));
            if (categoriesViewModel.SelectedCategory != null)
                categoriesViewModel.SelectedCategory.IsSelected = false;
            categoriesViewModel.SelectedCategory = null;
        }

        void UnselectCategories(CategoryViewModel category)
        {
            category.IsSelected = false;
            category.ChildCategories.Do(c => UnselectCategories(c));
        }

        /// <summary>
        /// Finds the moved node anywhere in each tree and adds it to the root level unless it is
        /// already there.
        /// </summary>
        void CategoryMovedToTop(Guid topCategoryId)
        {
            var cat = FindCategoryVMInTree(categoriesViewModel.Categories, c => c.Id == topCategoryId);
            if (cat != null && !categoriesViewModel.Categories.Contains(cat))
                    categoriesViewModel.Categories.Add(cat);

            if (categorySelectViewModel != null)
            {
                var catSelect = FindCategoryVMInTree(categorySelectViewModel.Categories, c => c.Id == topCategoryId);

                if (catSelect != null && !categorySelectViewModel.Categories.Contains(catSelect))
                    categorySelectViewModel.Categories.Add(catSelect);
            }
        }

        /// <summary>
        /// Searches only the root level, so a node already nested deeper is left where it is.
        /// </summary>
        void CategoryMovedToChild(Guid categoryId)
        {

            var allCatsVM = categoriesViewModel.Categories.Where(c => c.Id == categoryId).FirstOrDefault();
            if (allCatsVM != null)
                    categoriesViewModel.Categories.Remove(allCatsVM);

            if(categorySelectViewModel != null)
            {
                var selectCatVM = categorySelectViewModel.Categories.Where(c=> c.Id == categoryId).FirstOrDefault();
                if(selectCatVM != null)
                    categorySelectViewModel.Categories.Remove(selectCatVM);
            }
        }

        /// <summary>
        /// Only null and empty fail; a name of spaces is accepted.
        /// </summary>
        bool IsCategoryNameValid(string newName)
        {
            return !string.IsNullOrEmpty(newName);
        }

        /// <summary>
        /// Depth-first, pre-order search by Id that returns the first match.
        /// </summary>
        CategoryViewModel FindCategoryVMInTree(IList<CategoryViewModel> categoryVMs, Category category)
        {
            // A null category searches for the node whose Id is Guid.Empty.
            Guid catId = Guid.Empty;

            if (category != null)
                catId = category.Id;

            CategoryViewModel destCategory = null;

            foreach (var c in categoryVMs)
            {
                if (c.Id == catId)
                    destCategory = c;

                if (destCategory != null)
                    return destCategory;

                destCategory = FindCategoryVMInTree(c.ChildCategories, category);

                if (destCategory != null)
                    return destCategory;
            }

            return destCategory;
        }

        /// <summary>
        /// Checks a whole level before descending: with roots A (child X2) and X, a predicate
        /// matching both X and X2 returns X. Children are then searched in order.
        /// </summary>
        CategoryViewModel FindCategoryVMInTree(IList<CategoryViewModel> categoryVMs, Func<CategoryViewModel, bool> predicate)
        {
            var result = categoryVMs.FirstOrDefault<CategoryViewModel>(predicate);

            if (result == null)
            {
                foreach (var c in categoryVMs)
                {
                    var resultVM = FindCategoryVMInTree(c.ChildCategories, predicate);

                    if (resultVM != null)
                        return resultVM;
                }
            }
            return result;
        }


        /// <summary>
        /// Applies the name filter to each root; every node is hidden first and shown again if it
        /// or a descendant matches.
        /// </summary>
        void ToggleCategoriesVisibilityByName(IList<CategoryViewModel> categoryVMs, string name)
        {
            categoryVMs.Do(c => ToggleCategoriesVisibilityByName(c, name));
        }

        /// <summary>
        /// The match is a case-insensitive substring check. A parent stays visible when a child
        /// matches, so for parent Xyz with child Abc the filter ab shows both nodes.
        /// </summary>
        void ToggleCategoriesVisibilityByName(CategoryViewModel category, string name)
        {
            category.IsVisibile = false;

            if (!string.IsNullOrEmpty(category.Name) && category.Name.ToLower().Contains(name.ToLower()))
            {
                category.IsVisibile = true;
            }

            foreach (var c in category.ChildCategories)
            {
                ToggleCategoriesVisibilityByName(c, name);
                if (c.IsVisibile)
                    category.IsVisibile = true;
            }
        }
 
        /// <summary>
        /// Sets the same visibility on every node, children before their parent.
        /// </summary>
        void ToggleCategoriesVisibility(IList<CategoryViewModel> categoryVMs, bool isVisible)
        {
            foreach (var cat in categoryVMs)
            {
                ToggleCategoriesVisibility(cat.ChildCategories, isVisible);
                cat.IsVisibile = isVisible;
            }
        }
    }
}
