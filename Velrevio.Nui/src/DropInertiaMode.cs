namespace Velrevio.Nui
{
    /// <summary>
    /// UseInertiaProcessor is zero, so it is this enum's default value.
    /// </summary>
    public enum DropInertiaMode
    {
        /// <summary>
        /// Use the item's inertia processor to provide the target's final position.
        /// </summary>
        UseInertiaProcessor = 0,

        /// <summary>
        /// Use the drop round's target's final position.
        /// </summary>
        UseDropTarget,
    }
}
