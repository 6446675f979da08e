// Stand-in for the CoDIA framework: CoDIA.Services.Application.Communication.TransactionManagementService (members the parts call).
using System;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.Communication.CommunicationManagementService;

namespace CoDIA.Services.Application.Communication.TransactionManagementService
{
    /// <summary>
    /// Transaction server: the connection management requests plus transactions and locking.
    /// Every request is answered through the client with the same request id.
    /// </summary>
    public interface ITransactionManagementServer : ICommunicationManagementServer
    {
        void ExecuteTransactionsRequest(int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions);
        void LockConnectionRequest(int requestId, ConnectionHandle handle);
        void UnlockConnectionRequest(int requestId, ConnectionHandle handle, string lockReference);
    }

    /// <summary>
    /// Transaction client: the connection management answers plus the transaction and lock answers.
    /// </summary>
    public interface ITransactionManagementClient : ICommunicationManagementClient
    {
        void ExecuteTransactionsResponse(int requestId, CoDIAException result, ConnectionHandle handle, TransactionResponseBase[] transactionResponses);
        void LockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, string lockReference);
        void UnlockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle);
        void LockStateChangedNotification(ConnectionHandle handle, bool newLockState);
    }

    /// <summary>
    /// Base of every protocol specific transaction request (kept free of members so that derived
    /// XML classes stay serializable).
    /// </summary>
    [Serializable]
    public abstract class TransactionRequestBase
    {
    }

    /// <summary>
    /// Base of every protocol specific transaction response.
    /// </summary>
    [Serializable]
    public abstract class TransactionResponseBase
    {
    }

    /// <summary>
    /// A transaction was not carried out; the inner code, when given, tells why.
    /// </summary>
    [Serializable]
    public class TransactionAbortedException : CoDIAException
    {
        public TransactionAbortedException()
            : base("Transaction aborted.")
        {
        }

        public TransactionAbortedException(CoDIAException innerException)
            : base("Transaction aborted.", innerException)
        {
        }
    }
}
