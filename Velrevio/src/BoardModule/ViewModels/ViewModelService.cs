/*
 * Looks things up in a board's view-model tree, walking BoardViewModel rows down through sections,
 * section rows and lanes to columns and the task view models they hold. Task lookups by id use the
 * shared TasksVmCache instead of the tree, so a task missing from the cache counts as not found
 * even if a column shows it. The board view model and cache passed to the constructor are kept in
 * fields, so each call sees their current contents. Searches with FirstOrDefault return null when
 * nothing matches, and those using SingleOrDefault also throw when more than one item matches.
 */
using Velrevio.BoardModule.BoardUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrevio.BoardModule.ViewModels
{
    public class ViewModelService
    {
        private BoardViewModel _boardVM;

        private TasksVmCache _cache;

        public ViewModelService(BoardViewModel boardVM, TasksVmCache cahce)
        {
            _boardVM = boardVM;
            _cache = cahce;
        }

        public RowViewModel FindRow(Guid id)
        {
            return _boardVM.Rows.FirstOrDefault(r => r.Id.Equals(id));
        }
        public RowViewModel FindRow(SectionRowColumnViewModel colVM)
        {
            // The first row wins if any of its section rows has a lane whose Columns contain this
            // column view model.
            return _boardVM.Rows.FirstOrDefault(r => r.Sections.Where(s => s.SectionRows.Where(sr => sr.Lanes.Where(l => l.Columns.Contains(colVM)).Count() > 0).Any()).Any());
        }

        public TaskViewModel FindTaskVM(Guid id)
        {
            // Only the cache is consulted, and a missing id gives null.
            if (_cache.ContainsKey(id))
                return _cache[id];
            return null;
        }

            /// <summary>
           /// Finds the parent of the taskvm with id, or else one of its direct siblings.
           /// </summary>
           /// <param name="id"></param>
           /// <returns></returns>
        public TaskViewModel FindSiblingOrParent(Guid id)
        {
            if (!_cache.ContainsKey(id))
                return null;
            var taskVM = _cache[id];
            // A task with a parent always yields that parent, looked up in the cache, without
            // checking siblings. If the parent is not cached, the result is null.
            if (taskVM.ParentTask != null)
                return FindTaskVM(taskVM.ParentTask.Id);
            //find column that contains task.
            var column = FindTaskContainer(id);
            if (column != null)
            {
                if (column.Tasks.Count > 1)
                {
             
                        // The neighbor before the task is chosen, or the one after when the task
                        // is first. For tasks [A, B, C], A gives B, B gives A and C gives B.
                        var idx = column.Tasks.IndexOf(taskVM);
                        if (idx != 0)
                            idx--;
                        else
                            idx++;
                        return column.Tasks[idx];        
                }   
                else
                {
                    // The column holds only this task, so the search moves to the lane that owns
                    // the column. SingleOrDefault throws if more than one lane lists the column.
                    var lane = _boardVM.Rows.SelectMany(r => r.Sections)
                        .SelectMany(sr => sr.SectionRows)
                        .SelectMany(sr => sr.Lanes)
                        .Where(l => l.Columns.Contains(column)).SingleOrDefault();
                    if (lane != null)
                    {
                        // This takes the first other column in the lane that has tasks and returns
                        // its first task. With no such column, the method falls through to null.
                        column = lane.Columns.Where(c => !c.Tasks.Contains(taskVM) && c.Tasks.Count > 0)
                            .FirstOrDefault();
                        if (column != null)
                            return column.Tasks.First();
                    }
                }
            }


            return null;
        }


        /// <summary>
        /// Only each column's own Tasks list is checked, and the first column listing the id is
        /// returned.
        /// </summary>
        public SectionRowColumnViewModel FindTaskContainer(Guid taskId)
        {
            return _boardVM.Rows.SelectMany(r => r.Sections)
                .SelectMany(sr => sr.SectionRows)
                .SelectMany(sr => sr.Lanes)
                .SelectMany(l => l.Columns)
                .Where(c => c.Tasks.Any(t => t.Id.Equals(taskId))).FirstOrDefault();
        }

       /// <summary>
       /// Finds the task container view model (SectionRowColumnViewModel)
       /// </summary>
       /// <param name="sectionRowId"></param>
       /// <param name="columnId"></param>
       /// <returns></returns>
        public SectionRowColumnViewModel FindTaskContainer(Guid sectionRowId, Guid columnId)               
        {
            // This matches on the pair of SectionRowId and ColumnId rather than on the column view
            // model's own Id.
            return _boardVM.Rows.SelectMany(r => r.Sections)
                .SelectMany(sr => sr.SectionRows)
                .SelectMany(sr => sr.Lanes)
                .SelectMany(l => l.Columns)
                .Where(c => c.SectionRowId.Equals(sectionRowId) && c.ColumnId.Equals(columnId)).FirstOrDefault();
        }


        public LaneViewModel FindLane(Guid columnId)
        {
            // This searches _boardVM.Sections directly rather than walking Rows, and matches on
            // each column's Id.
            return _boardVM.Sections.SelectMany(s => s.Lanes).SingleOrDefault(l => l.Columns.Select(c => c.Id).Contains(columnId));
        }

        public SectionViewModel FindSection(Guid laneId)
        {
            return _boardVM.Sections.SingleOrDefault(s => s.Lanes.Select(l => l.Id).Contains(laneId));
        }

        /// <summary>
        /// Gets all the tasks viewmodels that can be seen in the row
        /// </summary>
        /// <param name="sectionRow"></param>
        /// <returns></returns>
       public List<TaskViewModel> CollecTaskVMsForSectionRow(SectionRowViewModel sectionRow)
        {
            var vms = new List<TaskViewModel>();          
            // These are the tasks held directly by every column of the section row's lanes, and
            // CollectTaskVMs then adds their descendants.
            var tasks = sectionRow.Lanes.SelectMany(l => l.Columns).SelectMany(s => s.Tasks);
            tasks.Do(t => CollectTaskVMs(t, vms));
            return vms;  
                     
        }

        public List<TaskViewModel> CollectTaskVMs(TaskViewModel parent , List<TaskViewModel> viewModels)
        {
            // The Contains check keeps the list free of duplicates, but the recursion into child
            // tasks still runs for a parent already in the list. The returned list is the same
            // instance that was passed in.
            if (!viewModels.Contains(parent))
                viewModels.Add(parent);
            parent.ChildTasks.Do(c => CollectTaskVMs(c, viewModels));
            return viewModels;
        }

    }

}
