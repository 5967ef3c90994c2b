using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Velrevio.Common.Utils
{
    /// <summary>
    /// Caches one decoded photo per user id for the life of the process.
    /// </summary>
    public static class UserPhotoCache
    {
        private static object _lock = new object();
        private static Dictionary<Guid, ImageSource> _Cache = new Dictionary<Guid, ImageSource>();

        public static ImageSource RetrievePhoto(Guid userId, byte[] stream)
        {
            // The check and the read happen outside the lock. Two callers adding the same new id
            // can both reach Add, and the second one throws.
            if (!_Cache.ContainsKey(userId))
            {
                lock (_lock)
                {
                    _Cache.Add(userId, ByteArrayToImageSource.GetUserPhotoFromStream(stream));
                }
            }

            return _Cache[userId];
        }

        public static ImageSource UpdatePhoto(Guid userId, byte[] stream)
        {
            if (_Cache.ContainsKey(userId))
            {
                lock (_lock)
                {
                    _Cache[userId] = ByteArrayToImageSource.GetUserPhotoFromStream(stream);
                }
            }
            else
            {
                // This Add runs without the lock.
                _Cache.Add(userId, ByteArrayToImageSource.GetUserPhotoFromStream(stream));
            }

            return _Cache[userId];
        }

        public static void ClearCache()
        {
            lock (_lock)
            {
                _Cache.Clear();
            }
        }
    }
}
