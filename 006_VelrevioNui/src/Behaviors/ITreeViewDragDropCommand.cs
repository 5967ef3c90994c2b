namespace Velrevio.Nui.Behaviors
{
    public interface ITreeViewDragDropCommand
    {
        bool CanExecute(object source, object target);
        /// <summary>
        /// Execute returns a bool, unlike IListDropCommand, which returns a DropResult.
        /// </summary>
        bool Execute(object source, object target);
    }
}
