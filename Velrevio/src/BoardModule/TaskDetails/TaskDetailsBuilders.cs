/*
 * Builds view models for the task-details popup from model objects: comment entries, editable
 * additional fields, and members that can be assigned to a task. Each builder copies model values
 * into a new view model. It then wires commands or events whose lambdas capture the passed board,
 * context and container, so later user actions run against those same objects. Comment and member
 * actions go to TaskDetailsCommanding, while field edits go back through an
 * UpdateTaskAdditionalFieldsCI command. Comment colors come from an integer-to-color converter
 * keyed by the author's position in the workspace member list.
 */
using Velrevio.BoardModule.ViewModels;
using Velrevio.BoardModule.Views;
using Velrevio.Common.Localization;
using Velrevio.Common.Utils;
using Velrevio.Model;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Utils;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using Velrevio.Common.Converters;

namespace Velrevio.BoardModule.TaskDetails
{
    public static class TaskDetailsBuilders
    {
        public static CommentViewModel BuildCommentViewModel(Model.Task task, TaskDetailsViewModel detailsVM, Comment comment, Board board, IVelrevioWorkspaceContext context, IUnityContainer unity, TaskDetailsPopupView detailsPopup)
        {
            // This is read before the new view model exists, so it is the comment shown just
            // before this one. IsSameUser compares against its author, and an empty list gives
            // null and IsSameUser false.
            var lastcomment = detailsVM.TaskComments.LastOrDefault();
            // Single throws when no workspace member, or more than one, has the comment author's
            // id.
            var workspaceMember = board.Workspace.Members.Single(m => m.Id.Equals(comment.CreatedById));
            var currentUserId = context.ClientContext.CurrentUser.Id;
            // This counts every WorkspaceMember in the memory repository, not only this board's
            // workspace. Under 8 members, each author gets a color from their index, for example
            // index 2 gives the converter's color for 2. With 8 or more members, all comments
            // share one fixed color string.
            var membercount = context.MemoryContext.GetRepository<WorkspaceMember>().GetAll().Count();
            // IsLeft is true for the current user's own comments. When the user record is missing,
            // the name falls back to a localized string and no photo is loaded. A photo is also
            // skipped when its bytes are null or empty.
            var Comment = new CommentViewModel()
            {
                Id = comment.Id,
                Content = comment.Content,
                wsMember = workspaceMember,
                CommentColor = (membercount) < 8 ? GetColorForUserOrder(board.Workspace.Members.IndexOf(workspaceMember)) : "#83c0c0c0",
                IsLeft = context.ClientContext.CurrentUser.Id.Equals(workspaceMember.UserId),
                IsSameUser = lastcomment != null ? workspaceMember.Id.Equals(lastcomment.wsMember.Id) : false,
                User = (workspaceMember.User != null) ? workspaceMember.User.Firstname + " " + workspaceMember.User.Lastname : ResourceManager.Current.GetString("BoardControllerVMBuilder.UserNotFound"),
                HasPhoto = workspaceMember.User != null && workspaceMember.User.UserPhoto != null && workspaceMember.User.UserPhoto.Length != 0,
                IsCommentInEditMode = false,
                Date = comment.Date,
                Photo = workspaceMember.User != null && workspaceMember.User.UserPhoto != null && workspaceMember.User.UserPhoto.Length != 0 ? UserPhotoCache.RetrievePhoto(workspaceMember.UserId, workspaceMember.User.UserPhoto) : null,
            };
            // The lambdas capture the Comment variable, so they read the view model's Id and
            // wsMember when they run. currentUserId was read once, at build time.
            Comment.RemoveCommentCommand = new DelegateCommand(() => TaskDetailsCommanding.ExecuteRemoveComment(Comment.Id, detailsVM, unity, context), () =>
            {
                return TaskDetailsCommanding.CanExecuteRemoveComment(currentUserId, Comment.wsMember);
            });

            // Editing is gated by CanExecuteRemoveOrEditComment, which takes its arguments in the
            // opposite order to the removal check.
            Comment.EditCommentCommand = new DelegateCommand(() => TaskDetailsCommanding.ExecuteEditComment(Comment, detailsVM, unity, context, detailsPopup), () =>
            {
                return TaskDetailsCommanding.CanExecuteRemoveOrEditComment(Comment.wsMember, currentUserId);
            });

            // The scroll request is raised with true on every build, whether or not the caller
            // ends up showing the comment.
            detailsVM.ScrollRequest.Raise(null, true);
            return Comment;
        }

        /// <summary>
        /// Wraps one additional task field and sends every later user edit back to the model as a
        /// single-field update command.
        /// </summary>
        public static TaskFieldVM BuildTaskFieldVM(TaskField field, Board board, IUnityContainer unity, IVelrevioWorkspaceContext context)
        {
            var fieldVM = new TaskFieldVM();
            fieldVM.Name = field.Name;
            fieldVM.Value = field.Value;
            fieldVM.AllowHtml = field.AllowHtml;
            fieldVM.Type = field.Type;

            // The model value is linked to ValueSetter rather than Value, while AllowHtml and Type
            // are linked directly.
            ExpressionHelper.Bind<string, TaskFieldVM, TaskField>(() => fieldVM.ValueSetter, () => field.Value, fieldVM, field);
            ExpressionHelper.Bind<bool, TaskFieldVM, TaskField>(() => fieldVM.AllowHtml, () => field.AllowHtml, fieldVM, field);
            ExpressionHelper.Bind<string, TaskFieldVM, TaskField>(() => fieldVM.Type, () => field.Type, fieldVM, field);

            // Each update builds a new command and sends a copy of the field. The copy takes Name
            // and Value from the view model, and Id, Type, TaskId, ShowOnCard and AllowHtml from
            // the model field.
            fieldVM.PropertyUpdated += (o, e) =>
            {
                var taskCommand = new UpdateTaskAdditionalFieldsCI(context, unity.Resolve<IEventAggregator>());
                var fields = new List<TaskField>();
                fields.Add(new TaskField()
                {
                    Id = field.Id,
                    Name = fieldVM.Name,
                    Type = field.Type,
                    TaskId = field.TaskId,
                    Value = fieldVM.Value,
                    ShowOnCard = field.ShowOnCard,
                    AllowHtml = field.AllowHtml
                });
                taskCommand.Do(board.Id, field.TaskId, fields, false, false);
            };
            return fieldVM;
        }

        /// <summary>
        /// member.User is dereferenced without a check, so a member without a user record throws
        /// here. The photo is loaded only when its bytes are non-empty.
        /// </summary>
        public static AssignableMemberViewModel BuildWorkspaceMemberViewModel(WorkspaceMember member, IUnityContainer unity, Board board, IVelrevioWorkspaceContext context)
        {
            var vm = new AssignableMemberViewModel()
            {
                UserId = member.User.Id,
                Firstname = member.User.Firstname,
                Lastname = member.User.Lastname,
                UserPhoto = member.User.UserPhoto != null && member.User.UserPhoto.Length != 0 ? UserPhotoCache.RetrievePhoto(member.UserId, member.User.UserPhoto) : null,
                UserHasPhoto = member.User.UserPhoto != null && member.User.UserPhoto.Length != 0,
                IsVisibleInTeam = member.IsVisibleInTeam,
                AssignCommand = new Common.Command<TaskDetailsViewModel>((t) => TaskDetailsCommanding.ExecuteAssignUserCommand(t, member.User.Id, unity, board, context),
                    (t) =>
                    {
                        // Assignment is disabled only when the task is already assigned to this
                        // member's user. A null parameter or an unassigned task leaves it enabled.
                        if (t != null && t.TaskVM.AssignedTo != null && member.UserId.Equals(t.TaskVM.AssignedTo.UserId))
                            return false;
                        return true;
                    })
            };
            return vm;
        }

        static string GetColorForUserOrder(int order)
        {
            var c = new IntToColorConverter();
            // The as cast gives null when the converter returns anything other than a string.
            return c.Convert(order, typeof(string), null, null) as string;
        }
    }

}
