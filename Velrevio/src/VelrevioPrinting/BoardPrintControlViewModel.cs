/*
 * Turns a BoardDefinition into the print engine's table input and creates the board paginator for
 * the chosen printer and paper size. CreatePaginator sets the margins and printable width and
 * measures the header. CreateDocument then fills column names, widths and row heights, lays the
 * board out into one DrawingVisual and hands both to BoardPaginator. BoardDefinitions and
 * HeaderTemplate must be set, as BoardPrintFactory does, before CreatePaginator runs.
 */
using SUT.PrintEngine.ViewModels;
using SUT.PrintEngine.Views;
using Microsoft.Practices.Unity;
using SUT.PrintEngine.Utils;
using Velrevio.Common.Localization;
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Printing;
using System.Collections.Generic;

namespace Velrevio.VelrevioPrinting
{
    class BoardPrintControlViewModel : ItemsPrintControlViewModel
    {
        public BoardDefinition BoardDefinitions { get; set; }
        public string HeaderTemplate { get; set; }
        protected double HeaderHeight;
        protected double PrintablePageWidth = 0;
        protected Thickness PageMargins;
        /// <summary>
        /// Height of the column heading band; it matches the value CreateDocument writes to
        /// ColumnHeaderHeight.
        /// </summary>
        private readonly double ColumnHeaderHeight = 22;

        public BoardPrintControlViewModel(IPrintControlView view,IUnityContainer unityContainer) : base(view, unityContainer)
        {
        }

        protected override void CreatePaginator(DrawingVisual visual,Size printSize)
        {
            // Order matters: CalculateHeaderHeight reads PageMargins and PrintablePageWidth, so
            // both are set first.
            PageMargins = PrintUtility.GetPageMargin(CurrentPrinterName);
            PrintablePageWidth = printSize.Width - PageMargins.Left - PageMargins.Right;
            CalculateHeaderHeight();

            var verticalMargin = PageMargins.Top + PageMargins.Bottom;
            var horizontalMargin = PageMargins.Left + PageMargins.Right;

            var printablePageWidth = printSize.Width - horizontalMargin;
            // The board gets the page height left after the margins and the full header, so a 1100
            // page with 50 margins and a 92 header leaves 908.
            var printablePageHeight = printSize.Height - verticalMargin - HeaderHeight;
            CreateDocument(new Size(printablePageWidth,printablePageHeight));
            // CreateDocument has just set DrawingVisual and PrintTableDefination, which the
            // paginator takes from here.
            Paginator = new BoardPaginator(DrawingVisual, printSize, PageMargins, PrintTableDefination);
            IsLandscape = PageOrientation == PageOrientation.Landscape;
        }
       
        void CreateDocument(Size PrintablePageSize)
        {
            // Flattens all sections' columns in order, which matches the item ColumnIndex values
            // built by the controller.
            BoardDefinitions.Columns = BoardDefinitions.BoardSections.SelectMany(l => l.Columns).Select(c => new Tuple<string, string> ( c.Name, c.Color )).ToArray();
            List<double> list1 = new List<double>();
            BoardPrintLayout boardPrintLayout = new BoardPrintLayout();

            BoardDefinitions.ColumnWidths = CalculateColumnWidths();
            // The layout puts the row names in front of the columns, so their width of 20 is part
            // of the layout width.
            if(BoardDefinitions.RowNames.Any(n => !string.IsNullOrEmpty(n)))
                BoardDefinitions.RowNamesColumnWidth = 100 / 5;
            // Total layout width: 5 columns of 100 plus row names of 20 gives 520.
            double columnWidths = BoardDefinitions.ColumnWidths.Sum()+ BoardDefinitions.RowNamesColumnWidth;
            Border printLayout = boardPrintLayout.CreatePrintLayout(columnWidths, BoardDefinitions, PrintablePageSize);
            DrawingVisual drawingVisual = PrintControlFactory.CreateDrawingVisual(printLayout, columnWidths, printLayout.ActualHeight);
            // Row heights come from the layout pass, so they are only available after
            // CreatePrintLayout.
            BoardDefinitions.RowHeights = boardPrintLayout.RowHeights;

            BoardDefinitions.HasFooter = false;

            BoardDefinitions.ColumnHeaderFontSize = 12;
            BoardDefinitions.ColumnHeaderBrush = Brushes.Black;
            BoardDefinitions.ColumnHeaderHeight = 22;

            if(BoardDefinitions.RowNames.Any(n => !string.IsNullOrEmpty(n)))
            {
                // Widens the first column by the row-names width, so the row names fit on the
                // first page.
                BoardDefinitions.ColumnWidths[0] += BoardDefinitions.RowNamesColumnWidth;
            }



            PrintTableDefination = BoardDefinitions;

            DrawingVisual = drawingVisual;
        }
        
        /// <summary>
        /// Every column is 100 wide, and the last column of each section also gets
        /// SpacingBetweenLanes; sections of 2 and 1 columns with spacing 10 give 100, 110, 110.
        /// </summary>
        private List<double> CalculateColumnWidths()
        {
            var result = new List<double>();
            foreach(var section in BoardDefinitions.BoardSections)
            {
                foreach(var column in section.Columns)
                {
                    
                    if(section.Columns.Last() == column)
                        result.Add(100 + BoardDefinitions.SpacingBetweenLanes);

                    else
                        result.Add(100);
                        
                }
            }

            return result;
        }

        /// <summary>
        /// HeaderHeight covers the parsed template's measured height, the top margin and the column
        /// heading band, as in 40 + 30 + 22 = 92; without a template only the last two count.
        /// </summary>
        private void CalculateHeaderHeight()
        {
            if (!string.IsNullOrEmpty(HeaderTemplate))
            {
                var headerPanel = System.Windows.Markup.XamlReader.Parse(HeaderTemplate) as FrameworkElement;
                UiUtil.UpdateSize(headerPanel, PrintablePageWidth);
                HeaderHeight = headerPanel.ActualHeight + PageMargins.Top + ColumnHeaderHeight;
            }
            else
            {
                HeaderHeight = PageMargins.Top + ColumnHeaderHeight;
            }
        }

        /// <summary>
        /// Puts a row-names column of RowNamesColumnWidth in front of all others, as a one-column
        /// section named "h", and rebuilds Columns so that names and widths stay aligned.
        /// </summary>
        private void AddRowNamesColumn()
        {
            if(BoardDefinitions.RowNames.Any(n => !string.IsNullOrEmpty(n)))
            {
                var list = BoardDefinitions.ColumnWidths.ToList();
                list.Insert(0, BoardDefinitions.RowNamesColumnWidth);
                BoardDefinitions.ColumnWidths = list.ToArray();

                var section = new PrintBoardSection();
                section.Columns = new List<PrintBoardLane>()
                {
                    new PrintBoardLane(){Name = "h" }
                }; //header for showing row title on print board

                BoardDefinitions.BoardSections.Insert(0, section);
                BoardDefinitions.Columns = BoardDefinitions.BoardSections.SelectMany(l => l.Columns).Select(c => new Tuple<string, string>(c.Name, c.Color)).ToArray();
            }
        }

        /// <summary>
        /// Localized label for the current page orientation.
        /// </summary>
        public string OrientationString => PageOrientation == PageOrientation.Landscape ? ResourceManager.Current.GetString("PrintControlView.Landscape2") : ResourceManager.Current.GetString("PrintControlView.Portrait2");
    
    }
}
