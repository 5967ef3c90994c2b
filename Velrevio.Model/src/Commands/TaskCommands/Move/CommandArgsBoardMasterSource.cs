/*
 * Move source whose child task references come from lists passed in command arguments, not from
 * the database. Each lookup matches the child's Id against the TaskId of the supplied references.
 * It then rebuilds a live TaskReference through MoveHelpers, which may move the reference to the
 * board's first column.
 */
namespace Velrevio.Model.Commands.TaskCommands.Move
{
    using System.Collections.Generic;
    using System.Linq;

    using Velrevio.Model.Data;
    using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;

    public class CommandArgsBoardMasterSource : BoardSourceBase
    {
        private List<CommandArgsTask> tasks;
        private List<CommandArgsTaskReference> taskReferences;

        public CommandArgsBoardMasterSource(List<CommandArgsTask> tasks, List<CommandArgsTaskReference> taskReferences)
        {
            this.tasks = tasks;
            this.taskReferences = taskReferences;
        }
        /// <summary>
        /// Throws InvalidOperationException unless exactly one supplied reference has the child's
        /// id.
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
