/*
 * Provides an in-memory object context: one MemoryRepository per entity type, created empty in the
 * constructor and looked up by the entity's Type. Code written against IObjectContext can thus run
 * without a database, with each change visible as soon as a repository is modified.
 */
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using Velrevio.Common.Utils;
using Velrevio.Common;
using Velrevio.Model.Commands;

namespace Velrevio.Model.Data
{
    public class MemoryContext : IObjectContext, System.IDisposable
    {
        /// <summary>
        /// Maps each entity type to its MemoryRepository&lt;T&gt;; the value type is object because
        /// the repositories have different generic arguments.
        /// </summary>
        private Dictionary<System.Type, object> repositories = new Dictionary<System.Type, object>();

        /// <summary>
        /// Every entity type the context supports must be registered here; a type left out makes
        /// GetRepository throw. Each instance builds its own empty repositories, so two contexts
        /// share no data.
        /// </summary>
        public MemoryContext()
        {            
            // The key getter given to each repository decides the dictionary key used by Add,
            // Attach and Delete; every registration here uses the entity's Id.
            repositories[typeof(ArchivedAttachment)] = new MemoryRepository<ArchivedAttachment>(t => t.Id);
            repositories[typeof(ArchivedBoard)] = new MemoryRepository<ArchivedBoard>(t => t.Id);
            repositories[typeof(ArchivedBoardColumn)] = new MemoryRepository<ArchivedBoardColumn>(t => t.Id);
            repositories[typeof(ArchivedBoardLane)] = new MemoryRepository<ArchivedBoardLane>(t => t.Id);
            repositories[typeof(ArchivedBoardRow)] = new MemoryRepository<ArchivedBoardRow>(t => t.Id);
            repositories[typeof(ArchivedBoardSection)] = new MemoryRepository<ArchivedBoardSection>(t => t.Id);
            repositories[typeof(ArchivedBoardSectionRow)] = new MemoryRepository<ArchivedBoardSectionRow>(t => t.Id);
            repositories[typeof(ArchivedComment)] = new MemoryRepository<ArchivedComment>(t => t.Id);
            repositories[typeof(ArchivedGroup)] = new MemoryRepository<ArchivedGroup>(t => t.Id);
            repositories[typeof(ArchivedNotifyMap)] = new MemoryRepository<ArchivedNotifyMap>(t => t.Id);
            repositories[typeof(ArchivedLoggedActivity)] = new MemoryRepository<ArchivedLoggedActivity>(t => t.Id);
            repositories[typeof(ArchivedTask)] = new MemoryRepository<ArchivedTask>(t => t.Id);
            repositories[typeof(ArchivedTaskField)] = new MemoryRepository<ArchivedTaskField>(t => t.Id);
            repositories[typeof(ArchivedTaskReference)] = new MemoryRepository<ArchivedTaskReference>(t => t.Id);
            repositories[typeof(ArchivedUser)] = new MemoryRepository<ArchivedUser>(t => t.Id);
            repositories[typeof(ArchivedWorkspace)] = new MemoryRepository<ArchivedWorkspace>(t => t.Id);
            repositories[typeof(ArchivedWorkspaceMember)] = new MemoryRepository<ArchivedWorkspaceMember>(t => t.Id);
            repositories[typeof(Attachment)] = new MemoryRepository<Attachment>(t => t.Id);
            repositories[typeof(AttachmentsContent)] = new MemoryRepository<AttachmentsContent>(t => t.Id);
            repositories[typeof(Board)] = new MemoryRepository<Board>(t => t.Id);
            repositories[typeof(BoardColumn)] = new MemoryRepository<BoardColumn>(t => t.Id);
            repositories[typeof(BoardLane)] = new MemoryRepository<BoardLane>(t => t.Id);
            repositories[typeof(BoardRow)] = new MemoryRepository<BoardRow>(t => t.Id);
            repositories[typeof(BoardSection)] = new MemoryRepository<BoardSection>(t => t.Id);
            repositories[typeof(BoardSectionRow)] = new MemoryRepository<BoardSectionRow>(t => t.Id);
            repositories[typeof(Category)] = new MemoryRepository<Category>(t => t.Id);
            repositories[typeof(Comment)] = new MemoryRepository<Comment>(t => t.Id);
            repositories[typeof(Group)] = new MemoryRepository<Group>(t => t.Id);
            repositories[typeof(LaneMemberLimit)] = new MemoryRepository<LaneMemberLimit>(t => t.Id);
            repositories[typeof(LoggedActivity)] = new MemoryRepository<LoggedActivity>(t => t.Id);
            repositories[typeof(NotifyMap)] = new MemoryRepository<NotifyMap>(t => t.Id);
            repositories[typeof(RemainingWorkChange)] = new MemoryRepository<RemainingWorkChange>(t => t.Id);
            repositories[typeof(Task)] = new MemoryRepository<Task>(t => t.Id);
            repositories[typeof(TaskChangeLog)] = new MemoryRepository<TaskChangeLog>(t => t.Id);
            repositories[typeof(TaskField)] = new MemoryRepository<TaskField>(t => t.Id);
            repositories[typeof(TaskMoveLog)] = new MemoryRepository<TaskMoveLog>(t => t.Id);
            repositories[typeof(TaskReference)] = new MemoryRepository<TaskReference>(t => t.Id);
            repositories[typeof(User)] = new MemoryRepository<User>(t => t.Id);
            repositories[typeof(Workspace)] = new MemoryRepository<Workspace>(t => t.Id);
            repositories[typeof(WorkspaceMember)] = new MemoryRepository<WorkspaceMember>(t => t.Id);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unregistered type; the as cast recovers
        /// the typed repository stored as object.
        /// </summary>
        public IRepository<T> GetRepository<T>() where T : class
        {
            return repositories[typeof(T)] as MemoryRepository<T>;
        }

        public void SaveChanges()
        {
            // Memory context changes are in-memory and there should be no need for save
        }

        public void Dispose()
        {
            // does not apply to memory context
        }

        /// <summary>
        /// Virtual so a derived context can supply a URL; this in-memory context has none and
        /// throws on every read.
        /// </summary>
        public virtual string WorkspaceUrl
        {
            get
            {
                throw new System.NotImplementedException("Memory context does not have workspaceUrl");
            }
        }
    }
}
