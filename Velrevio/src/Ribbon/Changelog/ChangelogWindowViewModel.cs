/*
 * Holds the version, version date and changelog text for the changelog window, whose DataContext
 * the controller sets to this object. Each setter stores the new value and calls OnPropertyChanged
 * with the property's name only when the value actually changes.
 */
using Microsoft.Practices.Prism.Events;

namespace Velrevio.Ribbon.Changelog
{
    public class ChangelogWindowViewModel : Common.ViewModel
    {
        #region Fields

        string _Version;
        System.DateTime _VersionDate;
        string _ChangelogText;

        #endregion   
        #region Properties

        /// <summary>
        /// Gets or sets the Version.
        /// </summary>
        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                // Strings are compared by value, so assigning equal text raises no change
                // notification.
                if (_Version != value)
                {
                    _Version = value;
                    OnPropertyChanged("Version");
                }
            }
        }

        /// <summary>
        /// Gets or sets the version date.
        /// </summary>
        public System.DateTime VersionDate
        {
            get
            {
                return _VersionDate;
            }
            set
            {
                // DateTime equality compares ticks. The controller stores only the date part, so
                // showing the window again for the same build raises no notification.
                if (_VersionDate != value)
                {
                    _VersionDate = value;
                    OnPropertyChanged("VersionDate");
                }
            }
        }

        /// <summary>
        /// Gets or sets the _ChangelogText.
        /// </summary>
        public string ChangelogText
        {
            get
            {
                return _ChangelogText;
            }
            set
            {
                if (_ChangelogText != value)
                {
                    _ChangelogText = value;
                    // If the property is renamed, this string must be changed to match it.
                    OnPropertyChanged("ChangelogText");
                }
            }
        }


        #endregion

        #region Initialization Code
        /// <summary>
        /// Fields start as null and default(DateTime) until the controller assigns them.
        /// </summary>
        public ChangelogWindowViewModel()
        {
        }

        #endregion

    }
}
