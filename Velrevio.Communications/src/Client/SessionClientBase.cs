using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// SessionClientBase provides a simple implementation to handle connects to the session service and handle distributed events.
    /// </summary>
    public class SessionClientBase : ISessionClient
    {
        /// <summary>
        /// This event will be raised, when communication with the session service is broken.
        /// </summary>
        public event EventHandler ConnectionLost;

        /// <summary>
        /// The unique identifier of the session.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Secure synchronization.
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// The worker thread that waits for new events from the session service.
        /// </summary>
        private Thread workerThread = null;

        /// <summary>
        /// Used to create a new channel to the session service.
        /// </summary>
        private ChannelFactory<ISessionServiceChannel> channelFactory;

        /// <summary>
        /// The local-event aggregator.
        /// </summary>
        private IEventAggregator eventAggregator;

        private SessionServiceAgent sessionService;

        /// <summary>
        /// Initializes a new instance of the SessionClientBase class.
        /// </summary>
        /// <param name="channelFactory">The channel factory fro ISessionServiceChannel.</param>
        /// <param name="eventAggregator">The local-event aggregator.</param>
        public SessionClientBase(ChannelFactory<ISessionServiceChannel> channelFactory, IEventAggregator eventAggregator)
        {
            this.channelFactory = channelFactory;
            this.eventAggregator = eventAggregator;

            // One agent is shared by connect, disconnect and the polling thread; each call opens
            // and closes its own channel.
            sessionService = new SessionServiceAgent(channelFactory);
        }

        /// <summary>
        /// Connects to the session service.
        /// </summary>
        /// <param name="mode">Arbitrary string that is passed to the session service to tell the service what kind of session this is.</param>
        /// <param name="parameters">Arbitrary parameters that is passed to the session service to tell the service what kind of session this is.</param>
        public void Connect(string mode, Dictionary<string, object> parameters)
        {
            try
            {
                // Any failure leaves Id unchanged and starts no polling thread; the caller gets no
                // exception, so IsConnected must be checked afterwards.
                Id = sessionService.Connect(mode, parameters);
            }
            catch
            {
                return;
            }
            WaitForEvents();
        }


        public bool IsConnected
        {
            get
            {
                // Guid.Empty marks "no session"; it is set on disconnect and when the connection
                // is lost.
                return sessionService != null && Id != Guid.Empty;
            }
        }

        /// <summary>
        /// Disconnects from the session service.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // A failed server-side disconnect is ignored so that local teardown always
                // happens.
                sessionService.Disconnect(Id);
            }
            catch (Exception)
            {
                //ignored ex
            }
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread = null;
            }
            this.Id = Guid.Empty;
        }

        /// <summary>
        /// Starts waiting thread.
        /// </summary>
        private void WaitForEvents()
        {
            // A Guid is a value type and is never null, so this check never throws.
            if (this.Id == null)
                throw new InvalidOperationException("WaitForEvents called, with no active session");
            // Only one polling thread runs per client; a repeated Connect reuses the existing
            // thread.
            if (workerThread != null)
            {
                return;
            }
            workerThread = new Thread(WaitingThread);
            workerThread.Start();
        }

        /// <summary>
        /// Function for thread, that waits for events from session service.
        /// </summary>
        public void WaitingThread()
        {
            // The tick is the resume point; after each event it moves to the event's Tick plus
            // one, so events are not delivered twice.
            int tick = 0;
            while (true)
            {
                IList<DistributedEvent> events = null;
                try
                {
                    // Requests at most 100 events per call, and the loop polls again at once with
                    // no pause.
                    events = sessionService.GetEvents(this.Id, tick, 100);
                }
                catch (System.ObjectDisposedException)
                {
                    return;
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception e)
                {
                    LocalExceptionLogger.ProcessUnhandledException(e);
                    // With no ConnectionLost handler the exception is rethrown on the worker
                    // thread, where it is unhandled.
                    if (ConnectionLost != null)
                    {
                        // The state is cleared before handlers run, so handlers see a disconnected
                        // client and can reconnect and start a new thread.
                        var oldThread = workerThread;
                        workerThread = null;
                        Id = Guid.Empty;
                        ConnectionLost(this, EventArgs.Empty);
                        // Aborts the current thread itself, which ends the loop.
                        oldThread.Abort();
                    }
                    else
                    {
                        throw;
                    }
                }
                if (events != null && events.Count > 0)
                {
                    foreach (var e in events)
                    {
                        if (FilterEvent(e))
                            ProcessEvent(e);
                        // Advances even for filtered events, so a rejected event is never
                        // requested again.
                        tick = e.Tick + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Processes the recieved distributed event.
        /// This is overridable hook and can be implemented by inheritor.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void ProcessEvent(DistributedEvent e)
        {
            // The event type is looked up by name and published with its data to local subscribers
            // on the polling thread.
            EventAggregatorHelper.PublishEvent(eventAggregator, e.EventTypename, e.Data);
        }

        /// <summary>
        /// Filters recieved distributed event. Returns true, when event is not filtered.
        /// This is overridable hook and can be implemented by inheritor.
        /// </summary>
        /// <param name="e">Recieved distributed event.</param>
        /// <returns>True, when event is not filtered. False otherwice.</returns>
        protected virtual bool FilterEvent(DistributedEvent e)
        {
            return true;
        }
    }
}
