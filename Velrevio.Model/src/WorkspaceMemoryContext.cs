/*
 * Keeps entity graphs held in memory consistent with their repositories. The constructor registers
 * an added/removed handler pair with CollectionObserver on the repository of each of nine entity
 * types. When an entity of a type with child collections arrives, its handler links each of those
 * collections to the repository of the collection's element type. After that, removing an element
 * from that repository also removes it from the linked collection. The matching removed handler
 * unlinks the same collections.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Velrevio.Model.Data;

using Task = Velrevio.Model.Task;
using Velrevio.Common;

namespace Velrevio.Model
{
    public class WorkspaceMemoryContext : MemoryContext
    {
        private readonly string _workspaceUrl;

        /// <summary>
        /// Handlers are registered on the repositories as they are when the object is built. The
        /// workspaceUrl argument is only stored for the WorkspaceUrl property.
        /// </summary>
        public WorkspaceMemoryContext(string workspaceUrl)
        {
            Track<Group>(GroupAdded, GroupRemoved);
            Track<Workspace>(WorkspaceAdded, WorkspaceRemoved);
            Track<Board>(BoardAdded, BoardRemoved);
            Track<BoardSection>(BoardSectionAdded, BoardSectionRemoved);
            Track<BoardLane>(BoardLaneAdded, BoardLaneRemoved);
            Track<BoardColumn>(BoardColumnAdded, BoardColumnRemoved);
            Track<BoardRow>(BoardRowAdded, BoardRowRemoved);
            Track<BoardSectionRow>(BoardSectionRowAdded, BoardSectionRowRemoved);
            Track<Task>(TaskAdded, TaskRemoved);

            _workspaceUrl = workspaceUrl;
        }

        public override string WorkspaceUrl { get { return _workspaceUrl; } }

        public void GroupAdded(Group group)
        {
            TrackToRepository(group.Users);
        }

        public void GroupRemoved(Group group)
        {
            StopTrackToRepository(group.Users);

        }

        /// <summary>
        /// Each collection is linked to a different repository. For example, deleting a board from
        /// the Board repository drops it from workspace.Boards, and deleting a task drops it from
        /// workspace.Tasks.
        /// </summary>
        public void WorkspaceAdded(Workspace workspace)
        {
            TrackToRepository(workspace.Boards);
            TrackToRepository(workspace.Members);
            TrackToRepository(workspace.Tasks);
        }

        /// <summary>
        /// Unlinks the same three collections that WorkspaceAdded linked.
        /// </summary>
        public void WorkspaceRemoved(Workspace workspace)
        {
            StopTrackToRepository(workspace.Boards);
            StopTrackToRepository(workspace.Members);
            StopTrackToRepository(workspace.Tasks);
        }

        /// <summary>
        /// Sections, Rows and TaskReferences are each linked to the repository of their own element
        /// type.
        /// </summary>
        public void BoardAdded(Board board)
        {
            TrackToRepository(board.Sections);
            TrackToRepository(board.Rows);
            TrackToRepository(board.TaskReferences);
        }

        public void BoardRemoved(Board board)
        {
            StopTrackToRepository(board.Sections);
            StopTrackToRepository(board.Rows);
            StopTrackToRepository(board.TaskReferences);
        }

        public void BoardSectionAdded(BoardSection section)
        {
            TrackToRepository(section.Lanes);
            TrackToRepository(section.Rows);
        }

        public void BoardSectionRemoved(BoardSection section)
        {
            StopTrackToRepository(section.Lanes);
            StopTrackToRepository(section.Rows);
        }

        public void BoardLaneAdded(BoardLane lane)
        {
            TrackToRepository(lane.Columns);
        }

        public void BoardLaneRemoved(BoardLane lane)
        {
            StopTrackToRepository(lane.Columns);
        }

        /// <summary>
        /// Columns, rows and section rows are tracked so that every type has a handler pair, but
        /// these handlers link no collections.
        /// </summary>
        public void BoardColumnAdded(BoardColumn column)
        {
        }

        public void BoardColumnRemoved(BoardColumn column)
        {
        }

        public void BoardRowAdded(BoardRow row)
        {
        }

        public void BoardRowRemoved(BoardRow row)
        {
        }

        public void BoardSectionRowAdded(BoardSectionRow sectionRow)
        {
        }

        public void BoardSectionRowRemoved(BoardSectionRow sectionRow)
        {
        }

        /// <summary>
        /// ChildTasks is linked to the same Task repository the constructor watches. So if a task
        /// with a child is stored and the child is later removed from that repository, the child
        /// also leaves the parent's ChildTasks.
        /// </summary>
        public void TaskAdded(Task task)
        {
            TrackToRepository(task.ChildTasks);
        }

        public void TaskRemoved(Task task)
        {
            StopTrackToRepository(task.ChildTasks);
        }

        private void Track<TEntity>(System.Action<TEntity> added, System.Action<TEntity> removed)
            where TEntity : class
        {
            CollectionObserver.Track(GetRepository<TEntity>() as INotifyCollectionChanged, added, removed);
        }

        private void StopTrack<TEntity>(System.Action<TEntity> added, System.Action<TEntity> removed)
            where TEntity : class
        {
            CollectionObserver.StopTrack(GetRepository<TEntity>() as INotifyCollectionChanged, added, removed);
        }


        /// <summary>
        /// The added handler is empty, so only removals reach the collection. Contains is checked
        /// before Remove, so an entity that was never in this collection leaves it unchanged.
        /// </summary>
        private void TrackToRepository<TEntity>(ObservableCollection<TEntity> collection)
            where TEntity : class
        {
            CollectionObserver.Track<TEntity>(GetRepository<TEntity>() as MemoryRepository<TEntity>, e => { }, e => { if(collection.Contains(e)) collection.Remove(e); });
        }

        /// <summary>
        /// Builds the same pair of handlers as TrackToRepository and passes them to StopTrack for
        /// the element type's repository.
        /// </summary>
        private void StopTrackToRepository<TEntity>(ObservableCollection<TEntity> collection)
            where TEntity : class
        {
            CollectionObserver.StopTrack<TEntity>(GetRepository<TEntity>() as MemoryRepository<TEntity>, e => { }, e => { if (collection.Contains(e)) collection.Remove(e); });
        }
    }
}
