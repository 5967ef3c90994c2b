/*
 * Represents one comment with author details, a timestamp, text, a photo, a color, an edit flag,
 * and slots for the remove and edit commands. Content rejects null and whitespace-only text,
 * keeping the previous value and raising nothing. IsLeft, User, wsMember, IsSameUser, Date and the
 * two command slots are auto-properties that raise no change notification when set. The remaining
 * properties report a change only when the value differs.
 */
using Velrevio.Common;
using Velrevio.Model;
using Velrevio.Nui.Behaviors;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Velrevio.BoardModule.ViewModels
{
    public class CommentViewModel : ViewModel
    {
        #region IsLeft
        public bool IsLeft { get; set; }
        #endregion

        #region User
        public string User { get; set; }
        #endregion User

        #region wsMember
        public WorkspaceMember wsMember { get; set; }
        #endregion wsMember

        #region IsSameUser
        public bool IsSameUser { get; set; }
        #endregion

        #region Date
        public DateTime Date { get; set; }
        #endregion

        #region Content
        private string _Content;
        public string Content
        {
            get { return _Content; }
            set
            {
                if (_Content != value)
                {
                    // Text that trims to length 0 is dropped: "  " leaves Content as it was, while
                    // " hi " is stored untrimmed as " hi ". Content is null only until the first
                    // accepted value.
                    if (value != null && value.Trim().Length > 0)
                    {
                        _Content = value;
                        OnPropertyChanged(nameof(Content));
                    }
                }
            }
        }
        #endregion

        #region Photo

        /// <summary>
        /// Photo and HasPhoto are set separately; assigning Photo does not update HasPhoto, so both
        /// need setting together.
        /// </summary>
        private ImageSource _Photo;

        public ImageSource Photo
        {
            get { return _Photo; }
            set { if (_Photo != value) { _Photo = value; OnPropertyChanged(nameof(Photo)); } }
        }

        #endregion Photo

        #region SelectTextRequest

        /// <summary>
        /// Created with the instance, so it can be read before any assignment.
        /// </summary>
        private InteractionRequest<object> _SelectTextRequest =
            new InteractionRequest<object>();

        public InteractionRequest<object> SelectTextRequest
        {
            get { return _SelectTextRequest; }
            set { if (_SelectTextRequest != value) { _SelectTextRequest = value; OnPropertyChanged(nameof(SelectTextRequest)); } }
        }

		#endregion SelectTextRequest

		#region RemoveCommentCommand
		public ICommand RemoveCommentCommand { get; set; }
        #endregion

        #region CommentColor
        /// <summary>
        /// Notifies with the literal "CommentColor" rather than nameof, so a rename must update
        /// this string too.
        /// </summary>
        private string _CommentColor;
        public string CommentColor
        {
            get { return _CommentColor; }
            set
            {
                if (_CommentColor != value)
                {
                    _CommentColor = value;
                    OnPropertyChanged("CommentColor");
                }
            }
        }
        #endregion

        #region Id
        /// <summary>
        /// Notifies with the literal "Id", like the other Id properties in this module.
        /// </summary>
        private Guid _Id;
        public Guid Id
        {
            get { return _Id; }
            set { if (_Id != value) { _Id = value; OnPropertyChanged("Id"); } }
        }
        #endregion

        #region IsCommentInEditMode
        private bool _IsCommentInEditMode;
        public bool IsCommentInEditMode
        {
            get { return _IsCommentInEditMode; }
            set
            {
                if (_IsCommentInEditMode != value)
                {
                    _IsCommentInEditMode = value;
                    OnPropertyChanged(nameof(IsCommentInEditMode));
                }
            }
        }
        #endregion IsCommentInEditMode
        #region HasPhoto

        /// <summary>
        /// Starts false whatever Photo holds, until assigned.
        /// </summary>
        private bool _HasPhoto;

        public bool HasPhoto
        {
            get { return _HasPhoto; }
            set { if (_HasPhoto != value) { _HasPhoto = value; OnPropertyChanged(nameof(HasPhoto)); } }
        }
        #endregion HasPhoto
        #region EditCommentCommand
        public ICommand EditCommentCommand { get; set; }
        #endregion


    }
}
