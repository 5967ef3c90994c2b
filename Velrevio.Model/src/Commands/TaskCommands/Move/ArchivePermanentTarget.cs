/*
 * Archive target whose only change to ArchiveTargetBase is an IsDeleted that always returns true.
 */
using Velrevio.Model.Data;

namespace Velrevio.Model.Commands.TaskCommands.Move
{
    public class ArchivePermanentTarget : ArchiveTargetBase
    {
        protected override bool IsDeleted
        {
            get
            {
                return true;
            }
        }
    }
}
