/*
 * Splits the wide board drawing into pages across and draws the board's header, section and column
 * headings and page markers over each page. GetHorizontalPageCount packs column widths greedily
 * into page-wide slices and records each slice's column count and width in ColumnCount and
 * AdjustedPageWidths. GetPage maps a page number onto one of those slices and draws its headings
 * into a separate visual. It then merges that visual with the base page's visual into one
 * translated DocumentPage. Positions are found by summing ColumnWidths, so ColumnWidths, Columns
 * and BoardSections must describe the same columns in the same order.
 */
using SUT.PrintEngine.Paginators;
using SUT.PrintEngine.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Velrevio.VelrevioPrinting
{
    class BoardPaginator : ItemsPaginator
    {
        public BoardPaginator(System.Windows.Media.DrawingVisual source, Size printSize, Thickness pageMargins, PrintTableDefinition printTableDefination) : base(source, printSize, pageMargins, printTableDefination)
        {
        }

        /// <summary>
        /// Packs columns left to right into slices no wider than PrintablePageWidth and returns the
        /// number of slices. With widths 120, 100, 100, 100 and a printable width of 250, the first
        /// two fit (220) and the third would make 320. The first slice therefore closes with 2
        /// columns and width 220, and the same column starts the next slice, which takes the last
        /// two for 200, giving 2 pages across.
        /// </summary>
        protected override int GetHorizontalPageCount()
        {
            var result = 0;
            double tempWidth = 0;
            double totalWidth = 0;
            int colCounter=0;
            for (int index = 0; index < PrintTableDefinition.ColumnWidths.Count; index++)
            {
                totalWidth = tempWidth + PrintTableDefinition.ColumnWidths[index];
                // A slice always takes at least one column, even one wider than the page, which
                // keeps the retry below from repeating forever.
                if (colCounter == 0 || tempWidth + PrintTableDefinition.ColumnWidths[index] <= PrintablePageWidth)
                {
                    tempWidth += PrintTableDefinition.ColumnWidths[index];
                    colCounter++;
                }
                else
                {
                    result++;
                    ColumnCount.Add(colCounter);
                    AdjustedPageWidths.Add(tempWidth);
                    colCounter = 0;
                    tempWidth = 0;
                    // Steps back so that the column that did not fit is tried again as the first
                    // column of the new slice.
                    index--;
                }
            }

            // Closes the last slice, whose width is the last running sum in totalWidth; with no
            // columns at all this records 0 and 0 and the count is still 1.
            ColumnCount.Add(colCounter);
            AdjustedPageWidths.Add(totalWidth);
            return result + 1;
        }

        protected override double GetPageWidth(int pageNumber)
        {
            // Here pageNumber is a slice index, because GetPage passes horizontalIndex rather than
            // the document page number.
            return AdjustedPageWidths[pageNumber];
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            // The base page holds this page's part of the board drawing; its visual is reused
            // below as the final page visual.
            var test = GetBasePage(pageNumber);

            var visual = new System.Windows.Media.DrawingVisual();
            // Headings are drawn upward from startY, which is the top of the board area below the
            // page header.
            var startY = PageMargins.Top + HeaderHeight;

            using (var drawingContext = visual.RenderOpen())
            {
                // Maps the page onto its slice across, so with 3 slices, page index 4 uses slice
                // 1.
                var horizontalIndex = pageNumber % HorizontalPageCount;
                var maxPageWidth = GetPageWidth(horizontalIndex);
                // Only the first slice carries the row-names column, so its heading frame is
                // widened by RowNamesColumnWidth.
                if(horizontalIndex == 0)
                    maxPageWidth+= (PrintTableDefinition as BoardDefinition).RowNamesColumnWidth;

                CreateHeader(horizontalIndex, drawingContext, pageNumber + 1);


                if (PrintTableDefinition.HasFooter)
                {
                    var footer = new System.Windows.Media.FormattedText(PrintTableDefinition.FooterText, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                        new System.Windows.Media.Typeface("Arial"), 12, System.Windows.Media.Brushes.Black);

                    // The footer's top is placed one text height above the bottom margin.
                    drawingContext.DrawText(footer, new System.Windows.Point(PageMargins.Left, PageSize.Height - PageMargins.Bottom - footer.Height));
                }

                //additional lines
                var gridBrush = System.Windows.Media.Brushes.Gray;
                var gridLinePen = new System.Windows.Media.Pen(gridBrush, 0.5);

                if (PrintTableDefinition.Columns != null)
                {
                    //draw header
                    drawingContext.DrawRectangle(System.Windows.Media.Brushes.Transparent, gridLinePen, new Rect(PageMargins.Left - 1, startY - PrintTableDefinition.ColumnHeaderHeight, maxPageWidth, PrintTableDefinition.ColumnHeaderHeight));

                    //up horizontal line
                    drawingContext.DrawRectangle(gridBrush, gridLinePen, new Rect(PageMargins.Left - 1, startY - 2, maxPageWidth, 2));

                    //columns
                    var curentColumnIndex = 0;
                    // Starts one unit left of the margin so the dividers line up with the heading
                    // frame drawn above.
                    var x = PageMargins.Left - 1;

                    // On the last slice the final column is left out of this loop and drawn by the
                    // block after it.
                    var columnCount = horizontalIndex == HorizontalPageCount - 1 ? ColumnCount[horizontalIndex] - 1 : ColumnCount[horizontalIndex];
                    // Adds up the column counts of all earlier slices to get the overall index of
                    // this slice's first column.
                    for (var index = 0; index < horizontalIndex; index++)
                    {
                        curentColumnIndex += ColumnCount[index];
                    }
                    for (var index = curentColumnIndex; index < curentColumnIndex + columnCount; index++)
                    {
                        double width = PrintTableDefinition.ColumnWidths[index];
                        var columns = PrintTableDefinition.Columns[index];

                        // A section is returned only when index is a section's first column, so
                        // each section title is drawn once, at its first column.
                        var board = GetSectionNameAndWidthByColumnIndex(index);

                        if (board.Item1 != null)
                        {
                            // The title is limited to the smaller of the section's full width and
                            // the width left on this page. A 300-wide section that starts two
                            // 100-wide columns before the slice ends is therefore trimmed with an
                            // ellipsis at 200.
                            var sectionHeader = new System.Windows.Media.FormattedText(board.Item1.Name, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                            new System.Windows.Media.Typeface("Arial"), 20, PrintTableDefinition.ColumnHeaderBrush)
                            {
                                MaxTextWidth = Math.Min(board.Item2, GetColumnsWidthSum(index, curentColumnIndex + columnCount - index)),
                                MaxLineCount = 1,
                                Trimming = System.Windows.TextTrimming.CharacterEllipsis
                            };
                            // Section titles sit one heading height above the column headings.
                            drawingContext.DrawText(sectionHeader, new System.Windows.Point(x + 5, startY - PrintTableDefinition.ColumnHeaderHeight * 2));
                        }


                        // Columns other than the first of each lane have an empty name, so only
                        // lane starts get a heading.
                        if (columns.Item1 != string.Empty)
                        {
                            var columnHeader = new System.Windows.Media.FormattedText(columns.Item1, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                            new System.Windows.Media.Typeface("Arial"), PrintTableDefinition.ColumnHeaderFontSize, PrintTableDefinition.ColumnHeaderBrush)
                            {
                                MaxTextWidth = width,
                                MaxLineCount = 1,
                                Trimming = System.Windows.TextTrimming.CharacterEllipsis
                            };
                            drawingContext.DrawText(columnHeader, new System.Windows.Point(x + 5, startY - PrintTableDefinition.ColumnHeaderHeight + 4));
                            
                        }

                        x += width;

                        // Thin vertical divider at the right edge of each column heading.
                        drawingContext.DrawRectangle(gridBrush, gridLinePen, new Rect(x, startY - PrintTableDefinition.ColumnHeaderHeight, 0.5, PrintTableDefinition.ColumnHeaderHeight));
                        
                    }

                    //for RowNames column
                    if(horizontalIndex == HorizontalPageCount - 1 )
                    {
                        // Index of the last column overall, which the loop skipped on this slice;
                        // its heading is drawn in black at the current x, without the 4-unit
                        // downward offset used for other headings.
                        var width = PrintTableDefinition.ColumnWidths[curentColumnIndex + ColumnCount[horizontalIndex] - 1];
                        var columns = PrintTableDefinition.Columns[curentColumnIndex + ColumnCount[horizontalIndex] - 1];

                        if(columns.Item1 != string.Empty)
                        {
                            var columnHeader = new System.Windows.Media.FormattedText(columns.Item1, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                            new System.Windows.Media.Typeface("Arial"), PrintTableDefinition.ColumnHeaderFontSize, System.Windows.Media.Brushes.Black)
                            {
                                MaxTextWidth = width,
                                MaxLineCount = 1,
                                Trimming = System.Windows.TextTrimming.CharacterEllipsis
                            };
                            drawingContext.DrawText(columnHeader, new System.Windows.Point(x + 5, startY - PrintTableDefinition.ColumnHeaderHeight));
                        }
                    }

                }

                //page markers
                if (ShowPageMarkers)
                {
                    // The marker shows the one-based page number near the bottom of the printable
                    // area.
                    var marker = new System.Windows.Media.FormattedText(string.Format("{0}", pageNumber + 1), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                        new System.Windows.Media.Typeface("Arial"), 12, gridBrush);

                    drawingContext.DrawText(marker, new System.Windows.Point(PageMargins.Left + 5, PrintablePageHeight - marker.Height + 15));
                }


                //end point for visual
                drawingContext.PushOpacityMask(System.Windows.Media.Brushes.White);
            }

            // The base drawing and the overlay are grouped before the base visual is reopened,
            // because RenderOpen replaces a visual's previous content.
            var group = new System.Windows.Media.DrawingGroup();
            group.Children.Add((test.Visual as System.Windows.Media.DrawingVisual).Drawing);
            group.Children.Add(visual.Drawing);

            var finalVisual = (test.Visual as System.Windows.Media.DrawingVisual);
            // Shifts the whole page, board part and overlay together, by the left and top margins.
            finalVisual.Transform = new System.Windows.Media.TranslateTransform(PageMargins.Left, PageMargins.Top);
            var drawing = finalVisual.RenderOpen();
            drawing.DrawDrawing(group);
            drawing.PushOpacityMask(System.Windows.Media.Brushes.White);
            drawing.Close();

            var documentPage = new DocumentPage(finalVisual, PageSize, FrameRect, FrameRect);
            // Reports the finished page with no error and not cancelled.
            OnGetPageCompleted(new GetPageCompletedEventArgs(documentPage, pageNumber, null, false, null));
            return documentPage;
        }
        
        private void CreateHeader(int index, System.Windows.Media.DrawingContext drawingContext, int pageNumber)
        {
            if (!string.IsNullOrEmpty(PrintTableDefinition.HeaderTemplate))
            {
                var boardName = System.Security.SecurityElement.Escape((PrintTableDefinition as BoardDefinition).BoardName ?? string.Empty);
                var tempHeaderText = PrintTableDefinition.HeaderTemplate.Replace("@BoardName", boardName);
                var headerPanel = System.Windows.Markup.XamlReader.Parse(tempHeaderText) as FrameworkElement;
                headerPanel.DataContext = PrintTableDefinition;
                // The panel is sized to the printable width so that its ActualHeight, used for the
                // drawn rectangle, is known before drawing.
                headerPanel.Width = PrintablePageWidth;
                SUT.PrintEngine.Utils.UiUtil.UpdateSize(headerPanel, PrintablePageWidth);
                drawingContext.DrawRectangle(new System.Windows.Media.VisualBrush(headerPanel) { Stretch = System.Windows.Media.Stretch.None }, null, new Rect(PageMargins.Left, PageMargins.Top, PrintablePageWidth, headerPanel.ActualHeight));
            }
        }

        /// <summary>
        /// Walks the sections, adding each one's column count, until the running start equals
        /// colIndex. With sections of 2 and 3 columns, index 0 gives the first section with the sum
        /// of widths 0 to 1, index 2 gives the second with widths 2 to 4, and index 1 gives null
        /// with width 0.
        /// </summary>
        private Tuple<PrintBoardSection, double> GetSectionNameAndWidthByColumnIndex(int colIndex)
        {
            var board = PrintTableDefinition as BoardDefinition;
            var index = 0;
            foreach(var section in board.BoardSections)
            {
                if (index == colIndex)
                    return new Tuple<PrintBoardSection, double>(section, GetColumnsWidthSum(colIndex, section.Columns.Count));

                index += section.Columns.Count;
            }

            return new Tuple<PrintBoardSection, double>(null, 0);
        }


        /// <summary>
        /// Adds up columnCount widths from startColumn; the caller keeps the range inside
        /// ColumnWidths.
        /// </summary>
        private double GetColumnsWidthSum(int startColumn, int columnCount)
        {
            var width = 0.0;
            for(int index = startColumn; index< startColumn + columnCount; index++)
            {
                width += PrintTableDefinition.ColumnWidths[index];
            }

            return width;
        }
    }
}
