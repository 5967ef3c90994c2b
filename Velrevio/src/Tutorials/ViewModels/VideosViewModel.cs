/*
 * Backs the tutorials video view with the video list, the retry command, the current video address
 * and three visibility strings that TutorialsController sets to switch between the browser and the
 * error panel.
 */
using System.Collections.Generic;
using Velrevio.Common;
using System.Windows.Input;
using System.Windows;
using Velrevio.Tutorials.Views;

using System.Xml.Serialization;
using Microsoft.Win32;
using System.Windows.Markup;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
namespace Velrevio.Tutorials.ViewModels
{
    public class VideosViewModel : ViewModel
    {
        #region properties
        /// <summary>
        /// Videos and RetryButtonCommand raise no change notification; TutorialsController assigns
        /// them before activating the view.
        /// </summary>
        public List<VideoVM> Videos { get; set; }
        public ICommand RetryButtonCommand { get; set; }
        #endregion

        #region fields
        /// <summary>
        /// Public fields; writing them directly bypasses OnPropertyChanged.
        /// </summary>
        public string _SourceUrl;
        public string _EnableWebBrowser;
        public string _WebBrowserVisibility;
        public string _ErrorPanelVisibility;
        #endregion


        #region Properties

        /// <summary>
        /// Setters raise a notification on every assignment, equal or not, so when
        /// TutorialsController assigns the same visibility strings again, listeners see repeated
        /// notifications.
        /// </summary>
        public string SourceUrl
        {
            get { return _SourceUrl; }
            set
            {
                _SourceUrl = value;
                OnPropertyChanged("SourceUrl");
            }
        }

        public string EnableWebBrowser
        {
            get { return _EnableWebBrowser; }
            set
            {
                _EnableWebBrowser = value;
                OnPropertyChanged("EnableWebBrowser");
            }
        }

        public string WebBrowserVisibility
        {
            get { return _WebBrowserVisibility; }
            set
            {
                _WebBrowserVisibility = value;
                OnPropertyChanged("WebBrowserVisibility");
            }
        }

        public string ErrorPanelVisibility
        {
            get { return _ErrorPanelVisibility; }
            set
            {
                _ErrorPanelVisibility = value;
                OnPropertyChanged("ErrorPanelVisibility");
            }
        }


        #endregion
    }
}
