using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Velrevio.Tests
{
    /// <summary>
    /// An interface whose getters answer from a dictionary, for the contexts a test hands in; a
    /// Func&lt;object[], object&gt; there answers from the call's arguments.
    /// </summary>
    class Fake<T> : RealProxy
    {
        readonly Dictionary<string, object> values;
        Fake(Dictionary<string, object> values) : base(typeof(T)) { this.values = values; }
        public static T Of(Dictionary<string, object> values) => (T)new Fake<T>(values).GetTransparentProxy();
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            values.TryGetValue(call.MethodName.Replace("get_", ""), out object result);
            if (result is System.Func<object[], object> answer) result = answer(call.InArgs);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
