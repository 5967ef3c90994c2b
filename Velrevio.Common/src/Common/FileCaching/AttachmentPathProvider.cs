using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Velrevio.Common.ServiceContracts ;

namespace Velrevio.Common.FileCaching
{
    /// <summary>
    /// Process-wide map from content id to a local file path. It is static and has no locking.
    /// </summary>
    public static class AttachmentPathProvider
    {

        private static Dictionary<Guid, String> ContentCache = new Dictionary<Guid, string>();

        /// <summary>
        /// Tries to get the path from the cache, Returns false if no entry was found or the file was deleted in the meantime.
        /// </summary>
        /// <param name="fileName">Short File System compatible name only</param>
        public static bool TryGetFromCache(out string path, string fileName, Guid contentId)
        {
            path = string.Empty;

            if (!ContentCache.ContainsKey(contentId)) return false;

            path = ContentCache[contentId];

            if (File.Exists(path)) return true;

            return false;
        }

        /// <summary>
        /// Adds a new entry or replaces the path of an existing one; the two cases are never both
        /// applied.
        /// </summary>
        public static void AddToCache(Guid contentId, string path)
        {
            if (!ContentCache.ContainsKey(contentId))
            {
                ContentCache.Add(contentId, path);
            }
            else
            {
                UpdateCache(contentId, path);
            }

        }

        /// <summary>
        /// Does nothing when the id has no entry yet.
        /// </summary>
        public static void UpdateCache(Guid contentId, string path)
        {

            if (ContentCache.ContainsKey(contentId))
            {
                ContentCache[contentId] = path;
            }


        }

        public static void RemoveCache(Guid contentId)
        {
            if (ContentCache.ContainsKey(contentId))
            {
                ContentCache.Remove(contentId);
            }
        }

        public static void ClearCache()
        {
            ContentCache.Clear();
        }
    }
}
