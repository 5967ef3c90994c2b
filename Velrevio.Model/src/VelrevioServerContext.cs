/*
 * Keeps one process-wide Unity container in a static property that Initialize sets.
 */
using Microsoft.Practices.Unity;

namespace Velrevio.Model
{
    public class VelrevioServerContext
    {
        /// <summary>
        /// Static, so it is shared by all instances and is null until Initialize runs.
        /// </summary>
        public static IUnityContainer Unity { get; set; }
        public static void Initialize(IUnityContainer unity)
        {
            Unity = unity;

        }

        public VelrevioServerContext() { }
    }
}
