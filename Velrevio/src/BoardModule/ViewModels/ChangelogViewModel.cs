/*
 * Holds one change-log entry with a date, a user name and an action text. It does not derive from
 * ViewModel and its setters raise no notifications; the equality checks only skip assignments that
 * would change nothing.
 */
using System;

namespace Velrevio.BoardModule.ViewModels
{
    public class ChangelogViewModel
    {
        #region ChangeDate
        /// <summary>
        /// Defaults to DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _ChangeDate;
        public DateTime ChangeDate
        {
            get { return _ChangeDate; }
            set
            {
                if (_ChangeDate != value)
                {
                    _ChangeDate = value;
                }
            }
        }
        #endregion

        #region User
        /// <summary>
        /// Backs Username, which is listed under the region name User.
        /// </summary>
        private string _Username;
        public string Username
        {
            get { return _Username; }
            set
            {
                if (_Username != value)
                {
                    _Username = value;
                }
            }
        }
        #endregion
        #region Action
        private string _Action;
        public string Action
        {
            get { return _Action; }
            set
            {
                if (_Action != value)
                {
                    _Action = value;
                }
            }
        }
        #endregion
    }
}
