using System.Threading.Tasks;
using Velrevio.Model.Commands;
using Velrevio.Model.Data;

namespace Velrevio.Model
{
	/// <summary>
	/// Provides the workspace context
	/// </summary>
    public interface IVelrevioWorkspaceContext
    {
        /// <summary>
		/// Connect the given workspace to the session
        /// </summary>
		/// <param name="workspaceUrl">URL to connect</param>
        /// <returns>Null if connectition successful, Exception if an error was encountered</returns>
        Task<System.Exception> Connect(string workspaceUrl);

        /// <summary>
        /// Overload that states whether a valid user is required. Like Connect, it yields null on
        /// success and the exception on failure.
        /// </summary>
        Task<System.Exception> Connect(string workspaceUrl, bool requireValidUser);

		/// <summary>
		/// Disconnect from the workspace
		/// </summary>
		void Disconnect();

        /// <summary>
        /// Get the current connected workspace URL
        /// </summary>
        string WorkspaceUrl { get; }

        /// <summary>
        /// Is the workspace a local memory workspace without an AppServer?
        /// </summary>
        bool IsLocalWorkspace { get; }

        /// <summary>
        /// Return the context for communicating with the client context
        /// </summary>
        IVelrevioClientContext ClientContext { get; }
       
        /// <summary>
        /// Memory context we need connection to the memory context for loading the object, followed 
        /// afterwards with a command starting with attach
        /// </summary>
        IObjectContext MemoryContext { get;  }

        /// <summary>
        /// Memory command dispatcher
        /// </summary>
        ICommandDispatcher MemoryCommandDispatcher { get; }

        /// <summary>
        /// Fetch the workspace information object
        /// </summary>
        Workspace Workspace { get; }

        /// <summary>
        /// Return whether the trace workspace is connected
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Set the pending command item either for Do/Undo
        /// </summary>
        /// <param name="item">ItemToSet</param>
        /// <param name="isUndo">true to save as undo, false to a do item</param>
        void SetPendingCommandItem(WorkspaceCommandItem item, bool isUndo);

        /// <summary>
        /// Clear the pending command item with the combination of the <paramref name="result"/> and <paramref name="isUndo"/>.
        /// </summary>
        /// <param name="item">The same item as set to the context</param>
        /// <param name="result">CommandResult from the command execution</param>
        /// <param name="isUndo">true to clear undo, false to clear do item</param>
        void PendingCompleted(WorkspaceCommandItem item, CommandResult result, bool isUndo);

        /// <summary>
        /// Return the current user from the workspace member list
        /// </summary>
        WorkspaceMember CurrentWorkspaceMember { get; }
    }
}
