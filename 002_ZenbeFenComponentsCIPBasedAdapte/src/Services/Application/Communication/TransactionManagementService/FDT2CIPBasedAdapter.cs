using System;
using System.Collections;

using CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService.Enumerations;
using CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication;
using CoDIA.Services.Implementation.Clients.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Implementation.Clients.Application.Communication.ScanningService;
using CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService;
using ZenbeFen.Components.CIPBasedAdapter.Services.Application.Communication.ScanningService;

namespace ZenbeFen.Components.CIPBasedAdapter.Services.Application.Communication.TransactionManagementService
{
    /// <summary>
    /// Transaction and scanning server of the FDT2CIPPort, for child DTMs that talk FDT CIP
    /// communication XML. Their requests, translated into CIP objects, go to the CIP server (Server);
    /// scans go to the scanning server (ScanningServer). Each request is sent with the request
    /// identifier of its own sequence; the answer comes back through ClientForServer
    /// (ScanningClientForServer for scans) and is handed to the client under the client's request
    /// identifier, as the FDT document for the child (Fdt*ResponseParameters).
    /// A successful open gets a new communication reference, which ConnectionHandleDictionary maps to
    /// the CIP server's connection handle until the connection is closed or aborted. Transactions name
    /// their connection by that reference, close and abort by the handle; a connection that is not
    /// open is answered with a communication error without asking the CIP server.
    /// </summary>
    public class FDT2CIPBasedAdapter :
        ITransactionManagementServer,
        IScanningServer
    {
        #region Private Data Fields

        /// <summary>
        /// CIP server the connection and transaction requests go to (may be null when not bound).
        /// </summary>
        ITransactionManagementServer _server;
        TransactionManagementClient _clientForServer = new TransactionManagementClient();
        ITransactionManagementClient _client;

        /// <summary>
        /// Communication reference of each open connection to the CIP server's connection handle.
        /// </summary>
        ConnectionHandleDictionary _connections = new ConnectionHandleDictionary();

        /// <summary>
        /// The scanning half: forwards scans to the scanning server and its answers to the
        /// scanning client.
        /// </summary>
        FDT2CIPScanningAdapter _scanningAdapter = new FDT2CIPScanningAdapter();

        #endregion Private Data Fields

        #region Properties

        /// <summary>
        /// CIP server bound under the "FDT2CIPPort" alias; null when none is bound.
        /// </summary>
        public ITransactionManagementServer Server
        {
            set { _server = value; }
        }

        /// <summary>
        /// Scanning server bound under the "FDT2CIPPort" alias; null when none is bound.
        /// </summary>
        public IScanningServer ScanningServer
        {
            set { _scanningAdapter.ScanningServer = value; }
        }

        /// <summary>
        /// Receives the answers to the connection and transaction requests, and the notifications
        /// of the CIP server. Setting it attaches the notification handlers to ClientForServer.
        /// </summary>
        public ITransactionManagementClient Client
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);

                _client = value;
                RegisterNotification();
            }
        }

        /// <summary>
        /// Receives the answers to the scan requests and the end-of-scan notifications.
        /// </summary>
        public IScanningClient ScanningClient
        {
            set { _scanningAdapter.ScanningClient = value; }
        }

        /// <summary>
        /// The client the CIP server answers to.
        /// </summary>
        public TransactionManagementClient ClientForServer
        {
            get { return _clientForServer; }
        }

        /// <summary>
        /// The client the scanning server answers to.
        /// </summary>
        public ScanningClient ScanningClientForServer
        {
            get { return _scanningAdapter.ScanningClientForServer; }
        }

        #endregion Properties

        #region Notifications

        /// <summary>
        /// Attaches the end-of-scan handler to ScanningClientForServer.
        /// </summary>
        public void RegisterScanningNotification()
        {
            _scanningAdapter.RegisterScanningNotification();
        }

        /// <summary>
        /// Detaches all notification handlers (connection and scanning), so that no notification of
        /// the servers reaches the clients any more.
        /// </summary>
        public void UnregisterNotification()
        {
            UnregisterConnectionNotification();
            _scanningAdapter.UnregisterNotification();
        }

        /// <summary>
        /// Attaches the connection notification handlers to ClientForServer; they are detached first,
        /// so a repeated call does not attach them twice.
        /// </summary>
        private void RegisterNotification()
        {
            UnregisterConnectionNotification();
            _clientForServer.ConnectionClosing += new ConnectionClosingNotificationHandler(ConnectionClosingNotificationFunction);
            _clientForServer.ConnectionAborted += new ConnectionAbortedNotificationHandler(ConnectionAbortedNotificationFunction);
            _clientForServer.ProtectedStateChanged += new ProtectedStateChangedNotificationHandler(ProtectedStateChangedNotificationFunction);
            _clientForServer.LockStateChanged += new LockStateChangedNotificationHandler(LockStateChangedNotificationFunction);
        }

        private void UnregisterConnectionNotification()
        {
            _clientForServer.ConnectionClosing -= new ConnectionClosingNotificationHandler(ConnectionClosingNotificationFunction);
            _clientForServer.ConnectionAborted -= new ConnectionAbortedNotificationHandler(ConnectionAbortedNotificationFunction);
            _clientForServer.ProtectedStateChanged -= new ProtectedStateChangedNotificationHandler(ProtectedStateChangedNotificationFunction);
            _clientForServer.LockStateChanged -= new LockStateChangedNotificationHandler(LockStateChangedNotificationFunction);
        }

        /// <summary>
        /// A connection the CIP server closes or aborts is no longer open.
        /// </summary>
        private void ConnectionClosingNotificationFunction(ConnectionHandle handle)
        {
            RemoveConnection(handle);
            _client.ConnectionClosingNotification(handle);
        }

        private void ConnectionAbortedNotificationFunction(ConnectionHandle handle, AbortResponseParameters parameters)
        {
            RemoveConnection(handle);
            _client.ConnectionAbortedNotification(handle, parameters);
        }

        private void ProtectedStateChangedNotificationFunction(ConnectionHandle handle, bool newState)
        {
            _client.ProtectedStateChangedNotification(handle, newState);
        }

        private void LockStateChangedNotificationFunction(ConnectionHandle handle, bool newLockState)
        {
            _client.LockStateChangedNotification(handle, newLockState);
        }

        #endregion Notifications

        #region ICommunicationManagementServer Members

        public void OpenConnectionRequest(int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            LogTrace.Communication.Enter(this, "OpenConnectionRequest", requestId, clientReference, connectionName, parameters);
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.OpenConnectionRequest(serverRequestId, clientReference, connectionName, parameters); },
                delegate(AsyncResult result)
                {
                    CommunicationManagementClientData.OpenConnectionResponse response = (CommunicationManagementClientData.OpenConnectionResponse)result;
                    if (!response.IsSuccessful())
                    {
                        _client.OpenConnectionResponse(requestId, response.ResponseCode, response.Handle, new FdtOpenResponseParameters(CIPXMLTransformer.BuildCommunicationError(ConnectionFailure())));
                        return;
                    }
                    // the new connection's reference, in the spelling the child quotes it back
                    string communicationReference = Guid.NewGuid().ToString().ToUpper();
                    _connections.Add(communicationReference, response.Handle);
                    _client.OpenConnectionResponse(requestId, response.ResponseCode, response.Handle,
                        CIPXMLTransformer.BuildOpenConnectionResponse(communicationReference, response.ResponseData as CIPOpenResponseParameters));
                });
            LogTrace.Communication.TerminateNormally(this, "OpenConnectionRequest");
        }

        public void CloseConnectionRequest(int requestId, ConnectionHandle handle, CloseRequestParameters parameters)
        {
            LogTrace.Communication.Enter(this, "CloseConnectionRequest", requestId, handle, parameters);
            string communicationReference = FindCommunicationReference(handle);
            if (communicationReference == null)
            {
                Log.Error(this, String.Format("CloseConnectionRequest: connection '{0}' is not open.", handle));
                _client.CloseConnectionResponse(requestId, new InvalidConnectionHandleException(), new FdtCloseResponseParameters(CIPXMLTransformer.BuildCommunicationError(ConnectionFailure())));
                LogTrace.Communication.TerminateAbnormal(this, "CloseConnectionRequest");
                return;
            }
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.CloseConnectionRequest(serverRequestId, handle, parameters); },
                delegate(AsyncResult result)
                {
                    // closed or not, the child cannot use the connection any more
                    _connections.Remove(communicationReference);
                    FdtCloseResponseParameters responseParameters = (result.IsSuccessful()
                        ? CIPXMLTransformer.BuildCloseConnectionResponse(communicationReference)
                        : new FdtCloseResponseParameters(CIPXMLTransformer.BuildCommunicationError(ConnectionFailure())));
                    _client.CloseConnectionResponse(requestId, result.ResponseCode, responseParameters);
                });
            LogTrace.Communication.TerminateNormally(this, "CloseConnectionRequest");
        }

        public void AbortConnectionRequest(int requestId, ConnectionHandle handle, AbortRequestParameters parameters)
        {
            LogTrace.Communication.Enter(this, "AbortConnectionRequest", requestId, handle, parameters);
            string communicationReference = FindCommunicationReference(handle);
            if (communicationReference == null)
            {
                Log.Error(this, String.Format("AbortConnectionRequest: connection '{0}' is not open.", handle));
                _client.AbortConnectionResponse(requestId, new InvalidConnectionHandleException(), new AbortResponseParameters());
                LogTrace.Communication.TerminateAbnormal(this, "AbortConnectionRequest");
                return;
            }
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.AbortConnectionRequest(serverRequestId, handle, parameters); },
                delegate(AsyncResult result)
                {
                    _connections.Remove(communicationReference);
                    CommunicationManagementClientData.AbortConnectionResponse response = (CommunicationManagementClientData.AbortConnectionResponse)result;
                    _client.AbortConnectionResponse(requestId, response.ResponseCode, response.ResponseData);
                });
            LogTrace.Communication.TerminateNormally(this, "AbortConnectionRequest");
        }

        public void ProtectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Communication.Enter(this, "ProtectConnectionRequest", requestId, handle);
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.ProtectConnectionRequest(serverRequestId, handle); },
                delegate(AsyncResult result)
                {
                    CommunicationManagementClientData.ProtectConnectionResponse response = (CommunicationManagementClientData.ProtectConnectionResponse)result;
                    _client.ProtectConnectionResponse(requestId, response.ResponseCode, response.Handle);
                });
            LogTrace.Communication.TerminateNormally(this, "ProtectConnectionRequest");
        }

        public void UnprotectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Communication.Enter(this, "UnprotectConnectionRequest", requestId, handle);
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.UnprotectConnectionRequest(serverRequestId, handle); },
                delegate(AsyncResult result)
                {
                    CommunicationManagementClientData.UnprotectConnectionResponse response = (CommunicationManagementClientData.UnprotectConnectionResponse)result;
                    _client.UnprotectConnectionResponse(requestId, response.ResponseCode, response.Handle);
                });
            LogTrace.Communication.TerminateNormally(this, "UnprotectConnectionRequest");
        }

        public void RegisterRequest(int requestId)
        {
            LogTrace.Communication.Enter(this, "RegisterRequest", requestId);
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.RegisterRequest(serverRequestId); },
                delegate(AsyncResult result) { _client.RegisterResponse(requestId, result.ResponseCode); });
            LogTrace.Communication.TerminateNormally(this, "RegisterRequest");
        }

        public void UnregisterRequest(int requestId)
        {
            LogTrace.Communication.Enter(this, "UnregisterRequest", requestId);
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.UnregisterRequest(serverRequestId); },
                delegate(AsyncResult result) { _client.UnregisterResponse(requestId, result.ResponseCode); });
            LogTrace.Communication.TerminateNormally(this, "UnregisterRequest");
        }

        #endregion ICommunicationManagementServer Members

        #region ITransactionManagementServer Members

        public void ExecuteTransactionsRequest(int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            LogTrace.Communication.Enter(this, "ExecuteTransactionsRequest", requestId, handle, lockReference, transactions);
            // all transactions of one request run on the connection the first one names
            CIPTransactionRequestBase firstTransaction = (transactions.Length == 0 ? null : transactions[0] as CIPTransactionRequestBase);
            string communicationReference = (firstTransaction == null ? null : firstTransaction.communicationReference);
            if (communicationReference == null || !_connections.Contains(communicationReference))
            {
                Log.Error(this, String.Format("ExecuteTransactionsRequest: connection '{0}' is not open.", communicationReference));
                _client.ExecuteTransactionsResponse(requestId, new InvalidConnectionHandleException(), handle, ConnectionFailureResponses(transactions.Length));
                LogTrace.Communication.TerminateAbnormal(this, "ExecuteTransactionsRequest");
                return;
            }
            ConnectionHandle serverHandle = _connections[communicationReference];
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.ExecuteTransactionsRequest(serverRequestId, serverHandle, lockReference, transactions); },
                delegate(AsyncResult result)
                {
                    TransactionManagementClientData.ExecuteTransactionsResponse response = (TransactionManagementClientData.ExecuteTransactionsResponse)result;
                    if (!response.IsSuccessful() || response.TransactionResponses == null)
                    {
                        _client.ExecuteTransactionsResponse(requestId, response.ResponseCode, serverHandle, ConnectionFailureResponses(transactions.Length));
                        return;
                    }
                    TransactionResponseBase[] fdtResponses = new TransactionResponseBase[response.TransactionResponses.Length];
                    for (int i = 0; i < fdtResponses.Length; i++)
                    {
                        fdtResponses[i] = CIPXMLTransformer.BuildTransactionResponse(communicationReference, response.TransactionResponses[i]);
                    }
                    _client.ExecuteTransactionsResponse(requestId, response.ResponseCode, serverHandle, fdtResponses);
                });
            LogTrace.Communication.TerminateNormally(this, "ExecuteTransactionsRequest");
        }

        public void LockConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Communication.Enter(this, "LockConnectionRequest", requestId, handle);
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.LockConnectionRequest(serverRequestId, handle); },
                delegate(AsyncResult result)
                {
                    TransactionManagementClientData.LockConnectionResponse response = (TransactionManagementClientData.LockConnectionResponse)result;
                    _client.LockConnectionResponse(requestId, response.ResponseCode, response.Handle, response.LockReference);
                });
            LogTrace.Communication.TerminateNormally(this, "LockConnectionRequest");
        }

        public void UnlockConnectionRequest(int requestId, ConnectionHandle handle, string lockReference)
        {
            LogTrace.Communication.Enter(this, "UnlockConnectionRequest", requestId, handle, lockReference);
            Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _server.UnlockConnectionRequest(serverRequestId, handle, lockReference); },
                delegate(AsyncResult result)
                {
                    TransactionManagementClientData.UnlockConnectionResponse response = (TransactionManagementClientData.UnlockConnectionResponse)result;
                    _client.UnlockConnectionResponse(requestId, response.ResponseCode, response.Handle);
                });
            LogTrace.Communication.TerminateNormally(this, "UnlockConnectionRequest");
        }

        #endregion ITransactionManagementServer Members

        #region IScanningServer Members

        public void StartScanRequest(int requestId)
        {
            _scanningAdapter.StartScanRequest(requestId);
        }

        public void StartScanRequest(int requestId, ScanParameters parameters)
        {
            _scanningAdapter.StartScanRequest(requestId, parameters);
        }

        public void CancelRequest(int requestId, ScanningHandle handle)
        {
            _scanningAdapter.CancelRequest(requestId, handle);
        }

        #endregion IScanningServer Members

        #region Connections

        /// <summary>
        /// The communication reference of the open connection with the given CIP server handle; null
        /// if none is open.
        /// </summary>
        private string FindCommunicationReference(ConnectionHandle handle)
        {
            if (handle == null)
            {
                return null;
            }
            foreach (DictionaryEntry entry in _connections)
            {
                if (handle == (ConnectionHandle)entry.Value)
                {
                    return (string)entry.Key;
                }
            }
            return null;
        }

        private void RemoveConnection(ConnectionHandle handle)
        {
            string communicationReference = FindCommunicationReference(handle);
            if (communicationReference != null)
            {
                _connections.Remove(communicationReference);
            }
        }

        /// <summary>
        /// The error the child gets for a connection that is not open or a request the CIP server
        /// refused: CIP general status 0x01, connection failure.
        /// </summary>
        private static CommunicationError ConnectionFailure()
        {
            return new CommunicationError(eCommunicationError.Other, new byte[] { 0x01 });
        }

        private static TransactionResponseBase[] ConnectionFailureResponses(int count)
        {
            TransactionResponseBase[] responses = new TransactionResponseBase[count];
            for (int i = 0; i < count; i++)
            {
                responses[i] = new FdtTransactionResponseParameters(CIPXMLTransformer.BuildCommunicationError(ConnectionFailure()));
            }
            return responses;
        }

        #endregion Connections

        #region Sequence Support

        /// <summary>
        /// A sequenced forward of one request (also used by FDT2CIPScanningAdapter).
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: 'request' (to the CIP server, with the context's request identifier).
        /// This sequence waits for an RPC: the answer through ClientForServer.
        /// This sequence sends an RPC: 'response' (to the client, with the client's request identifier).
        /// </remarks>
        static void Sequence_ForwardRequest_Impl(SequenceContext context, Action<int> request, Action<AsyncResult> response)
        {
            if ((context.ExecutionPosition < 0))
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new ExecutionFinishedException();
                }
                request(context.RequestIdentifier);
                context.Yield();
                // True: the answer is still to come, the sequence is resumed at position 1.
                if (context.WaitForResponse(1))
                {
                    return;
                }
                context.BreakAfterYield = true;
            }
            response(context.ExecutionResult.Result);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFoundAttribute()]
        private static void Sequence_ForwardRequest_Proxy(SequenceContext context)
        {
            object[] _parameters = context.SequenceParameters;
            Sequence_ForwardRequest_Impl(context, ((Action<int>)(_parameters[0])), ((Action<AsyncResult>)(_parameters[1])));
        }

        internal static void Sequence_ForwardRequest(SequenceContext context, Action<int> request, Action<AsyncResult> response)
        {
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_ForwardRequest_Proxy);
            if ((context == null))
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = _sequenceFunction;
            object[] _parameters = new object[2];
            _parameters[0] = request;
            _parameters[1] = response;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        #endregion Sequence Support
    }
}
