/*
 * Deletes a workspace with everything that depends on it, and creates a new workspace with one
 * board and its creator as admin. Against a MemoryContext, deletion only publishes a
 * WorkspaceDeletedEvent carrying the id. Against any other context it archives the workspace, then
 * deletes dependent records children-first: task references, tasks, columns, lanes, row and
 * section links, rows, sections, boards, then tasks tied to members or categories, the members,
 * the categories, fields, attachments and logs, and finally the workspace itself. Deletion has no
 * real undo, and redo replays the same args. Creation rejects a duplicate name and adds the
 * workspace before its admin member.
 */
using Velrevio.Model.Data;
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using System.Linq;
using System.Runtime.Serialization;
using Velrevio.Model.Events;
using Velrevio.Model.Utils;

namespace Velrevio.Model.Commands.WorkspaceCommands
{
    public class DeleteWorkspaceCommand : VelrevioCommand<DeleteWorkspaceCommandArgs, DeleteWorkspaceCommandUndoArgs>
    {
        /// <summary>
        /// Used only in the MemoryContext branch of Execute, to announce the deletion.
        /// </summary>
        private IEventAggregator eventAggregator;

        public DeleteWorkspaceCommand(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// CurrentUserId is what gets passed to ArchiveHelper.ArchiveWorkspace when Execute runs.
        /// </summary>
        public DeleteWorkspaceCommandArgs BuildCommandArgs(Guid workspaceId, Guid currentUserId)
        {
            return new DeleteWorkspaceCommandArgs
            {
                WorkspaceId = workspaceId,
                CurrentUserId = currentUserId
            };
        }

        /// <summary>
        /// The undo args carry no data, and ExecuteUndo is empty, so undoing this command restores
        /// nothing.
        /// </summary>
        public override DeleteWorkspaceCommandUndoArgs BuildUndoCommandArgs(IObjectContext context, DeleteWorkspaceCommandArgs args)
        {
            return new DeleteWorkspaceCommandUndoArgs();
        }

        /// <summary>
        /// Redo reuses the original args unchanged.
        /// </summary>
        public override DeleteWorkspaceCommandArgs BuildRedoCommandArgs(IObjectContext context, DeleteWorkspaceCommandArgs oldArgs, DeleteWorkspaceCommandUndoArgs undoArgs)
        {
            return oldArgs;
        }

        public override void Execute(IObjectContext context, DeleteWorkspaceCommandArgs args)
        {
            // In memory nothing is removed here; the event carries only the workspace id and
            // leaves the rest to its subscribers.
            if (context is MemoryContext)
            {
                this.eventAggregator.GetEvent<WorkspaceDeletedEvent>().Publish(args.WorkspaceId);
            }
            else
            {
                var workspace = context.GetRepository<Workspace>().Single(w => w.Id.Equals(args.WorkspaceId));

                // Archiving is called while the workspace and all its records still exist, before
                // any delete below.
                ArchiveHelper.ArchiveWorkspace(context,
                    args.CurrentUserId,
                    null,
                    workspace);

                // The boards are materialised with ToList, and boardIds is the key that the
                // lookups for task references, rows and sections filter on.
                var boards = context.GetRepository<Board>().Find(b => b.WorkspaceId.Equals(args.WorkspaceId)).ToList();
                var boardIds = boards.Select(b => b.Id).ToList();

                // Task references on these boards are removed before the tasks they point to.
                var boardTasksRefs = context.GetRepository<TaskReference>().Find(tr => boardIds.Contains(tr.BoardId)).ToList();
                boardTasksRefs.Do(tr => context.GetRepository<TaskReference>().Delete(tr));

                // taskIds is captured before RemoveTask deletes the tasks, because the TaskField
                // and Attachment sweeps further down match on these ids.
                var tasks = context.GetRepository<Task>().Find(t => t.WorkspaceId.Equals(args.WorkspaceId)).ToList();
                var taskIds = tasks.Select(t => t.Id).ToList();

                tasks.Do(t => RemoveTask(context, t));

                // rowIds is taken now because the rows are deleted further down and the
                // section-row links are matched by row id.
                var rows = context.GetRepository<BoardRow>().Find(br => boardIds.Contains(br.BoardId));
                var rowIds = rows.Select(r => r.Id).ToList();
                var sections = context.GetRepository<BoardSection>().Find(s => boardIds.Contains(s.BoardId)).ToList();
                var sectionids = sections.Select(s => s.Id).ToList();
                // Lanes are found through section ids and columns through lane ids, following the
                // chain board to section to lane to column.
                var lanes = context.GetRepository<BoardLane>().Find(l => sectionids.Contains(l.SectionId)).ToList();
                var lanesIds = lanes.Select(l => l.Id).ToList();

                // Columns go before lanes, and lanes before sections, so no child outlives its
                // parent.
                var boardColumns = context.GetRepository<BoardColumn>().Find(c => lanesIds.Contains(c.LaneId)).ToList();
                boardColumns.Do(c => context.GetRepository<BoardColumn>().Delete(c));

                lanes.Do(l => context.GetRepository<BoardLane>().Delete(l));

                // Section-row links are matched by row id and deleted before the rows themselves.
                var boardRows = context.GetRepository<BoardSectionRow>().Find(sr => rowIds.Contains(sr.RowId)).ToList();
                boardRows.Do(sr => context.GetRepository<BoardSectionRow>().Delete(sr));

                rows.Do(r => context.GetRepository<BoardRow>().Delete(r));

                // A second pass matches links by section id, which covers any link whose row id
                // was not in rowIds.
                var boardSections = context.GetRepository<BoardSectionRow>().Find(sr => sectionids.Contains(sr.SectionId)).ToList();
                boardSections.Do(sr => context.GetRepository<BoardSectionRow>().Delete(sr));

                sections.Do(s => context.GetRepository<BoardSection>().Delete(s));

                // Boards are deleted only after all their task references, rows, sections, lanes
                // and columns are gone.
                boards.Do(b => context.GetRepository<Board>().Delete(b));

                // Tasks assigned to any of this workspace's members are removed, and their ids are
                // put at the front of taskIds so the field and attachment sweeps include them.
                var membIds = workspace.Members.Select(m => m.Id).ToList();
                var memberTasks = context.GetRepository<Task>().Find(t => t.AssignedToId.HasValue && membIds.Contains(t.AssignedToId.Value)).ToList();
                taskIds.InsertRange(0, memberTasks.Select(t => t.Id).ToList());
                memberTasks.Do(t => RemoveTask(context, t));

                // The guard is needed because the do-while body runs once before its check. With 3
                // members, i starts at 2 and deletes indexes 2, 1 and 0. Walking from the end
                // keeps lower indexes valid if a delete shrinks Members. User and Workspace are
                // cleared on each member before it is deleted.
                if (workspace.Members.Count() > 0)
                {
                    int i = workspace.Members.IndexOf(workspace.Members.Last());
                    do
                    {
                        WorkspaceMember item = workspace.Members.ElementAt(i);
                        item.User = null;
                        item.Workspace = null;
                        context.GetRepository<WorkspaceMember>().Delete(item);
                        i--;
                    } while (i >= 0);
                }

                // Tasks filed under any of the workspace's categories are handled the same way as
                // member tasks.
                var catIds = workspace.Categories.Select(c => c.Id).ToList();
                var categoryTasks = context.GetRepository<Task>().Find(t => t.CategoryId.HasValue && catIds.Contains(t.CategoryId.Value)).ToList();
                taskIds.InsertRange(0, categoryTasks.Select(t => t.Id).ToList());
                categoryTasks.Do(t => RemoveTask(context, t));

                if (workspace.Categories.Count > 0)
                {
                    // Only root categories are passed in, because DeleteCategory recurses through
                    // ChildCategories and so clears each whole tree.
                    var rootCategories = workspace.Categories.Where(o => !o.ParentCategoryId.HasValue).ToList();
                    for (int i = rootCategories.Count - 1; i >= 0; --i)
                        DeleteCategory(context, rootCategories[i]);
                }

                // taskIds may hold an id more than once after the inserts above. That does not
                // change which rows Contains matches.
                var taskFields = context.GetRepository<TaskField>().Find(tf => taskIds.Contains(tf.TaskId));
                taskFields.Do(tf => context.GetRepository<TaskField>().Delete(tf));

                var attachments = context.GetRepository<Attachment>().Find(ta => taskIds.Contains(ta.TaskId));
                attachments.Do(ta => context.GetRepository<Attachment>().Delete(ta));

                // Remaining-work changes and the three log kinds below are matched by WorkspaceId
                // directly, not through tasks.
                var rwcs = context.GetRepository<RemainingWorkChange>().Find(wc => wc.WorkspaceId.Equals(args.WorkspaceId)).ToList();
                rwcs.Do(wc =>
                {
                    context.GetRepository<RemainingWorkChange>().Delete(wc);
                });

                var loggedActivities = context.GetRepository<LoggedActivity>().Find(la => la.WorkspaceId.Equals(args.WorkspaceId)).ToList();
                loggedActivities.Do(la =>
                {
                    context.GetRepository<LoggedActivity>().Delete(la);
                });

                var taskMoveLogs = context.GetRepository<TaskMoveLog>().Find(tm => tm.WorkspaceId.Equals(args.WorkspaceId)).ToList();
                taskMoveLogs.Do(tm =>
                {
                    context.GetRepository<TaskMoveLog>().Delete(tm);
                });

                var taskChangeLogs = context.GetRepository<TaskChangeLog>().Find(tcl => tcl.WorkspaceId.Equals(args.WorkspaceId)).ToList();
                taskChangeLogs.Do(tcl =>
                {
                    context.GetRepository<TaskChangeLog>().Delete(tcl);
                });

                // The workspace is deleted last, once nothing above still refers to it.
                context.GetRepository<Workspace>().Delete(workspace);
            }
        }

        /// <summary>
        /// Deletes in post-order. For A with children B and C, the C subtree goes first, then the B
        /// subtree, then A. Going from the last index down keeps the remaining indexes valid if a
        /// delete shrinks ChildCategories.
        /// </summary>
        private void DeleteCategory(IObjectContext context, Category category)
        {
            for (int i = category.ChildCategories.Count - 1; i >= 0; i--)
                DeleteCategory(context, category.ChildCategories[i]);

            context.GetRepository<Category>().Delete(category);
        }

        public override void ExecuteUndo(IObjectContext context, DeleteWorkspaceCommandUndoArgs undoArgs)
        {
        }

        /// <summary>
        /// Each collection is copied with ToList before its items are deleted, so the loop does not
        /// run over a collection that the delete may change. The task itself is deleted only after
        /// its notify maps, comments, attachments and fields.
        /// </summary>
        private void RemoveTask(IObjectContext context, Task task)
        {
            task.MemberMaps.ToList().Do(nm =>
            {
                context.GetRepository<NotifyMap>().Delete(nm);
            });

            task.Comments.ToList().Do(c =>
            {
                context.GetRepository<Comment>().Delete(c);
            });

            task.Attachments.ToList().Do(a =>
            {
                context.GetRepository<Attachment>().Delete(a);
            });
            task.Fields.ToList().Do(f =>
            {
                context.GetRepository<TaskField>().Delete(f);
            });
            context.GetRepository<Task>().Delete(task);
        }
    }

    /// <summary>
    /// The arguments for workspace creation, marked for data-contract serialization. BoardTemplate
    /// is handed to the template serializer and IntegrationUrl is copied onto the new board.
    /// </summary>
    [DataContract]
    public class NewWorkspaceCommandArgs : VelrevioCommandArgs
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string BoardTemplate { get; set; }
        [DataMember]
        public string IntegrationUrl { get; set; }
    }

    /// <summary>
    /// Creation has no undo-args type.
    /// </summary>
    public class NewWorkspaceCommand : VelrevioCommand<NewWorkspaceCommandArgs>
    {
        private readonly IBoardTemplateSerializer templateSerializer;

        public NewWorkspaceCommand(IBoardTemplateSerializer templateSerializer)
        {
            this.templateSerializer = templateSerializer;
        }

        /// <summary>
        /// userId must identify an existing User, because Execute looks it up with Single and
        /// stamps that user's name as CreatedBy.
        /// </summary>
        public NewWorkspaceCommandArgs BuildCommandArgs(Guid userId, Guid id, string name, string boardTemplate, string integrationUrl)
        {
            return new NewWorkspaceCommandArgs()
            {
                UserId = userId,
                Id = id,
                Name = name,
                BoardTemplate = boardTemplate,
                IntegrationUrl = integrationUrl
            };
        }

        public override void Execute(IObjectContext context, NewWorkspaceCommandArgs args)
        {
            // Any workspace already using the name makes the command throw before anything is
            // built or added.
            int workspaceCount = context.GetRepository<Workspace>().Find(w => w.Name.Equals(args.Name)).Count();
            if (workspaceCount > 0)
                throw new InvalidOperationException(string.Format("Workspace named '{0}' already exists!", args.Name));

            var user = context.GetRepository<User>().Single(u => u.Id.Equals(args.UserId));
            var workspace = new Workspace
            {
                Id = args.Id,
                Name = args.Name,
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
            };

            // The board is built from the template for this user, then named after the workspace
            // and linked to it through OrderedBoards.
            Board newBoard = templateSerializer.BoardFromTemplate(user, args.BoardTemplate);
            newBoard.IntegrationUrl = args.IntegrationUrl;
            workspace.OrderedBoards.Add(newBoard);
            newBoard.Name = workspace.Name;

            // Allow board overflow only after it's added to a workspace
            newBoard.AllowOverFlow = true;

            // The workspace is added before its member, and the member points back to it through
            // WorkspaceId set to args.Id.
            context.GetRepository<Workspace>().Add(workspace);

            // The creator becomes an Admin member with every capability flag set and is visible in
            // the team. CreatedDate uses local time.
            var workspaceMember = new WorkspaceMember()
            {
                CreatedBy = user.Name,
                CreatedDate = DateTime.Now,
                Id = Guid.NewGuid(),
                UserId = user.Id,
                WorkspaceId = args.Id,
                User = user,
                PermissionLevel = (int)Common.PermissionLevel.Admin,
                Email = user.Email,
                IsVisibleInTeam = true,
                CanChangeScope = true,
                CanDeleteTasks = true,
                CanSynchronise = true
            };

            workspace.OrderedMembers.Add(workspaceMember);

            context.GetRepository<WorkspaceMember>().Add(workspaceMember);
        }
    }
}
