/*
 * The leaf of a morph layout tree. It names the panel child it places (TargetName), optionally the
 * view a MultiViewPanel should show (TargetView), and whether the child is turned on its side
 * (Rotate). Both tree walks end here: one reports the item itself, the other its final rect and
 * rotation flag, each to the given callback.
 */
using System;
using System.Windows;

namespace Velrevio.Nui
{
    public class MorphItem : DependencyObject, IMorphLayoutItem
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), typeof(MorphItem));
        public static readonly DependencyProperty TargetViewProperty = DependencyProperty.Register("TargetView", typeof(string), typeof(MorphItem));
        public static readonly DependencyProperty RotateProperty = DependencyProperty.Register("Rotate", typeof(bool), typeof(MorphItem), new FrameworkPropertyMetadata(false));

        public string TargetName
        {
            get { return (string)GetValue(TargetNameProperty); }
            set { SetValue(TargetNameProperty, value); }
        }
        public string TargetView
        {
            get { return (string)GetValue(TargetViewProperty); }
            set { SetValue(TargetViewProperty, value); }
        }
        public bool Rotate
        {
            get { return (bool)GetValue(RotateProperty); }
            set { SetValue(RotateProperty, value); }
        }
        public void CollectItems(Action<MorphItem> onItem)
        {
            onItem(this);
        }
        /// <summary>
        /// Takes the rect from its parent grid as is, because the parent has already applied the
        /// padding.
        /// </summary>
        public void CalculateLayout(Rect arrangeRect, double itemPadding, Action<MorphItem, Rect, bool> onItem)
        {
            onItem(this, arrangeRect, Rotate);
        }


    }
}
