/*
 * Copies an entity graph into the object context given to the constructor: workspaces with their
 * boards, sections, lanes, columns, rows, task references, members, tasks and categories, plus
 * groups, users and log records. Each copy keeps its source Id. Each Copy method builds a new
 * instance from the source's scalar values, recurses into child collections, and adds the result
 * to the repository for its type. Links to other entities are not copied as object references;
 * Bind gives the binding context a deferred lookup by the source's foreign-key id. The static
 * ShallowCopy methods copy values only and add nothing to any repository.
 */
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using System;
using System.Linq;

namespace Velrevio.Model
{
    public class ModelCopy
    {
        /// <summary>
        /// Destination context. Every non-static Copy method adds its result to one of this
        /// context's repositories, and GetEntity resolves bound ids against it.
        /// </summary>
        IObjectContext objectContext;
        /// <summary>
        /// Receives the deferred assignments queued by Bind. Each one pairs a setter on a new copy
        /// with a lookup by id.
        /// </summary>
        ILateBindingContext bindingContext;

        public ModelCopy(IObjectContext objectContext, ILateBindingContext bindingContext)
        {
            this.objectContext = objectContext;
            this.bindingContext = bindingContext;
        }

        /// <summary>
        /// Copies scalar fields and foreign-key ids only. No links are bound, and Category keeps
        /// the source's own object. Fields, attachments, comments and member maps are not copied,
        /// and the result is not added to any repository.
        /// </summary>
        public static Task ShallowCopyTask(Task source)
        {
            return new Task()
                       {
                           Id = source.Id,
                           Name = source.Name,
                           Description = source.Description,
                           IsComplete = source.IsComplete,
                           ParentTaskId = source.ParentTaskId,
                           CreatedBy = source.CreatedBy,
                           CreatedDate = source.CreatedDate,
                           AssignedToId = source.AssignedToId,
                           StoryPoints = source.StoryPoints,
                           Estimation = source.Estimation,
                           SyncId = source.SyncId,
                           Color = source.Color,
                           Alert = source.Alert,
                           Category = source.Category,
                           CategoryId = source.CategoryId,
                           DueDate = source.DueDate,
                           Order = source.Order,
                           StartDate = source.StartDate,
                           EndDate = source.EndDate,
                           ItemId = source.ItemId,
                           WorkspaceId = source.WorkspaceId
                       };
        }

        /// <summary>
        /// Creates a fresh User through CopyUser for every member of the group on each call, even
        /// if a user with the same Id was copied before.
        /// </summary>
        public Group CopyGroup(Group source)
        {
            var clone = new Group
            {
                Id = source.Id,
                Name = source.Name,
                Order = source.Order,
                CreatedBy = source.CreatedBy,
                CreatedDate = source.CreatedDate
            };

            foreach (var u in source.Users)
                clone.Users.Add(CopyUser(u));

            objectContext.GetRepository<Group>().Add(clone);

            return clone;
        }

        /// <summary>
        /// Flat copy with no child collections; the new user is added to the User repository before
        /// it is returned.
        /// </summary>
        User CopyUser(User source)
        {
            var clone = new User
            {
                Id = source.Id,
                Name = source.Name,
                Order = source.Order,
                Firstname = source.Firstname,
                Lastname = source.Lastname,
                CreatedBy = source.CreatedBy,
                CreatedDate = source.CreatedDate,
                UserPhoto = source.UserPhoto,
                IsAdministrator = source.IsAdministrator,
                Email = source.Email
            };

            objectContext.GetRepository<User>().Add(clone);

            return clone;
        }

        /// <summary>
        /// Only Id, Name and the audit and permission fields are copied directly. Everything else
        /// comes from the child copies, which all go through this same context.
        /// </summary>
        public Workspace CopyWorkspace(Workspace source)
        {
            var clone = new Workspace
            {
                Id = source.Id,
                Name = source.Name,
            };

            // Boards are copied before members and tasks, yet board owners and task references
            // bind to those by id. That works because Bind only queues a lookup delegate, so the
            // ids need not be registered yet when Bind is called.
            for (int i = 0; i < source.Boards.Count; i++)
            {
                clone.Boards.Add(CopyBoard(source.Boards[i]));
            }

            for (int i = 0; i < source.Members.Count; i++)
            {
                clone.Members.Add(CopyWorkspaceMember(source.Members[i]));
            }

            for (int i = 0; i < source.Tasks.Count; i++)
            {
                clone.Tasks.Add(CopyTask(source.Tasks[i]));
            }

            for (int i = 0; i < source.Categories.Count; i++)
            {
                clone.Categories.Add(CopyCategory(source.Categories[i]));
            }

            clone.CreatedBy = source.CreatedBy;
            clone.CreatedDate = source.CreatedDate;
            clone.ForcePermissions = source.ForcePermissions;

            // The workspace is added only after all its descendants have been added to their own
            // repositories.
            objectContext.GetRepository<Workspace>().Add(clone);

            return clone;
        }

        /// <summary>
        /// Copies a member with its lane limits. The User link is bound by UserId; users themselves
        /// are not copied here, and only CopyGroup copies them.
        /// </summary>
        private WorkspaceMember CopyWorkspaceMember(WorkspaceMember source)
        {
            var member = new WorkspaceMember
            {
                Id = source.Id,
                Order = source.Order,
                CreatedBy = source.CreatedBy,
                CreatedDate = source.CreatedDate,
                PermissionLevel = source.PermissionLevel,
                IsVisibleInTeam = source.IsVisibleInTeam,
                Email = source.Email,
                Notifications = source.Notifications,
                EffortFactor = source.EffortFactor,
                CanChangeScope = source.CanChangeScope,
                CanSynchronise = source.CanSynchronise,
                CanDeleteTasks = source.CanDeleteTasks,
            };

            // Each lane limit binds its WorkspaceMember by id rather than taking the member being
            // built here. The back-reference is whatever instance the lookup later finds under
            // that id.
            foreach (var l in source.LaneLimits)
                member.LaneLimits.Add(CopyLaneMemberLimit(l));

            // If no User with this id can be found when the binding runs, GetEntity yields null,
            // so member.User is set to null.
            Bind<User>(u => member.User = u, source.UserId);

            objectContext.GetRepository<WorkspaceMember>().Add(member);

            return member;
        }

        /// <summary>
        /// Copies the limit value. The lane and member links are both bound by id rather than
        /// passed in by the caller.
        /// </summary>
        private LaneMemberLimit CopyLaneMemberLimit(LaneMemberLimit source)
        {
            var l = new LaneMemberLimit
            {
                Id = source.Id,
                Limit = source.Limit
            };

            Bind<BoardLane>(bl => l.BoardLane = bl, source.BoardLaneId);

            Bind<WorkspaceMember>(m => l.WorkspaceMember = m, source.WorkspaceMemberId);

            objectContext.GetRepository<LaneMemberLimit>().Add(l);

            return l;
        }

        /// <summary>
        /// Copies board settings and its sections, rows and task references. Owner is bound only
        /// when OwnerId has a value; otherwise it stays unset.
        /// </summary>
        private Board CopyBoard(Board source)
        {
            var board = new Board
            {
                Id = source.Id,
                Name = source.Name,
                Order = source.Order,
                ShowGoals = source.ShowGoals,
                AllowOverFlow = source.AllowOverFlow,
                IsSyncing = source.IsSyncing

            };
            if (source.OwnerId != null)
                Bind<WorkspaceMember>(m => board.Owner = m, source.OwnerId.Value);


            // Sections are copied with their lanes and columns before the rows and task references
            // are copied. Rows and task references refer back to these only through bound ids.
            for (int i = 0; i < source.Sections.Count; i++)
            {
                board.Sections.Add(CopyBoardSection(source.Sections[i]));
            }

            for (int i = 0; i < source.Rows.Count; i++)
            {
                board.Rows.Add(CopyBoardRow(source.Rows[i]));
            }

            for (int i = 0; i < source.TaskReferences.Count; i++)
            {
                board.TaskReferences.Add(CopyTaskReference(source.TaskReferences[i]));
            }

            // Integration and display settings are plain values copied after the children; none of
            // them affect the child copies above.
            board.CreatedBy = source.CreatedBy;
            board.CreatedDate = source.CreatedDate;
            board.IntegrationType = source.IntegrationType;
            board.IntegrationConfig = source.IntegrationConfig;
            board.IntegrationUrl = source.IntegrationUrl;
            board.AreRowsTimebound = source.AreRowsTimebound;
            board.EstimateUnits = source.EstimateUnits;
            board.CountSubTasks = source.CountSubTasks;
            board.ShowWeekendsInBurndowns = source.ShowWeekendsInBurndowns;
            board.DisableHtmlInDescription = source.DisableHtmlInDescription;
            board.AutoClearEstimations = source.AutoClearEstimations;
            board.IsSharedScope = source.IsSharedScope;
            board.AllowChangeParent = source.AllowChangeParent;
            board.AutoCollapseTasks = source.AutoCollapseTasks;

            objectContext.GetRepository<Board>().Add(board);

            return board;
        }

        /// <summary>
        /// Copies a section and its lanes. A section's lanes carry their columns, so one call
        /// copies that whole part of the tree.
        /// </summary>
        private BoardSection CopyBoardSection(BoardSection source)
        {
            var section = new BoardSection
            {
                Id = source.Id,
                Name = source.Name,
                Order = source.Order,
                Limit = source.Limit,
                AllowSubtasks = source.AllowSubtasks
            };

            for (int i = 0; i < source.Lanes.Count; i++)
            {
                section.Lanes.Add(CopyBoardLane(source.Lanes[i]));
            }

            section.CreatedBy = source.CreatedBy;
            section.CreatedDate = source.CreatedDate;

            objectContext.GetRepository<BoardSection>().Add(section);

            return section;
        }

        /// <summary>
        /// Copies a lane and its columns. DefinitionOfDone, LaneState and Color are copied as
        /// values with no lookup.
        /// </summary>
        BoardLane CopyBoardLane(BoardLane source)
        {
            var lane = new BoardLane
            {
                Id = source.Id,
                Name = source.Name,
                DefinitionOfDone = source.DefinitionOfDone,
                Order = source.Order,
                Limit = source.Limit,
                ShowInMyTasks = source.ShowInMyTasks,
                LaneState = source.LaneState,
                Color = source.Color
            };

            for (int i = 0; i < source.Columns.Count; i++)
            {
                lane.Columns.Add(CopyBoardColumn(source.Columns[i]));
            }

            lane.CreatedBy = source.CreatedBy;
            lane.CreatedDate = source.CreatedDate;

            objectContext.GetRepository<BoardLane>().Add(lane);

            return lane;
        }

        /// <summary>
        /// Only Order, IsQueue and the audit fields are set on the new column.
        /// </summary>
        private BoardColumn CopyBoardColumn(BoardColumn source)
        {
            var column = new BoardColumn
            {
                Id = source.Id,
                Order = source.Order,
                IsQueue = source.IsQueue,
            };

            column.CreatedBy = source.CreatedBy;
            column.CreatedDate = source.CreatedDate;

            objectContext.GetRepository<BoardColumn>().Add(column);

            return column;
        }

        /// <summary>
        /// Copies a row with its section rows. Each section row links to a section by id, not to
        /// the section instances created in CopyBoard.
        /// </summary>
        private BoardRow CopyBoardRow(BoardRow source)
        {
            var row = new BoardRow
            {
                Id = source.Id,
                Order = source.Order,
                Name = source.Name,
                SyncId = source.SyncId,
                IsHidden = source.IsHidden
            };

            foreach (var sr in source.SectionRows)
                row.SectionRows.Add(CopyBoardSectionRow(sr));

            row.CreatedBy = source.CreatedBy;
            row.CreatedDate = source.CreatedDate;
            row.StartDate = source.StartDate;
            row.EndDate = source.EndDate;
            row.Limit = source.Limit;

            objectContext.GetRepository<BoardRow>().Add(row);

            return row;
        }

        /// <summary>
        /// Section is bound by SectionId, so it resolves to whichever section in the context
        /// carries that id when the binding runs.
        /// </summary>
        private BoardSectionRow CopyBoardSectionRow(BoardSectionRow source)
        {
            var row = new BoardSectionRow
            {
                Id = source.Id,
                Order = source.Order,
            };

            Bind<BoardSection>(s => row.Section = s, source.SectionId);
            
            row.CreatedBy = source.CreatedBy;
            row.CreatedDate = source.CreatedDate;

            objectContext.GetRepository<BoardSectionRow>().Add(row);

            return row;
        }

        /// <summary>
        /// Builds a full task copy. ParentTask, AssignedTo and Category links are bound by id when
        /// present, and the fields, attachments, comments and member maps are copied as children.
        /// </summary>
        public Task CopyTask(Task source)
        {
            var task = new Task
            {
                Id = source.Id,
                Name = source.Name,
                Description = source.Description,
                IsComplete = source.IsComplete,
            };

            // Without a ParentTaskId no binding is queued and ParentTask stays unset.
            if (source.ParentTaskId != null)
                Bind<Task>(t => task.ParentTask = t, source.ParentTaskId.Value);

            task.CreatedBy = source.CreatedBy;
            task.CreatedDate = source.CreatedDate;
            task.AssignedToId = source.AssignedToId;
            task.StoryPoints = source.StoryPoints;
            task.Estimation = source.Estimation;
            task.SyncId = source.SyncId;
            task.Color = source.Color;
            task.Alert = source.Alert;
            // Category first receives the source's own object. When CategoryId is set, the binding
            // queued further down replaces it with the category found in this context; with no
            // CategoryId, the source's object stays.
            task.Category = source.Category;
            task.CategoryId = source.CategoryId;

            // An hour of 14 to 23 is pushed forward to the following midnight while minutes and
            // seconds stay as they are. For example, 15:30 plus 9 hours gives 00:30 the next day,
            // while 13:59 is left unchanged. The new value is written back onto the source as well
            // as copied.
            if (source.DueDate.HasValue && source.DueDate.Value.Hour >= 14 && source.DueDate.Value.Hour < 24)
                source.DueDate = source.DueDate.Value.AddHours(24 - source.DueDate.Value.Hour);

            if (source.StartDate.HasValue && source.StartDate.Value.Hour >= 14 && source.StartDate.Value.Hour < 24)
                source.StartDate = source.StartDate.Value.AddHours(24 - source.StartDate.Value.Hour);

            if (source.EndDate.HasValue && source.EndDate.Value.Hour >= 14 && source.EndDate.Value.Hour < 24)
                source.EndDate = source.EndDate.Value.AddHours(24 - source.EndDate.Value.Hour);

            // These assignments read the possibly shifted dates from the source, so the copy and
            // the source end up holding the same values.
            task.DueDate = source.DueDate;
            task.Order = source.Order;
            task.StartDate = source.StartDate;
            task.EndDate = source.EndDate;
            task.ItemId = source.ItemId;

            // AssignedToId is also copied as a plain value above. The binding additionally sets
            // the AssignedTo object to a member looked up by that id.
            if (source.AssignedToId != null)
                Bind<WorkspaceMember>(wm => task.AssignedTo = wm, source.AssignedToId.Value);

            if (source.CategoryId != null)
                Bind<Category>(c => task.Category = c, source.CategoryId.Value);
            
            // Fields, attachments and comments keep TaskId as a plain value. Member maps instead
            // bind Task and WorkspaceMember by id.
            for (int i = 0; i < source.Fields.Count; i++)
            {
                task.Fields.Add(CopyTaskField(source.Fields[i]));
            }

            for (int i = 0; i < source.Attachments.Count; i++)
            {
                task.Attachments.Add(CopyAttachment(source.Attachments[i]));
            }
            
            for (int i = 0; i < source.Comments.Count; i++)
            {
                task.Comments.Add(CopyComment(source.Comments[i]));
            }

            for (int i = 0; i < source.MemberMaps.Count; i++)
            {
                task.MemberMaps.Add(CopyNotifyMap(source.MemberMaps[i]));
            }

            objectContext.GetRepository<Task>().Add(task);

            return task;
        }

        /// <summary>
        /// Flat copy; TaskId is kept as a value rather than bound to the new task.
        /// </summary>
        private TaskField CopyTaskField(TaskField source)
        {
            var field = new TaskField
            {
                Id = source.Id,
                Name = source.Name,
                Type = source.Type,
                TaskId = source.TaskId,
                Value = source.Value,
                AllowHtml = source.AllowHtml,
                ShowOnCard = source.ShowOnCard
            };

            objectContext.GetRepository<TaskField>().Add(field);

            return field;
        }

        /// <summary>
        /// Flat copy; CreatedById and TaskId stay as plain ids.
        /// </summary>
        private Comment CopyComment(Comment source)
        {
            var comment = new Comment
            {
                Id = source.Id,
                Content = source.Content,
                CreatedById = source.CreatedById,
                Date = source.Date,
                TaskId = source.TaskId
            };

            objectContext.GetRepository<Comment>().Add(comment);

            return comment;
        }

        /// <summary>
        /// Keeps ContentId, Length and IsUploading exactly as in the source; no content is read or
        /// copied here.
        /// </summary>
        private Attachment CopyAttachment(Attachment source)
        {
            var attach = new Attachment
            {
                Id = source.Id,
                ContentId = source.ContentId,
                FileName = source.FileName,
                CreatedByUserId = source.CreatedByUserId,
                CreatedDate = source.CreatedDate,
                Length = source.Length,
                TaskId = source.TaskId,
                IsUploading = source.IsUploading
            };

            objectContext.GetRepository<Attachment>().Add(attach);

            return attach;
        }

        /// <summary>
        /// ParentCategory is bound only when ParentCategoryId has a value. Categories are copied
        /// last in CopyWorkspace, but the lookup is deferred, so tasks copied earlier can still
        /// bind to them.
        /// </summary>
        private Category CopyCategory(Category source)
        {
            var category = new Category
            {
                Id = source.Id,
                Name = source.Name,
                SyncId = source.SyncId,
                Color = source.Color
            };

            if (source.ParentCategoryId != null)
                Bind<Category>(c => category.ParentCategory = c, source.ParentCategoryId.Value);

            objectContext.GetRepository<Category>().Add(category);

            return category;
        }

        /// <summary>
        /// All three links are bound unconditionally because their ids are non-nullable. If a
        /// lookup fails, the binding assigns null to that link.
        /// </summary>
        private TaskReference CopyTaskReference(TaskReference source)
        {
            var tr = new TaskReference
            {
                Id = source.Id,
                Order = source.Order,
            };

            Bind<BoardColumn>(c => tr.Column = c, source.ColumnId);
            Bind<BoardSectionRow>(r => tr.SectionRow = r, source.SectionRowId);
            Bind<Task>(t => tr.Task = t, source.TaskId);
            tr.CreatedBy = source.CreatedBy;
            tr.CreatedDate = source.CreatedDate;

            objectContext.GetRepository<TaskReference>().Add(tr);

            return tr;
        }

        /// <summary>
        /// Value copy that is not added to any repository; CopyLoggedActivity reuses it and then
        /// adds the result.
        /// </summary>
        public static LoggedActivity ShallowCopyLoggedActivity(LoggedActivity source)
        {
            var l = new LoggedActivity
            {
                Duration = source.Duration,
                EndTime = source.EndTime,
                Id = source.Id,
                StartTime = source.StartTime,
                TaskId = source.TaskId,
                TaskName = source.TaskName,
                UserId = source.UserId,
                WorkspaceId = source.WorkspaceId,
            };

            return l;
        }

        /// <summary>
        /// Wraps the shallow copy and adds it to the LoggedActivity repository, so both paths copy
        /// the same set of fields.
        /// </summary>
        public LoggedActivity CopyLoggedActivity(LoggedActivity source)
        {
            var l = ShallowCopyLoggedActivity(source);
            objectContext.GetRepository<LoggedActivity>().Add(l);
            return l;
        }

        /// <summary>
        /// Log-style record: TaskId, UserId, WorkspaceId, ActionId and RowId stay plain ids with no
        /// binding.
        /// </summary>
        public RemainingWorkChange CopyRemainingWorkChange(RemainingWorkChange source)
        {
            var l = new RemainingWorkChange
            {
                Date = source.Date,
                EstimationChange = source.EstimationChange,
                Id = source.Id,
                StoryPointChange = source.StoryPointChange,
                TaskId = source.TaskId,
                UserId = source.UserId,
                WorkspaceId = source.WorkspaceId,
                ActionId = source.ActionId,
                RowId = source.RowId
            };

            objectContext.GetRepository<RemainingWorkChange>().Add(l);
            return l;
        }

        /// <summary>
        /// Board, column, section-row and task ids stay plain values. The archived reference is not
        /// linked to the copied board objects.
        /// </summary>
        public ArchivedTaskReference CopyArchivedTaskReference(ArchivedTaskReference source)
        {
            var a = new ArchivedTaskReference
            {
                ArchivedBy = source.ArchivedBy,
                ArchivedDate = source.ArchivedDate,
                ArchivedParent = source.ArchivedParent,
                BoardId = source.BoardId,
                ColumnId = source.ColumnId,
                CreatedBy = source.CreatedBy,
                CreatedDate = source.CreatedDate,
                Id = source.Id,
                Order = source.Order,
                SectionRowId = source.SectionRowId,
                TaskId = source.TaskId
            };

            objectContext.GetRepository<ArchivedTaskReference>().Add(a);
            return a;
        }

        /// <summary>
        /// Copies every before/after pair as recorded. No ids are bound, so the log does not depend
        /// on the referenced entities existing in this context.
        /// </summary>
        public TaskChangeLog CopyTaskChangeLog(TaskChangeLog source)
        {
            var l = new TaskChangeLog
            {
                ActionId = source.ActionId,
                BoardId = source.BoardId,
                Date = source.Date,
                Id = source.Id,
                AlertFrom = source.AlertFrom,
                AlertTo = source.AlertTo,
                AssignedToIdFrom = source.AssignedToIdFrom,
                AssignedToIdTo = source.AssignedToIdTo,
                CategoryIdFrom = source.CategoryIdFrom,
                CategoryIdTo = source.CategoryIdTo,
                DescriptionFrom = source.DescriptionFrom,
                DescriptionTo = source.DescriptionTo,
                EstimationFrom = source.EstimationFrom,
                EstimationTo = source.EstimationTo,
                IsCompleteFrom = source.IsCompleteFrom,
                IsCompleteTo = source.IsCompleteTo,
                NameFrom = source.NameFrom,
                NameTo = source.NameTo,
                StoryPointsFrom = source.StoryPointsFrom,
                StoryPointsTo = source.StoryPointsTo,
                TaskId = source.TaskId,
                UserId = source.UserId,
                WorkspaceId = source.WorkspaceId,
                IsUserInvoked = source.IsUserInvoked,
                DueDateFrom = source.DueDateFrom,
                DueDateTo = source.DueDateTo
            };

            objectContext.GetRepository<TaskChangeLog>().Add(l);
            return l;
        }

        /// <summary>
        /// Lane and row ids from and to are kept as plain values, like the other log copies.
        /// </summary>
        public TaskMoveLog CopyTaskMoveLog(TaskMoveLog source)
        {
            var l = new TaskMoveLog
            {
                ActionId = source.ActionId,
                BoardId = source.BoardId,
                Date = source.Date,
                Id = source.Id,
                LaneFromId = source.LaneFromId,
                LaneToId = source.LaneToId,
                RowFromId = source.RowFromId,
                RowToId = source.RowToId,
                TaskId = source.TaskId,
                UserId = source.UserId,
                WorkspaceId = source.WorkspaceId,
                IsUserInvoked = source.IsUserInvoked
            };

            objectContext.GetRepository<TaskMoveLog>().Add(l);
            return l;
        }

        /// <summary>
        /// Only Id is copied directly. Task and WorkspaceMember are both resolved through deferred
        /// bindings.
        /// </summary>
        public NotifyMap CopyNotifyMap(NotifyMap source)
        {
            var notifyMap = new NotifyMap
            {
                Id = source.Id,
            };

            Bind<Task>(t => notifyMap.Task = t, source.TaskId);
            Bind<WorkspaceMember>(wm => notifyMap.WorkspaceMember = wm, source.WorkspaceMemberId);
            
            objectContext.GetRepository<NotifyMap>().Add(notifyMap);

            return notifyMap;
        }

        /// <summary>
        /// Bind does not perform the lookup itself. It hands the binding context a delegate that
        /// calls GetEntity with the captured id, and the context decides when to run it and pass
        /// the result to assign.
        /// </summary>
        void Bind<T>(Action<T> assign, Guid id) where T : class
        {
            bindingContext.AddBinding<T>(assign, () => GetEntity<T>(id));
        }

        /// <summary>
        /// Resolves an id through the repository's Exact method. Any exception from the lookup is
        /// swallowed and turned into null, so the queued assignment then sets the link to null
        /// instead of failing.
        /// </summary>
        private T GetEntity<T>(Guid id) where T : class
        {
            T entity;
            try
            {
                entity = objectContext.GetRepository<T>().Exact(id);
            }
            catch
            {
                entity = null;
            }
            return entity;
        }
    }
}
