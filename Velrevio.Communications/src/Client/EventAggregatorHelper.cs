using Microsoft.Practices.Prism.Events;
using System;
using System.Linq;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// Publishes a payload on the local event whose type is given by name.
    /// </summary>
    public static class EventAggregatorHelper
    {
        public static void PublishEvent(IEventAggregator eventAggregator, string eventTypeName, object payload)
        {
            // Without an assembly-qualified name, Type.GetType searches only the calling assembly
            // and mscorlib. The fallback scans loaded assemblies only, and the first match wins.
            Type eventType = Type.GetType(eventTypeName) ?? AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(eventTypeName))
                .FirstOrDefault(t => t != null);
            if (eventType == null)
                throw new InvalidOperationException("Unknown event type: " + eventTypeName);

            // GetEvent<T> is called by reflection because the type is known only at run time. A
            // handler's exception arrives wrapped in TargetInvocationException.
            object eventInstance = typeof(IEventAggregator).GetMethod("GetEvent")
                .MakeGenericMethod(eventType).Invoke(eventAggregator, null);
            eventType.GetMethod("Publish").Invoke(eventInstance, new[] { payload });
        }
    }
}
