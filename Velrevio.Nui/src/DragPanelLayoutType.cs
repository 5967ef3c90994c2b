/*
 * Chooses vertical or horizontal stacking for a drag panel; VerticalStack is zero, so it is the
 * default.
 */
namespace Velrevio.Nui
{
    public enum DragPanelLayoutType
    {
        VerticalStack,
        HorizontalStack
    }
}
