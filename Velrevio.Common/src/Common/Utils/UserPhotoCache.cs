/*
 * A process-wide cache of decoded user photos keyed by user id, shared by all callers until
 * ClearCache empties it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Velrevio.Common.Utils
{
    public static class UserPhotoCache
    {
        private static object _lock = new object();
        private static Dictionary<Guid, ImageSource> _Cache = new Dictionary<Guid, ImageSource>();

        public static ImageSource RetrievePhoto(Guid userId, byte[] stream)
        {
            // The check, the add and the read all happen inside the lock.
            lock (_lock)
            {
                // Only the first call for a user decodes the bytes. Later calls return the cached
                // image and ignore the stream passed in, so new photo data must go through
                // UpdatePhoto.
                if (!_Cache.ContainsKey(userId))
                {
                    _Cache.Add(userId, ByteArrayToImageSource.GetUserPhotoFromStream(stream));
                }

                return _Cache[userId];
            }
        }

        /// <summary>
        /// Always decodes the given bytes, replaces any cached image for the user, and returns what
        /// is stored.
        /// </summary>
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
                // This store runs under the lock.
                lock (_lock)
                {
                    _Cache[userId] = ByteArrayToImageSource.GetUserPhotoFromStream(stream);
                }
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
