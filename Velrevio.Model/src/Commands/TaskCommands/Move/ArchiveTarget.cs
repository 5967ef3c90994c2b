/*
 * Archives tasks with the base behaviour, leaving IsDeleted false.
 */
namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public class ArchiveTarget : ArchiveTargetBase
    {
    }
}
