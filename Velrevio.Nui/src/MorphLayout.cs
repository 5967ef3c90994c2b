/*
 * One named arrangement for a MorphPanel. It holds a tree of grids and items, lays that tree out
 * for a given size, and stores the result by target name. The panel then looks up each child's
 * rect, rotation and view through GetItemLayout, GetItemRotation and GetItemView. The three
 * dictionaries are built on the first CalculateLayout and only updated after that.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Velrevio.Nui
{
    [ContentProperty("Child")]
    public class MorphLayout : DependencyObject
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(MorphLayout));
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(IMorphLayoutItem), typeof(MorphLayout));

        private Dictionary<string, Rect> ItemPositions = null;
        private Dictionary<string, bool> ItemRotations = null;
        private Dictionary<string, string> ItemViews = null;

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        public IMorphLayoutItem Child
        {
            get { return (IMorphLayoutItem)GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }

        /// <summary>
        /// Registers each item in the tree with an empty rect and no rotation. Names that
        /// CollectItems reaches but the layout pass skips therefore still resolve.
        /// </summary>
        private void CollectItems()
        {
            this.ItemPositions = new Dictionary<string, Rect>();
            this.ItemRotations = new Dictionary<string, bool>();
            this.ItemViews = new Dictionary<string, string>();
            if (Child != null) Child.CollectItems(this.AddItem);
        }
        /// <summary>
        /// A repeated TargetName overwrites the earlier entry, so the last item with that name
        /// wins.
        /// </summary>
        private void AddItem(MorphItem item)
        {
            ItemPositions[item.TargetName] = new Rect();
            ItemRotations[item.TargetName] = false;
            ItemViews[item.TargetName] = item.TargetView;
        }

        public void CalculateLayout(Size arrangeSize, double itemPadding)
        {
            // The tree is walked for names only once. Items reached later by the layout pass still
            // get a rect and rotation from LayoutItem, but no view entry.
            if (ItemPositions == null) CollectItems();
            if (Child != null) Child.CalculateLayout(new Rect(new Point(), arrangeSize), itemPadding, this.LayoutItem);

        }

        private void LayoutItem(MorphItem item, Rect arrangeRect, bool rotate)
        {
            ItemPositions[item.TargetName] = arrangeRect;
            ItemRotations[item.TargetName] = rotate;
        }

        public Rect GetItemLayout(string name)
        {
            if (ItemPositions.ContainsKey(name))
            {
                // A rotated item gets its width and height swapped around the same centre, so
                // after the -90 degree turn it fills its cell. Example: the cell (0,0,200,100)
                // becomes (50,-50,100,200).
                if (GetItemRotation(name) == 0)
                    return ItemPositions[name];
                else
                {
                    var pos = ItemPositions[name];
                    return new Rect(
                        pos.X + (pos.Width - pos.Height) / 2,
                        pos.Y + (pos.Height - pos.Width) / 2,
                        pos.Height, pos.Width);
                }
            }
            else
                return Rect.Empty;
        }

        /// <summary>
        /// Returns degrees: -90 for items with Rotate set, and 0 for all others, including unknown
        /// names.
        /// </summary>
        public double GetItemRotation(string name)
        {
            if (ItemPositions.ContainsKey(name))
                return ItemRotations[name] ? -90 : 0;
            else
                return 0;
        }
        public string GetItemView(string name)
        {
            if (ItemViews.ContainsKey(name))
                return ItemViews[name];
            else
                return null;
        }
    }
}
