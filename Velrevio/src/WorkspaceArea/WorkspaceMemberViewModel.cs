/*
 * Extends the user model with a select command, a drop command and photo state for a workspace
 * member. Setting PhotoStream drives the other photo properties: it looks up an image from the
 * bytes, then sets UserPhoto and UserHasPhoto from the result.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace Velrevio.WorkspaceArea
{
    public class WorkspaceMemberViewModel : Common.ViewModels.UserViewModel
    {
        private ICommand _SelectCommand;
        public ICommand SelectCommand
        {
            get { return _SelectCommand; }
            set
            {
                if (_SelectCommand != value)
                {
                    _SelectCommand = value;
                    OnPropertyChanged("SelectCommand");
                }
            }
        }
        private bool _UserHasPhoto;

        public bool UserHasPhoto
        {
            get { return _UserHasPhoto; }
            set 
            {
                if (_UserHasPhoto != value)
                {
                    _UserHasPhoto = value;
                    OnPropertyChanged("UserHasPhoto");
                }
            }
        }

        private ImageSource _UserPhoto;

        public ImageSource UserPhoto
        {
            get { return _UserPhoto; }
            set 
            {
                if (_UserPhoto != value)
                {
                    _UserPhoto = value;
                    OnPropertyChanged("UserPhoto");
                }            
            }
        }


        private byte[] _PhotoStream;
        public byte[] PhotoStream
        {
            get
            {
                return _PhotoStream;
            }
            set
            {
                // Arrays compare by reference, so a new array with identical bytes still triggers
                // a lookup, while reassigning the same array does nothing.
                if (_PhotoStream != value)
                {
                    _PhotoStream = value;
                    // Null or empty bytes give a null photo without calling the cache. Otherwise
                    // the image comes from UserPhotoCache.RetrievePhoto, keyed by the base UserId
                    // and the bytes.
                    UserPhoto = _PhotoStream != null && _PhotoStream.Length > 0 ? Common.Utils.UserPhotoCache.RetrievePhoto(base.UserId, _PhotoStream) : null;
                    // Runs after UserPhoto so it reads the new image. When the bytes are null,
                    // UserPhoto is null, so the && stops before Length is read.
                    UserHasPhoto = _UserPhoto != null && _PhotoStream.Length > 0;
                    // PhotoStream is reported last, after both derived properties.
                    OnPropertyChanged("PhotoStream");
                }
            }
        }


        private ICommand _DropCommand;
        public ICommand DropCommand
        {
            get { return _DropCommand; }
            set
            {
                if (_DropCommand != value)
                {
                    _DropCommand = value;
                    OnPropertyChanged("DropCommand");
                }
            }
        }

    }
}
