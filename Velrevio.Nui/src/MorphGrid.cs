/*
 * A layout node that divides a rectangle into rows and columns and hands each child its cell.
 * Columns and Rows are comma-separated lists of fixed sizes and star weights, which CalculateSizes
 * turns into pixel sizes. Each child's attached Placement picks its cell and span. CalculateLayout
 * passes each child its computed rect and recurses, so grids can nest, and MorphItem leaves
 * finally report their rects through the onItem callback. CollectItems walks the same tree without
 * computing any sizes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Velrevio.Nui
{
    [ContentProperty("Children")]
    public class MorphGrid : DependencyObject, IMorphLayoutItem
    {
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(string), typeof(MorphGrid), new FrameworkPropertyMetadata("*"));
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(string), typeof(MorphGrid), new FrameworkPropertyMetadata("*"));
        public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register("Children", typeof(List<IMorphLayoutItem>), typeof(MorphGrid));
        /// <summary>
        /// Attached to each child as "column,row,columnSpan,rowSpan". The default puts a child in
        /// the first cell with a span of one.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.RegisterAttached("Placement", typeof(string), typeof(MorphGrid), new FrameworkPropertyMetadata("0,0,1,1"));

        public string Columns
        {
            get { return (string)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        public string Rows
        {
            get { return (string)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        public List<IMorphLayoutItem> Children
        {
            get { return (List<IMorphLayoutItem>)GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }
        public static string GetPlacement(DependencyObject d)
        {
            return (string)d.GetValue(PlacementProperty);
        }
        public static void SetPlacement(DependencyObject d, string value)
        {
            d.SetValue(PlacementProperty, value);
        }

        /// <summary>
        /// Gives each instance its own list, so XAML content can be added to Children without
        /// assigning a list first.
        /// </summary>
        public MorphGrid()
        {
            SetValue(ChildrenProperty, new List<IMorphLayoutItem>());
        }
        public void CollectItems(Action<MorphItem> onItem)
        {
            foreach (var item in Children) item.CollectItems(onItem);
        }

        public void CalculateLayout(Rect arrangeRect, double itemPadding, Action<MorphItem, Rect, bool> onItem)
        {

            // Padding is added to the total once and then taken off each cell span below. This
            // leaves a gap of itemPadding between neighbouring cells and none at the outer edges.
            // Example: width 395, padding 5 and Columns "100,*,2*" give sizes 100, 100 and 200. A
            // child at column 1 spanning 2 gets left = Left + 100 and width -5 + 100 + 200 = 295,
            // so it ends exactly at the right edge.
            List<double> cols = CalculateSizes(Columns, arrangeRect.Width + itemPadding);
            List<double> rows = CalculateSizes(Rows, arrangeRect.Height + itemPadding);

            foreach (var item in Children)
            {
                var placementstring = GetPlacement(item as DependencyObject);
                var placement = placementstring.Split(',');
                // A placement with fewer than four parts, or with a non-integer part, throws here.
                // A span that runs past the last row or column throws in the loops below.
                int col = int.Parse(placement[0]);
                int row = int.Parse(placement[1]);
                int width = int.Parse(placement[2]);
                int height = int.Parse(placement[3]);

                // left

                double left = arrangeRect.Left;
                for (int i = 0; i < col; i++) left += cols[i];

                double fwidth = -itemPadding;
                for (int i = col; i < col + width; i++) fwidth += cols[i];

                // top
                double top = arrangeRect.Top;
                for (int i = 0; i < row; i++) top += rows[i];

                double fheight = -itemPadding;
                for (int i = row; i < row + height; i++) fheight += rows[i];

                // A cell smaller than the padding gets a negative size and the child is skipped,
                // so items under it get no rect in this pass.
                if (fwidth >= 0 & fheight >= 0)
                    item.CalculateLayout(new Rect(left, top, fwidth, fheight), itemPadding, onItem);
            }

        }


        /// <summary>
        /// Plain numbers are used as given. "n*" takes n shares, and "*" takes one share, of
        /// whatever the fixed sizes leave of total. Example: total 400 and "100,*,2*" give a fixed
        /// sum of 100, 3 shares and a ratio of 100, so the sizes are 100, 100 and 200. With no
        /// stars, the fixed values come back unchanged even if they do not fill the total. Fixed
        /// values larger than the total make the star sizes negative.
        /// </summary>
        private List<double> CalculateSizes(string definitions, double total)
        {
            var parts = definitions.Split(',');
            var sum = 0.0;
            var ratioSum = 0.0;


            var possiblestars = 0;
            foreach (var item in parts)
            {
                if (item.EndsWith("*"))
                {
                    // add
                    if (item.Length == 1) ratioSum++;
                    else ratioSum += double.Parse(item.Substring(0, item.Length - 1));
                    possiblestars++;
                }
                else
                {
                    sum += double.Parse(item);
                }
            }

            double ratio = 0;
            if (ratioSum > 0) ratio = (total - sum) / ratioSum;


            var result = new List<double>();
            foreach (var item in parts)
            {
                if (item.EndsWith("*"))
                {
                    // add
                    if (item.Length == 1) result.Add(ratio);
                    else result.Add(ratio * double.Parse(item.Substring(0, item.Length - 1)));

                }
                else
                {
                    result.Add(double.Parse(item));
                }

            }
            return result;
        }
    }
}
