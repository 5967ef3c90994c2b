/*
 * Client-side ISessionService implementation. Each call goes through ServiceAgent.Execute, which
 * opens a new channel, runs one operation and closes the channel afterwards, so no channel
 * outlives a call.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.Communications.Client
{
    public class SessionServiceAgent : ServiceAgent<ISessionServiceChannel>, ISessionService
    {
        public SessionServiceAgent(ChannelFactory<ISessionServiceChannel> channelFactory) : base(channelFactory)
        {
        }

        public Guid Connect(string mode, Dictionary<string, object> parameters)
        {
            return Execute(c => c.Connect(mode, parameters));
        }

        public void Disconnect(Guid sessionId)
        {
            Execute(c => c.Disconnect(sessionId));
        }

        /// <summary>
        /// SessionClientBase polls this in a loop with maxCount 100, passing the last received
        /// event's Tick plus one.
        /// </summary>
        public System.Collections.Generic.IList<DistributedEvent> GetEvents(Guid sessionId, int tick, int maxCount)
        {
            return Execute(c => c.GetEvents(sessionId, tick, maxCount));
        }
    }
}
