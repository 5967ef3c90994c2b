// Stand-in for SUT.PrintEngine, written from the project's calls.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using SUT.PrintEngine.Utils;

namespace SUT.PrintEngine.Paginators
{
    /// <summary>
    /// Cuts a drawing into pages: pages go across first, then down. Each page shows its part of the
    /// drawing inside the margins, below HeaderHeight.
    /// </summary>
    public class VisualPaginator : DocumentPaginator
    {
        readonly DrawingVisual source;
        int horizontalPageCount, verticalPageCount;

        public VisualPaginator(DrawingVisual source, Size printSize, Thickness pageMargins)
        {
            this.source = source;
            PageSize = printSize;
            PageMargins = pageMargins;
        }

        public Thickness PageMargins { get; }
        protected double HeaderHeight { get; set; }
        protected double PrintablePageWidth => PageSize.Width - PageMargins.Left - PageMargins.Right;
        protected double PrintablePageHeight => PageSize.Height - PageMargins.Top - PageMargins.Bottom - HeaderHeight;
        protected Rect FrameRect => new Rect(PageSize);

        protected int HorizontalPageCount => horizontalPageCount > 0 ? horizontalPageCount : horizontalPageCount = Math.Max(1, GetHorizontalPageCount());
        protected int VerticalPageCount => verticalPageCount > 0 ? verticalPageCount : verticalPageCount = Math.Max(1, GetVerticalPageCount());

        Rect Bounds => source.ContentBounds.IsEmpty ? new Rect() : source.ContentBounds;
        protected virtual int GetHorizontalPageCount() => (int)Math.Ceiling(Bounds.Right / PrintablePageWidth);
        protected virtual int GetVerticalPageCount() => (int)Math.Ceiling(Bounds.Bottom / PrintablePageHeight);
        protected virtual double GetPageWidth(int horizontalIndex) => PrintablePageWidth;
        protected virtual double GetPageHeight(int verticalIndex) => PrintablePageHeight;

        public override int PageCount => HorizontalPageCount * VerticalPageCount;
        public override bool IsPageCountValid => true;
        public override Size PageSize { get; set; }
        public override IDocumentPaginatorSource Source => null;

        public override DocumentPage GetPage(int pageNumber) => GetBasePage(pageNumber);

        /// <summary>The page's part of the drawing, in a DrawingVisual of its own.</summary>
        protected DocumentPage GetBasePage(int pageNumber)
        {
            int across = pageNumber % HorizontalPageCount, down = pageNumber / HorizontalPageCount;
            double x = 0, y = 0;
            for (var i = 0; i < across; i++) x += GetPageWidth(i);
            for (var i = 0; i < down; i++) y += GetPageHeight(i);
            var area = new Rect(PageMargins.Left, PageMargins.Top + HeaderHeight, GetPageWidth(across), GetPageHeight(down));

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.PushClip(new RectangleGeometry(area));
                context.PushTransform(new TranslateTransform(area.X - x, area.Y - y));
                context.DrawDrawing(source.Drawing);
            }
            return new DocumentPage(visual, PageSize, FrameRect, FrameRect);
        }
    }

    /// <summary>
    /// Pages of a table: down, one page per entry of RowHeights; the space above the rows holds the
    /// header (HeaderTemplate) and the column captions (ColumnHeaderHeight).
    /// </summary>
    public class ItemsPaginator : VisualPaginator
    {
        public ItemsPaginator(DrawingVisual source, Size printSize, Thickness pageMargins, PrintTableDefinition printTableDefinition)
            : base(source, printSize, pageMargins)
        {
            PrintTableDefinition = printTableDefinition;
            HeaderHeight = printTableDefinition.ColumnHeaderHeight;
            if (!string.IsNullOrEmpty(printTableDefinition.HeaderTemplate))
            {
                var header = (FrameworkElement)XamlReader.Parse(printTableDefinition.HeaderTemplate);
                UiUtil.UpdateSize(header, PrintablePageWidth);
                HeaderHeight += header.ActualHeight;
            }
        }

        public PrintTableDefinition PrintTableDefinition { get; }
        /// <summary>Columns on each page across, as a subclass groups them.</summary>
        protected List<int> ColumnCount { get; } = new List<int>();
        /// <summary>Width of each page across, as a subclass groups the columns.</summary>
        protected List<double> AdjustedPageWidths { get; } = new List<double>();
        public bool ShowPageMarkers { get; set; }

        protected override int GetVerticalPageCount() => PrintTableDefinition.RowHeights.Count;
        protected override double GetPageHeight(int verticalIndex) => PrintTableDefinition.RowHeights[verticalIndex];
    }
}
