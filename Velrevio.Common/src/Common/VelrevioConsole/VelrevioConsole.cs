/*
 * Keeps an observable list of timestamped trace entries for display. Nothing arrives until
 * Initialize subscribes AddEvent to TraceEvent on the UI thread. Each published string then
 * becomes one VelrevioEvent. ClearEventsCommand empties the list.
 */
using Velrevio.Common.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;

using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;

namespace Velrevio.Common.VelrevioConsole
{
    public class VelrevioConsole
    {
        private ObservableCollection<VelrevioEvent> _Events = new ObservableCollection<VelrevioEvent>();
        private readonly IEventAggregator _eventAggregator;

        public ObservableCollection<VelrevioEvent> Events { get { return _Events; } }

        public String Version { get; set; }

        public ICommand ClearEventsCommand
        {
            get
            {
                // A new DelegateCommand is built on every read, and all of them wrap the same
                // ClearEvents method.
                return new DelegateCommand(ClearEvents);
            }
        }

        public VelrevioConsole(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;   
            var assembly = Assembly.GetExecutingAssembly();

            Version = $"Velrevio Console V_{assembly.GetName().Version.ToString(3)}";
        }

        public void Initialize()
        {
            // ThreadOption.UIThread makes Prism invoke AddEvent on the UI thread, which is where a
            // bound ObservableCollection has to be changed.
            _eventAggregator.GetEvent<TraceEvent>().Subscribe(AddEvent, ThreadOption.UIThread);
        }

        public void AddEvent(String eventBody)
        {
            _Events.Add(new VelrevioEvent(eventBody));
        }

        public void ClearEvents()
        {
            _Events.Clear();
        }
    }
}
