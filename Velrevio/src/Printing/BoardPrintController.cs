/*
 * Turns the open board into a printable board definition and shows the resulting print view in the
 * ribbon print region. Initialize must be called first. It subscribes to events that remember the
 * opened board, forget it when the workspace closes, and open or close the print view when the
 * print tab toggles. Building has two steps. A background task flattens sections, lanes, columns,
 * visible rows and task cards into a BoardDefinition. A continuation on the UI scheduler then
 * serializes the header template, creates the print view model and hides the loader shown at the
 * start.
 */
using Velrevio.Common;
using Velrevio.Common.Events;
using Velrevio.Common.Localization;
using Velrevio.VelrevioPrinting;
using Velrevio.Model;
using Velrevio.Model.Events;
using Velrevio.Ribbon.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using SUT.PrintEngine.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;

namespace Velrevio.Printing
{
    public class BoardPrintController
    {
        private readonly IRegionService regionService;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IUnityContainer unity;

        /// <summary>
        /// Set by OpenBoardEvent and cleared by WorkspaceClosedEvent; while it is null, opening the
        /// print tab does nothing.
        /// </summary>
        private Velrevio.Model.Board BoardToPrint;
        /// <summary>
        /// The last view placed in the print region, kept so that closing the tab or the cancel
        /// command can deactivate it.
        /// </summary>
        private IView printView;

        public void ShowPrintBoard(Board board) =>  BuildBoardDefinition(board);

        public BoardPrintController(IRegionService regionService, IRegionManager regionManager, IEventAggregator eventAggregator, IUnityContainer unity)
        {
            this.regionService = regionService;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.unity = unity;
        }

        public void Initialize()
        {
            eventAggregator.GetEvent<PrintOpenEvent>().Subscribe(o => OnPrintTabOpen(o));
            eventAggregator.GetEvent<OpenBoardEvent>().Subscribe(o => BoardToPrint = o.Board);
            eventAggregator.GetEvent<WorkspaceClosedEvent>().Subscribe(o => BoardToPrint = null);
        }

        private void OnPrintTabOpen(bool isOpened)
        {
            // Returns before either branch, so without a board neither opening nor closing the tab
            // touches the region.
            if (BoardToPrint == null)
                return;

            if (isOpened)
            {
                var buildTask = BuildBoardDefinition(BoardToPrint);
                // The continuation runs on the UI scheduler because the view is a WPF element, and
                // WPF elements and regions belong to the UI thread.
                buildTask.ContinueWith(view =>
                {
                    printView = view.Result;
                    // The print view's DataContext is the BoardPrintControlViewModel created by
                    // BoardPrintFactory, so its cancel command can be wired here to remove this
                    // same view.
                    var viewModel = (printView as FrameworkElement).DataContext as BoardPrintControlViewModel;
                    viewModel.CancelPrintCommand = new DelegateCommand(() => regionService.DeactivateView(printView, "RibbonPrintRegion"));
                    regionService.ActivateView(printView as FrameworkElement, "RibbonPrintRegion");
                }, SynchronizationContext.UIScheduler);
            }
            else
            {
                if(printView != null)
                    regionService.DeactivateView(printView, "RibbonPrintRegion");
            }
        }
        
        private Task<IView> BuildBoardDefinition(Board velrevioBoard)
        {
            // The loader stays visible until the UI continuation below publishes HideLoaderEvent.
            eventAggregator.GetEvent<ShowLoaderEvent>().Publish(string.Empty);
            var board = new BoardDefinition();
            var task = Task<IView>.Factory.StartNew(()=> 
            {
                // Runs off the UI thread and only reads the model; the result is collected in
                // board, and the task returns null, which the continuation does not read.
                board.BoardSections = new List<PrintBoardSection>();
                board.Items = new List<BoardItemDefinition>();
                // With zero spacing, CalculateColumnWidths gives every column the same width of
                // 100.
                board.SpacingBetweenLanes = 0;

                //define columns
                var columns = velrevioBoard.OrderedSections.SelectMany(s => s.OrderedLanes).SelectMany(l => l.OrderedColumns);

                //rows
                var rows = velrevioBoard.OrderedRows.Where(r => !r.IsHidden).ToList();
                // Hidden rows are dropped here and again when items are picked, so RowNames and
                // each item's RowIndex count only visible rows.
                board.RowNames = rows.Select(r => r.Name).ToList();

                // Each board column becomes one PrintBoardLane in its section, so the flattened
                // lanes line up one-to-one with the flattened columns used for item indices.
                foreach (var section in velrevioBoard.OrderedSections)
                {
                    var lanes = new List<PrintBoardLane>();
                    foreach (var lane in section.OrderedLanes)
                    {
                        var cols = lane.OrderedColumns.ToList();
                        for (var colIndex = 0; colIndex < cols.Count; colIndex++)
                        {
                            var name = string.Empty;
                            // A lane spanning several columns is printed as one lane per column;
                            // only the first carries the lane name, and the paginator draws no
                            // heading for the empty ones.
                            if (colIndex == 0)
                                name = lane.Name; //to avoid repeatition

                            lanes.Add(new PrintBoardLane { Name = name, Color = lane.Color });

                            //items
                            var items = velrevioBoard.TaskReferences.Where(t => t.ColumnId == cols[colIndex].Id)
                                .Where(t => !t.SectionRow.Row.IsHidden)
                                .OrderBy(t => t.Order);

                            foreach (var item in items)
                            {
                                var itemDef = new BoardItemDefinition();
                                // Position in the flat list of all columns across sections, in the
                                // same order the lanes are added. With three columns in the first
                                // section, an item in the second section's first column gets 3;
                                // IndexOf yields -1 if the column is not found.
                                itemDef.ColumnIndex = columns.ToList().IndexOf(item.Column);
                                itemDef.RowIndex = rows.IndexOf(item.SectionRow.Row);
                                itemDef.Content = item.Task;
                                // Every card gets the same fixed height of 60.
                                itemDef.Height = 60;

                                board.Items.Add(itemDef);
                            }
                        }
                    }

                    var sectionDef = new PrintBoardSection { Name = section.Name, Columns = lanes };
                    board.BoardSections.Add(sectionDef);
                }


                // When the workspace and the board share a name it appears once, so the title is
                // "Sales" plus the localized word rather than "Sales Sales".
                if (velrevioBoard.Workspace.Name == velrevioBoard.Name)
                    board.BoardName = $"{ velrevioBoard.Workspace.Name } " + ResourceManager.Current.GetString("board_nocaps");
                else
                    board.BoardName = $"{velrevioBoard.Workspace.Name} {velrevioBoard.Name} " + ResourceManager.Current.GetString("board_nocaps");


                return null;
            }).ContinueWith(result => 
            {
                // Created on the UI thread because it is a WPF element; XamlWriter turns it into a
                // XAML string that the view model and the paginator later parse.
                var headerDefinition = new BoardModule.Printing.Views.HeaderTemplate();
                board.HeaderTemplate = XamlWriter.Save(headerDefinition);
                var viewModel = BoardPrintFactory.CreateBoardPrint(board, board.HeaderTemplate);
                eventAggregator.GetEvent<HideLoaderEvent>().Publish(null);
                return viewModel.View;

            }, SynchronizationContext.UIScheduler);

            return task;
        }
    }
}
