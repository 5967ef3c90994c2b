/*
 * Imports tasks onto a board from an MS Project XML file, an XML or CSV file, or selected Outlook
 * mail. Import stores the board and workspace context in fields and shows a dialog for choosing
 * the source, whose commands close it and start the matching path. Each path stores an IIOSource
 * in the shared source field and calls PerformImport. PerformImport runs the source on a
 * background task, places the returned tasks through PutTasksToBoard and AddTask, which marshal
 * board changes to the dispatcher, and then reports the result in a continuation. The Find helpers
 * pick a lane's first column, the least crowded column and a section row from board names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Utils;
using Velrevio.ImportExport.Dialogs;
using Velrevio.ImportExport.IOSources;
using Velrevio.Model;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Velrevio.Ribbon.Events;
using Velrevio.Common.Localization;
using Velrevio.Model.Attachments;

namespace Velrevio.ImportExport
{
	public partial class ImportWizzardController
    {
        private readonly IUnityContainer container;
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionService regionService;
        /// <summary>
        /// Set by each import path before PerformImport runs; both the background task and the
        /// continuation read it.
        /// </summary>
        private IIOSource source;
        private Board currentBoard;
        private IVelrevioWorkspaceContext workspaceContext;
        /// <summary>
        /// Reset to zero by each Import and passed as the argument to string.Format for the final
        /// message.
        /// </summary>
        private int counter = 0;
        
        public ImportWizzardController(IUnityContainer container, IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.container = container;
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
        }
        /// <summary>
        /// These fields must be set before any dialog command fires, because every import path and
        /// AddAttachments read them.
        /// </summary>
        public void Import(Board board, IVelrevioWorkspaceContext workspaceContext)
        {
            this.workspaceContext = workspaceContext;
            currentBoard = board;
            counter = 0;
            var vm = new ChooseImportSourceVM();
            // Each command first runs the dialog's CancelCommand and then starts the chosen import
            // path.
            vm.ProjectCommand = new DelegateCommand(() =>
            {
                vm.CancelCommand.Execute(null);
                this.ImportFromMSProject();
            });
            vm.FileCommand = new DelegateCommand(() =>
            {
                vm.CancelCommand.Execute(null);
                this.ImportFromFile();
            });
            vm.OutlookCommand =  new DelegateCommand(() =>
            {
                vm.CancelCommand.Execute(null);
                this.ImportFromMail();
            });
            new ChooseImportSourceDialogController(eventAggregator, regionService).ShowImportSourceDialog(vm);
        }

        /// <summary>
        /// A non-null object becomes a single mail item titled with its ToString text; with null, a
        /// new OutlookSource supplies the selected mail items.
        /// </summary>
        public IEnumerable<MailItemVM> GetSelectedMailItems(object o)
        {
            if(o != null)
            {
                return new List<MailItemVM>()
                {
                    new MailItemVM{Title = o.ToString()}
                };
            }
            return new OutlookSource(eventAggregator).GetSelectedMailItem();
        }

        public void AddAttachments(List<string> attachmentPaths, Guid taskId)
        {
            // A null list does nothing; each path is attached to taskId in the workspace context
            // captured by Import, with an empty completion callback.
            attachmentPaths?.Do(path => AttachmentsCommands.AddAttachment(workspaceContext, eventAggregator, taskId, path, f => { }));
        }

        private void ImportFromMSProject()
        {
            // The file imports need at least one board row; with none they warn and stop before
            // opening the file dialog.
            if (!currentBoard.Rows.Any())
            {
                MessageBox.Show(ResourceManager.Current.GetString("message_no_rows"),
                                ResourceManager.Current.GetString("Attention"));
                return;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Microsoft project xml file (*.xml|*.xml;)";
            var result = ofd.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true with a non-empty file
            // name continues.
            bool isFileSelected = result != null && (bool)result;
            if (!isFileSelected || string.IsNullOrEmpty(ofd.FileName)) return;
            source = new MSProjectXMLSource();
            PerformImport(ofd.FileName);
        }

        private void ImportFromFile()
        {
            if (!currentBoard.Rows.Any())
            {
                MessageBox.Show(ResourceManager.Current.GetString("message_no_rows"),
                                ResourceManager.Current.GetString("Attention"));
                return;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Supported file formats (*.xml,*.csv)|*.xml;*.csv";
            var result = ofd.ShowDialog();
            bool isFileSelected = result != null && (bool)result;
            if (!isFileSelected || string.IsNullOrEmpty(ofd.FileName)) return;
            // The text after the last dot picks the source; for example "Plan.v2.CSV" gives "CSV",
            // which InitializeSource lowers to csv.
            InitializeSource(ofd.FileName.Split('.').Last());
            PerformImport(ofd.FileName);
        }

        private void ImportFromMail()
        {
            source = new OutlookSource(eventAggregator);
            // The path is empty because this source reads the selected mail rather than a file.
            PerformImport(string.Empty);
        }

        private void PerformImport(string targetPath)
        {
            // Starts as the success text and is replaced only when the source reports failure.
            var result = ResourceManager.Current.GetString("ImportWizzardController.ImportSuccessful");
            IOActionResult actionResult = null;
            eventAggregator.GetEvent<ShowLoaderEvent>().Publish(ResourceManager.Current.GetString("ImportWizzardController.Importing"));
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                GlobalStaticVars.IS_IMPORT_IN_PROGRESS = true;
                // An exception thrown here faults the task and is handled in the continuation; an
                // exception the source reports goes into actionResult instead, and placement is
                // skipped.
                actionResult = source.ImportFrom(container, targetPath);
                if (actionResult.IsSuccessful)
                    PutTasksToBoard(currentBoard, actionResult.ResultTasks);
            }).ContinueWith((o) =>
            {
                // The loader is hidden first on every outcome, faulted or not.
                eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                // After a fault, actionResult may never have been assigned, so this branch clears
                // the flag and returns before reading it.
                if (o.IsFaulted)
                {
                    GlobalStaticVars.IS_IMPORT_IN_PROGRESS = false;
                    MessageBox.Show(Application.Current.MainWindow, ResourceManager.Current.GetString("ImportWizzardController.ImportError1") + o.Exception.GetBaseException().Message);
                    return;
                }
                if (!actionResult.IsSuccessful)
                {
                    result = ResourceManager.Current.GetString("ImportWizzardController.ImportError1") + actionResult.Exception.Message;
                    // When OverrideExceptionMessage is set, the source's message stands alone
                    // without the second error text.
                    if (!actionResult.OverrideExceptionMessage)
                        result += ResourceManager.Current.GetString("ImportWizzardController.ImportError2");
                }
                // A message appears unless the import succeeded and returned no tasks, a case
                // treated as a silent cancel.
                if (!actionResult.IsCanceled || !actionResult.IsSuccessful)
                    MessageBox.Show(Application.Current.MainWindow, string.Format(result, counter));
                GlobalStaticVars.IS_IMPORT_IN_PROGRESS = false;

                // The import is logged under the concrete source type, for example
                // "Import/CSVSource".
                eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
                {
                    Title = "Import",
                    Url = "Import/" + source.GetType().Name
                });
            }, SynchronizationContext.UIScheduler);
        }

        /// <summary>
        /// An extension other than xml or csv leaves source holding whatever it held before.
        /// </summary>
        private void InitializeSource(string extension)
        {
            extension = extension.ToLower();
            switch (extension)
            {
                case "xml":
                    source = new XMLSource();
                    break;
                case "csv":
                    source = new CSVSource();
                    break;
            }
        }

        /// <summary>
        /// Tasks whose title is not yet a task name on the board are always added. At the first
        /// duplicate title the user is asked once, and that answer decides whether this and every
        /// later duplicate is added.
        /// </summary>
        private void PutTasksToBoard(Board board, IEnumerable<SerializableTask> tasks)
        {
            bool fileExists = false;
            bool firstTask = true;
            // Titles are matched with List.Contains, so the comparison is exact and
            // case-sensitive.
            List<string> existingTasks = board.TaskReferences.Select(t => t.Task).Select(y => y.Name).ToList();
            foreach (var task in tasks)
            {
                bool tasksforfileexists = existingTasks.Contains(task.Title);
                if (tasksforfileexists == true)
                {
                    // firstTask turns false after either answer, so the question is asked at most
                    // once per import.
                    if (firstTask)
                    {
                        if (MessageBox.Show(ResourceManager.Current.GetString("ImportWizzardController.ImportExistingMsg"),
                                            ResourceManager.Current.GetString("ImportWizzardController.ImportExistingMsgHeader"), MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                            MessageBoxResult.Yes)
                        {
                            fileExists = true;
                            firstTask = false;
                        }
                        else
                        {
                            firstTask = false;
                        }
                    }
                    {
                        // fileExists becomes true only after a Yes, so after a No every duplicate
                        // is skipped.
                        if (fileExists)
                        {
                            AddTask(board, task);
                        }
                    }
                }
                else
                {
                    AddTask(board, task);
                }

            }
        }

        /// <summary>
        /// Runs on the background thread, so each board change is sent to the dispatcher. The
        /// parent is created first, and its children then receive both parts of the tuple that
        /// AddTaskFirstLevel returned.
        /// </summary>
        private void AddTask(Board board, SerializableTask task)
        {
            var newTask = Application.Current.Dispatcher.Invoke(() => AddTaskFirstLevel(board, task));
            System.Threading.Thread.Sleep(50);
            foreach (var childTask in task.ChildTasks)
            {
                // Copies the loop variable into a local before the lambda captures it.
                var subTask = childTask;// This is to avoid closures
                Application.Current.Dispatcher.Invoke(() => AddChildTask(board, newTask.Item1, subTask, newTask.Item2));
            }
        }

        /// <summary>
        /// For a subtask, the search runs in this order: a lane with this name in a section that
        /// allows subtasks, then the second lane of the first such section, then a lane with this
        /// name anywhere. Other tasks search all sections by name. The result is the first column
        /// of the lane found, or of the first lane of the first ordered section.
        /// </summary>
        private BoardColumn FindBestMatchingColumn(string laneName, Board board, bool isSubtask)
        {
            BoardColumn result = null;
            BoardLane matchingLane = null;

            if (isSubtask)
            {
                matchingLane = board.OrderedSections.Where(s => s.AllowSubtasks).SelectMany(s => s.OrderedLanes).Where(l => l.Name.Equals(laneName)).FirstOrDefault();
                //Find the first section that allows subtasks and false back on the second lane.
                if (matchingLane == null)
                {
                    var subtaskSection = board.OrderedSections.Where(s => s.AllowSubtasks).FirstOrDefault();
                    if (subtaskSection != null && subtaskSection.OrderedLanes.Count() > 1)
                    {
                        // Index 1 is the second lane, so a section with only one lane gives no
                        // fallback here.
                        matchingLane = subtaskSection.OrderedLanes[1];
                    }
                }
                //if no match for subtasks
                if (matchingLane == null)
                    matchingLane = board.OrderedSections.SelectMany(s => s.OrderedLanes).Where(l => l.Name.Equals(laneName)).FirstOrDefault();
            }
            else
            {
                matchingLane = board.Sections.SelectMany(s => s.OrderedLanes).Where(l => l.Name.Equals(laneName)).FirstOrDefault();
            }
            if (matchingLane == null)
            {
                // First throws if the board has no sections or the first section has no lanes.
                matchingLane = board.OrderedSections.First().OrderedLanes.First();
            }
            result = matchingLane.OrderedColumns.First();

            return result;
        }

        /// <summary>
        /// Counts task references in the given section row for each column and keeps the column
        /// with the smallest count. Because the test is &gt;=, a tie goes to the later column; for
        /// example, counts 2, 0, 0 select the third column.
        /// </summary>
        private BoardColumn FindLeastCrowdedColumn(IVelrevioWorkspaceContext context, Guid sectionRowId, IEnumerable<BoardColumn> columns, bool? requireQueue)
        {
            BoardColumn result = null;
            int minimumCount = int.MaxValue;
            // A null or false requireQueue keeps every column, while true keeps only the queue
            // columns.
            if (requireQueue != null && (bool)requireQueue)
                columns = columns.Where(c => c.IsQueue);
            foreach (var column in columns)
            {
                var count = context.MemoryContext.GetRepository<TaskReference>().Find(tr => tr.SectionRowId.Equals(sectionRowId) && tr.ColumnId.Equals(column.Id)).Count();
                if (minimumCount >= count)
                {
                    minimumCount = count;
                    result = column;
                }
            }
            if (result == null && columns.Count() > 0 && requireQueue != null && (bool)requireQueue)
                result = columns.Last();
            return result;
        }

        /// <summary>
        /// With UserSettings.AlwaysFirstRow set, the first visible ordered row is used. Otherwise a
        /// visible row with this name is used, falling back to the first visible row and then the
        /// first row. From that row it takes the section row for the column's section, or else the
        /// row's first section row.
        /// </summary>
        private BoardSectionRow FindBestMatchingSectionRow(string rowName, Board board, BoardColumn column)
        {
            BoardSectionRow result = null;
            BoardRow matchingRow = null;
            if (UserSettings.AlwaysFirstRow)
                matchingRow = board.OrderedRows.FirstOrDefault(r => !r.IsHidden);
            else
                matchingRow = board.Rows.Where(r => r.Name.Equals(rowName) && !r.IsHidden).FirstOrDefault();
            if (matchingRow == null)
                matchingRow = board.OrderedRows.FirstOrDefault(r => !r.IsHidden);
            if (matchingRow == null)
                matchingRow = board.OrderedRows.First();

            result = matchingRow.SectionRows
                                .Where(sr => sr.SectionId.Equals(column.Lane.SectionId))
                                .FirstOrDefault();
            if (result == null)
                result = matchingRow.SectionRows.First();
            return result;
        }
	}
}
