// Stand-in for SUT.PrintEngine, written from the project's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Unity;
using SUT.PrintEngine.ViewModels;

namespace SUT.PrintEngine.Utils
{
    public static class PrintControlFactory
    {
        /// <summary>A print preview of the element as it is now shown.</summary>
        public static PrintControlViewModel Create(FrameworkElement visual)
        {
            var container = new UnityContainer();
            PrintEngineModule.Initialize(container);
            var viewModel = container.Resolve<PrintControlViewModel>();
            viewModel.DrawingVisual = CreateDrawingVisual(visual, visual.ActualWidth, visual.ActualHeight);
            return viewModel;
        }

        /// <summary>A drawing of the element's top-left width x height area.</summary>
        public static DrawingVisual CreateDrawingVisual(FrameworkElement visual, double width, double height)
        {
            var drawingVisual = new DrawingVisual();
            using (var context = drawingVisual.RenderOpen())
            {
                var area = new Rect(0, 0, width, height);
                context.DrawRectangle(new VisualBrush(visual) { ViewboxUnits = BrushMappingMode.Absolute, Viewbox = area }, null, area);
            }
            return drawingVisual;
        }
    }

    public static class PrintUtility
    {
        const double DefaultMargin = 48; // half an inch

        /// <summary>The margins of the printer's paper outside its printable area.</summary>
        public static Thickness GetPageMargin(string printerName)
        {
            var queue = GetPrintQueue(printerName);
            var media = queue?.UserPrintTicket?.PageMediaSize;
            var area = queue?.GetPrintCapabilities(queue.UserPrintTicket).PageImageableArea;
            if (area == null || media?.Width == null || media.Height == null)
                return new Thickness(DefaultMargin);
            return new Thickness(area.OriginWidth, area.OriginHeight,
                media.Width.Value - area.OriginWidth - area.ExtentWidth, media.Height.Value - area.OriginHeight - area.ExtentHeight);
        }

        /// <summary>The named printer, the default one for null; null when there is none.</summary>
        internal static PrintQueue GetPrintQueue(string printerName)
        {
            try
            {
                return printerName == null ? LocalPrintServer.GetDefaultPrintQueue()
                    : new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                        .FirstOrDefault(q => q.FullName == printerName);
            }
            catch (PrintSystemException)
            {
                return null;
            }
        }

        /// <summary>The ticket's paper (A4 without one), turned for landscape.</summary>
        internal static Size GetPageSize(PrintTicket ticket, PageOrientation orientation)
        {
            var media = ticket?.PageMediaSize;
            var size = media?.Width != null && media.Height != null ? new Size(media.Width.Value, media.Height.Value) : new Size(793.7, 1122.5);
            return orientation == PageOrientation.Landscape ? new Size(size.Height, size.Width) : size;
        }
    }

    public static class UiUtil
    {
        /// <summary>
        /// Lays the element out at its own size in a Viewbox of the given width (its parent from then
        /// on, unless it has another), so ActualWidth and ActualHeight are known and it can be drawn.
        /// </summary>
        public static void UpdateSize(FrameworkElement element, double width)
        {
            var box = element.Parent as Viewbox ?? (element.Parent == null ? new Viewbox { Child = element, Stretch = Stretch.None } : null);
            var root = (UIElement)box ?? element;
            root.Measure(new Size(width, double.PositiveInfinity));
            root.Arrange(new Rect(root.DesiredSize));
            root.UpdateLayout();
        }
    }

    /// <summary>A table to print: its columns with their widths, and the heights of its row blocks.</summary>
    public class PrintTableDefinition
    {
        public IList<double> ColumnWidths { get; set; }
        public Tuple<string, string>[] Columns { get; set; }
        public IList<double> RowHeights { get; set; }
        public string HeaderTemplate { get; set; }
        public double ColumnHeaderHeight { get; set; }
        public double ColumnHeaderFontSize { get; set; }
        public Brush ColumnHeaderBrush { get; set; }
        public bool HasFooter { get; set; }
        public string FooterText { get; set; }
    }
}
