// Stand-in for the CoDIA framework: CoDIA.Services.Application.DataAccess.BaseSubscriptionService (members the parts call).
using System;
using System.Threading;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Application.DataAccess.BaseSubscriptionService
{
    /// <summary>
    /// Subscribes to value changes of data objects by dotted path. The subscribe response carries
    /// the current values; every later change is sent as ValueChangedNotification.
    /// </summary>
    public interface IBaseSubscriptionServer : IAbstractServer
    {
        void SubscribeRequest(int requestId, string[] paths);

        void UnsubscribeRequest(int requestId, SubscriptionHandle handle);
    }

    public interface IBaseSubscriptionClient : IAbstractClient
    {
        /// <summary>
        /// values[i] is the current value of paths[i] of the request.
        /// </summary>
        void SubscribeResponse(int requestId, CoDIAException result, SubscriptionHandle handle, object[] values);

        void UnsubscribeResponse(int requestId, CoDIAException result);

        void ValueChangedNotification(SubscriptionHandle handle, string path, object value);
    }

    /// <summary>
    /// Identifies one subscription.
    /// </summary>
    [Serializable]
    public class SubscriptionHandle
    {
        private static int _last;
        private readonly int _id;

        public SubscriptionHandle()
        {
            _id = Interlocked.Increment(ref _last);
        }

        public override string ToString()
        {
            return "Subscription#" + _id;
        }
    }
}
