/*
 * BuildViewModel subscribes ShowHelp to ShowHelpEvent and returns the Help tab's view model. The
 * tab's command publishes that event with default arguments, so the tab and any other publisher
 * all reach ShowHelp.
 */
using System.Reflection;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Events;
using Velrevio.Common.HelpViewer;

namespace Velrevio.Help
{
    /// <summary>Builds the Help tab and opens the help window on ShowHelpEvent.</summary>
    public class HelpController
    {
        private readonly IEventAggregator eventAggregator;

        public HelpController(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public HelpViewModel BuildViewModel()
        {
            // The final true keeps a strong reference to the handler.
            eventAggregator.GetEvent<ShowHelpEvent>().Subscribe(ShowHelp, ThreadOption.UIThread, true);
            return new HelpViewModel
            {
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3),
                ShowHelpCommand = new DelegateCommand(() => eventAggregator.GetEvent<ShowHelpEvent>().Publish(new ShowHelpEventArgs()))
            };
        }

        private void ShowHelp(ShowHelpEventArgs args)
        {
            // Modeless, and owned by the main window.
            new HelpWindow(args.CategoryID) { Owner = Application.Current.MainWindow }.Show();
        }
    }
}
