// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Application.Communication.CommunicationManagementService (members the parts call).
// The client receives the server's answers and resumes the sequence that waits under the request id
// with a typed response (CommunicationManagementClientData); notifications are raised as events.
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;

namespace CoDIA.Services.Implementation.Clients.Application.Communication.CommunicationManagementService
{
    public delegate void ConnectionClosingNotificationHandler(ConnectionHandle handle);

    public delegate void ConnectionAbortedNotificationHandler(ConnectionHandle handle, AbortResponseParameters parameters);

    public delegate void ProtectedStateChangedNotificationHandler(ConnectionHandle handle, bool newState);

    /// <summary>
    /// The typed answers a CommunicationManagementClient hands to the waiting sequence
    /// (context.ExecutionResult.Result). ResponseParameters keep the order of the answer's arguments
    /// after the code, e.g. {handle, parameters} for an open.
    /// </summary>
    public static class CommunicationManagementClientData
    {
        public class OpenConnectionResponse : AsyncResult
        {
            private readonly ConnectionHandle _handle;
            private readonly OpenResponseParameters _responseData;

            public OpenConnectionResponse(int requestId, CoDIAException responseCode, ConnectionHandle handle, OpenResponseParameters responseData)
                : base(requestId, responseCode, handle, responseData)
            {
                _handle = handle;
                _responseData = responseData;
            }

            public ConnectionHandle Handle
            {
                get { return _handle; }
            }

            public OpenResponseParameters ResponseData
            {
                get { return _responseData; }
            }
        }

        public class CloseConnectionResponse : AsyncResult
        {
            public CloseConnectionResponse(int requestId, CoDIAException responseCode, CloseResponseParameters responseData)
                : base(requestId, responseCode, responseData)
            {
            }
        }

        public class AbortConnectionResponse : AsyncResult
        {
            private readonly AbortResponseParameters _responseData;

            public AbortConnectionResponse(int requestId, CoDIAException responseCode, AbortResponseParameters responseData)
                : base(requestId, responseCode, responseData)
            {
                _responseData = responseData;
            }

            public AbortResponseParameters ResponseData
            {
                get { return _responseData; }
            }
        }

        public class ProtectConnectionResponse : AsyncResult
        {
            private readonly ConnectionHandle _handle;

            public ProtectConnectionResponse(int requestId, CoDIAException responseCode, ConnectionHandle handle)
                : base(requestId, responseCode, handle)
            {
                _handle = handle;
            }

            public ConnectionHandle Handle
            {
                get { return _handle; }
            }
        }

        public class UnprotectConnectionResponse : AsyncResult
        {
            private readonly ConnectionHandle _handle;

            public UnprotectConnectionResponse(int requestId, CoDIAException responseCode, ConnectionHandle handle)
                : base(requestId, responseCode, handle)
            {
                _handle = handle;
            }

            public ConnectionHandle Handle
            {
                get { return _handle; }
            }
        }
    }

    /// <summary>
    /// Client of a communication management server: every answer resumes the sequence waiting under
    /// its request id (unknown ids are ignored by CoRoutine); notifications raise the events.
    /// </summary>
    public class CommunicationManagementClient : ICommunicationManagementClient, IAbstractClient
    {
        public event ConnectionClosingNotificationHandler ConnectionClosing;
        public event ConnectionAbortedNotificationHandler ConnectionAborted;
        public event ProtectedStateChangedNotificationHandler ProtectedStateChanged;

        public CommunicationManagementClient()
        {
        }

        public virtual void OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, OpenResponseParameters parameters)
        {
            CoRoutine.ContinueSequence(requestId, new CommunicationManagementClientData.OpenConnectionResponse(requestId, result, handle, parameters));
        }

        public virtual void CloseConnectionResponse(int requestId, CoDIAException result, CloseResponseParameters parameters)
        {
            CoRoutine.ContinueSequence(requestId, new CommunicationManagementClientData.CloseConnectionResponse(requestId, result, parameters));
        }

        public virtual void AbortConnectionResponse(int requestId, CoDIAException result, AbortResponseParameters parameters)
        {
            CoRoutine.ContinueSequence(requestId, new CommunicationManagementClientData.AbortConnectionResponse(requestId, result, parameters));
        }

        public virtual void ProtectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            CoRoutine.ContinueSequence(requestId, new CommunicationManagementClientData.ProtectConnectionResponse(requestId, result, handle));
        }

        public virtual void UnprotectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            CoRoutine.ContinueSequence(requestId, new CommunicationManagementClientData.UnprotectConnectionResponse(requestId, result, handle));
        }

        public virtual void RegisterResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, new AsyncResult(requestId, result));
        }

        public virtual void UnregisterResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, new AsyncResult(requestId, result));
        }

        public virtual void ConnectionAbortedNotification(ConnectionHandle handle, AbortResponseParameters parameters)
        {
            ConnectionAbortedNotificationHandler handler = ConnectionAborted;
            if (handler != null)
            {
                handler(handle, parameters);
            }
        }

        public virtual void ConnectionClosingNotification(ConnectionHandle handle)
        {
            ConnectionClosingNotificationHandler handler = ConnectionClosing;
            if (handler != null)
            {
                handler(handle);
            }
        }

        public virtual void CommunicationEnabledNotification()
        {
        }

        public virtual void CommunicationDisabledNotification()
        {
        }

        public virtual void ProtectedStateChangedNotification(ConnectionHandle handle, bool newState)
        {
            ProtectedStateChangedNotificationHandler handler = ProtectedStateChanged;
            if (handler != null)
            {
                handler(handle, newState);
            }
        }
    }
}
