using Velrevio.Model;

namespace Velrevio.TFS
{
    /// <summary>SyncHelpers.GetSyncParameter on a card, as the integration calls it.</summary>
    public static class SyncExtensions
    {
        public static T GetSyncParameter<T>(this Task task, string parameterName)
        {
            return SyncHelpers.GetSyncParameter<T>(task.SyncId, parameterName);
        }
    }
}
