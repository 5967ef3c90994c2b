/*
 * Backs a task search box: each change of SearchText reruns the search over the current
 * workspace's tasks and fills SearchResults with at most 25 entries. SetWorspaceContext must
 * supply a context and event bus before a search of three or more characters, and setting
 * IsEnabled to false clears them again. Each result carries a command that clears the search and
 * publishes OpenTaskEvent with the task's numeric id.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velrevio.Model;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using Velrevio.Common.Events;

namespace Velrevio.Search
{

    /// <summary>
    /// One row in the results list; TaskId holds the task's ItemId as text, which is parsed back to
    /// an int when the task is opened.
    /// </summary>
    public class SearchResultVM
    {
        public string TaskTitle { get; set; }
        public string TaskId { get; set; }
        public ICommand OpenTaskCommand { get; set; }
    }

    public class SearchViewModel : Common.ViewModel
    {
        private IEventAggregator _eventBus;
        private IVelrevioWorkspaceContext _context;
        private bool _IsEnabled = false;
        private string _SearchText = string.Empty;
        public ObservableCollection<SearchResultVM> SearchResults { get; private set; } = 
            new ObservableCollection<SearchResultVM>();

        public SearchViewModel()
        {
            ClearSearchCommand = new DelegateCommand<object>(x => ExecuteClearSearch());
        }


        public void SetWorspaceContext(IVelrevioWorkspaceContext workspaceContext, IEventAggregator eventBus)
        {
            _context = workspaceContext;
            _eventBus = eventBus;
        }

        /// <summary>
        /// Turning it off drops the context and event bus; turning it on restores neither, so
        /// SetWorspaceContext must be called again.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                if( _IsEnabled != value)
                {
                    _IsEnabled = value;
                    OnPropertyChanged("IsEnabled");
                    if( !_IsEnabled)
                    {
                        SetWorspaceContext(null, null);
                    }
                }
            }
        }

        public string SearchText
        {
            get
            {
                return _SearchText;
            }
            set
            {
                // HasSearch is raised too because it is derived from the text, and the search runs
                // on every distinct value.
                if (_SearchText != value)
                {
                    _SearchText = value;
                    OnPropertyChanged("SearchText");
                    OnPropertyChanged("HasSearch");
                    Search(value);
                }
            }
        }

        public bool HasSearch
        {
            get
            {
                return !string.IsNullOrEmpty(_SearchText);
            }
        }

        public bool HasSearchResults
        {
            get
            {
                return SearchResults.Any();
            }
        }

        public ICommand ClearSearchCommand { get; private set; }

        /// <summary>
        /// Always clears first and raises HasSearchResults at the end, so empty or short text
        /// leaves an empty list.
        /// </summary>
        private void Search(string searchText)
        {
            SearchResults.Clear();
            if (!string.IsNullOrEmpty(searchText))
            {
                // Needs at least three characters before trimming, so "ab " passes the length
                // check and is then searched as "ab".
                if (searchText.Length > 2)
                {
                    searchText = searchText.ToLower().Trim();
                    foreach (Velrevio.Model.Task task
                        in _context.Workspace.Tasks)
                    {
                        if (MatchesSearchCriteria(task, searchText))
                        {
                            SearchResults.Add(
                                new SearchResultVM
                                {
                                    TaskTitle = task.Name,
                                    TaskId = task.ItemId.ToString(),
                                    OpenTaskCommand = new DelegateCommand<string>(ExecuteShowTask)
                                });
                            if( SearchResults.Count >= 25)
                            {
                                //limit to 25 results to improve performance
                                //and to avoid showing many results that users will never see
                                break;
                            }
                        }
                    }
                }
            }
            OnPropertyChanged("HasSearchResults");
        }

        private bool MatchesSearchCriteria(Velrevio.Model.Task task, string searchText)
        {
            // && binds tighter than ||, so each null check guards only its own field. The id is
            // matched as digits, so ItemId 1234 matches "23". The assignee's first and last names
            // are joined without a space, so a query with a space between them does not match.
            return !string.IsNullOrEmpty(task.Name) && task.Name.ToLower().Contains(searchText) ||
                            task.ItemId.ToString().Contains(searchText) ||
                            !string.IsNullOrEmpty(task.Alert) && task.Alert.ToLower().Contains(searchText) ||
                            !string.IsNullOrEmpty(task.Description) && task.Description.ToLower().Contains(searchText) ||
                            task.Category != null && task.Category.Name.ToLower().Contains(searchText) ||
                            task.AssignedTo != null && (task.AssignedTo.User.Firstname + task.AssignedTo.User.Lastname).ToLower().Contains(searchText);
        }

        private void ExecuteClearSearch()
        {
            SearchText = string.Empty;
        }

        /// <summary>
        /// Clearing the text first empties the results; the id string came from ItemId.ToString, so
        /// Int32.Parse reads it back.
        /// </summary>
        private void ExecuteShowTask(string taskId)
        {
            SearchText = string.Empty;
            int taskIdInt = Int32.Parse(taskId);
            _eventBus.GetEvent<OpenTaskEvent>().Publish(taskIdInt);
        }

    }

}
