using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Velrevio.Common.Utils
{
    public static class ByteArrayToImageSource
    {
        /// <summary>
        /// Decodes a stored user photo; null when there is none.
        /// </summary>
        public static ImageSource GetUserPhotoFromStream(byte[] photo)
        {
            // Null and an empty array both mean no photo.
            if (photo == null || photo.Length == 0)
                return null;
            var image = new BitmapImage();
            using (var stream = new MemoryStream(photo))
            {
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the stream can be disposed
                // right after.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            // A frozen image cannot change and can be used from other threads.
            image.Freeze();
            return image;
        }
    }
}
