/*
 * Represents one tutorial video with its text, address and two commands. Its IsSelected and
 * IsVideoLoaded flags are toggled by TutorialsController when a video is picked or shown.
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
   public class VideoVM : ViewModel
    {
        #region Fields
        /// <summary>
        /// Public fields; writing them directly skips the change notification that the matching
        /// properties raise.
        /// </summary>
        public bool _IsSelected;
        public bool _IsVideoLoaded;
        public ICommand _ShowVideoCommand;
        #endregion

        #region properties
        public string Title { get; set; }
        public string Description { get; set; }
        public List<string> Tags { get; set; }
        public string URL { get; set; }
        public ICommand SelectVideoCommand { get; set; }

        /// <summary>
        /// Raises IsSelected on every set, even when the value is unchanged.
        /// </summary>
        public bool IsSelected { get { return _IsSelected; } set { _IsSelected = value; OnPropertyChanged("IsSelected"); } }
        public bool IsVideoLoaded { get { return _IsVideoLoaded; } set { _IsVideoLoaded = value; OnPropertyChanged("IsVideoLoaded"); } }



        public ICommand ShowVideoCommand { get { return _ShowVideoCommand; } set  { _ShowVideoCommand = value; OnPropertyChanged("ShowVideoCommand"); } }

        #endregion

    }
}
