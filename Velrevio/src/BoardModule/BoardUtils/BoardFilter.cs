/*
 * Filters the task view models of one board by member, category, the "only my tasks" setting and
 * search text, by setting their IsVisible flags. UserFilterSelected and CategoriesFilterSelected
 * toggle an id in their own selection, clear the other selection, and rerun
 * FilterTasksByUserAndCategory across every section row. That pass expands the selected categories
 * into _categoriesToFilterOut before checking tasks and clears it afterwards, so
 * FilterTaskByCategory only sees a filled list inside such a pass or inside TryFilterTaskVm.
 * Search filtering runs separately, only for this board's id, and publishes the ids of matching
 * tasks through TasksFilteredEvent.
 */
using Velrevio.BoardModule.ViewModels;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Data;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.BoardModule.BoardUtils
{
    public class BoardFilter
    {
        private IVelrevioWorkspaceContext _context;
        private BoardViewModel _viewModel;
        private Board _board;

        private ViewModelService _vmService;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Selected categories plus all their descendant categories; filled only for the length of
        /// one filtering pass and empty between passes.
        /// </summary>
        private List<Guid> _categoriesToFilterOut = new List<Guid>();


        /// <summary>
        /// Member and category selections are toggled per click, and each selection call clears the
        /// other, so at most one of these two lists is non-empty after either call.
        /// </summary>
        private List<Guid> _selectedMemberIds = new List<Guid>();
        private List<Guid> _selectedCategoryIds = new List<Guid>();

        /// <summary>
        /// Set when Guid.Empty is chosen, meaning "tasks without a category"; the category list is
        /// cleared in that case, so this flag alone drives the filter.
        /// </summary>
        private bool _uncategorized = false;
        private bool _unassigned = false;
        
         public BoardFilter(IVelrevioWorkspaceContext context, IEventAggregator eventAggregator, Board board, BoardViewModel viewModel, ViewModelService vmService)
        {
            _context = context;
            _viewModel = viewModel;
            _vmService = vmService;
            _eventAggregator = eventAggregator;
            _board = board;
        }


         public void FilterTasksByUserAndCategory()
        {
            if (_viewModel == null)
                return;

            if (_selectedCategoryIds.Any())
            {
                // Each selected category is expanded recursively, so selecting a parent category
                // also shows tasks in its sub-categories.
                var selectedCategories = _context.MemoryContext.GetRepository<Category>().Find(c => _selectedCategoryIds.Contains(c.Id));
                selectedCategories.Do(c => AddCategoryIdToList(c));
            }

            var sectionRows = _viewModel.Rows.SelectMany(r => r.Sections).ToList();

            for (int i = 0; i < sectionRows.Count; i++)
            {
                for (int j = 0; j < sectionRows[i].SectionRows.Count; j++)
                {
                    var sectionRow = sectionRows[i].SectionRows[j];
                    var taskVms = _vmService.CollecTaskVMsForSectionRow(sectionRow);

                    // When a category filter is active the user filter is skipped, and the
                    // reverse; with no filter both run, and both set IsVisible to the "only my
                    // tasks" result.
                    taskVms.Do(tvm =>
                    {
                        if (UserSettings.ShowFilteredOutTasks) 
                            tvm.IsCollapsable = false;
                        else 
                            tvm.IsCollapsable = true;

                        if (!_selectedCategoryIds.Any() && !_uncategorized)
                            FilterTaskByUser(tvm);

                        if (!_selectedMemberIds.Any() && !_unassigned)
                            FilterTaskByCategory(tvm);
                    });

                    // The visible count is read before this row is reassigned, so with two visible
                    // rows whose tasks are all hidden, the first sees 2 and is hidden, the second
                    // sees 1 and stays visible. Rows with no tasks are always kept visible.
                    if (!UserSettings.ShowFilteredOutTasks && sectionRows[i].SectionRows.Count(sr => sr.IsVisible) > 1
                        && taskVms.Any() && !taskVms.Any(tvm => tvm.IsVisible))
                        sectionRow.IsVisible = false;
                    else
                        sectionRow.IsVisible = true;

                }
            }

            // Emptied so that a later FilterTaskByCategory outside a pass does not use a stale
            // expansion.
            _categoriesToFilterOut.Clear();

        }

        /// <summary>
        /// Expects _categoriesToFilterOut to hold the expansion of the current selection; with a
        /// category selected and an empty list, every task is hidden.
        /// </summary>
        public void FilterTaskByCategory(TaskViewModel taskViewModel)
        {
            bool showTask = true;
            if (UserSettings.ShowOnlyMyTasks)
                showTask = taskViewModel.AssignedTo != null && taskViewModel.AssignedTo.UserId.Equals(_context.ClientContext.CurrentUser.Id);

            if (!_selectedCategoryIds.Any() && !_uncategorized)
            {
                taskViewModel.IsVisible = showTask;
            }
            else
                if (_uncategorized)
                    taskViewModel.IsVisible = taskViewModel.Category == null && showTask;
                else
                    taskViewModel.IsVisible = (taskViewModel.Category != null && (_categoriesToFilterOut.Contains(taskViewModel.Category.Id))) && showTask;

        }
        /// <summary>
        /// Recurses depth-first through ChildCategories; the Contains check keeps an id from being
        /// added twice when both a parent and its child are selected.
        /// </summary>
        public void AddCategoryIdToList(Category category)
        {
            if (!_categoriesToFilterOut.Contains(category.Id))
                _categoriesToFilterOut.Add(category.Id);

            category.ChildCategories.Do(cc =>
            {
                AddCategoryIdToList(cc);
            });
        }

        public void FilterTaskByUser(TaskViewModel taskViewModel)
        {
            bool showTask = true;
            if (UserSettings.ShowOnlyMyTasks)
                showTask = taskViewModel.AssignedTo != null && taskViewModel.AssignedTo.UserId.Equals(_context.ClientContext.CurrentUser.Id);

            if (!_selectedMemberIds.Any() && !_unassigned)
            {
                taskViewModel.IsVisible = showTask;
            }
            else
                if (_unassigned)
                    taskViewModel.IsVisible = taskViewModel.AssignedTo == null && showTask;
                else
                {
                    taskViewModel.IsVisible = (taskViewModel.AssignedTo != null && _selectedMemberIds.Contains(taskViewModel.AssignedTo.UserId)) && showTask;
                }

            // A visible subtask forces its parent task visible, so a matching child is not left
            // under a hidden parent; the parent is never hidden from here.
            if (taskViewModel.ParentTask != null)
            {
                var parentTaskVM = _vmService.FindTaskVM(taskViewModel.ParentTask.Id);
                if (parentTaskVM != null && taskViewModel.IsVisible)
                    parentTaskVM.IsVisible = true;
            }
        }

        public void FilterTasksBySearchText(SearchTextFilterEventArgs args)
        {
            if (!args.ActiveBoardId.Equals(_board.Id)) return;

            // Both the search text and each field are lower-cased, which makes the substring match
            // case-insensitive.
            string filterText = args.SearchString.ToLower();

            if (_viewModel == null)
                return;


            List<Guid> tasksToFilter = new List<Guid>();

            var sectionRows = _viewModel.Rows.SelectMany(r => r.Sections).SelectMany(s => s.SectionRows).ToList();

            for (int i = 0; i < sectionRows.Count(); i++)
            {
                var sectionRow = sectionRows[i];
                var taskVms = _vmService.CollecTaskVMsForSectionRow(sectionRow);
                taskVms.Do(tvm =>
                {
                    bool showTask = true;
                    if (UserSettings.ShowOnlyMyTasks)
                        showTask = tvm.AssignedTo != null && tvm.AssignedTo.UserId.Equals(_context.ClientContext.CurrentUser.Id);

                    // An empty search restores each task to the "only my tasks" result and ends up
                    // publishing an empty id list.
                    if (string.IsNullOrEmpty(filterText))
                        tvm.IsVisible = showTask;
                    else
                    {
                        // The assignee is matched against first and last name joined with no
                        // space, so a search containing the full name with a space between its
                        // parts does not match here.
                        bool isFiltered = ((!string.IsNullOrEmpty(tvm.Name) && tvm.Name.ToLower().Contains(filterText))
                                || (!string.IsNullOrEmpty(tvm.TfsId) && tvm.TfsId.ToLower().Contains(filterText))
                                || (!string.IsNullOrEmpty(tvm.Alert) && tvm.Alert.ToLower().Contains(filterText))
                                || (!string.IsNullOrEmpty(tvm.Description) && tvm.Description.ToLower().Contains(filterText))
                                || (tvm.Category != null && tvm.Category.Name.ToLower().Contains(filterText))
                                || (tvm.AssignedTo != null && (tvm.AssignedTo.User.Firstname + tvm.AssignedTo.User.Lastname).ToLower().Contains(filterText))) 
                                && showTask;

                        tvm.IsVisible = isFiltered;
                        if (isFiltered)
                            tasksToFilter.Add(tvm.Id);
                    }
                });
            }

            // Only tasks matched by non-empty text are in this list, and it is published even when
            // empty.
            _eventAggregator.GetEvent<TasksFilteredEvent>().Publish(tasksToFilter);


        }

        /// <summary>
        /// A real id toggles membership: selecting A, then B, gives [A, B], and selecting A again
        /// leaves [B]. Null or Guid.Empty clears the list, and Guid.Empty also sets _unassigned.
        /// </summary>
        public void UserFilterSelected(Guid? id)
        {
            if (id.HasValue && id != Guid.Empty)
            {
                if (!_selectedMemberIds.Any(i => i.Equals(id.Value)))
                    _selectedMemberIds.Add(id.Value);
                else
                    _selectedMemberIds.Remove(id.Value);
            }
            else
                _selectedMemberIds.Clear();

            if (id.HasValue && id.Value == Guid.Empty)
                _unassigned = true;
            else
                _unassigned = false;

            // Choosing a member discards any category selection, so the two filters never combine.
            _selectedCategoryIds.Clear();
            _uncategorized = false;

            FilterTasksByUserAndCategory();
        }

        public void CategoriesFilterSelected(Guid? id)
        {
            if (id.HasValue && id != Guid.Empty)
            {
                if (!_selectedCategoryIds.Any(i => i.Equals(id.Value)))
                    _selectedCategoryIds.Add(id.Value);
                else
                    _selectedCategoryIds.Remove(id.Value);
            }
            else
                _selectedCategoryIds.Clear();

            if (id.HasValue && id.Value == Guid.Empty)
                _uncategorized = true;
            else
                _uncategorized = false;

            // Like UserFilterSelected, this clears the other filter's selection.
            _selectedMemberIds.Clear();
            _unassigned = false;
            FilterTasksByUserAndCategory();
        }

        /// <summary>
        /// Applies the current filters to a single task view model, building and clearing the
        /// category expansion around its single FilterTaskByCategory call the same way the full
        /// pass does.
        /// </summary>
        public void TryFilterTaskVm(TaskViewModel taskVM)
        {
            if (!_selectedCategoryIds.Any() && !_uncategorized)
                FilterTaskByUser(taskVM);

            if (!_selectedMemberIds.Any() && !_unassigned)
            {
                if (_selectedCategoryIds.Any())
                    _context.MemoryContext.GetRepository<Category>().Find(c => _selectedCategoryIds.Contains(c.Id)).Do(c => AddCategoryIdToList(c));
                FilterTaskByCategory(taskVM);
                _categoriesToFilterOut.Clear();
            }
        }
    }
}
