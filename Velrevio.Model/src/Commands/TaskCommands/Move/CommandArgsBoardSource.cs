/*
 * Move source that answers child reference lookups from lists in command arguments. It finds the
 * single supplied reference whose TaskId equals the child's Id and rebuilds a live TaskReference
 * from it through MoveHelpers, which can substitute the board's first column.
 */
namespace Velrevio.Model.Commands.TaskCommands.Move
{
    using System.Collections.Generic;
    using System.Linq;

    using Velrevio.Model.Data;
    using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;

    public class CommandArgsBoardSource : BoardSourceBase
    {
        private List<CommandArgsTask> tasks;
        private List<CommandArgsTaskReference> taskReferences;

        public CommandArgsBoardSource(List<CommandArgsTask> tasks, List<CommandArgsTaskReference> taskReferences)
        {
            this.tasks = tasks;
            this.taskReferences = taskReferences;
        }
        /// <summary>
        /// Throws InvalidOperationException when no supplied reference, or more than one, carries
        /// the child's id.
        /// </summary>
        protected override TaskReference GetChildReferenceInfo(IObjectContext context, Task child)
        {
            return MoveHelpers.TaskReferenceFromArchive(context, this.taskReferences.Single(tr => tr.TaskId.Equals(child.Id)), child);
        }

        protected override TaskReference TakeChildReference(IObjectContext context, Task child, bool removeChildReference)
        {
            return MoveHelpers.TaskReferenceFromArchive(context, this.taskReferences.Single(tr => tr.TaskId.Equals(child.Id)), child);
        }
    }
}
