// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService (members the parts call).
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;

namespace CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService
{
    /// <summary>
    /// Typed responses the BaseSubscriptionClient hands to the waiting sequence.
    /// </summary>
    public static class BaseSubscriptionClientData
    {
        /// <summary>
        /// ResponseParameters = { handle, values }.
        /// </summary>
        public class SubscribeResponse : AsyncResult
        {
            public SubscribeResponse(int requestId, CoDIAException result, SubscriptionHandle handle, object[] values)
                : base(requestId, result, handle, values)
            {
                Handle = handle;
                Values = values;
            }

            public SubscriptionHandle Handle
            {
                get; private set;
            }

            public object[] Values
            {
                get; private set;
            }
        }
    }

    /// <summary>
    /// Arguments of BaseSubscriptionClient.ValueChanged.
    /// </summary>
    public class SubscriptionValueChangedEventArgs : EventArgs
    {
        public SubscriptionValueChangedEventArgs(SubscriptionHandle handle, string path, object value)
        {
            Handle = handle;
            Path = path;
            Value = value;
        }

        public SubscriptionHandle Handle
        {
            get; private set;
        }

        public string Path
        {
            get; private set;
        }

        public object Value
        {
            get; private set;
        }
    }

    /// <summary>
    /// Client of a subscription server: responses resume the sequence with the request id;
    /// value change notifications are raised as <see cref="ValueChanged"/>.
    /// </summary>
    public class BaseSubscriptionClient : IBaseSubscriptionClient, IAbstractClient, IDisposable
    {
        public BaseSubscriptionClient()
        {
        }

        public event EventHandler<SubscriptionValueChangedEventArgs> ValueChanged;

        public bool IsDisposed
        {
            get; private set;
        }

        public void SubscribeResponse(int requestId, CoDIAException result, SubscriptionHandle handle, object[] values)
        {
            CoRoutine.ContinueSequence(requestId, new BaseSubscriptionClientData.SubscribeResponse(requestId, result, handle, values));
        }

        public void UnsubscribeResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, new AsyncResult(requestId, result));
        }

        public void ValueChangedNotification(SubscriptionHandle handle, string path, object value)
        {
            EventHandler<SubscriptionValueChangedEventArgs> handler = ValueChanged;
            if (handler != null && !IsDisposed)
            {
                handler(this, new SubscriptionValueChangedEventArgs(handle, path, value));
            }
        }

        /// <summary>
        /// May be called several times.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
