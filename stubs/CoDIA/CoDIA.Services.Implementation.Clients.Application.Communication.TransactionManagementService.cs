// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService (members the parts call).
// The client receives the server's answers and resumes the sequence that waits under the request id
// with a typed response (TransactionManagementClientData / CommunicationManagementClientData).
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation.Clients.Application.Communication.CommunicationManagementService;

namespace CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService
{
    public delegate void LockStateChangedNotificationHandler(ConnectionHandle handle, bool newLockState);

    /// <summary>
    /// The typed transaction answers a TransactionManagementClient hands to the waiting sequence.
    /// ResponseParameters are {handle, transaction responses} for ExecuteTransactionsResponse.
    /// </summary>
    public static class TransactionManagementClientData
    {
        public class ExecuteTransactionsResponse : AsyncResult
        {
            private readonly TransactionResponseBase[] _transactionResponses;

            public ExecuteTransactionsResponse(int requestId, CoDIAException responseCode, ConnectionHandle handle, TransactionResponseBase[] transactionResponses)
                : base(requestId, responseCode, handle, transactionResponses)
            {
                _transactionResponses = transactionResponses;
            }

            public TransactionResponseBase[] TransactionResponses
            {
                get { return _transactionResponses; }
            }
        }

        public class LockConnectionResponse : AsyncResult
        {
            private readonly ConnectionHandle _handle;
            private readonly string _lockReference;

            public LockConnectionResponse(int requestId, CoDIAException responseCode, ConnectionHandle handle, string lockReference)
                : base(requestId, responseCode, handle, lockReference)
            {
                _handle = handle;
                _lockReference = lockReference;
            }

            public ConnectionHandle Handle
            {
                get { return _handle; }
            }

            public string LockReference
            {
                get { return _lockReference; }
            }
        }

        public class UnlockConnectionResponse : AsyncResult
        {
            private readonly ConnectionHandle _handle;

            public UnlockConnectionResponse(int requestId, CoDIAException responseCode, ConnectionHandle handle)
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
    /// Client of a transaction management server (it also receives the connection management
    /// answers and notifications, see CommunicationManagementClient).
    /// </summary>
    public class TransactionManagementClient : CommunicationManagementClient, ITransactionManagementClient
    {
        public event LockStateChangedNotificationHandler LockStateChanged;

        public TransactionManagementClient()
        {
        }

        public virtual void ExecuteTransactionsResponse(int requestId, CoDIAException result, ConnectionHandle handle, TransactionResponseBase[] transactionResponses)
        {
            CoRoutine.ContinueSequence(requestId, new TransactionManagementClientData.ExecuteTransactionsResponse(requestId, result, handle, transactionResponses));
        }

        public virtual void LockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, string lockReference)
        {
            CoRoutine.ContinueSequence(requestId, new TransactionManagementClientData.LockConnectionResponse(requestId, result, handle, lockReference));
        }

        public virtual void UnlockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            CoRoutine.ContinueSequence(requestId, new TransactionManagementClientData.UnlockConnectionResponse(requestId, result, handle));
        }

        public virtual void LockStateChangedNotification(ConnectionHandle handle, bool newLockState)
        {
            LockStateChangedNotificationHandler handler = LockStateChanged;
            if (handler != null)
            {
                handler(handle, newLockState);
            }
        }
    }
}
