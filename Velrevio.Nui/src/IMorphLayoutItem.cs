using System;
using System.Windows;

namespace Velrevio.Nui
{
    public interface IMorphLayoutItem
    {
        /// <summary>
        /// Iterate over the layouts. Layouts can be nested.
        /// </summary>
        void CollectItems(Action<MorphItem> onItem);
        /// <summary>
        /// Results arrive through onItem, with an item, its rectangle and a flag.
        /// </summary>
        void CalculateLayout(Rect arrangeRect, double itemPadding, Action<MorphItem, Rect, bool> onItem);
    }
}
