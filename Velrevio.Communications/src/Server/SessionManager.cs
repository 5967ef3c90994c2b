/*
 * Server-side session abstractions. A manager registers, looks up and removes sessions and starts
 * or stops a background collector, while each session exposes its lifecycle state, timeout flag
 * and event feed.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.Communications.Server
{
    public interface ISessionManager
    {
        void RegisterSession(ISession session);
        ISession GetSession(Guid sessionId);
        void RemoveSession(ISession session);
        void StartBackgroundCollector();
        void ShutdownCollector();
    }

    public interface ISession
    {
        Guid Id { get; }
        void Begin(Dictionary<string, object> parameters);
        void End();
        void EndIfOpen();
        bool IsTimeout { get; }
        SessionState State { get; }

        /// <summary>
        /// Uses the same tick and count paging as ISessionService.GetEvents.
        /// </summary>
        IList<DistributedEvent> GetEvents(int tick, int maxevents);
    }

    public enum SessionState
    {
        Created,
        Open,
        Closing,
        Closed
    }
}
