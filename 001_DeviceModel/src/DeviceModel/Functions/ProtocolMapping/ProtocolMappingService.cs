/*
 * Sits between a child communication client and a single parent communication server, carrying
 * many child connections over one parent connection whose name and reference are constants. A
 * child open first runs a serialized check that opens the parent connection once and stores its
 * handle; then a child connection object is created and keyed by a handle built from the child's
 * name and reference. Transaction requests on an open handle are forwarded to that connection and
 * queued, and TriggerActivationLoop activates queued Idle connections within module-wide and
 * per-channel limits. Multi-step operations run as resumable sequences that save their locals on
 * the context before yielding, and parent responses resume them by request id. Parent abort or
 * closing notifications clear the parent handle and abort the child connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoDIA.Services;
using CoDIA.Services.Implementation;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.CommunicationManagementService.HART;
using CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Infrastructure.ApplicationService;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using DeviceModel.Configuration;


using DeviceModel.Localization;
namespace DeviceModel.Functions.ProtocolMapping
{
    /// <summary>
    /// Acts as the server toward the child client and as the client toward the parent server. The
    /// collaborators must be wired through the setters and SetApplicationServer before any request
    /// arrives, because the handlers use them without null checks.
    /// </summary>
    public class ProtocolMappingService : ServiceBase, ITransactionManagementClient, ICommunicationManagementClient, ITransactionManagementServer, ICommunicationManagementServer
    {
        #region IPC interface members

        /// <summary>
        /// Set-once wiring: a null value or a second assignment is rejected by the contract checks,
        /// so an instance is tied to exactly one parent server.
        /// </summary>
        public CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementServer ParentTransactionManagementServer
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);
                DbC.Ensure(this, this._parentServer == null, "Parent communication server is already set");
                this._parentServer = value;
            }
        }
        /// <summary>
        /// Receives every reply and notification sent toward the child side; like the parent
        /// server, it can be assigned only once and never to null.
        /// </summary>
        public CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementClient ChildTransactionManagementClient
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);
                DbC.Ensure(this, this._childClient == null, "Child communication client is already set");
                this._childClient = value;
            }
        }
        /// <summary>
        /// Used for error dialogs in the open and parent-closing sequences, which wait for the
        /// dialog's response before going on, so it must be set before those paths run.
        /// </summary>
        public CoDIA.Services.Application.UserInteraction.MessagingService.IMessagingServer MessagingServer
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);
                DbC.Ensure(this, this._messagingServer == null, "MessagingServer is already set");
                this._messagingServer = value;
            }
        }

    
        /// <summary>
        /// Sets the ApplicationServer representing the type of application (desktop or portable).
        /// </summary>
        /// <param name="applicationServer">ApplicationServer (i.e. WPF or WCE)</param>
        public void SetApplicationServer(IApplicationServer applicationServer, string moduleName)
        {
            // Unlike the property setters, this has no contract checks, so a later call replaces
            // both values; they are handed to each ChildConnection created afterwards.
            this._applicationServer = applicationServer;
            this._moduleName = moduleName;
        }

        #endregion

        /// <summary>
        /// Null until a parent OpenConnectionResponse succeeds. Sequence_CheckParentConnection
        /// opens the parent only while this is null, and the abort and closing notifications reset
        /// it so the next child open reconnects.
        /// </summary>
        private ConnectionHandle _parentConnectionHandle = null;
        /// <summary>
        /// Holds request identifiers of Sequence_CheckParentConnection runs that are waiting for,
        /// or are setting up, the parent connection. A non-empty list makes a new run queue itself,
        /// and the first entry is resumed whenever a run finishes.
        /// </summary>
        private List<int> _pendingConnectionRequests;
        /// <summary>
        /// This reference and the name below identify the single connection this service opens to
        /// the parent server.
        /// </summary>
        private const int parentClientReference = 1;
        private const string parentConnectionName = "PROTOCOL_MAPPING";
        private string _parentCommunicationReference = string.Empty;

        /// <summary>
        /// This list keeps the request ids of the connections awaiting activation in the order the requests were received
        /// </summary>
        private List<ConnectionHandle> _waitingConnectionActivation;

        /// @req MITSPRI0011: maximal parallel Module transactions
        public int MaxParallelModuleTransactions { get; set; }

        /// @req MITSPRI0012: maximal parallel Channel transactions
        public int MaxParallelChannelTransactions { get; set; }

        // dictionary consisting of the open connections, the key being the connection handle of the child connection
        private Dictionary<ConnectionHandle, ChildConnection> _openConnections;

        /// <summary>
        /// Requests to _parentServer carry the sequence's own RequestIdentifier so the reply
        /// resumes that sequence, while replies to _childClient carry the caller's original
        /// requestId.
        /// </summary>
        private ITransactionManagementClient _childClient;
        private ITransactionManagementServer _parentServer;
        private IMessagingServer _messagingServer;
        private IApplicationServer _applicationServer;
        /// <summary>
        /// Default retry behavior for new child connections; a ScanOpenRequestParameters that
        /// carries its own configuration overrides it for that one connection.
        /// </summary>
        RetryBehaviorConfiguration _retryBehaviorConfiguration;
        /// <summary>
        /// Module name passed into every ChildConnection; it is set only through
        /// SetApplicationServer.
        /// </summary>
        private string _moduleName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolMappingService"/> class.
        /// </summary>
        public ProtocolMappingService(RetryBehaviorConfiguration retryBehaviorConfiguration, int maxParallelTransactions)
        {
            // All three collections are created here and set to null again by DisposeService, so
            // no handler may run after disposal.
            _pendingConnectionRequests = new List<int>();
            _waitingConnectionActivation = new List<ConnectionHandle>();
            _openConnections = new Dictionary<ConnectionHandle, ChildConnection>();
            _parentServer = null;
            _childClient = null;
            // no parallel transactions on one channel limit
            MaxParallelChannelTransactions = 0;
            // A module limit of 0 means unlimited in TriggerActivationLoop, just like the channel
            // limit of 0 set above.
            MaxParallelModuleTransactions = maxParallelTransactions;
            _retryBehaviorConfiguration = retryBehaviorConfiguration;
        }

        /// <summary>
        /// Clears and drops the collections and collaborator references before the base disposal
        /// runs; any handler called afterwards would dereference null.
        /// </summary>
        protected override void DisposeService()
        {
            _parentConnectionHandle = null;
            
            if (_pendingConnectionRequests != null)
            {
                // Clear runs before the reference is dropped, so other holders of the same list
                // instance also see it empty.
                _pendingConnectionRequests.Clear();
                _pendingConnectionRequests = null;
            }

            if (_waitingConnectionActivation != null)
            {
                _waitingConnectionActivation.Clear();
                _waitingConnectionActivation = null;
            }

            if (_openConnections != null)
            {
                _openConnections.Clear();
                _openConnections = null;
            }

            _parentServer = null;
            _childClient = null;
            _messagingServer = null;
            _retryBehaviorConfiguration = null;

            base.DisposeService();
        }

        #region Special Private
        /// <summary>
        /// Runs the activation control loop. It purges disposed connections, then activates at most
        /// one waiting Idle connection in FIFO order. This happens only while the number of Active
        /// connections is below MaxParallelModuleTransactions, and the channel's own Active count
        /// is below MaxParallelChannelTransactions; a limit of 0 means unlimited. Example: with a
        /// module limit of 2 and two Active connections, nothing is activated until one of them
        /// leaves the Active state and this loop runs again.
        /// </summary>
        internal void TriggerActivationLoop()
        {
            LogTrace.Method.Enter(this);
            // The keys are copied first because entries are removed from the dictionary inside the
            // loop; removing entries while enumerating Keys directly would throw
            // InvalidOperationException.
            List<ConnectionHandle> conectionHandles = new List<ConnectionHandle>(this._openConnections.Keys);

            foreach (ConnectionHandle connectionHandle in conectionHandles)
            {
                // Purging keeps the rule that every queued handle is also a key of
                // _openConnections. The lookup in the activation scan below relies on it and would
                // throw KeyNotFoundException otherwise.
                if (this._openConnections[connectionHandle].ConnectionState == Connectionstate.Disposed)
                {
                    this._openConnections.Remove(connectionHandle);
                    // RemoveAll drops every queued copy of the handle, since a handle is queued
                    // once per accepted ExecuteTransactionsRequest.
                    _waitingConnectionActivation.RemoveAll(c => c == connectionHandle);
                }
            }

            // first check if we have already the maximum number of active connections
            if ((this._openConnections.Count(connection => connection.Value.ConnectionState == Connectionstate.Active) < this.MaxParallelModuleTransactions) || (this.MaxParallelModuleTransactions == 0))
            {
                // did anybody want to connect and is waiting for approval?
                if (this._waitingConnectionActivation.Count > 0)
                {
                    // The queue is scanned oldest first, and entries whose connection is not Idle
                    // or whose channel is full are skipped, so a later entry can win. Example: the
                    // queue holds [A, B], A's channel is at its limit and B is on another channel;
                    // B is activated and A stays first in line.
                    foreach (ConnectionHandle connectionHandle in this._waitingConnectionActivation)
                    {
                        // The per-channel count below is computed for every scanned entry, skipped
                        // ones included, and counts Active connections that share nextConnection's
                        // ChannelIdentification.
                        ChildConnection nextConnection = this._openConnections[connectionHandle];

                        // check if we have already the maximum number of active connections to one single channel (device)
                        int activeConnectionOnOneChannel = this._openConnections.Count(connection => connection.Value.ConnectionState == Connectionstate.Active && connection.Value.ChannelIdentification == nextConnection.ChannelIdentification);
                        // Only connections still in the Idle state are activated. Active, aborted
                        // or closed entries stay in the queue and are passed over.
                        if (nextConnection.ConnectionState == Connectionstate.Idle) // not to disposed
                        {
                            // check the limit of active connections on this channel
                            if ((activeConnectionOnOneChannel < this.MaxParallelChannelTransactions) || (this.MaxParallelChannelTransactions == 0))
                            {
                                // everything is ok, so activate this connection
                                this._waitingConnectionActivation.Remove(connectionHandle);
                                // The handle is taken off the queue before activation, and only
                                // one connection is activated per call; any further waiting
                                // entries need another run of the loop.
                                this._openConnections[connectionHandle].Activate();
                                // The break is required because the queue was just modified;
                                // continuing the foreach over it would throw
                                // InvalidOperationException.
                                break;
                            }
                        }

                    }
                }
            }
            LogTrace.Method.TerminateNormally(this);
        }

        /// <summary>
        /// Starts or continues a sequence with the given sequence function and parameters.
        /// </summary>
        private static void StartSequence(SequenceContext context, SequenceFunction sequenceFunction, params object[] sequenceParameters)
        {
            // A null context starts a new top-level sequence. Callers pass context.NewChild() when
            // the sequence runs inside another one, as the open sequence does for the parent
            // check.
            if (context == null)
            {
                context = new SequenceContext();
            }

            // A finished context cannot be reused; a sequence restarts only with a fresh or null
            // context.
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            context.ContextInformation.SequenceFunction = sequenceFunction;
            // The parameters come back as context.SequenceParameters, which each _Proxy method
            // reads by index, so their order here must match the casts in the matching proxy.
            CoRoutine.ExecuteSequence(context, sequenceParameters);
        }

        #endregion Special Private


        #region CommunicationManagementService

        

        #region connection establishing and abortion

        #region Parent


        /// <summary>
        /// Only Idle or Active connections can be aborted. Unknown handles or connections in any
        /// other state get InvalidConnectionHandleException. A response is always sent.
        /// </summary>
        void ICommunicationManagementServer.AbortConnectionRequest(int requestId, ConnectionHandle handle, AbortRequestParameters parameters)
        {
            LogTrace.Method.Enter(this, requestId, handle, parameters);
            // Success unless one of the checks below replaces it; the same value is sent back to
            // the child in every case.
            CoDIAException returnValue = CoDIAException.Success;

            // Check if the connection object is valid
            
            if (this._openConnections.ContainsKey(handle))
            {
                // Abort is accepted only for Idle or Active connections and is refused for any
                // other state, such as Aborted or Disposed. This path passes false to Abort,
                // whereas AbortAllChildConnections passes true.
                if ((this._openConnections[handle].ConnectionState == Connectionstate.Idle) || (this._openConnections[handle].ConnectionState == Connectionstate.Active))
                {
                    // Do abort existing connection
                    this._openConnections[handle].Abort(false);
                }
                else 
                {
                    returnValue = new CoDIA.Services.Application.Communication.CommunicationManagementService.InvalidConnectionHandleException();
                }
            }
            else
            {
                returnValue = new CoDIA.Services.Application.Communication.CommunicationManagementService.InvalidConnectionHandleException();
            }
            LogTrace.Communication.Call(this, "child.AbortConnectionResponse", requestId, handle);
            // The reply carries the child's own requestId and is sent right after Abort returns.
            // The entry stays in _openConnections until the activation loop purges it as Disposed.
            _childClient.AbortConnectionResponse(requestId, returnValue, new AbortResponseParameters());
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementServer.CloseConnectionRequest(int requestId, ConnectionHandle handle, CloseRequestParameters parameters)
        {
            // Unlike abort, close does not check the connection state here.
            LogTrace.Method.Enter(this, requestId, handle, parameters);

            // Check if the connection object is valid
            if (this._openConnections.ContainsKey(handle))
            {
                // For a known handle, whatever its state, no reply is sent from this method; the
                // child's requestId is handed to Close instead.
                this._openConnections[handle].Close(requestId);
            }
            else
            {
                // unknown connection handle, respond with an error
                CoDIAException channelReturn = new CoDIA.Services.Application.Communication.CommunicationManagementService.InvalidConnectionHandleException();
                LogTrace.Communication.Call(this, "child.CloseConnectionResponse", requestId, handle, channelReturn);
                // Unknown handles get an immediate error reply that carries HART close parameters.
                _childClient.CloseConnectionResponse(requestId, channelReturn, new HartCloseResponseParameters());
            }
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementServer.ProtectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, requestId, handle);

            // Only logs the error; no ProtectConnectionResponse is sent back to the child client.
            Log.Error(this, "Protocol Mapping Service doesn't support protection of connections.");
            
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementServer.UnprotectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, requestId, handle);

            // Only logs the error; no UnprotectConnectionResponse is sent back to the child
            // client.
            Log.Error(this, "Protocol Mapping Service doesn't support protection of connections.");
            
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementServer.OpenConnectionRequest(int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            LogTrace.Method.Enter(this, requestId, clientReference, connectionName, parameters);
            // A null context starts a new top-level sequence, so this method can return before the
            // open finishes; the reply is then sent later from Sequence_OpenConnection_Impl.
            Sequence_OpenConnection(null, requestId, clientReference, connectionName, parameters);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        /// <summary>
        /// Resumable sequence for one child open. Position 0 runs the parent check as a child
        /// sequence, position 1 builds the connection or reports the failure, and position 2 is
        /// only a resume point after the error dialog. Every path ends with exactly one
        /// OpenConnectionResponse to the child, sent with the caller's requestId.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_OpenConnection_Impl(SequenceContext context, int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            CoDIAException returnValue = null;
            ConnectionHandle connectionHandle = null;
            OpenResponseParameters openResponseParameters = null;
            RetryBehaviorConfiguration retryBehaviorConfiguration = null;
            ChildConnection childConnection = null;
            int position;

            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }

            // Marked as executing on every entry, both at the first start and on each resumption.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            // On resumption the locals are restored from the context stack in reverse order of the
            // pushes below. Any new local must be pushed and popped in mirrored order, or the
            // casts will fail or mix up values.
            if (context.ExecutionPosition != 0)
            {
                childConnection = (ChildConnection)context.PopObject();
                retryBehaviorConfiguration = (RetryBehaviorConfiguration)context.PopObject();
                openResponseParameters = (OpenResponseParameters)context.PopObject();
                connectionHandle = (ConnectionHandle)context.PopObject();
                returnValue = (CoDIAException)context.PopObject();
            }

            position = context.ExecutionPosition;
            // Only positions 0 to 2 exist; a larger value means the sequence already ran to its
            // end.
            if (position > 2)
            {
                throw new ExecutionFinishedException();
            }

            if (position == 0)
            {
                LogTrace.Method.Enter(this, requestId, clientReference, connectionName, parameters);
                returnValue = CoDIAException.Success;
                connectionHandle = null;
                openResponseParameters = null;

                //Check first if we have already a connection to the parent communication service otherwise we establish one
                Sequence_CheckParentConnection(context.NewChild(), requestId);
                // The parent check runs as a child sequence of this context; if it has to wait,
                // this sequence suspends as well.
                context.Yield();
                // When WaitForResponse returns true, the sequence suspends: it saves its locals,
                // stores its parameters for the proxy and returns, and it resumes later at
                // position 1. When it returns false, execution continues inline below.
                if (context.WaitForResponse(1))
                {
                    context.PushObject(returnValue);
                    context.PushObject(connectionHandle);
                    context.PushObject(openResponseParameters);
                    context.PushObject(retryBehaviorConfiguration);
                    context.PushObject(childConnection);
                    // The caller's requestId is kept because replies to the child must use it, not
                    // the sequence's own RequestIdentifier.
                    context.SequenceParameters[0] = requestId;
                    context.SequenceParameters[1] = clientReference;
                    context.SequenceParameters[2] = connectionName;
                    context.SequenceParameters[3] = parameters;
                    return;
                }
                context.BreakAfterYield = true;
                position = 1;
            }

            if (position == 1)
            {
                // This is the result the parent check stored with SetSequenceResult: Success when
                // the parent handle already existed or was just obtained, otherwise the parent's
                // error code.
                if (context.ExecutionResult.Result.ResponseCode == CoDIAException.Success)
                {
                    // @req MITSPRI0051: Scan Retry Behavior Configuration
                    retryBehaviorConfiguration = _retryBehaviorConfiguration;
                    // Example: a ScanOpenRequestParameters with its own RetryBehaviorConfiguration
                    // uses that configuration. Any other parameter type, or a scan whose
                    // configuration is null, falls back to the default given to the constructor.
                    if ((parameters as ScanOpenRequestParameters) != null && (parameters as ScanOpenRequestParameters).RetryBehaviorConfiguration != null)
                        retryBehaviorConfiguration =  (parameters as ScanOpenRequestParameters).RetryBehaviorConfiguration;

                    // build handle
                    connectionHandle = new ConnectionHandle(connectionName, clientReference);
                    // A connection with an equal handle, built from connectionName and
                    // clientReference, is already open: the open is refused.
                    if (this._openConnections.ContainsKey(connectionHandle))
                    {
                        // Example: opening name N with reference 5 twice fails on the second call,
                        // and that reply carries a null handle and null response parameters.
                        returnValue = new CoDIA.Services.Application.Communication.CommunicationManagementService.InvalidConnectionHandleException();
                        connectionHandle = null;
                    }
                    else
                    {
                        // Each child connection receives the parent handle as it is now, all
                        // collaborators and a delegate bound to TriggerActivationLoop. Replacing
                        // _parentConnectionHandle later does not change the handle a connection
                        // already holds.
                        childConnection = new ChildConnection(parameters.ChannelIdentifier, this._parentConnectionHandle, connectionHandle, _moduleName, retryBehaviorConfiguration, _messagingServer, _applicationServer, _parentServer, _childClient, new TriggerActivationLoop(TriggerActivationLoop));
                        // Adding the entry does not queue it for activation; only an
                        // ExecuteTransactionsRequest on its handle does that.
                        this._openConnections.Add(connectionHandle, childConnection);
                        Log.Trace(this, String.Format("Connection opened:\n{0}\nUpdated number of connections: {1}", connectionHandle.ToString(), this._openConnections.Count()));
                        // create open response parameters
                        openResponseParameters = new HartOpenResponseParameters();
                    }
                }
                else
                {
                    Log.Debug(this, LocalizedStrings.ProtocolMapping_EstablishConnection_Connectionfailed.DefaultText);
                    returnValue = context.ExecutionResult.Result.ResponseCode;

                    // Reported is set on the error object before the dialog request, so the same
                    // error instance is shown to the user only once, even if another handler sees
                    // it too.
                    if (!returnValue.Reported)
                    {
                        returnValue.Reported = true;
                        // The dialog request uses this sequence's RequestIdentifier, so its
                        // response resumes the sequence at position 2. No block matches there, and
                        // the restored error is sent to the child.
                        _messagingServer.ShowErrorMessageRequest(context.RequestIdentifier, LocalizedStrings.ProtocolMapping_EstablishConnection_Title, LocalizedStrings.ProtocolMapping_EstablishConnection_Connectionfailed);
                        context.Yield();
                        if (context.WaitForResponse(2))
                        {
                            context.PushObject(returnValue);
                            context.PushObject(connectionHandle);
                            context.PushObject(openResponseParameters);
                            context.PushObject(retryBehaviorConfiguration);
                            context.PushObject(childConnection);
                            context.SequenceParameters[0] = requestId;
                            context.SequenceParameters[1] = clientReference;
                            context.SequenceParameters[2] = connectionName;
                            context.SequenceParameters[3] = parameters;
                            return;
                        }
                        context.BreakAfterYield = true;
                    }
                }
            }


            // response to client
            LogTrace.Communication.Call(this, "client.OpenConnectionResponse", requestId, returnValue, connectionHandle, openResponseParameters);
            // Sent once per open, whether it succeeded, hit a duplicate handle or failed at the
            // parent; in both error cases the handle and the parameters are null.
            _childClient.OpenConnectionResponse(requestId, returnValue, connectionHandle, openResponseParameters);
            LogTrace.Method.TerminateNormally(this, context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Unpacks SequenceParameters by index in the order StartSequence received them; CoRoutine
        /// calls this as the sequence function, so the casts must match the order of the stored
        /// parameters.
        /// </summary>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_OpenConnection_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_OpenConnection_Impl(context, (int)sequenceParameters[0], (int)sequenceParameters[1], (string)sequenceParameters[2], (OpenRequestParameters)sequenceParameters[3]);
        }

        private void Sequence_OpenConnection(SequenceContext context, int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            // Entry point of the open sequence; with a null context it becomes a new top-level
            // sequence.
            StartSequence(context, new SequenceFunction(Sequence_OpenConnection_Proxy), requestId, clientReference, connectionName, parameters);
        }

        /// <summary>
        /// Serializes parent setup so that only one run opens the parent at a time. Example: R1 and
        /// R2 arrive while no parent exists. R1 queues itself and sends the parent open; R2 finds
        /// the list non-empty, queues itself and suspends at position 1. When R1 finishes, it
        /// removes its id and resumes R2, which sees the handle set and finishes with Success.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_CheckParentConnection_Impl(SequenceContext context, int requestId)
        {
            CoDIAException returnValue = null;
            int position;

            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }

            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            // Only returnValue has to survive a suspension; the request id is carried in
            // SequenceParameters.
            if (context.ExecutionPosition != 0)
            {
                returnValue = (CoDIAException)context.PopObject();
            }

            // Positions: 0 is the first entry, 1 is resumption after waiting behind another run,
            // and 2 is resumption after the parent's open reply.
            position = context.ExecutionPosition;
            if (position > 2)
            {
                throw new ExecutionFinishedException();
            }

            if (position == 0)
            {
                LogTrace.Method.Enter(this, requestId);
                returnValue = CoDIAException.Success;
                /// @req MITSPRI0033: Serialize OpenConnection Request
                // check if we got a multiple request for the parent connection
                if (this._pendingConnectionRequests.Count > 0)
                {
                    Log.Debug(this, "Delay OpenConnectionRequest: " + context.RequestIdentifier);
                    // A waiting run is not resumed by a parent response but by the run that
                    // finishes before it, through CoRoutine.ContinueSequence on the first queued
                    // id.
                    this._pendingConnectionRequests.Add(context.RequestIdentifier);
                    context.Yield();
                    if (context.WaitForResponse(1))
                    {
                        context.PushObject(returnValue);
                        context.SequenceParameters[0] = requestId;
                        return;
                    }
                    context.BreakAfterYield = true;
                    position = 1;
                }
            }

            if (position == 1)
            {
                Log.Debug(this, "Continue OpenConnectionRequest: " + context.RequestIdentifier);
            }

            if (position < 2)
            {
                // A resumed waiting run also reaches this check. If the earlier run failed and the
                // handle is still null, this run adds its id again and retries the parent open
                // itself.
                if (this._parentConnectionHandle == null)
                {
                    this._pendingConnectionRequests.Add(context.RequestIdentifier);
                    // establish the parent connection
                    //@req MITSPRI0031: Parent Connection
                    LogTrace.Communication.Call(this, "parent.OpenConnectionRequest", requestId, parentClientReference, parentConnectionName);
                    // The parent open is sent with the sequence's RequestIdentifier, so the
                    // parent's OpenConnectionResponse resumes this sequence at position 2 through
                    // CoRoutine.ContinueSequence.
                    this._parentServer.OpenConnectionRequest(context.RequestIdentifier, parentClientReference, parentConnectionName, null);
                    context.Yield();
                    if (context.WaitForResponse(2))
                    {
                        context.PushObject(returnValue);
                        context.SequenceParameters[0] = requestId;
                        return;
                    }
                    context.BreakAfterYield = true;
                    position = 2;
                }
            }

            if (position == 2)
            {
                if (context.ExecutionResult.Result.ResponseCode == CoDIAException.Success)
                {
                    // OpenConnectionResponse passed the result, handle and parameters to
                    // ContinueSequence, so element 0 of ResponseParameters is the parent's
                    // connection handle.
                    this._parentConnectionHandle = ((object[])context.ExecutionResult.Result.ResponseParameters)[0] as ConnectionHandle;
                }
                else
                {
                    returnValue = context.ExecutionResult.Result.ResponseCode;
                }
            }

            // The result is set on every path, so the calling open sequence always finds a
            // response code: Success unless the parent open failed.
            context.SetSequenceResult(returnValue);
            // the request is no longer pending
            this._pendingConnectionRequests.RemoveAll(id => id == context.RequestIdentifier);

            // RemoveAll above also clears the duplicate ids a retry leaves. The next waiting run
            // is resumed after success and after failure alike, so one failure does not stall the
            // queue.
            if (this._pendingConnectionRequests.Count > 0) // do we have a pending request
            {
                // continue the next pending request
                CoRoutine.ContinueSequence(this._pendingConnectionRequests.First());
            }

            LogTrace.Method.TerminateNormally(this, context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_CheckParentConnection_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_CheckParentConnection_Impl(context, (int)sequenceParameters[0]);
        }

        private void Sequence_CheckParentConnection(SequenceContext context, int requestId)
        {
            StartSequence(context, new SequenceFunction(Sequence_CheckParentConnection_Proxy), requestId);
        }

        #endregion Parent
        #region Child

        void ICommunicationManagementServer.RegisterRequest(int requestId)
        {
            LogTrace.Method.Enter(this, requestId);
            Sequence_Register(null, requestId);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        /// <summary>
        /// Passes a registration on to the parent under the sequence's own request id and relays
        /// the parent's response code to the child with the caller's requestId. Position 1 is
        /// reached either inline or when RegisterResponse resumes the sequence.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_Register_Impl(SequenceContext context, int requestId)
        {
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }

            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            // Only positions 0 and 1 exist for this two-step relay.
            if (context.ExecutionPosition > 1)
            {
                throw new ExecutionFinishedException();
            }

            if (context.ExecutionPosition == 0)
            {
                LogTrace.Method.Enter(this, requestId);
                LogTrace.Method.Call(this, "parent.RegisterRequest", requestId);
                this._parentServer.RegisterRequest(context.RequestIdentifier);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    context.SequenceParameters[0] = requestId;
                    return;
                }
                context.BreakAfterYield = true;
            }

            LogTrace.Method.Call(this, "child.RegisterResponse", requestId);
            // ExecutionResult holds the code that RegisterResponse passed to ContinueSequence; it
            // is relayed unchanged.
            this._childClient.RegisterResponse(requestId, context.ExecutionResult.Result.ResponseCode);
            LogTrace.Method.TerminateNormally(this, context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_Register_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_Register_Impl(context, (int)sequenceParameters[0]);
        }

        private void Sequence_Register(SequenceContext context, int requestId)
        {
            StartSequence(context, new SequenceFunction(Sequence_Register_Proxy), requestId);
        }



        void ICommunicationManagementServer.UnregisterRequest(int requestId)
        {
            LogTrace.Method.Enter(this, requestId);
            Sequence_Unregister(null, requestId);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        /// <summary>
        /// The same two-step relay as registration, used for unregistration: the parent gets the
        /// sequence's id, and the child gets its original requestId back with the parent's response
        /// code.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_Unregister_Impl(SequenceContext context, int requestId)
        {
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }

            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            // Only positions 0 and 1 exist, matching the single wait for the parent's reply.
            if (context.ExecutionPosition > 1)
            {
                throw new ExecutionFinishedException();
            }

            if (context.ExecutionPosition == 0)
            {
                LogTrace.Method.Enter(this, requestId);
                LogTrace.Method.Call(this, "parent.UnregisterRequest", requestId);
                this._parentServer.UnregisterRequest(context.RequestIdentifier);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    context.SequenceParameters[0] = requestId;
                    return;
                }
                context.BreakAfterYield = true;
            }

            LogTrace.Method.Call(this, "child.UnregisterResponse", requestId);
            // ExecutionResult holds the code that UnregisterResponse passed to ContinueSequence;
            // it is relayed unchanged.
            this._childClient.UnregisterResponse(requestId, context.ExecutionResult.Result.ResponseCode);
            LogTrace.Method.TerminateNormally(this, context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_Unregister_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_Unregister_Impl(context, (int)sequenceParameters[0]);
        }

        private void Sequence_Unregister(SequenceContext context, int requestId)
        {
            StartSequence(context, new SequenceFunction(Sequence_Unregister_Proxy), requestId);
        }

        #endregion Child
        #endregion connection establishing and abortion

        #region connection active

        #region Parent

        /// <summary>
        /// This method receives a connection handle and passes the call-back to the right connection object if this handle is known.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="lockReference"></param>
        /// <param name="transactions"></param>
        void ITransactionManagementServer.ExecuteTransactionsRequest(int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            LogTrace.Method.Enter(this, requestId, handle, lockReference, transactions);
            // The sequence never yields, so it finishes within this call.
            Sequence_ExecuteTransactions(null, requestId, handle, lockReference, transactions);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        [SynchronousExecutionAllowed]
        private void Sequence_ExecuteTransactions_Impl(SequenceContext context, int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            InvalidConnectionHandleException invalidConnectionHandleException;

            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }

            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;

            // This is a single-position sequence, so any resumption is rejected as finished.
            if (context.ExecutionPosition > 0)
            {
                throw new ExecutionFinishedException();
            }

            // Example with a module limit of 1: connection A is Active, and B, which is Idle, gets
            // a request. B's request is forwarded, B is queued, and the loop finds one Active
            // connection, so B waits until the loop runs again.
            LogTrace.Method.Enter(this, context.RequestIdentifier, requestId, handle, lockReference, transactions);

            // check if connection handle is valid
            /// @req MITSPRI0034: Send Transaction Requests if connection handle was previously open
            if (this._openConnections.ContainsKey(handle) && ((this._openConnections[handle].ConnectionState == Connectionstate.Idle) || (this._openConnections[handle].ConnectionState == Connectionstate.Active)))
            {
                // do execute transaction only if the connection is still active
                LogTrace.Communication.Call(this, "Connection.ExecuteTransactionsRequest", requestId, transactions);
                // The request is forwarded for both Idle and Active connections. Whether it
                // actually runs depends on the connection being activated by the loop.
                this._openConnections[handle].ExecuteTransactionsRequest(requestId, transactions);
                /// @req MITSPRI0012: maximal parallel Channel transactions
                // add connection-handle to the waiting queue
                this._waitingConnectionActivation.Add(handle);

                // Trigger the activation control loop - if possible this will directly activate the pending transaction request
                this.TriggerActivationLoop();
            }
            else
            {
                // Unknown handles and connections in any state other than Idle or Active get an
                // immediate error reply with null transaction responses.
                invalidConnectionHandleException = new InvalidConnectionHandleException();

                // connection handle not open
                LogTrace.Communication.Call(this, "child.ExecuteTransactionsResponse", requestId, handle, invalidConnectionHandleException);
                this._childClient.ExecuteTransactionsResponse(requestId, invalidConnectionHandleException, handle, null);
            }
            LogTrace.Method.TerminateNormally(this, context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_ExecuteTransactions_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_ExecuteTransactions_Impl(context, (int)sequenceParameters[0], (ConnectionHandle)sequenceParameters[1], (string)sequenceParameters[2], (TransactionRequestBase[])sequenceParameters[3]);
        }

        private void Sequence_ExecuteTransactions(SequenceContext context, int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            StartSequence(context, new SequenceFunction(Sequence_ExecuteTransactions_Proxy), requestId, handle, lockReference, transactions);
        }

        #endregion Parent

        #region Child

        /// <summary>
        /// Not supported/needed
        /// </summary>
        /// <param name="handle"></param>
        void ITransactionManagementServer.LockConnectionRequest(int requestId, ConnectionHandle handle)
        {
            // Only logs the error; no LockConnectionResponse is sent back to the child client.
            LogTrace.Method.Enter(this, requestId, handle);

            Log.Error(this, "Protocol Mapping Service doesn't support locking of connections.");
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        /// <summary>
        /// Not supported/needed
        /// </summary>
        /// <param name="handle"></param>
        void ITransactionManagementServer.UnlockConnectionRequest(int requestId, ConnectionHandle handle, string lockReference)
        {
            // Only logs the error; no UnlockConnectionResponse is sent back to the child client.
            LogTrace.Method.Enter(this, requestId, handle, lockReference);

            Log.Error(this, "Protocol Mapping Service doesn't support locking of connections.");
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementClient.AbortConnectionResponse(int requestId, CoDIAException result, AbortResponseParameters parameters)
        {
            LogTrace.Method.Enter(this, requestId, result, parameters);
            // Parent responses are not handled here but routed by request id to the suspended
            // sequence that sent the request, which reads the result from ExecutionResult.
            CoRoutine.ContinueSequence(requestId, result, parameters);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementClient.CloseConnectionResponse(int requestId, CoDIAException result, CloseResponseParameters parameters)
        {
            LogTrace.Method.Enter(this, requestId, result, parameters);
            // Resumes the sequence that sent the parent close, such as the closing-notification
            // sequence waiting at position 3.
            CoRoutine.ContinueSequence(requestId, result, parameters);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementClient.ConnectionAbortedNotification(ConnectionHandle handle, AbortResponseParameters parameters)
        {
            LogTrace.Method.Enter(this, handle, parameters);
            // Clearing the handle makes the next child open reconnect, because
            // Sequence_CheckParentConnection opens the parent whenever the handle is null.
            _parentConnectionHandle = null;
            // Children are aborted at once, with no dialog and no request to the parent, unlike on
            // the closing path.
            AbortAllChildConnections();
            LogTrace.Method.TerminateNormally(this, handle);
        }

        void ICommunicationManagementClient.ConnectionClosingNotification(ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, handle);
            /// @req MITSPRI0040: ForceAbortConnectionRequest for connection objects active on parent closing

            Sequence_ConnectionClosingNotification(null, handle);
            LogTrace.Method.TerminateNormally(this);
        }

        /// <summary>
        /// Handles the parent announcing that it will close. Position 0 warns the user when any
        /// child is Idle or Active; position 1 aborts the children and, if needed, the parent;
        /// positions 2 and 3 clear the parent handle after the abort or close reply. Example: with
        /// no Idle or Active children, the dialog and abort steps are skipped, and only the parent
        /// close is sent, if a handle exists.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_ConnectionClosingNotification_Impl(SequenceContext context, ConnectionHandle parentHandle)
        {
            int connectionCounterOpenConnections = default(int);
            AbortRequestParameters abortRequestParameters = null;
            CIPCloseRequestParameters closeRequestParameters = null;
            int position;
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            // Restores in reverse push order: the close parameters, then the abort parameters,
            // then the counter.
            if (context.ExecutionPosition != 0)
            {
                closeRequestParameters = (CIPCloseRequestParameters)context.PopObject();
                abortRequestParameters = (AbortRequestParameters)context.PopObject();
                connectionCounterOpenConnections = (int)context.PopObject();
            }

            position = context.ExecutionPosition;
            if (position > 3)
            {
                throw new ExecutionFinishedException();
            }

            if (position == 0)
            {
                LogTrace.Method.Enter(this, context.RequestIdentifier, parentHandle);

                // connection closing, abort existing connections
                connectionCounterOpenConnections = this._openConnections.Count(connection => connection.Value.ConnectionState == Connectionstate.Idle || connection.Value.ConnectionState == Connectionstate.Active);
                // With no Idle or Active children, no dialog is shown and the position stays 0, so
                // the abort step at position 1 is skipped as well.
                if (connectionCounterOpenConnections > 0)
                {
                    this._messagingServer.ShowErrorMessageRequest(context.RequestIdentifier, LocalizedStrings.ProtocolMapping_CloseConnection_Title, LocalizedStrings.ProtocolMapping_CloseConnection_AbortChildConnections);
                    context.Yield();
                    if (context.WaitForResponse(1))
                    {
                        context.PushObject(connectionCounterOpenConnections);
                        context.PushObject(abortRequestParameters);
                        context.PushObject(closeRequestParameters);
                        context.SequenceParameters[0] = parentHandle;
                        return;
                    }
                    context.BreakAfterYield = true;
                    position = 1;
                }
            }

            if (position == 1)
            {
                // count the open connections before the abort request to see if the parent connection needs to be aborted too.
                connectionCounterOpenConnections = this._openConnections.Count(connection => connection.Value.ConnectionState == Connectionstate.Active || connection.Value.ConnectionState == Connectionstate.Aborted);


                // The children are aborted and dropped from the activation queue before the parent
                // is touched.
                AbortAllChildConnections();


                /// @req MITSPRI0032: Parent Connection
                // abort the parent connection if necessary
                if (this._parentConnectionHandle != null && connectionCounterOpenConnections > 0)
                {
                    // The parent abort targets the handle from the notification, not
                    // _parentConnectionHandle, and is sent only when the stored handle is set and
                    // the count above is greater than zero.
                    abortRequestParameters = new AbortRequestParameters();
                    this._parentServer.AbortConnectionRequest(context.RequestIdentifier, parentHandle, abortRequestParameters);
                    context.Yield();
                    if (context.WaitForResponse(2))
                    {
                        context.PushObject(connectionCounterOpenConnections);
                        context.PushObject(abortRequestParameters);
                        context.PushObject(closeRequestParameters);
                        context.SequenceParameters[0] = parentHandle;
                        return;
                    }
                    context.BreakAfterYield = true;
                    position = 2;
                }
            }

            if (position == 2)
            {
                // After a parent abort, the handle is cleared here, so the close step below finds
                // it null and sends no close.
                this._parentConnectionHandle = null;
            }

            if (position < 3)
            {
                Log.Debug(this, string.Format("Active connections count: {0}", _openConnections.Count));

                // The parent close is sent only when no abort cleared the handle first, for
                // example on the path with no open children.
                if (this._parentConnectionHandle != null)
                {
                    closeRequestParameters = new CIPCloseRequestParameters();
                    LogTrace.Communication.Call(this, "parent:CloseConnectionRequest", parentHandle);
                    this._parentServer.CloseConnectionRequest(context.RequestIdentifier, parentHandle, closeRequestParameters);
                    context.Yield();
                    if (context.WaitForResponse(3))
                    {
                        context.PushObject(connectionCounterOpenConnections);
                        context.PushObject(abortRequestParameters);
                        context.PushObject(closeRequestParameters);
                        context.SequenceParameters[0] = parentHandle;
                        return;
                    }
                    context.BreakAfterYield = true;
                    position = 3;
                }
            }

            if (position == 3)
            {
                // Cleared after the close reply, so the next child open reconnects to the parent.
                this._parentConnectionHandle = null;
            }

            LogTrace.Method.TerminateNormally(this, context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_ConnectionClosingNotification_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_ConnectionClosingNotification_Impl(context, (ConnectionHandle)sequenceParameters[0]);
        }

        private void Sequence_ConnectionClosingNotification(SequenceContext context, ConnectionHandle parentHandle)
        {
            StartSequence(context, new SequenceFunction(Sequence_ConnectionClosingNotification_Proxy), parentHandle);
        }

        void ITransactionManagementClient.LockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, string lockReference)
        {
            LogTrace.Method.Enter(this, requestId, result, handle, lockReference);

            Log.Error(this, "Protocol Mapping Service doesn't support locking of connections.");
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementClient.CommunicationEnabledNotification()
        {
            LogTrace.Method.Enter(this);
            // Passed straight to the child client; nothing in this service changes state.
            _childClient.CommunicationEnabledNotification();
            LogTrace.Method.TerminateNormally(this);
        }

        void ICommunicationManagementClient.CommunicationDisabledNotification()
        {
            LogTrace.Method.Enter(this);
            // Passed straight to the child client, the same way as the enable notification.
            _childClient.CommunicationDisabledNotification();
            LogTrace.Method.TerminateNormally(this);
        }

        void ITransactionManagementClient.LockStateChangedNotification(ConnectionHandle handle, bool newLockState)
        {
            LogTrace.Method.Enter(this, handle, newLockState);

            Log.Error(this, "Protocol Mapping Service doesn't support locking of connections.");
            LogTrace.Method.TerminateNormally(this, handle);
        }

        void ICommunicationManagementClient.ProtectedStateChangedNotification(ConnectionHandle handle, bool newState)
        {
            LogTrace.Method.Enter(this, handle, newState);

            Log.Error(this, "Protocol Mapping Service doesn't support protection of connections.");

            LogTrace.Method.TerminateNormally(this, handle);
        }

        void ICommunicationManagementClient.ProtectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, requestId, result, handle);

            Log.Error(this, "Protocol Mapping Service doesn't support protection of connections.");

            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ITransactionManagementClient.UnlockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, requestId, result, handle);

            Log.Error(this, "Protocol Mapping Service doesn't support locking of connections.");

            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementClient.UnprotectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, requestId, result, handle);

            Log.Error(this, "Protocol Mapping Service doesn't support protection of connections.");

            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementClient.OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, OpenResponseParameters parameters)
        {
            LogTrace.Method.Enter(this, requestId, result, handle, parameters);
            // Resumes the waiting Sequence_CheckParentConnection run, whose id was the request id
            // of the parent open; the result, handle and parameters reach it in that order.
            CoRoutine.ContinueSequence(requestId, result, handle, parameters);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementClient.RegisterResponse(int requestId, CoDIAException result)
        {
            LogTrace.Method.Enter(this, requestId, result);
            // Resumes the registration sequence at position 1 with the parent's response code.
            CoRoutine.ContinueSequence(requestId, result);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        void ICommunicationManagementClient.UnregisterResponse(int requestId, CoDIAException result)
        {
            LogTrace.Method.Enter(this, requestId, result);
            // Resumes the unregistration sequence at position 1 with the parent's response code.
            CoRoutine.ContinueSequence(requestId, result);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

       
        void ITransactionManagementClient.ExecuteTransactionsResponse(int requestId, CoDIAException result, ConnectionHandle handle, TransactionResponseBase[] transactionResponses)
        {
            LogTrace.Method.Enter(this, requestId, result, handle, transactionResponses);
            // Resumes the sequence waiting under this request id and hands it the result, the
            // handle and the transaction responses.
            CoRoutine.ContinueSequence(requestId, result, handle, transactionResponses);
            LogTrace.Method.TerminateNormally(this, requestId);
        }

        #endregion Child
        #endregion connection active

        
        #endregion

        /// <summary>
        /// Aborts every child connection that is Idle or Active, and removes it from the activation
        /// queue so that TriggerActivationLoop never activates it afterwards. Connections in other
        /// states are left untouched. Entries stay in _openConnections until the loop purges them
        /// once they are Disposed.
        /// </summary>
        private void AbortAllChildConnections()
        {
            LogTrace.Method.Enter(this);

            // The keys are copied before iterating, so the enumeration does not depend on the
            // dictionary staying unchanged while Abort runs.
            List<ConnectionHandle> keys = new List<ConnectionHandle>(this._openConnections.Keys);

            foreach (ConnectionHandle key in keys)
            {
                if ((this._openConnections[key].ConnectionState == Connectionstate.Idle) || (this._openConnections[key].ConnectionState == Connectionstate.Active))
                {
                    // Passes true, whereas a single child AbortConnectionRequest passes false.
                    _openConnections[key].Abort(true);
                    _waitingConnectionActivation.RemoveAll(c => c == key);
                }
            }

            LogTrace.Method.TerminateNormally(this);
        }
    }
}
