/*
 * Contract for a command that checks, then performs, a drop of data at an integer position,
 * returning a DropResult.
 */
namespace Velrevio.Nui.Behaviors
{
    public interface IListDropCommand
    {
        bool CanExecute(object data, int position);
        DropResult Execute(object data, int position);
    }
}
