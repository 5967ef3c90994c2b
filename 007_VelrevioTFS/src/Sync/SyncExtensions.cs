using Velrevio.Model;

namespace Velrevio.TFS
{
    /// <summary>The extension forms of SyncHelpers.GetSyncParameter that the integration calls.</summary>
    public static class SyncExtensions
    {
        public static string GetSyncParameter(this string syncId, string parameterName)
        {
            return SyncHelpers.GetSyncParameter(syncId, parameterName);
        }

        public static T GetSyncParameter<T>(this Task task, string parameterName)
        {
            return SyncHelpers.GetSyncParameter<T>(task.SyncId, parameterName);
        }
    }
}
