/*
 * Moves board, task and workspace entities between their live repositories in an IObjectContext
 * and matching Archived* repositories, copying each entity field by field into an archive record
 * that keeps the same Id. The ArchiveAndRemove methods copy and then delete the live entity,
 * cascading from board to rows, sections, section rows, lanes, columns, tasks and the tasks'
 * attachments, comments, fields and notify maps. The Archive methods create or overwrite copies
 * and leave the main entities live, though some of them delete lane member limits and notify maps
 * along the way. Most archive records store an ArchivedParent id, and the Restore methods query on
 * it to rebuild a restored row's, lane's, section's or board's children in Order. Restoring
 * deletes the archive record and adds a new live entity, so parents must be live before children;
 * RestoreBoard2 therefore restores sections, rows, top-level tasks, subtasks and task references
 * as separate stages and saves the context between them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Velrevio.Model.Data;
using Velrevio.Model.Entities;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Velrevio.Model.Utils
{
    /// <summary>
    /// Stateless helpers; every method works only through the IObjectContext it is given, and none
    /// of them saves the context except RestoreBoard2.
    /// </summary>
    public static class ArchiveHelper
    {
        #region Archive and remove methods

        /// <summary>
        /// Always adds a new ArchivedTask and never looks for an existing one with the same Id,
        /// unlike ArchiveTask. Only the task's own columns are copied; its fields, comments,
        /// attachments and notify maps are left to the caller, as ArchiveAndRemoveBoardSectionRow
        /// does before it calls this.
        /// </summary>
        public static void ArchiveOnlyTask(IObjectContext context, Guid userId, Guid? archivedParent, Task task)
        {
            // Single throws if the acting user is missing or the id matches more than one user, so
            // an unknown userId aborts the archive before anything is added.
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            // ArchivedBy records the acting user's display name, not an id, and ArchivedDate is
            // local time from DateTime.Now.
            context.GetRepository<ArchivedTask>().Add(new ArchivedTask
                {
                    Id = task.Id,
                    ArchivedBy = user.Name,
                    ArchivedDate = DateTime.Now,
                    ArchivedParent = archivedParent,
                    Workspace = task.WorkspaceId,
                    CreatedBy = task.CreatedBy,
                    CreatedDate = task.CreatedDate,
                    Name = task.Name,
                    Description = task.Description,
                    IsComplete = task.IsComplete,
                    AssignedTo = task.AssignedToId,
                    Order = task.Order,
                    ParentTaskId = task.ParentTaskId,
                    StoryPoints = task.StoryPoints,
                    Estimation = task.Estimation,
                    Color = task.Color,
                    Alert = task.Alert,
                    DueDate = task.DueDate,
                    StartDate = task.StartDate,
                    EndDate = task.EndDate,
                    CategoryId = task.CategoryId,
                    SyncId = task.SyncId
                });
        }

        /// <summary>
        /// The archive copy is taken while the attachment is still live; RepositoryCleanUpHelper
        /// then removes it.
        /// </summary>
        public static void ArchiveAndRemoveAttachment(IObjectContext context, Attachment attachment)
        {
            // ArchiveAttachment updates an existing archived copy with the same Id or adds a new
            // one.
            ArchiveAttachment(context, attachment);
            RepositoryCleanUpHelper.RemoveAttachment(context, attachment);
        }

        /// <summary>
        /// Same archive-then-remove order as for attachments, using the upserting ArchiveComment.
        /// </summary>
        public static void ArchiveAndRemoveComment(IObjectContext context, Comment comment)
        {
            ArchiveComment(context, comment);
            RepositoryCleanUpHelper.RemoveComment(context, comment);
        }

        /// <summary>
        /// Same archive-then-remove order; ArchiveTaskField stores the field's TaskId as
        /// ArchivedTaskId, which RestoreTaskFieldsForTask later queries.
        /// </summary>
        public static void ArchiveAndRemoveTaskField(IObjectContext context, TaskField field)
        {
            ArchiveTaskField(context, field);
            RepositoryCleanUpHelper.RemoveTaskField(context, field);
        }

        /// <summary>
        /// Returns the new archive record so the caller can use it after the live reference is
        /// gone. A new record is always added; any existing archive with the same Id is not
        /// checked.
        /// </summary>
        public static ArchivedTaskReference ArchiveAndRemoveTaskReference(IObjectContext context, Guid userId, Guid? archivedParent, TaskReference taskReference)
        {
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            // The column, board and section row ids are copied as plain ids, so
            // RestoreTaskReference can look those entities up again later.
            var description = new ArchivedTaskReference
                {
                    Id = taskReference.Id,
                    ArchivedBy = user.Name,
                    ArchivedDate = DateTime.Now,
                    ArchivedParent = archivedParent,
                    CreatedBy = taskReference.CreatedBy,
                    CreatedDate = taskReference.CreatedDate,
                    Order = taskReference.Order,
                    BoardId = taskReference.BoardId,
                    ColumnId = taskReference.ColumnId,
                    SectionRowId = taskReference.SectionRowId,
                    TaskId = taskReference.TaskId
                };

            context.GetRepository<ArchivedTaskReference>().Add(description);

            // Removal happens after Add, so the values copied above came from the still-attached
            // reference.
            RepositoryCleanUpHelper.RemoveTaskReference(context, taskReference);

            return description;
        }

        /// <summary>
        /// Archives a board row and cascades to every section row that references it, which in turn
        /// archives and removes their tasks and task references, before removing the row itself.
        /// </summary>
        public static void ArchiveAndRemoveBoardRow(IObjectContext context, Guid userId, Guid? archivedParent, BoardRow row)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            // Any earlier archive of this row is deleted and a fresh record is added, so a row
            // that was archived before keeps only one archived copy with the latest values.
            var arcRows = context.GetRepository<ArchivedBoardRow>().Find(r => r.Id == row.Id);
            if(arcRows.Count() > 0)
                context.GetRepository<ArchivedBoardRow>().Delete(arcRows.First());

            context.GetRepository<ArchivedBoardRow>().Add(new ArchivedBoardRow
                {
                    Id = row.Id,
                    ArchivedBy = user.Name,
                    ArchivedDate = DateTime.Now,
                    ArchivedParent = archivedParent,
                    BoardId = row.BoardId,
                    CreatedBy = row.CreatedBy,
                    CreatedDate = row.CreatedDate,
                    Name = row.Name,
                    Order = row.Order,
                    IsHidden = row.IsHidden,
                    SyncId = row.SyncId,
                    Limit = row.Limit
                });

            // Section rows are found by RowId in the repository rather than through the row's
            // navigation collection; ToList fixes the set before the removals below.
            var rowSections = context.GetRepository<BoardSectionRow>().Find(sr => sr.RowId.Equals(row.Id)).ToList();

            // Each section row is archived with this row's Id as ArchivedParent, which is the key
            // RestoreBoardRow searches on.
            rowSections.Do(sr => ArchiveAndRemoveBoardSectionRow(context, userId, row.Id, sr));
            // Iterates a copy of the ordered collection so that removing each entry does not
            // change the collection being walked; afterwards the row holds no section rows.
            row.OrderedSectionRows.ToList().Do(sr => row.OrderedSectionRows.Remove(sr));

            // The row is removed last, after its section rows and their contents are gone.
            RepositoryCleanUpHelper.RemoveRow(context, row);
        }

        /// <summary>
        /// Archives one board section row together with all tasks placed in it, their descendant
        /// tasks and each task's attachments, comments, notify maps and fields, then removes all of
        /// them from the live repositories.
        /// </summary>
        public static void ArchiveAndRemoveBoardSectionRow(IObjectContext context, Guid userId, Guid? archivedParent, BoardSectionRow sectionRow)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            // Upsert: an existing archive with the same Id is overwritten in place, and Add below
            // runs only when none was found.
            var arc = context.GetRepository<ArchivedBoardSectionRow>().Find(sr => sr.Id.Equals(sectionRow.Id)).FirstOrDefault();
            var notFound = arc == null;

            if (notFound)
                arc = new ArchivedBoardSectionRow();

            arc.Id = sectionRow.Id;
            arc.ArchivedBy = user.Name;
            arc.ArchivedDate = DateTime.Now;
            arc.ArchivedParent = archivedParent;
            arc.CreatedBy = sectionRow.CreatedBy;
            arc.CreatedDate = sectionRow.CreatedDate;
            arc.Order = sectionRow.Order;
            arc.RowId = sectionRow.RowId;
            arc.SectionId = sectionRow.SectionId;

            if (notFound)
                context.GetRepository<ArchivedBoardSectionRow>().Add(arc);

            // Resolves each task reference to its live task. Single throws if a reference points
            // at a missing task, which stops the whole cascade.
            var tasks = sectionRow.TaskReferences.Select(tr => context.GetRepository<Task>().Single(t => t.Id.Equals(tr.TaskId))).ToList();

            // The loop walks a copy while CollectChildTasks appends to the original list. Example:
            // references to A, where A has child B and B has child C, give tasks = [A, B, C].
            tasks.ToList().Do(t => CollectChildTasks(t, tasks));

            // Dependents are archived and removed for the full collected list, child tasks
            // included, before any task is removed. Each SelectMany result is copied with ToList
            // because the removals change the collections being projected.
            tasks.SelectMany(t => t.Attachments).ToList().Do(a => ArchiveAndRemoveAttachment(context, a));
            tasks.SelectMany(t => t.Comments).ToList().Do(c => ArchiveAndRemoveComment(context, c));
            tasks.SelectMany(t => t.MemberMaps).ToList().Do(mm => ArchiveAndRemoveNotifyMap(context, mm));
            tasks.SelectMany(t => t.Fields).ToList().Do(f => ArchiveAndRemoveTaskField(context, f));
            // Each task's ParentTaskId becomes its ArchivedParent, so top-level tasks get null and
            // child tasks point at their parent.
            tasks.ToList().Do(t => ArchiveOnlyTask(context, userId, t.ParentTaskId, t));
            // Tasks are removed only after their archive copies were added on the line above.
            tasks.ToList().Do(t => RepositoryCleanUpHelper.RemoveTask(context, t));

            // Still the live reference collection; ToList on the next line copies it because
            // ArchiveAndRemoveTaskReference removes each reference from the context.
            var ttasks = sectionRow.TaskReferences;

            // Task references are archived with a null ArchivedParent; RestoreBoard2 finds them
            // later by SectionRowId and archive date instead.
            ttasks.ToList().Do(tr => ArchiveAndRemoveTaskReference(context, userId, null, tr));

            // Detaches the section row from its owning row's SectionRows before the repository
            // removal, so the row no longer lists it.
            var row = sectionRow.Row;
            row.SectionRows.Remove(sectionRow);

            RepositoryCleanUpHelper.RemoveBoardSectionRow(context, sectionRow);
        }

        /// <summary>
        /// Upserts the archived copy of a notify map and then removes the live map.
        /// </summary>
        private static void ArchiveAndRemoveNotifyMap(IObjectContext context, NotifyMap notifyMap)
        {
            // SingleOrDefault throws if more than one archived map shares this Id.
            var arcMap = context.GetRepository<ArchivedNotifyMap>().Find(afm => afm.Id.Equals(notifyMap.Id)).SingleOrDefault();

            if (arcMap == null)
            {
                arcMap = new ArchivedNotifyMap();
                // A new archive record is added before its fields are set; the assignments below
                // fill it in either case.
                context.GetRepository<ArchivedNotifyMap>().Add(arcMap);
            }

            arcMap.Id = notifyMap.Id;
            arcMap.TaskId = notifyMap.TaskId;
            arcMap.WorkspaceMemberId = notifyMap.WorkspaceMemberId;

            // Removal runs after the copy, so TaskId and WorkspaceMemberId are read from the live
            // map.
            RepositoryCleanUpHelper.RemoveNotifyMap(context, notifyMap);
        }

        /// <summary>
        /// Depth-first walk that appends every descendant of t to tasks, skipping any whose Id is
        /// already present; the duplicate check is a linear scan, so cost grows with the square of
        /// the list size.
        /// </summary>
        public static void CollectChildTasks(Task t, List<Task> tasks)
        {
            t.ChildTasks.Do(ct =>
                                {
                                    if (tasks.Where(tt => tt.Id.Equals(ct.Id)).Count() == 0)
                                        tasks.Add(ct);

                                    // Recursion continues even when the child was already in the
                                    // list, so its own descendants are still visited.
                                    CollectChildTasks(ct, tasks);
                                });
        }

        /// <summary>
        /// Variant without an acting user: ArchivedBy is set to the text Unknown, and only the
        /// section row itself is archived and removed; its task references and tasks are not
        /// touched.
        /// </summary>
        public static void ArchiveAndRemoveBoardSectionRow(IObjectContext context, Guid? archivedParent, BoardSectionRow sectionRow)
        {
            // Uses SingleOrDefault, so two archived copies with this Id throw here, whereas the
            // user-aware overload takes the first.
            var arc = context.GetRepository<ArchivedBoardSectionRow>().Find(sr => sr.Id.Equals(sectionRow.Id)).SingleOrDefault();
            var notFound = arc == null;

            if (notFound)
                arc = new ArchivedBoardSectionRow();

            arc.Id = sectionRow.Id;
            arc.ArchivedBy = "Unknown";
            arc.ArchivedDate = DateTime.Now;
            arc.ArchivedParent = archivedParent;
            arc.CreatedBy = sectionRow.CreatedBy;
            arc.CreatedDate = sectionRow.CreatedDate;
            arc.Order = sectionRow.Order;
            arc.RowId = sectionRow.RowId;
            arc.SectionId = sectionRow.SectionId;

            if (notFound)
                context.GetRepository<ArchivedBoardSectionRow>().Add(arc);

            // Detaches from the owning row before removal, as the other overload does.
            var row = sectionRow.Row;
            row.SectionRows.Remove(sectionRow);

            RepositoryCleanUpHelper.RemoveBoardSectionRow(context, sectionRow);
        }

        /// <summary>
        /// Archives a column and removes it from the live repository. The lane id is taken from the
        /// caller rather than from column.Lane, so this works after the column has been detached
        /// from its lane.
        /// </summary>
        public static void ArchiveAndRemoveBoardColumn(IObjectContext context, Guid userId, Guid? archivedParent, BoardColumn column, Guid laneId)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            // Always adds a new archive record; an existing archive with this Id is not checked.
            context.GetRepository<ArchivedBoardColumn>().Add(new ArchivedBoardColumn
                {
                    Id = column.Id,
                    ArchivedBy = user.Name,
                    ArchivedDate = DateTime.Now,
                    ArchivedParent = archivedParent,
                    CreatedBy = column.CreatedBy,
                    CreatedDate = column.CreatedDate,
                    IsQueue = column.IsQueue,
                    Lane = laneId,
                    Order = column.Order
                });

            RepositoryCleanUpHelper.RemoveBoardColumn(context, column);
        }

        /// <summary>
        /// Archives a lane, deletes its member limits without archiving them, removes the lane, and
        /// then archives and removes each of its columns.
        /// </summary>
        public static void ArchiveAndRemoveBoardLane(IObjectContext context, Guid userId, Guid? archivedParent, BoardLane lane)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            context.GetRepository<ArchivedBoardLane>().Add(new ArchivedBoardLane
            {
                Id = lane.Id,
                ArchivedBy = user.Name,
                ArchivedDate = DateTime.Now,
                ArchivedParent = archivedParent,
                CreatedBy = lane.CreatedBy,
                CreatedDate = lane.CreatedDate,
                Limit = lane.Limit,
                Name = lane.Name,
                Order = lane.Order,
                SectionId = lane.SectionId,
                ShowInMyTasks = lane.ShowInMyTasks,
                DefinitionOfDone = lane.DefinitionOfDone
            });

            // The columns are copied before Clear so they can still be archived after the lane has
            // let go of them.
            var laneColumns = lane.Columns.ToList();
            lane.Columns.Clear();

            // Member limits are deleted outright; RestoreBoardLane does not bring them back.
            lane.MemberLimits.ToList().Do(lm => RemoveLaneMemberLimit(context, lm));

            RepositoryCleanUpHelper.RemoveBoardLane(context, lane);

            // lane.Id is passed both as ArchivedParent and as the column's lane id;
            // RestoreBoardLane finds the columns through that ArchivedParent.
            laneColumns.Do(c => ArchiveAndRemoveBoardColumn(context, userId, lane.Id, c, lane.Id));
        }

        static void RemoveCollectionChangedEvent<T>(ObservableCollection<T> collection)
        {
            FieldInfo fieldInfo = typeof(ObservableCollection<T>).GetField("CollectionChanged", BindingFlags.NonPublic | BindingFlags.Static);

            object collectionChanged = fieldInfo.GetValue(collection);

            PropertyInfo propertyInfo = collection.GetType().GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance);

            EventHandlerList eventHandlerList = (EventHandlerList)propertyInfo.GetValue(collection, null);

            eventHandlerList.RemoveHandler(collectionChanged, eventHandlerList[collectionChanged]);         
        }

        /// <summary>
        /// Archives a board section, then cascades to the section rows in section.Rows and to its
        /// lanes, each archived with the section's Id as ArchivedParent, and removes the section
        /// last.
        /// </summary>
        public static void ArchiveAndRemoveBoardSection(IObjectContext context, Guid userId, Guid? archivedParent, BoardSection section)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            context.GetRepository<ArchivedBoardSection>().Add(new ArchivedBoardSection
            {
                Id = section.Id,
                AllowSubtasks = section.AllowSubtasks,
                ArchivedBy = user.Name,
                ArchivedDate = DateTime.Now,
                ArchivedParent = archivedParent,
                BoardId = section.BoardId,
                CreatedBy = section.CreatedBy,
                CreatedDate = section.CreatedDate,
                Limit = section.Limit,
                Name = section.Name,
                Order = section.Order
            });

            // Copies of the collections are walked because each call removes the child it is
            // given.
            section.Rows.ToList().Do(sr => ArchiveAndRemoveBoardSectionRow(context, userId, section.Id, sr));
            section.Lanes.ToList().Do(l => ArchiveAndRemoveBoardLane(context, userId, section.Id, l));

            RepositoryCleanUpHelper.RemoveBoardSection(context, section);
        }

        /// <summary>
        /// Full archive-and-remove of a board: the board record is added first, then all rows (each
        /// taking its section rows and tasks with it) and all sections (with their lanes and
        /// columns) are archived under the board's Id, and the board is removed last.
        /// </summary>
        public static void ArchiveAndRemoveBoard(IObjectContext context, Guid userId, Guid? archivedParent, Board board)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            context.GetRepository<ArchivedBoard>().Add(new ArchivedBoard
                {
                    Id = board.Id,
                    ArchivedBy = user.Name,
                    ArchivedDate = DateTime.Now,
                    ArchivedParent = archivedParent,
                    CreatedBy = board.CreatedBy,
                    CreatedDate = board.CreatedDate,
                    IntegrationConfig = board.IntegrationConfig,
                    IntegrationType = board.IntegrationType,
                    IntegrationUrl = board.IntegrationUrl,
                    Name = board.Name,
                    Order = board.Order,
                    OwnerId = board.OwnerId,
                    ShowGoals = board.ShowGoals,
                    WorkspaceId = board.WorkspaceId,
                    AllowOverFlow = board.AllowOverFlow,
                    CountSubTasks = board.CountSubTasks,
                    DisableHtmlInDescription = board.DisableHtmlInDescription,
                    AutoClearEstimations = board.AutoClearEstimations
                });

            // Rows go before sections, so tasks and task references are archived and removed while
            // their section rows still exist.
            board.Rows.ToList().Do(r => ArchiveAndRemoveBoardRow(context, userId, board.Id, r));
            board.Sections.ToList().Do(s => ArchiveAndRemoveBoardSection(context, userId, board.Id, s));

            RepositoryCleanUpHelper.RemoveBoard(context, board);
        }

        /// <summary>
        /// Deletes a lane member limit by id; a missing id is a silent no-op, and nothing is
        /// archived.
        /// </summary>
        public static void RemoveLaneMemberLimit(IObjectContext context, Guid laneMemberLimitId)
        {
            var obj = context.GetRepository<LaneMemberLimit>().Find(lm => lm.Id.Equals(laneMemberLimitId)).FirstOrDefault();

            if (obj != null)
                context.GetRepository<LaneMemberLimit>().Delete(obj);
        }
        /// <summary>
        /// Detaches the limit from both its lane and its workspace member, then clears both
        /// navigation properties before deleting it. Both navigations must be set, or the first two
        /// lines throw.
        /// </summary>
        public static void RemoveLaneMemberLimit(IObjectContext context, LaneMemberLimit ml)
        {
            ml.BoardLane.MemberLimits.Remove(ml);
            ml.WorkspaceMember.LaneLimits.Remove(ml);

            ml.BoardLane = null;
            ml.WorkspaceMember = null;

            context.GetRepository<LaneMemberLimit>().Delete(ml);
        }
        #endregion

        #region Dependents of main archivers

        /// <summary>
        /// Upserting archive of a task that stays live: the task's own record, plus copies of its
        /// fields, comments and notify maps. Attachments are not copied here.
        /// </summary>
        public static void ArchiveTask(IObjectContext context, Guid userId, Guid? archivedParent, Task task)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            // FirstOrDefault picks one existing archive by Id; when found it is overwritten in
            // place and not re-added.
            var archivedTask = context.GetRepository<ArchivedTask>().Find(t => t.Id.Equals(task.Id)).FirstOrDefault();
            var notFound = archivedTask == null;

            if (notFound)
            {
                archivedTask = new ArchivedTask();
            }

            archivedTask.Id = task.Id;
            archivedTask.ArchivedBy = user.Name;
            archivedTask.ArchivedDate = DateTime.Now;
            archivedTask.ArchivedParent = archivedParent;
            archivedTask.Workspace = task.WorkspaceId;
            archivedTask.CreatedBy = task.CreatedBy;
            archivedTask.CreatedDate = task.CreatedDate;
            archivedTask.Name = task.Name;
            archivedTask.Description = task.Description;
            archivedTask.IsComplete = task.IsComplete;
            archivedTask.AssignedTo = task.AssignedToId;
            archivedTask.Order = task.Order;
            archivedTask.ParentTaskId = task.ParentTaskId;
            archivedTask.StoryPoints = task.StoryPoints;
            archivedTask.Estimation = task.Estimation;
            archivedTask.Color = task.Color;
            archivedTask.Alert = task.Alert;
            archivedTask.CategoryId = task.CategoryId;
            archivedTask.SyncId = task.SyncId;
            archivedTask.DueDate = task.DueDate;
            archivedTask.StartDate = task.StartDate;
            archivedTask.EndDate = task.EndDate;
            // ItemId is copied here, a column ArchiveOnlyTask does not set.
            archivedTask.ItemId = task.ItemId;

            if (notFound)
            {
                context.GetRepository<ArchivedTask>().Add(archivedTask);
            }

            // Each dependent is upserted on its own Id, so repeating ArchiveTask on the same task
            // does not duplicate them.
            task.Fields.Do(f => ArchiveTaskField(context, f));
            task.Comments.Do(c => ArchiveComment(context, c));
            task.MemberMaps.Do(mm => ArchiveNotifyMap(context, mm));
        }

        /// <summary>
        /// Upserts the archive copy of a task field; the field's TaskId is stored as
        /// ArchivedTaskId.
        /// </summary>
        public static void ArchiveTaskField(IObjectContext context, TaskField field)
        {
            var archivedField = context.GetRepository<ArchivedTaskField>().Find(f => f.Id.Equals(field.Id)).FirstOrDefault();
            var notFound = archivedField == null;

            if (notFound)
                archivedField = new ArchivedTaskField();

            archivedField.Id = field.Id;
            archivedField.Name = field.Name;
            archivedField.ArchivedTaskId = field.TaskId;
            archivedField.Type = field.Type;
            archivedField.Value = field.Value;
            archivedField.AllowHtml = field.AllowHtml;
            archivedField.ShowOnCard = field.ShowOnCard;

            if (notFound)
                context.GetRepository<ArchivedTaskField>().Add(archivedField);
        }

        /// <summary>
        /// Upserts the archive copy of an attachment; the attachment's TaskId is stored as
        /// ArchivedTaskId, the key RestoreAttachmentsForTask queries.
        /// </summary>
        public static void ArchiveAttachment(IObjectContext context, Attachment attachment)
        {
            var archivedAttachment = context.GetRepository<ArchivedAttachment>().Find(a => a.Id.Equals(attachment.Id)).FirstOrDefault();
            var notFound = archivedAttachment == null;

            if (notFound)
                archivedAttachment = new ArchivedAttachment();

            archivedAttachment.Id = attachment.Id;
            archivedAttachment.ArchivedTaskId = attachment.TaskId;
            archivedAttachment.ContentId = attachment.ContentId;
            archivedAttachment.CreatedByUserId = attachment.CreatedByUserId;
            archivedAttachment.CreatedDate = attachment.CreatedDate;
            archivedAttachment.FileName = attachment.FileName;
            archivedAttachment.Length = attachment.Length;

            if (notFound)
                context.GetRepository<ArchivedAttachment>().Add(archivedAttachment);
        }

        /// <summary>
        /// Upserts the archive copy of a comment, keyed by the comment's Id.
        /// </summary>
        public static void ArchiveComment(IObjectContext context, Comment comment)
        {
            var archivedComment = context.GetRepository<ArchivedComment>().Find(c=>c.Id.Equals(comment.Id)).FirstOrDefault();
            var notFound = archivedComment == null;

            if (notFound)
                archivedComment = new ArchivedComment();

            archivedComment.Id = comment.Id;
            archivedComment.Content = comment.Content;
            archivedComment.CreatedById = comment.CreatedById;
            archivedComment.Date = comment.Date;
            archivedComment.TaskId = comment.TaskId;

            if (notFound)
                context.GetRepository<ArchivedComment>().Add(archivedComment);
        }

        /// <summary>
        /// Upserts the archive copy of a notify map but, unlike ArchiveAndRemoveNotifyMap, leaves
        /// the live map in place.
        /// </summary>
        public static void ArchiveNotifyMap(IObjectContext context, NotifyMap map)
        {
            var archivedMap = context.GetRepository<ArchivedNotifyMap>().Find(mm=>mm.Id.Equals(map.Id)).FirstOrDefault();
            var notFound = archivedMap == null;

            if (notFound)
                archivedMap = new ArchivedNotifyMap();

            archivedMap.Id = map.Id;
            archivedMap.TaskId = map.TaskId;
            archivedMap.WorkspaceMemberId = map.WorkspaceMemberId;

            if (notFound)
                context.GetRepository<ArchivedNotifyMap>().Add(archivedMap);
        }

        /// <summary>
        /// Upserts the archive copy of a task reference. sectionRowId overrides the reference's own
        /// SectionRowId unless it is Guid.Empty.
        /// </summary>
        public static void ArchiveTaskReference(IObjectContext context, Guid userId, Guid? archivedParent, TaskReference taskReference, Guid sectionRowId)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            // SingleOrDefault throws if two archived references share this Id.
            var archivedTaskRef = context.GetRepository<ArchivedTaskReference>().Find(tr=>tr.Id.Equals(taskReference.Id)).SingleOrDefault();
            var notFound = archivedTaskRef == null;

            if (notFound)
            {
                archivedTaskRef = new ArchivedTaskReference();
            }

            archivedTaskRef.Id = taskReference.Id;
            archivedTaskRef.ArchivedBy = user.Name;
            archivedTaskRef.ArchivedDate = DateTime.Now;
            archivedTaskRef.ArchivedParent = archivedParent;
            archivedTaskRef.CreatedBy = taskReference.CreatedBy;
            archivedTaskRef.CreatedDate = taskReference.CreatedDate;
            archivedTaskRef.Order = taskReference.Order;
            archivedTaskRef.BoardId = taskReference.BoardId;
            archivedTaskRef.ColumnId = taskReference.ColumnId;
            // Example: passing sectionRow.Id as ArchiveBoardSectionRow does stores that id;
            // passing Guid.Empty keeps taskReference.SectionRowId.
            archivedTaskRef.SectionRowId = sectionRowId != Guid.Empty ? sectionRowId : taskReference.SectionRowId;
            archivedTaskRef.TaskId = taskReference.TaskId;

            if (notFound)
            {
                context.GetRepository<ArchivedTaskReference>().Add(archivedTaskRef);
            }
        }

        /// <summary>
        /// Upserts the archive copy of a board row and then of each of its ordered section rows,
        /// all left live.
        /// </summary>
        public static void ArchiveBoardRow(IObjectContext context, Guid userId, Guid? archivedParent, BoardRow row)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            var archivedRow = context.GetRepository<ArchivedBoardRow>().Find(r=>r.Id.Equals(row.Id)).FirstOrDefault();
            var notFound = archivedRow == null;

            if(notFound)
            {
                archivedRow = new ArchivedBoardRow();
            }

            archivedRow.Id = row.Id;
            archivedRow.ArchivedBy = user.Name;
            archivedRow.ArchivedDate = DateTime.Now;
            archivedRow.ArchivedParent = archivedParent;
            archivedRow.BoardId = row.BoardId;
            archivedRow.CreatedBy = row.CreatedBy;
            archivedRow.CreatedDate = row.CreatedDate;
            archivedRow.Name = row.Name;
            archivedRow.Order = row.Order;
            archivedRow.IsHidden = row.IsHidden;
            archivedRow.SyncId = row.SyncId;
            archivedRow.Limit = row.Limit;

            if(notFound)
            {
                context.GetRepository<ArchivedBoardRow>().Add(archivedRow);
            }

            // Section rows are archived under the row's Id, matching what RestoreBoardRow queries.
            row.OrderedSectionRows.ToList().Do(sr => ArchiveBoardSectionRow(context, userId, row.Id, sr));
        }

        /// <summary>
        /// Upserts a section row's archive record, then the tasks placed in it and their task
        /// references; nothing is removed.
        /// </summary>
        public static void ArchiveBoardSectionRow(IObjectContext context, Guid userId, Guid? archivedParent, BoardSectionRow sectionRow)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            var archivedSectionRow = context.GetRepository<ArchivedBoardSectionRow>().Find(s=>s.Id == sectionRow.Id).FirstOrDefault();
            var notFound = archivedSectionRow == null;

            if(notFound)
            {
                archivedSectionRow = new ArchivedBoardSectionRow();
            }

            archivedSectionRow.Id = sectionRow.Id;
            archivedSectionRow.ArchivedBy = user.Name;
            archivedSectionRow.ArchivedDate = DateTime.Now;
            archivedSectionRow.ArchivedParent = archivedParent;
            archivedSectionRow.CreatedBy = sectionRow.CreatedBy;
            archivedSectionRow.CreatedDate = sectionRow.CreatedDate;
            archivedSectionRow.Order = sectionRow.Order;
            archivedSectionRow.RowId = sectionRow.RowId;
            archivedSectionRow.SectionId = sectionRow.SectionId;

            if(notFound)
            {
                context.GetRepository<ArchivedBoardSectionRow>().Add(archivedSectionRow);
            }

            var taskReferences = sectionRow.TaskReferences;
            // The projection is lazy, but ToList on the next line runs it once; Single throws for
            // a reference whose task is missing.
            var tasks = taskReferences.Select(tr => context.GetRepository<Task>().Single(t => t.Id.Equals(tr.TaskId)));

            // Tasks are archived with a null ArchivedParent here, whereas
            // ArchiveAndRemoveBoardSectionRow stores each task's ParentTaskId.
            tasks.ToList().Do(t => ArchiveTask(context, userId, null, t));
            // sectionRow.Id is passed explicitly, so the archived reference is tied to this
            // section row.
            taskReferences.ToList().Do(tr => ArchiveTaskReference(context, userId, null, tr, sectionRow.Id));
        }

        /// <summary>
        /// Upserts a column's archive copy, taking the lane id from the column's Lane navigation,
        /// which therefore must be loaded.
        /// </summary>
        public static void ArchiveBoardColumn(IObjectContext context, Guid userId, Guid? archivedParent, BoardColumn column)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            var archivedColumn = context.GetRepository<ArchivedBoardColumn>().Find(c=>c.Id.Equals(column.Id)).FirstOrDefault();
            var notFound = archivedColumn == null;

            if (notFound)
            {
                archivedColumn = new ArchivedBoardColumn();
            }

            archivedColumn.Id = column.Id;
            archivedColumn.ArchivedBy = user.Name;
            archivedColumn.ArchivedDate = DateTime.Now;
            archivedColumn.ArchivedParent = archivedParent;
            archivedColumn.CreatedBy = column.CreatedBy;
            archivedColumn.CreatedDate = column.CreatedDate;
            archivedColumn.IsQueue = column.IsQueue;
            // Throws if column.Lane is null; ArchiveAndRemoveBoardColumn avoids this by taking the
            // lane id as an argument.
            archivedColumn.Lane = column.Lane.Id;
            archivedColumn.Order = column.Order;

            if (notFound)
            {
                context.GetRepository<ArchivedBoardColumn>().Add(archivedColumn);
            }
        }

        /// <summary>
        /// Upserts a lane's archive copy, archives its columns under the lane's Id, and deletes its
        /// member limits.
        /// </summary>
        public static void ArchiveBoardLane(IObjectContext context, Guid userId, Guid? archivedParent, BoardLane lane)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            var archivedLane = context.GetRepository<ArchivedBoardLane>().Find(l=>l.Id.Equals(lane.Id)).FirstOrDefault();
            var notFound = archivedLane == null;

            if (notFound)
            {
                archivedLane = new ArchivedBoardLane();
            }

            archivedLane.Id = lane.Id;
            archivedLane.ArchivedBy = user.Name;
            archivedLane.DefinitionOfDone = lane.DefinitionOfDone;
            archivedLane.ArchivedDate = DateTime.Now;
            archivedLane.ArchivedParent = archivedParent;
            archivedLane.CreatedBy = lane.CreatedBy;
            archivedLane.CreatedDate = lane.CreatedDate;
            archivedLane.Limit = lane.Limit;
            archivedLane.Name = lane.Name;
            archivedLane.Order = lane.Order;
            archivedLane.SectionId = lane.SectionId;
            archivedLane.ShowInMyTasks = lane.ShowInMyTasks;

            if (notFound)
            {
                context.GetRepository<ArchivedBoardLane>().Add(archivedLane);
            }

            lane.Columns.ToList().Do(c => ArchiveBoardColumn(context, userId, lane.Id, c));
            // Limits are deleted by id through the overload that only deletes the record and does
            // not detach navigations.
            lane.MemberLimits.ToList().Do(lm => RemoveLaneMemberLimit(context, lm.Id));
        }

        /// <summary>
        /// Upserts a section's archive copy and its lanes; section rows are not handled here
        /// because ArchiveBoard reaches them through the board's rows.
        /// </summary>
        public static void ArchiveBoardSection(IObjectContext context, Guid userId, Guid? archivedParent, BoardSection section)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            var archivedSection = context.GetRepository<ArchivedBoardSection>().Find(s=>s.Id.Equals(section.Id)).FirstOrDefault();
            var notFound = archivedSection == null;

            if (notFound)
            {
                archivedSection = new ArchivedBoardSection();
            }

            archivedSection.Id = section.Id;
            archivedSection.AllowSubtasks = section.AllowSubtasks;
            archivedSection.ArchivedBy = user.Name;
            archivedSection.ArchivedDate = DateTime.Now;
            archivedSection.ArchivedParent = archivedParent;
            archivedSection.BoardId = section.BoardId;
            archivedSection.CreatedBy = section.CreatedBy;
            archivedSection.CreatedDate = section.CreatedDate;
            archivedSection.Limit = section.Limit;
            archivedSection.Name = section.Name;
            archivedSection.Order = section.Order;

            if (notFound)
            {
                context.GetRepository<ArchivedBoardSection>().Add(archivedSection);
            }

            section.Lanes.ToList().Do(l => ArchiveBoardLane(context, userId, section.Id, l));
        }

        /// <summary>
        /// Upserting archive of a whole board that stays live: board record, then its rows with
        /// their section rows, tasks and references, then its sections with their lanes and
        /// columns.
        /// </summary>
        public static void ArchiveBoard(IObjectContext context, Guid userId, Guid? archivedParent, Board board)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            // SingleOrDefault throws if the board was archived twice under the same Id.
            var archivedBoard = context.GetRepository<ArchivedBoard>().Find(b=>b.Id.Equals(board.Id)).SingleOrDefault();
            var notFound = archivedBoard == null;

            if(notFound)
            {
                archivedBoard = new ArchivedBoard();
            }

            archivedBoard.Id = board.Id;
            archivedBoard.ArchivedBy = user.Name;
            archivedBoard.ArchivedDate = DateTime.Now;
            archivedBoard.ArchivedParent = archivedParent;
            archivedBoard.CreatedBy = board.CreatedBy;
            archivedBoard.CreatedDate = board.CreatedDate;
            archivedBoard.IntegrationConfig = board.IntegrationConfig;
            archivedBoard.IntegrationType = board.IntegrationType;
            archivedBoard.IntegrationUrl = board.IntegrationUrl;
            archivedBoard.Name = board.Name;
            archivedBoard.Order = board.Order;
            archivedBoard.OwnerId = board.OwnerId;
            archivedBoard.ShowGoals = board.ShowGoals;
            archivedBoard.WorkspaceId = board.WorkspaceId;
            archivedBoard.AllowOverFlow = board.AllowOverFlow;
            archivedBoard.CountSubTasks = board.CountSubTasks;
            archivedBoard.DisableHtmlInDescription = board.DisableHtmlInDescription;
            archivedBoard.AutoClearEstimations = board.AutoClearEstimations;

            if(notFound)
            {
                context.GetRepository<ArchivedBoard>().Add(archivedBoard);
            }

            // Rows and sections are archived with the board's Id as ArchivedParent, the key
            // RestoreBoard and RestoreBoard2 search on.
            board.Rows.ToList().Do(r => ArchiveBoardRow(context, userId, board.Id, r));
            board.Sections.ToList().Do(s => ArchiveBoardSection(context, userId, board.Id, s));
        }

        /// <summary>
        /// Upserts a workspace member's archive copy; its notify maps are archived and removed, and
        /// its lane limits deleted, so the member no longer receives task notifications or holds
        /// lane limits.
        /// </summary>
        public static void ArchiveWorkspaceMember(IObjectContext context, Guid userId, Guid? archivedParent, WorkspaceMember workspaceMember)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            var archivedMember = context.GetRepository<ArchivedWorkspaceMember>().Find(m => m.Id.Equals(workspaceMember.Id)).FirstOrDefault();
            var notFound = archivedMember == null;

            if(notFound)
            {
                archivedMember = new ArchivedWorkspaceMember();
            }

            archivedMember.Id = workspaceMember.Id;
            archivedMember.ArchivedBy = user.Name;
            archivedMember.ArchivedDate = DateTime.Now;
            archivedMember.ArchivedParent = archivedParent;
            archivedMember.CreatedBy = workspaceMember.CreatedBy;
            archivedMember.CreatedDate = workspaceMember.CreatedDate;
            archivedMember.UserId = workspaceMember.UserId;
            archivedMember.WorkspaceId = workspaceMember.WorkspaceId;
            archivedMember.Order = workspaceMember.Order;
            archivedMember.PermissionLevel = workspaceMember.PermissionLevel;
            archivedMember.IsVisibleInTeam = workspaceMember.IsVisibleInTeam;
            archivedMember.Email = workspaceMember.Email;
            archivedMember.Notifications = workspaceMember.Notifications;

            if(notFound)
            {
                context.GetRepository<ArchivedWorkspaceMember>().Add(archivedMember);
            }

            // Copies are iterated because each call removes the map or limit from the live
            // context.
            workspaceMember.TaskMaps.ToList().Do(tm => ArchiveAndRemoveNotifyMap(context, tm));
            workspaceMember.LaneLimits.ToList().Do(lm => RemoveLaneMemberLimit(context, lm.Id));
        }

        /// <summary>
        /// Upserts a user's archive copy. userId is the acting user whose name goes into
        /// ArchivedBy; workspaceUser is the user being archived.
        /// </summary>
        public static void ArchiveUser(IObjectContext context, Guid userId, Guid? archivedParent, User workspaceUser)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            var archivedUser = context.GetRepository<ArchivedUser>().Find(u=>u.Id.Equals(workspaceUser.Id)).FirstOrDefault();
            var notFound = archivedUser == null;

            if(notFound)
            {
                archivedUser = new ArchivedUser();
            }

            archivedUser.Id = workspaceUser.Id;
            archivedUser.ArchivedBy = user.Name;
            archivedUser.ArchivedDate = DateTime.Now;
            archivedUser.ArchivedParent = archivedParent;
            archivedUser.CreatedBy = workspaceUser.CreatedBy;
            archivedUser.CreatedDate = workspaceUser.CreatedDate;
            archivedUser.Firstname = workspaceUser.Firstname;
            archivedUser.GroupId = workspaceUser.GroupId;
            archivedUser.Lastname = workspaceUser.Lastname;
            archivedUser.Name = workspaceUser.Name;
            archivedUser.Order = workspaceUser.Order;
            archivedUser.Email = workspaceUser.Email;

            if(notFound)
            {
                context.GetRepository<ArchivedUser>().Add(archivedUser);
            }
        }

        /// <summary>
        /// Upserts a workspace's archive copy, then archives each board and member under the
        /// workspace's Id; all remain live.
        /// </summary>
        public static void ArchiveWorkspace(IObjectContext context, Guid userId, Guid? archivedParent, Workspace workspace)
        {
            //Need to get archived by user name
            var user = context.GetRepository<User>().Single(u => u.Id.Equals(userId));

            var archivedWorkspace = context.GetRepository<ArchivedWorkspace>().Find(w=>w.Id.Equals(workspace.Id)).FirstOrDefault();
            var notFound = archivedWorkspace == null;

            if(notFound)
            {
                archivedWorkspace = new ArchivedWorkspace();
            }

            archivedWorkspace.Id = workspace.Id;
            archivedWorkspace.ArchivedBy = user.Name;
            archivedWorkspace.ArchivedDate = DateTime.Now;
            archivedWorkspace.ArchivedParent = archivedParent;
            archivedWorkspace.CreatedBy = workspace.CreatedBy;
            archivedWorkspace.CreatedDate = workspace.CreatedDate;
            archivedWorkspace.Name = workspace.Name;
            archivedWorkspace.ForcePermissions = workspace.ForcePermissions;

            if(notFound)
            {
                context.GetRepository<ArchivedWorkspace>().Add(archivedWorkspace);
            }

            // Boards are archived before members, and both loops walk copies of the workspace's
            // collections.
            workspace.Boards.ToList().Do(b => ArchiveBoard(context, userId, workspace.Id, b));
            workspace.Members.ToList().Do(m => ArchiveWorkspaceMember(context, userId, workspace.Id, m));
            
        }
        #endregion

        #region Restore methods
        /// <summary>
        /// Rebuilds a live task from its archive record, restores its archived fields and comments,
        /// deletes the archive record and returns the new task; returns null when no archive
        /// exists. Attachments are not restored here.
        /// </summary>
        public static Task RestoreTask(IObjectContext context, Guid id)
        {
            var archivedTask = context.GetRepository<ArchivedTask>().Find(t => t.Id.Equals(id)).FirstOrDefault();
            if (archivedTask == null)
                return null;

            // Looks for the assigned member; when AssignedTo has no value the HasValue check below
            // leaves AssignedTo null regardless of this result.
            var assignedTo = context.GetRepository<WorkspaceMember>().Find(m => m.Id == archivedTask.AssignedTo).FirstOrDefault();

            // ParentTask and Workspace are resolved with Single, so a subtask's parent must
            // already be live and the workspace must exist, or this throws. RestoreBoard2 restores
            // top-level tasks before subtasks for this reason.
            var restoredTask = new Task
            {
                Alert = archivedTask.Alert,
                AssignedTo = archivedTask.AssignedTo.HasValue && assignedTo != null ? assignedTo : null,
                Color = archivedTask.Color,
                CreatedBy = archivedTask.CreatedBy,
                CreatedDate = archivedTask.CreatedDate,
                Description = archivedTask.Description,
                Estimation = archivedTask.Estimation,
                Id = archivedTask.Id,
                IsComplete = archivedTask.IsComplete,
                Name = archivedTask.Name,
                Order = archivedTask.Order,
                ParentTask = archivedTask.ParentTaskId.HasValue ? context.GetRepository<Task>().Single(t => t.Id == archivedTask.ParentTaskId) : null,
                StoryPoints = archivedTask.StoryPoints,
                Workspace = context.GetRepository<Workspace>().Single(w => w.Id == archivedTask.Workspace),
                SyncId = archivedTask.SyncId,
                DueDate = archivedTask.DueDate,
                StartDate = archivedTask.StartDate,
                EndDate = archivedTask.EndDate
            };

            // Both helpers delete the archived rows they read and return plain objects; the two
            // lines after them add those objects to the live repositories.
            var fields = RestoreTaskFieldsForTask(context, id);
            var comments = RestoreCommentsForTask(context, id);
            fields.Do(f => context.GetRepository<TaskField>().Add(f));
            comments.Do(c => context.GetRepository<Comment>().Add(c));

            // The archive record is deleted before the restored task is added; both changes take
            // effect when the caller saves.
            context.GetRepository<ArchivedTask>().Delete(archivedTask);
            context.GetRepository<Task>().Add(restoredTask);

            return restoredTask;
        }

        /// <summary>
        /// Builds live TaskField objects from every archived field of the task and deletes those
        /// archive rows. ToList fixes the projection before the deletes, so the returned fields are
        /// not re-read from the repository afterwards.
        /// </summary>
        public static IEnumerable<TaskField> RestoreTaskFieldsForTask(IObjectContext context, Guid taskId)
        {
            var allArchivedFields = context.GetRepository<ArchivedTaskField>().Find(f => f.ArchivedTaskId.Equals(taskId));

            var restoredFields = allArchivedFields.Select(f => new TaskField
                                         {
                                             Id = f.Id,
                                             Name = f.Name,
                                             TaskId = f.ArchivedTaskId,
                                             Type = f.Type,
                                             Value = f.Value,
                                             AllowHtml = f.AllowHtml,
                                             ShowOnCard = f.ShowOnCard
                                         }).ToList();
            // The caller must add the returned fields to the repository, as RestoreTask does.
            allArchivedFields.Do(f => context.GetRepository<ArchivedTaskField>().Delete(f));

            return restoredFields;
        }

        /// <summary>
        /// Deletes a task's archived attachments and returns their live form. Nothing here adds
        /// them to a repository.
        /// </summary>
        public static IEnumerable<Attachment> RestoreAttachmentsForTask(IObjectContext context, Guid taskId)
        {
            // ToList materialises the archive rows so they survive their own deletion below.
            var allArchivedAttachments = context.GetRepository<ArchivedAttachment>().Find(a => a.ArchivedTaskId == taskId).ToList();
            // The Select is lazy, so MoveHelpers.AttachmentFromArchive runs on every enumeration
            // of the result, each time making new objects from the in-memory archive rows.
            var restoredAttachments =
                allArchivedAttachments.Select(a => Velrevio.Model.Commands.TaskCommands.Move.MoveHelpers.AttachmentFromArchive(a));

            allArchivedAttachments.Do(a =>
                                          {
                                              context.GetRepository<ArchivedAttachment>().Delete(a);
                                          });

            return restoredAttachments;
        }

        /// <summary>
        /// Same pattern as RestoreTaskFieldsForTask for comments: project with ToList, delete the
        /// archive rows, return the projected list for the caller to add.
        /// </summary>
        public static IEnumerable<Comment> RestoreCommentsForTask(IObjectContext context, Guid taskId)
        {
            var allArchivedComments = context.GetRepository<ArchivedComment>().Find(c => c.TaskId.Equals(taskId));
            var restoredComments = allArchivedComments.Select(c => new Comment
                                        {
                                            Id = c.Id,
                                            Content = c.Content,
                                            TaskId = c.TaskId,
                                            CreatedById = c.CreatedById,
                                            Date = c.Date
                                        }).ToList();

            allArchivedComments.ToList().Do(c => context.GetRepository<ArchivedComment>().Delete(c));

            return restoredComments;
        }
       
        /// <summary>
        /// Builds a TaskReference from the first archived reference for a task without changing any
        /// repository: the archive row stays, and the new reference is not added. A missing section
        /// row is built temporarily from its archive; the task and column may come back null.
        /// </summary>
        public static TaskReference RestoreTaskReferenceTemporaryByTaskId(IObjectContext context, Guid taskId)
        {
            // FirstOrDefault picks an arbitrary reference if the task was archived in several
            // places.
            var archivedTaskReference = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.TaskId.Equals(taskId)).FirstOrDefault();

            if (archivedTaskReference == null)
                return null;

            var section =
                context.GetRepository<BoardSectionRow>().Find(
                    sr=>sr.Id == archivedTaskReference.SectionRowId).FirstOrDefault();

            // Passing true makes the temporary section row take its RowId from the live row, which
            // must then exist.
            if (section == null)
                section = RestoreBoardSectionRowTemporary(context, archivedTaskReference.SectionRowId, true);

            // SingleOrDefault returns null if the task has not been restored yet.
            var restoredTask =
                context.GetRepository<Task>().Find(t => t.Id == archivedTaskReference.TaskId).SingleOrDefault();

            var column =
                context.GetRepository<BoardColumn>().Find(
                    c => c.Id == archivedTaskReference.ColumnId).SingleOrDefault();

            var restoredTaskReference = new TaskReference
            {
                BoardId = archivedTaskReference.BoardId,
                Column = column,
                CreatedBy = archivedTaskReference.CreatedBy,
                CreatedDate = archivedTaskReference.CreatedDate,
                ColumnId = archivedTaskReference.ColumnId,
                Id = archivedTaskReference.Id,
                Order = archivedTaskReference.Order,
                SectionRow = section,
                SectionRowId = archivedTaskReference.SectionRowId,
                Task = restoredTask,
                TaskId = archivedTaskReference.TaskId
            };

            return restoredTaskReference;
        }

        /// <summary>
        /// Restores a task reference and finds or restores its section row itself.
        /// </summary>
        public static TaskReference RestoreTaskReference(IObjectContext context, Guid id)
        {
            return RestoreTaskReference(context, id, null);
        }

        /// <summary>
        /// Deletes the archived reference and adds a live one linked to its column, board, section
        /// row and task. A supplied section row is used as is; otherwise a live one is found or
        /// restored from its archive. Returns null when no archive exists.
        /// </summary>
        public static TaskReference RestoreTaskReference(IObjectContext context, Guid id, BoardSectionRow restoredSectionRow)
        {
            var archivedTaskReference = context.GetRepository<ArchivedTaskReference>().Find(tr => tr.Id.Equals(id)).FirstOrDefault();

            if (archivedTaskReference == null)
                return null;

            var section = restoredSectionRow;

            // Only when the caller supplies no section row does it look one up, falling back to
            // restoring the archived section row with its row attached.
            if(section == null)
            {
                section = context.GetRepository<BoardSectionRow>().Find(sr => sr.Id == archivedTaskReference.SectionRowId).FirstOrDefault();
                
                if(section == null)
                    section = RestoreBoardSectionRow(context, archivedTaskReference.SectionRowId, true);
            }

            // The task may be null when it has not been restored; RestoreBoard2 restores tasks
            // before references for this reason.
            var task = context.GetRepository<Task>().Find(t=>t.Id==archivedTaskReference.TaskId).SingleOrDefault();

            // Column and Board are resolved with Single, so both must be live or this throws.
            var restoredTaskReference = new TaskReference
            {
                Column = context.GetRepository<BoardColumn>().Single(c=>c.Id == archivedTaskReference.ColumnId),
                CreatedBy = archivedTaskReference.CreatedBy,
                CreatedDate = archivedTaskReference.CreatedDate,
                Id = archivedTaskReference.Id,
                Order = archivedTaskReference.Order,
                SectionRow = section,
                Task = task,
                TaskId = archivedTaskReference.TaskId,
                Board = context.GetRepository<Board>().Single(b => b.Id == archivedTaskReference.BoardId)
            };
            

            // BoardId is assigned here next to the Board navigation set in the initializer.
            restoredTaskReference.BoardId = archivedTaskReference.BoardId;

            // Archive delete and live add both wait for the caller's save.
            context.GetRepository<ArchivedTaskReference>().Delete(archivedTaskReference);
            context.GetRepository<TaskReference>().Add(restoredTaskReference);

            return restoredTaskReference;
        }

        /// <summary>
        /// Recreates a notify map between a live task and a live member and deletes the archive;
        /// returns null when no archive exists. The archived map's Id is not copied to the new map.
        /// </summary>
        public static NotifyMap RestoreNotifyMap(IObjectContext context, Guid mapId)
        {
            var archivedMap = context.GetRepository<ArchivedNotifyMap>().Find(nm => nm.Id.Equals(mapId)).SingleOrDefault();
            if (archivedMap == null)
                return null;

            // Both lookups use Single, so the task and member must already be restored.
            var task = context.GetRepository<Task>().Single(t => t.Id.Equals(archivedMap.TaskId));
            var member = context.GetRepository<WorkspaceMember>().Single(m => m.Id.Equals(archivedMap.WorkspaceMemberId));

            var restoredNotifyMap = new NotifyMap
                                        {
                                            Task = task,
                                            TaskId = task.Id,
                                            WorkspaceMember = member,
                                            WorkspaceMemberId = member.Id
                                        };

            context.GetRepository<ArchivedNotifyMap>().Delete(archivedMap);
            context.GetRepository<NotifyMap>().Add(restoredNotifyMap);

            return restoredNotifyMap;
        }

        /// <summary>
        /// Restores a section row from its archive, linking it to its section and, when
        /// forceRowPickup is true, to its live row. Returns null when no archive exists or its
        /// section is not live.
        /// </summary>
        public static BoardSectionRow RestoreBoardSectionRow(IObjectContext context, Guid id, bool forceRowPickup)
        {
            var archivedBoardSectionRow = context.GetRepository<ArchivedBoardSectionRow>().Find(c => c.Id.Equals(id)).FirstOrDefault();

            if (archivedBoardSectionRow == null)
                return null;

            // The archive record is deleted before the section check below, so a null return for a
            // missing section still leaves the archive deleted.
            context.GetRepository<ArchivedBoardSectionRow>().Delete(archivedBoardSectionRow);

            //need to get the right row in case the original was deleted
            var row = context.GetRepository<BoardRow>().Find(r => r.Id.Equals(archivedBoardSectionRow.RowId)).FirstOrDefault();

            // Reads the section through GetAll, and the initializer below reads it again with
            // Single.
            var section = context.GetRepository<BoardSection>().GetAll().SingleOrDefault(s =>s.Id.Equals(archivedBoardSectionRow.SectionId));

            if (section == null)
                return null;

            // RowId is always copied from the archive, even when the Row navigation is left unset.
            var restoredSectionRow = new BoardSectionRow
                                         {
                                             Id = id,
                                             CreatedBy = archivedBoardSectionRow.CreatedBy,
                                             CreatedDate = archivedBoardSectionRow.CreatedDate,
                                             Order = archivedBoardSectionRow.Order,
                                             RowId = archivedBoardSectionRow.RowId,
                                             SectionId = archivedBoardSectionRow.SectionId,
                                             Section = context.GetRepository<BoardSection>().Single(s=>s.Id.Equals(archivedBoardSectionRow.SectionId))
                                         };

            // RestoreBoardRow passes false because it adds the section row to its own
            // OrderedSectionRows; RestoreTaskReference passes true. The row may be null if it is
            // not live.
            if (forceRowPickup)
                restoredSectionRow.Row = row;

            context.GetRepository<BoardSectionRow>().Add(restoredSectionRow);

            return restoredSectionRow;
        }

        /// <summary>
        /// Builds a section row from its archive without deleting the archive or adding the result.
        /// Returns null when no archive exists or the section is not live.
        /// </summary>
        public static BoardSectionRow RestoreBoardSectionRowTemporary(IObjectContext context, Guid id, bool forceRowPickup)
        {
            var archivedBoardSectionRow = context.GetRepository<ArchivedBoardSectionRow>().Find(c => c.Id.Equals(id)).FirstOrDefault();

            if (archivedBoardSectionRow == null)
                return null;

            //need to get the right row in case the original was deleted
            var row = context.GetRepository<BoardRow>().Find(r => r.Id.Equals(archivedBoardSectionRow.RowId)).FirstOrDefault();

            // The section must exist for a result, but it is not attached; only ids are set.
            var section = context.GetRepository<BoardSection>().Find(s => s.Id.Equals(archivedBoardSectionRow.SectionId)).SingleOrDefault();

            if (section == null)
                return null;

            var restoredSectionRow = new BoardSectionRow
            {
                Id = id,
                CreatedBy = archivedBoardSectionRow.CreatedBy,
                CreatedDate = archivedBoardSectionRow.CreatedDate,
                Order = archivedBoardSectionRow.Order,
                RowId = archivedBoardSectionRow.RowId,
                SectionId = archivedBoardSectionRow.SectionId,
            };

            // Reads row.Id, so with forceRowPickup true the row must be live or this throws.
            if (forceRowPickup)
                restoredSectionRow.RowId = row.Id;

            return restoredSectionRow;
        }

        /// <summary>
        /// Restores a board row and, through RestoreBoardSectionRow, every section row archived
        /// with this row as its ArchivedParent, in ascending Order. Returns null when no archive
        /// exists.
        /// </summary>
        public static BoardRow RestoreBoardRow(IObjectContext context, Guid id)
        {
            var archivedBoardRow = context.GetRepository<ArchivedBoardRow>().Find(c => c.Id.Equals(id)).FirstOrDefault();

            if (archivedBoardRow == null)
                return null;

            // The archive is deleted before the rebuild, so a second restore of the same id
            // returns null.
            context.GetRepository<ArchivedBoardRow>().Delete(archivedBoardRow);

            var restoredBoardRow = new BoardRow
                                       {
                                           Id = id,
                                           BoardId = archivedBoardRow.BoardId,
                                           CreatedBy = archivedBoardRow.CreatedBy,
                                           CreatedDate = archivedBoardRow.CreatedDate,
                                           Name = archivedBoardRow.Name,
                                           Order = archivedBoardRow.Order,
                                           IsHidden = archivedBoardRow.IsHidden,
                                           SyncId = archivedBoardRow.SyncId,
                                           Limit = archivedBoardRow.Limit
                                       };

            // Example: archived section rows with Order 2, 0 and 1 are added as 0, 1, 2.
            // RestoreBoardSectionRow is called with false because adding to OrderedSectionRows
            // attaches each one here.
            context.GetRepository<ArchivedBoardSectionRow>().Find(sr=>sr.ArchivedParent == id).ToList().OrderBy(sr=>sr.Order).Do(
                sr=>restoredBoardRow.OrderedSectionRows.Add(RestoreBoardSectionRow(context, sr.Id, false)));

            context.GetRepository<BoardRow>().Add(restoredBoardRow);

            return restoredBoardRow;
        }

        /// <summary>
        /// Restores a single column from its archive, setting LaneId from the archived lane id;
        /// returns null when no archive exists.
        /// </summary>
        public static BoardColumn RestoreBoardColumn(IObjectContext context, Guid id)
        {
            var archivedBoardColumn = context.GetRepository<ArchivedBoardColumn>().Find(c => c.Id.Equals(id)).FirstOrDefault();

            if (archivedBoardColumn == null)
                return null;

            context.GetRepository<ArchivedBoardColumn>().Delete(archivedBoardColumn);

            var restoredBoardColumn = new BoardColumn
                                          {
                                              Id = id,
                                              CreatedBy = archivedBoardColumn.CreatedBy,
                                              CreatedDate = archivedBoardColumn.CreatedDate,
                                              IsQueue = archivedBoardColumn.IsQueue,
                                              LaneId = archivedBoardColumn.Lane,
                                              Order = archivedBoardColumn.Order
                                          };

            context.GetRepository<BoardColumn>().Add(restoredBoardColumn);

            return restoredBoardColumn;
        }

        /// <summary>
        /// Restores a lane and, through RestoreBoardColumn, its columns archived with this lane as
        /// ArchivedParent, in ascending Order. Member limits were deleted when archiving and are
        /// not restored.
        /// </summary>
        public static BoardLane RestoreBoardLane(IObjectContext context, Guid id)
        {
            var archivedBoardLane = context.GetRepository<ArchivedBoardLane>().Find(c => c.Id.Equals(id)).FirstOrDefault();

            if (archivedBoardLane == null)
                return null;

            context.GetRepository<ArchivedBoardLane>().Delete(archivedBoardLane);

            var restoredLane = new BoardLane
                                   {
                                       Id = id,
                                       CreatedBy = archivedBoardLane.CreatedBy,
                                       CreatedDate = archivedBoardLane.CreatedDate,
                                       Limit = archivedBoardLane.Limit,
                                       Name = archivedBoardLane.Name,
                                       DefinitionOfDone = archivedBoardLane.DefinitionOfDone,
                                       Order = archivedBoardLane.Order,
                                       SectionId=archivedBoardLane.SectionId,
                                       ShowInMyTasks = archivedBoardLane.ShowInMyTasks
                                   };

            // The query finds columns that ArchiveAndRemoveBoardLane or ArchiveBoardLane archived
            // under this lane's Id.
            context.GetRepository<ArchivedBoardColumn>().Find(c=>c.ArchivedParent == id).ToList().OrderBy(c=>c.Order).Do(
                c=>restoredLane.OrderedColumns.Add(RestoreBoardColumn(context, c.Id)));

            context.GetRepository<BoardLane>().Add(restoredLane);

            return restoredLane;
        }

        /// <summary>
        /// Restores a section and its lanes, which in turn restore their columns, ordering lanes by
        /// Order. Returns null when no archive exists.
        /// </summary>
        public static BoardSection RestoreBoardSection(IObjectContext context, Guid id)
        {
            var archivedBoardSection = context.GetRepository<ArchivedBoardSection>().Find(c =>c.Id.Equals(id)).FirstOrDefault();

            if (archivedBoardSection == null)
                return null;

            context.GetRepository<ArchivedBoardSection>().Delete(archivedBoardSection);

            var restoredSection = new BoardSection
                                      {
                                          Id = id,
                                          AllowSubtasks = archivedBoardSection.AllowSubtasks,
                                          BoardId = archivedBoardSection.BoardId,
                                          CreatedBy = archivedBoardSection.CreatedBy,
                                          CreatedDate = archivedBoardSection.CreatedDate,
                                          Limit = archivedBoardSection.Limit,
                                          Name = archivedBoardSection.Name,
                                          Order = archivedBoardSection.Order
                                      };

            context.GetRepository<ArchivedBoardLane>().Find(l=>l.ArchivedParent==id).ToList().OrderBy(l=>l.Order).Do(
                l => restoredSection.OrderedLanes.Add(RestoreBoardLane(context, l.Id)));

            context.GetRepository<BoardSection>().Add(restoredSection);

            return restoredSection;
        }

        /// <summary>
        /// Restores a board with its sections, lanes and columns, then its rows and their section
        /// rows. Tasks and task references are not restored here.
        /// </summary>
        public static Board RestoreBoard(IObjectContext context, Guid id)
        {
            var archivedBoard = context.GetRepository<ArchivedBoard>().Find(c => c.Id.Equals(id)).FirstOrDefault();

            if (archivedBoard == null)
                return null;

            var restoredBoard = new Board
                                    {
                                        Id = id,
                                        CreatedBy = archivedBoard.CreatedBy,
                                        CreatedDate = archivedBoard.CreatedDate,
                                        Name = archivedBoard.Name,
                                        Order = archivedBoard.Order,
                                        OwnerId = archivedBoard.OwnerId,
                                        ShowGoals = archivedBoard.ShowGoals,
                                        WorkspaceId = archivedBoard.WorkspaceId,
                                        IntegrationConfig = archivedBoard.IntegrationConfig,
                                        IntegrationType = archivedBoard.IntegrationType,
                                        IntegrationUrl = archivedBoard.IntegrationUrl,
                                        AllowOverFlow = archivedBoard.AllowOverFlow,
                                        CountSubTasks = archivedBoard.CountSubTasks,
                                        DisableHtmlInDescription = archivedBoard.DisableHtmlInDescription,
                                        AutoClearEstimations = archivedBoard.AutoClearEstimations
                                    };

            // Sections are added in the order the repository returns them, not sorted by Order as
            // RestoreBoard2 does.
            context.GetRepository<ArchivedBoardSection>().Find(s => s.ArchivedParent == id).ToList().Do(
                s => restoredBoard.OrderedSections.Add(RestoreBoardSection(context, s.Id)));

            // Rows are restored in ascending Order; each RestoreBoardRow call also restores that
            // row's section rows.
            context.GetRepository<ArchivedBoardRow>().Find(r => r.ArchivedParent == id).ToList().OrderBy(r => r.Order).Do(
                r =>
                    {
                        var newRow = RestoreBoardRow(context, r.Id);
                        restoredBoard.OrderedRows.OrderBy(br => br.Order);
                        restoredBoard.OrderedRows.Add(newRow);
                    });

            // The archived board is deleted only after all children have been restored.
            context.GetRepository<Board>().Add(restoredBoard);
            context.GetRepository<ArchivedBoard>().Delete(archivedBoard);

            return restoredBoard;
        }

        /// <summary>
        /// Restores a whole board in stages, saving the context between them: board and sections,
        /// then rows, then top-level tasks, then subtasks, then task references. Returns null when
        /// no archive exists.
        /// </summary>
        public static Board RestoreBoard2(IObjectContext context, Guid boardId)
        {
            // archivedBoard stays in scope after it is deleted below, because its ArchivedDate is
            // needed to pick which task references to restore.
            var archivedBoard = context.GetRepository<ArchivedBoard>().Find(ab => ab.Id == boardId).FirstOrDefault();

            if (archivedBoard == null)
                return null;

            var board = new Board
            {
                Id = boardId,
                CreatedBy = archivedBoard.CreatedBy,
                CreatedDate = archivedBoard.CreatedDate,
                Name = archivedBoard.Name,
                Order = archivedBoard.Order,
                OwnerId = archivedBoard.OwnerId,
                ShowGoals = archivedBoard.ShowGoals,
                WorkspaceId = archivedBoard.WorkspaceId,
                IntegrationConfig = archivedBoard.IntegrationConfig,
                IntegrationType = archivedBoard.IntegrationType,
                IntegrationUrl = archivedBoard.IntegrationUrl,
                AllowOverFlow = archivedBoard.AllowOverFlow,
                CountSubTasks = archivedBoard.CountSubTasks,
                DisableHtmlInDescription = archivedBoard.DisableHtmlInDescription,
                AutoClearEstimations = archivedBoard.AutoClearEstimations
            };

            // The board is added and its archive deleted before any child is restored.
            context.GetRepository<Board>().Add(board);
            context.GetRepository<ArchivedBoard>().Delete(archivedBoard);

            //Restore and attach all Sections and Lanes
            context.GetRepository<ArchivedBoardSection>().Find(s => s.ArchivedParent == boardId).ToList().OrderBy(s => s.Order).Do(
              s => board.OrderedSections.Add(RestoreBoardSection(context, s.Id)));

            // Saves sections, lanes and columns so that the later stages find them live.
            context.SaveChanges();

            //Restore and attach all rows and columns to board and lanes
            context.GetRepository<ArchivedBoardRow>().Find(r => r.ArchivedParent == boardId).ToList().Do(
                r =>
                {
                    var newRow = RestoreBoardRow(context, r.Id);
                    board.OrderedRows.Add(newRow);
                    board.OrderedRows.OrderBy(br => br.Order);
                });

            // Saves the rows so the query below can read them back together with their section
            // rows.
            context.SaveChanges();

            //Restore all tasks
            var rows = context.GetRepository<BoardRow>().Find(r => r.Board.Id == boardId).SelectMany(r => r.SectionRows).OrderBy(sr => sr.Order).ToList();

            rows.Do(sr =>
            {
                // Restores only references archived on the same calendar day as the board,
                // comparing the date part. A reference archived a few seconds after the board on
                // that day matches; one archived on an earlier day, on its own, stays archived.
                var taskRefs =
                    context.GetRepository<ArchivedTaskReference>().Find(tr => tr.SectionRowId == sr.Id)
                        .Where(tr => tr.ArchivedDate.Date == archivedBoard.ArchivedDate.Date)
                        .OrderBy(tr => tr.Order);

                taskRefs.Do(tr =>
                {
                    // Only tasks without a parent are restored in this pass, because RestoreTask
                    // resolves ParentTask with Single and would throw for a subtask whose parent
                    // is still archived.
                    var task =
                        context.GetRepository<ArchivedTask>().Find(t => t.Id == tr.TaskId && t.ParentTaskId == null)
                            .FirstOrDefault();
                    if (task != null)
                        RestoreTask(context, task.Id);
                });
            });

            // Saves the top-level tasks so that the subtask pass finds their parents live.
            context.SaveChanges();

            //Restore all subtasks
            rows.Do(sr =>
            {
                var taskRefs =
                    context.GetRepository<ArchivedTaskReference>().Find(tr => tr.SectionRowId == sr.Id)
                        .Where(tr => tr.ArchivedDate.Date == archivedBoard.ArchivedDate.Date)
                        .OrderBy(tr => tr.Order);

                taskRefs.Do(tr =>
                {
                    // This pass takes only tasks with a ParentTaskId, whose parents were restored
                    // and saved in the pass before.
                    var task =
                        context.GetRepository<ArchivedTask>().Find(t => t.Id == tr.TaskId && t.ParentTaskId != null)
                            .FirstOrDefault();
                    if (task != null)
                        RestoreTask(context, task.Id);
                });
            });

            // Saves all tasks so RestoreTaskReference can link each reference to its live task.
            context.SaveChanges();

            //Finally restore all TaskReferences
            rows.Do(sr =>
            {
                var taskRefs =
                  context.GetRepository<ArchivedTaskReference>().Find(tr => tr.SectionRowId == sr.Id)
                      .Where(tr => tr.ArchivedDate.Date ==  archivedBoard.ArchivedDate.Date)
                      .OrderBy(tr => tr.Order);

                // No section row is supplied, so each call finds the live section row restored
                // earlier by SectionRowId.
                taskRefs.Do(tr=> RestoreTaskReference(context, tr.Id));
            });

            // Changes made by the last stage are not saved here; the caller must save them.
            return board;
        }
        #endregion

        #region Delete methods
        /// <summary>
        /// Deletes a board log entry directly, without any archive copy.
        /// </summary>
        public static void RemoveBoardLog(IObjectContext context, BoardLog l)
        {
            context.GetRepository<BoardLog>().Delete(l);
        }     
        #endregion
    }
}
