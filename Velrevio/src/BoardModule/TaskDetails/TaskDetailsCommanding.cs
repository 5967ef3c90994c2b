/*
 * Static helpers behind the task details popup that fill a TaskDetailsViewModel's comment summary
 * and comment list from a Model.Task, and carry out the assign, comment, follow and unfollow
 * actions. Each action updates the view model or popup view, then runs a command object built from
 * the workspace context and the IEventAggregator resolved from Unity. The assign, add, remove,
 * follow and unfollow actions also publish an AnalyticsEvent whose Url names the action. Workspace
 * members are looked up in the in-memory WorkspaceMember repository. The CanExecute methods gate
 * actions by matching the current user id against a comment's author or the assignable members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.BoardModule.ViewModels;
using Velrevio.BoardModule.Views;
using Velrevio.Common.Events;
using Velrevio.Model;
using Velrevio.Model.Commands.TaskCommands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace Velrevio.BoardModule.TaskDetails
{
    public static class TaskDetailsCommanding
    {
        /// <summary>
        /// Fills the summary fields from the last element of task.Comments, sets the task card's
        /// HasComments flag, then rebuilds the full comment list.
        /// </summary>
        public static void BuildCommentsVM(Model.Task task, TaskDetailsViewModel detailsVM, TaskViewModel taskVM, 
            Board board, IVelrevioWorkspaceContext context, IUnityContainer unity, TaskDetailsPopupView detailsPopup)
        {
            // The author name comes from the workspace member whose id equals the comment's
            // CreatedById. With no comments the author is an empty string, while content and date
            // show "-".
            detailsVM.LastCommentAuthor =
                task.Comments.LastOrDefault() != null
                    ? context.MemoryContext.GetRepository<WorkspaceMember>().Exact(task.Comments.LastOrDefault().CreatedById).User.Firstname + " " +
                      context.MemoryContext.GetRepository<WorkspaceMember>().Exact(task.Comments.LastOrDefault().CreatedById).User.Lastname
                    : "";
            detailsVM.LastComment = task.Comments.LastOrDefault() != null
                ? task.Comments.LastOrDefault().Content
                : "-";
            detailsVM.LastCommentDate = task.Comments.LastOrDefault() != null
                ? "" + task.Comments.LastOrDefault().Date
                : "-";
            // The count is turned into text by concatenation, so three comments give "3" and none
            // give "0".
            detailsVM.CommentCount = "" + task.Comments.Count();

            taskVM.HasComments = task.Comments.Any();

            UpdateCommentsCollection(task, detailsVM, board, context, unity, detailsPopup);
        }

        /// <summary>
        /// Builds one CommentViewModel per comment, orders them by date and marks comments that
        /// follow one from the same author.
        /// </summary>
        private static void UpdateCommentsCollection(Model.Task task, TaskDetailsViewModel detailsVM, Board board,
            IVelrevioWorkspaceContext context, IUnityContainer unity, TaskDetailsPopupView detailsPopup)
        {

            // A new collection instance is assigned on each call, replacing the previous list
            // rather than editing it.
            detailsVM.TaskComments = new System.Collections.ObjectModel.ObservableCollection<CommentViewModel>(
                task.OrderedComments.Select(c => TaskDetailsBuilders.BuildCommentViewModel(task, detailsVM, c, board, context, unity, detailsPopup)));


            // Sort the comments by date
            for (var i = 0; i < detailsVM.TaskComments.Count; i++)
            {
                // Every pair is compared and items i and j are swapped when i is earlier, which
                // leaves the list oldest first. Dates [2,1,3] become [3,1,2] after i=0, [1,3,2]
                // after i=1 and [1,2,3] after i=2. Equal dates are never swapped.
                for (var j = 0; j < detailsVM.TaskComments.Count; j++)
                {
                    if (detailsVM.TaskComments[i].Date < detailsVM.TaskComments[j].Date)
                    {
                        {
                            var temp = detailsVM.TaskComments[j];
                            detailsVM.TaskComments[j] = detailsVM.TaskComments[i];
                            detailsVM.TaskComments[i] = temp;
                        }
                    }
                }
            }


            CommentViewModel previousComment = null;
            for (var i = 0; i < detailsVM.TaskComments.Count; i++)
            {
                // IsSameUser is true only when this comment's member id equals the previous
                // comment's; the first comment is always false. Authors A, A, B give false, true,
                // false.
                if (previousComment != null)
                    detailsVM.TaskComments[i].IsSameUser = previousComment != null &&
                                                           detailsVM.TaskComments[i].wsMember.Id.Equals(previousComment.wsMember.Id);
                else
                    detailsVM.TaskComments[i].IsSameUser = false;

                previousComment = detailsVM.TaskComments[i];
            }
        }

        /// <summary>
        /// Sets AssignedTo on the task view model before the command runs, so the view changes
        /// without waiting for it. Single throws when no member, or more than one, has the given
        /// user id.
        /// </summary>
        public static void ExecuteAssignUserCommand(TaskDetailsViewModel taskDetailsVM,
            Guid userId, IUnityContainer unity, Board board, IVelrevioWorkspaceContext context)
        {
            var assignedUser = context.MemoryContext.GetRepository<WorkspaceMember>().Single(m => m.User.Id == userId);
            taskDetailsVM.TaskVM.AssignedTo = assignedUser;

            new AssignTaskCI(context, unity.Resolve<IEventAggregator>())
                .Do(board.Id, taskDetailsVM.TaskVM.Id, assignedUser.Id, board.WorkspaceId, true);

            
            unity.Resolve<IEventAggregator>().GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
            {
                Title = "Board",
                Url = "Board/TaskDetails/AssignUser"

            });
        }

        public static void ExecuteAddComment(TaskViewModel taskVM, TaskDetailsViewModel detailsVM, IUnityContainer unity,
            IVelrevioWorkspaceContext context, TaskDetailsPopupView detailsPopup, 
            IEnumerable<AssignableMemberViewModel> workspaceMembers)
        {
            // Focus is first moved to a placeholder field; the return paths below put it back on
            // the comment input, except the edit-mode return.
            detailsPopup.FakeFieldToFocus.Focus();

            // A null input sends nothing and only refocuses the input.
            if (detailsVM.CommentContent == null)
            {
                detailsPopup.Comments.CommentContent.Focus();
                return;
            }

            // Whitespace-only input also leaves edit mode on all comments and clears the input
            // without sending.
            if (detailsVM.CommentContent.Trim().Length == 0)
            {
                detailsVM.TaskComments.Do(tc => tc.IsCommentInEditMode = false);
                detailsVM.CommentContent = "";
                detailsPopup.Comments.CommentContent.Focus();
                return;

            } // For some reason the raised event in CommentGotFocus method is not working when pressing ctrl+Return

            
            // The same membership test as CanExecuteAddComment: the current user must be among the
            // assignable members.
            var valid = workspaceMembers.Select(wsm => wsm.UserId);
            if (!valid.Contains(context.ClientContext.CurrentUser.Id))
            {
                detailsPopup.Comments.CommentContent.Focus();
                return;
            }

            // No comment is added while any comment is being edited; this return leaves focus on
            // the placeholder field.
            if (detailsVM.TaskComments.Any(c => c.IsCommentInEditMode))
                return;

            var eventAggreegator = unity.Resolve<IEventAggregator>();
            var taskId = taskVM.Id;
            // Single throws if the current user has no matching member, or several.
            var wsm = context.MemoryContext.GetRepository<WorkspaceMember>()
                .Single(wm => wm.UserId.Equals(context.ClientContext.CurrentUser.Id));
            var memberId = wsm.Id;
            var comment = detailsVM.CommentContent;
            // The comment id is created here and passed to the command.
            var commentId = Guid.NewGuid();
            new AddCommentCI(context, eventAggreegator).Do(comment, memberId, taskId, commentId);
            // The input is cleared only after the command has been issued.
            detailsVM.CommentContent = "";
            detailsPopup.Comments.CommentContent.Focus();
            unity.Resolve<IEventAggregator>().GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
            {
                Title = "Board",
                Url = "Board/TaskDetails/AddComment"

            });
        }

        /// <summary>
        /// Leaves edit mode on every comment and clears the input before and after removing the
        /// comment with the given id.
        /// </summary>
        public static void ExecuteRemoveComment(Guid id,
            TaskDetailsViewModel detailsVM, IUnityContainer unity, IVelrevioWorkspaceContext context)
        {
            detailsVM.TaskComments.Do(c => c.IsCommentInEditMode = false);
            new RemoveCommentCI(context, unity.Resolve<IEventAggregator>()).Do(id);
            detailsVM.CommentContent = "";
            unity.Resolve<IEventAggregator>().GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
            {
                Title = "Board",
                Url = "Board/TaskDetails/RemoveComment"

            });
        }

        /// <summary>
        /// Acts as a toggle: a comment not in edit mode enters it, and one already in edit mode is
        /// saved and closed.
        /// </summary>
        public static void ExecuteEditComment(CommentViewModel commentVM,
            TaskDetailsViewModel detailsVM, IUnityContainer unity, IVelrevioWorkspaceContext context, TaskDetailsPopupView detailsPopup)
        {
            if (commentVM.IsCommentInEditMode)
            {
                detailsPopup.Comments.CommentContent.Focus();

                // A null edit ends edit mode for all comments without saving.
                if (commentVM.Content == null)
                {
                    detailsVM.TaskComments.Do(tc => tc.IsCommentInEditMode = false);
                    detailsPopup.Comments.CommentContent.Focus();
                    return;
                }

                // A whitespace-only edit is discarded: edit mode ends and the comment keeps its
                // stored content.
                if (commentVM.Content.Trim().Length == 0)
                {
                    detailsVM.TaskComments.Do(tc => tc.IsCommentInEditMode = false);
                    commentVM.IsCommentInEditMode = false;
                    detailsVM.CommentContent = "";
                    detailsPopup.Comments.CommentContent.Focus();
                    return;
                }

                var eventAggreegator = unity.Resolve<IEventAggregator>();
                // The content is sent as typed, without trimming.
                new EditCommentCI(context, eventAggreegator).Do(commentVM.Id, commentVM.Content);

                detailsPopup.Comments.CommentContent.Focus(); 
                // For some reason the raised event in CommentGotFocus method is not working when pressing ctrl+Return

                detailsVM.TaskComments.Do(tc => tc.IsCommentInEditMode = false);
                return;
            }

            // Edit mode is cleared on all comments first, so only this one is left in it, then its
            // text is selected through SelectTextRequest.
            detailsVM.TaskComments.Do(tc => tc.IsCommentInEditMode = false);
            commentVM.IsCommentInEditMode = true;
            commentVM.SelectTextRequest.Raise(null, true);
        }

        /// <summary>
        /// Resolves the current user's member with Single, adds it to the task's notify list and
        /// sets IsFollowed right after issuing the command.
        /// </summary>
        public static void ExecuteFollowTask(TaskDetailsViewModel detailsVM, IVelrevioWorkspaceContext context, IEventAggregator eventAggregator, Guid taskId, Guid currentUserId)
        {
            var workspaceMemberUser = context.MemoryContext.GetRepository<WorkspaceMember>().Single(m => m.User.Id == currentUserId);
            new AddMemberToNotifyListCI(context, eventAggregator).Do(workspaceMemberUser.Id, taskId);
            detailsVM.IsFollowed = true;
            eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
            {
                Title = "Board",
                Url = "Board/TaskDetails/FollowTask"

            });
        }

        /// <summary>
        /// Mirror of ExecuteFollowTask: removes the member from the notify list and clears
        /// IsFollowed.
        /// </summary>
        public static void ExecuteUnfollowTask(TaskDetailsViewModel detailsVM, IVelrevioWorkspaceContext context, IEventAggregator eventAggregator, Guid taskId, Guid currentUserId)
        {
            var workspaceMemberUser = context.MemoryContext.GetRepository<WorkspaceMember>().Single(m => m.User.Id == currentUserId);
            new RemoveMemberFromNotifyListCI(context, eventAggregator).Do(workspaceMemberUser.Id, taskId);
            detailsVM.IsFollowed = false;
            eventAggregator.GetEvent<AnalyticsEvent>().Publish(new AnalyticsEventArgs
            {
                Title = "Board",
                Url = "Board/TaskDetails/UnfollowTask"

            });
        }

        #region Can Execute Commands

        /// <summary>
        /// True only for a non-null member whose UserId equals the current user; a null author
        /// gives false.
        /// </summary>
        public static bool CanExecuteRemoveComment(Guid currentUserId, Model.WorkspaceMember wsMember)
        {
            return wsMember != null && wsMember.UserId.Equals(currentUserId);
        }

        /// <summary>
        /// Same test as CanExecuteRemoveComment, with the arguments in reverse order.
        /// </summary>
        public static bool CanExecuteRemoveOrEditComment(Model.WorkspaceMember wsMember, Guid currentUserId)
        {
            return wsMember != null && wsMember.UserId.Equals(currentUserId);
        }

        /// <summary>
        /// True only when currentUserId is among the members' UserId values; an empty list gives
        /// false.
        /// </summary>
        public static bool CanExecuteAddComment(TaskViewModel taskVM, Guid currentUserId,
            IEnumerable<AssignableMemberViewModel> workspaceMembers)
        {
            var valid = workspaceMembers.Select(wsm => wsm.UserId);
            if (valid.Contains(currentUserId))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
