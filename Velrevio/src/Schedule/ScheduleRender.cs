/*
 * Draws a ScheduleVM onto a Canvas at fixed pixel sizes, clearing it first. Render places the day
 * header, then stacks each row as a band whose height is its Levels times LineHeight, and
 * positions each item's bar from its VisibleStartIndex, length and level. BuildBar makes one bar
 * with its colour, tooltip, click handler and context menu. Add sizes and positions every element
 * the same way. The canvas is then sized to the content it holds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Velrevio.Schedule
{
    /// <summary>
    /// Draws a ScheduleVM on a canvas: a header of days, then per row its name and its task bars,
    /// one line per level; a bar's context menu offers the item's commands.
    /// </summary>
    public class ScheduleRender
    {
        /// <summary>
        /// All sizes are in device-independent pixels: one day column is 40 wide and one level line
        /// is 26 high.
        /// </summary>
        private const double DayWidth = 40, LineHeight = 26, NameWidth = 140, HeaderHeight = 24;

        public void Render(ScheduleVM vm, Canvas canvas)
        {
            // Clears before the null check, so a null view model leaves an empty canvas.
            canvas.Children.Clear();
            if (vm == null || vm.Rows == null) return;

            for (int d = 0; d < vm.Days; d++)
            {
                var day = vm.StartDate.AddDays(d);
                // The day matching the local date of today is shown in bold.
                Add(canvas, new TextBlock { Text = day.ToString("dd.MM"), FontWeight = day.Date == DateTime.Today ? FontWeights.Bold : FontWeights.Normal },
                    NameWidth + d * DayWidth, 0, DayWidth, HeaderHeight);
            }

            double top = HeaderHeight;
            foreach (var row in vm.Rows)
            {
                double height = row.Levels * LineHeight;
                Add(canvas, new Border { BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 0, 0),
                    Child = new TextBlock { Text = row.Name, FontWeight = FontWeights.Bold, Margin = new Thickness(4) } },
                    0, top, NameWidth + vm.Days * DayWidth, height);
                // A bar with index 2, length 3 and level 1 is placed at left 140 + 80 = 220, width
                // 118, and top + 26 + 2, with height 22; the 2-pixel gaps separate neighbouring
                // bars.
                foreach (var item in row.Items)
                    Add(canvas, BuildBar(item), NameWidth + item.VisibleStartIndex * DayWidth, top + item.Level * LineHeight + 2,
                        item.VisibleLengthInDays * DayWidth - 2, LineHeight - 4);
                // Each row starts where the previous one ended.
                top += height;
            }
            // Sizing the canvas to the content lets an enclosing scroll viewer know its extent.
            canvas.Width = NameWidth + vm.Days * DayWidth;
            canvas.Height = top;
        }

        private static FrameworkElement BuildBar(ScheduleItemVM item)
        {
            // Reads the colour as packed RGB: 0x336699 gives red 0x33, green 0x66 and blue 0x99.
            // Bits above the lowest 24 are dropped by the byte casts. With no colour, SteelBlue is
            // used.
            var color = item.Color.HasValue ? Color.FromRgb((byte)(item.Color.Value >> 16), (byte)(item.Color.Value >> 8), (byte)item.Color.Value) : Colors.SteelBlue;
            var bar = new Border
            {
                Background = new SolidColorBrush(color),
                Opacity = item.IsCompleted ? 0.5 : 1,
                CornerRadius = new CornerRadius(item.StartVisible ? 3 : 0, item.EndVisible ? 3 : 0, item.EndVisible ? 3 : 0, item.StartVisible ? 3 : 0),
                ToolTip = item.StartDate.ToShortDateString() + " - " + item.EndDate.ToShortDateString(),
                Child = new TextBlock { Text = (item.IsIdVisible && item.TfsId != null ? item.TfsId + " " : "") + item.Title, Foreground = Brushes.White,
                    Margin = new Thickness(4, 2, 4, 2), TextTrimming = TextTrimming.CharacterEllipsis,
                    TextDecorations = item.IsCompleted ? TextDecorations.Strikethrough : null }
            };
            // Only a single click opens details, so a double click does not run the command twice.
            bar.MouseLeftButtonUp += (o, e) => { if (e.ClickCount == 1 && item.ShowDetailsCommand != null) item.ShowDetailsCommand.Execute(null); };
            var menu = new ContextMenu();
            menu.Items.Add(new MenuItem { Header = "Details", Command = item.ShowDetailsCommand });
            menu.Items.Add(new MenuItem { Header = "Copy link", Command = item.DeepLinkCommand });
            menu.Items.Add(new MenuItem { Header = "Complete", Command = item.CompleteTaskCommand });
            menu.Items.Add(new MenuItem { Header = "Not complete", Command = item.UncompleteTaskCommand });
            menu.Items.Add(new MenuItem { Header = "Archive", Command = item.ArchiveCommand });
            bar.ContextMenu = menu;
            return bar;
        }

        private static void Add(Canvas canvas, FrameworkElement e, double left, double top, double width, double height)
        {
            // Clamped because WPF rejects a negative Width, which a zero-length item would
            // otherwise produce.
            e.Width = Math.Max(0, width);
            e.Height = height;
            Canvas.SetLeft(e, left);
            Canvas.SetTop(e, top);
            canvas.Children.Add(e);
        }
    }
}
