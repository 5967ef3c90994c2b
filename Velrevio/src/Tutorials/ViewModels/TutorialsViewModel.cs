/*
 * Holds the tutorials screen's commands; ShowVideosCommand is private and reachable from outside
 * only through the public ShowVideosCommand1 wrapper, while ShowExamplesCommand is public
 * directly.
 */
using Velrevio.Common;
using System.Windows.Input;
using System.Windows;
using Velrevio.Tutorials.Views;

using System.Xml.Serialization;
using Microsoft.Win32;
using System.Windows.Markup;
using Microsoft.Practices.Prism.Events;


namespace Velrevio.Tutorials.ViewModels
{
    public class TutorialsViewModel : ViewModel
    {
        ICommand ShowVideosCommand { get; set; }
        public ICommand ShowVideosCommand1 { get { return ShowVideosCommand; } set { ShowVideosCommand = value; } }
        public ICommand ShowExamplesCommand { get; set; }
    }
}
