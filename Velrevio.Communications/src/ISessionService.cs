/*
 * WCF session contract. Connect returns the session id that Disconnect and GetEvents then take,
 * and GetEvents returns at most maxCount events, paged by tick.
 */
using System;
using System.Collections.Generic;

namespace Velrevio.Communications
{
    [System.ServiceModel.ServiceContract]
    public interface ISessionService
    {
        [System.ServiceModel.OperationContract]
        Guid Connect(string mode, Dictionary<string, object> parameters);

        [System.ServiceModel.OperationContract]
        void Disconnect(Guid sessionId);

        [System.ServiceModel.OperationContract]
        IList<DistributedEvent> GetEvents(Guid sessionId, int tick, int maxCount);
    }
}
