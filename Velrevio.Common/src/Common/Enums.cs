using System;

namespace Velrevio.Common
{
    /// <summary>
    /// Rights of a user. The numbers are the levels stored in WorkspaceMember.PermissionLevel:
    /// 0 no access, 1 read only, 4 edit tasks, 5 workspace administrator, 6 server administrator.
    /// Several names stand for one level.
    /// </summary>
    public enum PermissionLevel
    {
        None = 0, NoPermissions = 0, Observer = 0,
        ReadOnly = 1, Member = 1,
        LEVEL_4 = 4, Normal = 4,
        LEVEL_5 = 5, Admin = 5, WorkspaceAdministrator = 5, Full = 5, Owner = 5, Executive = 5, LiteAdministrator = 5,
        BoardAdmin = 5, ProjectAdmin = 5, Project = 5, Planner = 5, ManageCategories = 5, ModifyBoard = 5, ModifyBoards = 5, ModifyRow = 5,
        LEVEL_6 = 6, Administrator = 6, SystemAdministrator = 6, SystemAdmin = 6, System = 6
    }

    /// <summary>
    /// Units in which a board estimates its tasks and stories.
    /// </summary>
    [Flags]
    public enum EstimateUnitsFlags
    {
        None = 0,
        TaskHours = 1,
        TaskComplexity = 2,
        StoryHours = 4,
        StoryComplexity = 8
    }

    /// <summary>
    /// Outcome of connecting to a server.
    /// </summary>
    public enum ServerResponse
    {
        Success, Connected, ConnectFailed, ConnectionFailed, InvalidURL, LoadUserFailed, LoginFailed, LoginRequired, ServerIsUpdating, ServerNotFound, VersionMismatch
    }

    /// <summary>
    /// Rows a report covers: the selected row, the visible rows of the selected board, or all its rows.
    /// </summary>
    public enum ReportMode
    {
        SelectedRow, SelectedBoard, All
    }

    /// <summary>
    /// Tasks a report covers by category.
    /// </summary>
    public enum CategoryMode
    {
        All, SelectedCategory, Uncategorized
    }
}
