using System.Threading.Tasks;

namespace Velrevio.Common
{
    /// <summary>
    /// The UI thread's task scheduler (set by the bootstrapper) and the progress of the workspace load.
    /// </summary>
    public static class SynchronizationContext
    {
        public static TaskScheduler UIScheduler { get; set; }

        public static double DataLoadProgress { get; set; }
    }
}
