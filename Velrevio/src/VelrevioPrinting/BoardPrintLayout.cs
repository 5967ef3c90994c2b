/*
 * Lays board items out as printable WPF pages. CreatePrintLayout walks each board row and splits
 * it into visual rows, where visual row n holds the nth item of every column. It appends one cell
 * per column to that column's vertical panel inside a horizontal page panel, then measures the
 * page after each visual row. When the page reaches the print height, PageBreak closes it and
 * carries the last visual row onto a fresh page. Each board row also ends with a page break, so no
 * page mixes board rows. The helpers share the pageColumns, BoardDefinitions and PageAcrossWidth
 * fields, which CreatePrintLayout sets before any helper reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velrevio.BoardModule.Printing.Views;
using SUT.PrintEngine.Extensions;
using SUT.PrintEngine.Utils;

namespace Velrevio.VelrevioPrinting
{
    class BoardPrintLayout
    {
        /// <summary>
        /// One height per emitted page that holds items, capped at the print height; reset at the
        /// start of each CreatePrintLayout call.
        /// </summary>
        public List<double> RowHeights { get; set; }

        /// <summary>
        /// Fixed width of every item cell; a column's own width from ColumnWidths is applied only
        /// to the last column of a lane.
        /// </summary>
        public const double COLUMN_WIDTH = 100;

        private BoardDefinition BoardDefinitions { get; set; }
        /// <summary>
        /// Width that MeasureItemHeight lays elements out at.
        /// </summary>
        private double PageAcrossWidth;
        /// <summary>
        /// Column panels of the page being filled, each paired with its color string; PageBreak
        /// replaces the whole list, so the loop below must read the field anew on each visual row.
        /// </summary>
        private List<Tuple<Panel, string>> pageColumns;

        public Border CreatePrintLayout(double pageAcrossWidth, BoardDefinition boardDefinitions, Size printSize)
        {
            try
            {
                ApplicationExtention.DoEvents(Application.Current);

                var document = new Border
                {
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.White
                };

                BoardDefinitions = boardDefinitions;
                PageAcrossWidth = pageAcrossWidth;

                RowHeights = new List<double>();

                var documentPanel = new StackPanel
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Orientation = Orientation.Vertical
                };

                var pagePanel = BuildPagePanel();

                //List of the panels which the item get copied for this page.
                pageColumns = BuildPanelForEachCol();

                // Holds the last measured height of the page being filled.
                double printPageHeight = 0;
                //For a column the row height include all items for all columns in that row.
                for (int rowIndex = 0; rowIndex < boardDefinitions.RowNames.Count; rowIndex++)
                {
                    // Groups this row's items by column so the largest group sets the number of
                    // visual rows; e.g. 3 items in column 0 and 1 in column 2 give 3 visual rows,
                    // and shorter columns get placeholders.
                    var getMaxTasksPerCol = boardDefinitions.Items.Where(i => i.RowIndex == rowIndex).GroupBy(i => i.ColumnIndex, cols => cols);

                    int maxNoItemForAnyCol = 0;
                    if (getMaxTasksPerCol.Any())
                    {
                        maxNoItemForAnyCol = getMaxTasksPerCol.Max(m => m.Count());
                    }

                    for (int visualRowIndex = 0; visualRowIndex < maxNoItemForAnyCol; visualRowIndex++)
                    {
                      
                        // Materialized with ToList below because AddItemsToPageColumns indexes the
                        // cells by column position.
                        var itemsRow = BuildVisualRow(rowIndex, visualRowIndex, pageColumns);

                        AddItemsToPageColumns(itemsRow.ToList(), pageColumns);

                        AddItemsToPagePanel(pageColumns, pagePanel);

                        printPageHeight = MeasureItemHeight(pagePanel);
                        // Reaching the print height, not only exceeding it, moves the visual row
                        // just added onto the next page.
                        if (printPageHeight >= printSize.Height)
                        {
                            var oldPanel = PageBreak(pagePanel, documentPanel, moveLastRowToNextPage: true, rowIndex: rowIndex);
                            // pagePanel still refers to the page just closed, so this measures the
                            // finished page; the returned new panel is assigned only afterwards.
                            var height = MeasureItemHeight(pagePanel);
                            if (height > printSize.Height)
                                height = printSize.Height;
                            RowHeights.Add(height);
                            pagePanel = oldPanel;
                            printPageHeight = MeasureItemHeight(pagePanel);
                        }
                    } //visual rows for each row

                    //height of the row
                    printPageHeight = printPageHeight + 1;
                    //a row higher than a print page is capped at the page height.
                    if (printPageHeight > printSize.Height)
                        printPageHeight = printSize.Height;
                    // A row with no items leaves the height at 1, so no height is recorded, though
                    // PageBreak below still emits a page for it.
                    if(printPageHeight > 1)  RowHeights.Add(printPageHeight);
                    // Closing the page after every board row makes each new board row start on its
                    // own page.
                    pagePanel = PageBreak(pagePanel, documentPanel, moveLastRowToNextPage: false, rowIndex: rowIndex);
                    printPageHeight = 0;
                } //rows foreach

                document.Child = documentPanel;

                UiUtil.UpdateSize(document, pageAcrossWidth);
                return document;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Measures an element by detaching it, laying it out at PageAcrossWidth and reading
        /// ActualHeight, then putting it back.
        /// </summary>
        private double MeasureItemHeight(FrameworkElement itemElement)
        {
            var oldParent = itemElement.Parent;

            // Detaching first is needed because an element can have only one logical parent when
            // UpdateSize re-hosts it.
            if (oldParent is Decorator) (oldParent as Decorator).Child = null;
            if (oldParent is Panel) (oldParent as Panel).Children.Remove(itemElement);

            UiUtil.UpdateSize(itemElement, PageAcrossWidth);

            // The code relies on UpdateSize having placed the element inside a Viewbox and clears
            // that Viewbox so the element can return to its old parent.
            var height = itemElement.ActualHeight;
            (itemElement.Parent as Viewbox).Child = null;


            if (oldParent is Decorator) (oldParent as Decorator).Child = itemElement;
            // Re-adding to a Panel appends the element at the end rather than restoring its old
            // position.
            if (oldParent is Panel) (oldParent as Panel).Children.Add(itemElement);

            return height;
        }

        /// <summary>
        /// Lazily yields exactly one cell per column for the given visual row, or an empty
        /// placeholder cell when that column has fewer items.
        /// </summary>
        private IEnumerable<UIElement> BuildVisualRow(int rowIndex, int visualRowIndex, List<Tuple<Panel,string>> panelsForPageCols)
        {
            for (int colIndex = 0; colIndex < BoardDefinitions.Columns.Count(); colIndex++)
            {
                var itemsInRowAndColumn = BoardDefinitions.Items.Where(i => i.RowIndex == rowIndex && i.ColumnIndex == colIndex);

                var itemAtCell = itemsInRowAndColumn.ToList().ElementAtOrDefault(visualRowIndex);

                var itemElement = BuildItemCell(itemAtCell);


                yield return itemElement;
            }
        }



        /// <summary>
        /// Builds one empty vertical panel per board column, in column order.
        /// </summary>
        private List<Tuple<Panel, string>> BuildPanelForEachCol()
        {
            var list = new List<Tuple<Panel, string>>();
            for (int i = 0; i < BoardDefinitions.Columns.Count(); i++)
            {
                var stackPanel = new StackPanel
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Orientation = Orientation.Vertical
                };

                list.Add(new Tuple<Panel, string>(stackPanel, BoardDefinitions.Columns[i].Item2));  //will contain background color So we can use this in decorator.
            }
            return list;
        }

        //Insert panel in page pagePanel panel
        private Panel PageBreak(Panel pagePanel, Panel documentPanel, bool moveLastRowToNextPage, int rowIndex)
        {
            List<UIElement> lastRowItems = new List<UIElement>();

            if (moveLastRowToNextPage)
            {
                //Move last items to the next page
                //Remove last item in each colum list.
                pageColumns.ForEach(p =>
                {
                    var colPanel = p.Item1;
                    // Assumes every column panel is non-empty, which holds because each visual row
                    // adds one cell to every column.
                    lastRowItems.Add(colPanel.Children[colPanel.Children.Count - 1]);
                    colPanel.Children.RemoveAt(colPanel.Children.Count - 1);
                });
            }

            var pageBoarder = new Border
            {
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(1, 0, 0, 1),
                Background = Brushes.White
            };

            AddRowNamesToPagePanel(rowIndex, pagePanel);

            pageBoarder.Child = pagePanel;
            documentPanel.Children.Add(pageBoarder);

            // Resets the shared field so later visual rows go into the new page's columns.
            pageColumns = BuildPanelForEachCol();
            pagePanel = BuildPagePanel();

            if (moveLastRowToNextPage)
            {
                //Last row.
                AddItemsToPageColumns(lastRowItems, pageColumns);
                AddItemsToPagePanel(pageColumns, pagePanel);
            }

            return pagePanel;
        }

        private void AddItemsToPageColumns(List<UIElement> items, List<Tuple<Panel,string>> pageColumns)
        {
            // Expects items to have at least as many entries as there are columns, matched by
            // index.
            for (int i = 0; i < pageColumns.Count; i++)
            {
                pageColumns[i].Item1.Children.Add(items[i]);
            }
        }

        //Add col panels if the has'nt allready seen they have added
        private void AddItemsToPagePanel(List<Tuple<Panel,string>> pageColumns, Panel pagePanel)
        {
            for (int i = 0; i < pageColumns.Count; i++)
            {
                // A column panel gets a parent on its first use only, so repeated calls for each
                // visual row add its decorator just once.
                if (pageColumns[i].Item1.Parent == null)
                {
                    pagePanel.Children.Add(BuildDecoratorForColumn(pageColumns, i));
                }
            }
        }

        //Builds an border around the item and set the background as well.
        private Decorator BuildDecoratorForColumn(List<Tuple<Panel,string>> pageColumns, int colIndex)
        {
            var border = new Border();

            // Only a lane's last column gets a right divider line and an explicit width.
            if (IsLastColumnInLane(colIndex))
            {
                border.BorderBrush = Brushes.LightGray;
                border.BorderThickness = new Thickness(0, 0, 1, 0);
                border.Width = BoardDefinitions.ColumnWidths[colIndex];
            }

            border.Child = pageColumns[colIndex].Item1;

            if (!string.IsNullOrEmpty(pageColumns[colIndex].Item2))
                border.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(pageColumns[colIndex].Item2));

            return border;
        }

        private FrameworkElement BuildItemCell(BoardItemDefinition item)
        {
            var cellBorder = new Border
            {
                Padding = new Thickness(1, 3, 1, 3),
                Width = COLUMN_WIDTH
            };

            // Items get a view sized to at least their Height; empty cells get a fixed 60 height
            // so the visual row keeps a cell in every column.
            if (item != null)
            {
                var taskView = new TaskView();
                taskView.MinHeight = item.Height;
                taskView.DataContext = item.Content;
                cellBorder.Child = taskView;
            }
            else
            {
                cellBorder.Height = 60;
            }

            return cellBorder;
        }

        private void AddRowNamesToPagePanel(int rowIndex, Panel pagePanel)
        {
            // Row headers are added only if at least one row name is non-empty.
            if (BoardDefinitions.RowNames.Any(n => !String.IsNullOrEmpty(n)))
            {
                // The text is rotated 90 degrees below, so its MaxWidth limits its vertical extent
                // to the page height minus 5; e.g. a 300-high page gives 295, and a negative
                // result is clamped to 0.
                double rowHeight = MeasureItemHeight(pagePanel) - 5;

                var rowHeader = new TextBlock
                {
                    Text = BoardDefinitions.RowNames[rowIndex],
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    FontSize = 10,
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    MaxWidth = rowHeight < 0 ? 0 : rowHeight
                };

                rowHeader.LayoutTransform =  new RotateTransform(90);

                // Inserting at index 0 puts the header left of the column panels.
                pagePanel.Children.Insert(0, rowHeader);
            }
        }

        Panel BuildPagePanel()
        {
            return new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = Orientation.Horizontal
            };
        }

        /// <summary>
        /// Sums lane column counts in order and checks whether a running total ends exactly at this
        /// column; lanes of 2 and 3 columns give totals 2 and 5, so only columns 1 and 4 qualify.
        /// </summary>
        private bool IsLastColumnInLane(int colIndex)
        {
            int totalColumnsSoFar = 0;
            foreach (var lane in BoardDefinitions.BoardSections)
            {
                totalColumnsSoFar = totalColumnsSoFar + lane.Columns.Count;
                if (totalColumnsSoFar == colIndex + 1)
                    return true;
            }
            return false;
        }

    }
}
