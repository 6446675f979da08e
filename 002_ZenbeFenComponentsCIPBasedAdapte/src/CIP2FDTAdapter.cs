/*
 * Passes a CIP device application's connection and transaction requests on to a parent server that
 * takes FDT-style parameters, acting as server to the one and client to the other. Each public
 * request converts its arguments with CIPXMLTransformer, starts a resumable sequence that calls
 * _server and may suspend until the answer comes, then answers _client under the caller's request
 * id. A successful OpenConnectionRequest stores the parent's handle and communication reference,
 * which later requests send instead of the caller's handle. Close and abort clear that state, and
 * parent notifications arriving on ClientForServer are forwarded only for the stored handle.
 */
using System;

using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Configuration;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.InformationModel.Services.Master;

using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Application.Diagnosis.LoggingService;
using CoDIA.Services.Application.Diagnosis.BasicLoggingService;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.OperationService;
using CoDIA.Services.Application.Communication.CommunicationChannelService;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.Export.ImportService;
using CoDIA.Services.Application.Export.ExportService;
using CoDIA.Services.Implementation;
using CoDIA.Services.Implementation.Clients.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation.Clients.Extension.Fdt.Communication.CommunicationManagementService;
using CoDIA.Services.Implementation.Clients.Extension.Fdt.Communication.TransactionManagementService;
using CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication;

using CoDIA.Extension.Services;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Extension.DataTypes;

using CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP;

using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;

namespace ZenbeFen.Components.CIPBasedAdapter
{
    /// <summary>
    /// Holds one connection at a time. _hostConnectionHandle, _hostCommunicationReference and
    /// _adapterConnectionHandle are single fields, so a second successful open overwrites the
    /// values of the first.
    /// </summary>
    public class CIP2FDTAdapter :
        ServiceBase,
        ITransactionManagementServer,
        ICommunicationManagementServer
    {
        #region Constants

        /// <summary>
        /// Name and client id the adapter presents to the parent in every open request. The
        /// caller's own connectionName and clientReference go only into the handle that is given
        /// back to the client.
        /// </summary>
        const string CONNECTION_NAME = "CIP2FDTAdapter";
        const int CONNECTION_CLIENT_ID = 1;

        #endregion Constants

        #region Private Data Fields

        /// <summary>
        /// Parent server that every sequence calls. None of the sequences checks it for null, so it
        /// must be set before any request arrives.
        /// </summary>
        ITransactionManagementServer _server;
        /// <summary>
        /// Created together with the adapter and exposed as ClientForServer. The notification
        /// handlers are attached to this object. DisposeService sets it to null, after which
        /// RegisterNotification and UnregisterNotification can no longer run.
        /// </summary>
        TransactionManagementClient _clientForServer = new TransactionManagementClient();
        /// <summary>
        /// Device application's client. Each sequence ends by calling one of its response methods
        /// with the caller's original requestId.
        /// </summary>
        ITransactionManagementClient _client;

        /// <summary>
        /// Written only by the Server setter, where it becomes true when Client was assigned before
        /// Server.
        /// </summary>
        bool _bInitialized = false;

        /// <summary>
        /// Handle returned by the parent when an open succeeds. After that, every call to _server
        /// uses it in place of the handle the caller passes, and incoming notifications are matched
        /// against it. Close and abort set it back to null.
        /// </summary>
        ConnectionHandle _hostConnectionHandle = null;
        /// <summary>
        /// Handle given to the device application, built from its own connectionName and
        /// clientReference. Parent notifications are re-addressed to this handle before they reach
        /// _client.
        /// </summary>
        ConnectionHandle _adapterConnectionHandle = null;
        /// <summary>
        /// Communication reference from the parent's open response, passed to CIPXMLTransformer
        /// when building transaction, close and abort parameters. It is empty until an open
        /// succeeds and becomes empty again after a close.
        /// </summary>
        string _hostCommunicationReference = string.Empty;

        /// <summary>
        /// Used only by the open sequence, to show an error when a connection opened with default
        /// parameters fails.
        /// </summary>
        IMessagingServer _messagingServer = null;

        #endregion Private Data Fields

        #region Constructor & Destructor

        /// <summary>
        /// Releases the references to the partners and the notification source before the base
        /// disposal runs.
        /// </summary>
        protected override void DisposeService()
        {
            _client = null;
            _clientForServer = null;
            _server = null;
            _messagingServer = null;

            base.DisposeService();
        }

        #endregion Constructor & Destructor

        #region Properties

        public IMessagingServer MessagingServer
        {
            set
            {
                // A null value is rejected through DbC before the field changes.
                DbC.RequireParameterNotNull(this, value);
                _messagingServer = value;
            }
        }

        #endregion Properties






        #region ITransactionManagementServer Members

        public ITransactionManagementServer Server
        {
            set
            {
                // A null server is rejected through DbC. The flag is computed from the current
                // _client only, so assigning Client afterwards leaves it as it was.
                DbC.RequireParameterNotNull(this, value);

                _server = value;
                _bInitialized = (_client != null);
            }
        }

        #endregion

        #region ITransactionManagementClient Members

        /// <summary>
        /// The device application's client: every answer and every translated notification goes
        /// to it. Setting it attaches the notification handlers to ClientForServer.
        /// </summary>
        public ITransactionManagementClient Client
        {
            set
            {
                _client = value;
                RegisterNotification();
            }
        }

        /// <summary>
        /// Implements the transaction management service client interface.
        /// </summary>
        public TransactionManagementClient ClientForServer
        {
            get { return _clientForServer; }
        }

        #endregion

        #region ITransactionManagementServer Members

        /// <summary>
        /// Read in OpenConnectionRequest and handed to
        /// CIPXMLTransformer.BuildOpenConnectionRequest. Only the setter is reachable from outside.
        /// </summary>
        public bool AddSystemTagToOpenConnectionRequest { private get; set; }

        /// <summary>
        /// this property is supposed to used to select the required protocol while opening the Gateway
        /// </summary>
        public BusCategory RequiredProtocol { private get; set; }

        /// <summary>
        /// Read only when OpenConnectionRequest receives null parameters. Its CIP path then becomes
        /// the source path of the default open parameters, so it must be set before such a call.
        /// </summary>
        public DeviceAddressDataset DeviceAddressDataSet { get; internal set; } 

        /// <summary>
        /// Maps each CIP transaction to FDT request parameters for the current parent connection
        /// and starts the execute sequence. Every element must be a CIPTransactionRequestBase, or
        /// the cast throws InvalidCastException. A null array fails at Length, and an empty array
        /// is forwarded as an empty request list. handle and lockReference are carried along
        /// unchanged.
        /// </summary>
        public void ExecuteTransactionsRequest(int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            LogTrace.Communication.Enter(this, "ExecuteTransactionsRequest", requestId, handle, lockReference, transactions);

            // convert layer 7 CIP transactions into gateway TransactionRequestParameters  
            int i = 0;
            FdtTransactionRequestParameters[] requests = new FdtTransactionRequestParameters[transactions.Length];
            foreach (TransactionRequestBase oTransactionBase in transactions)
            {
                CIPTransactionRequestBase cipTransaction = (CIPTransactionRequestBase)oTransactionBase;
                // _hostCommunicationReference ties each request to the connection opened through
                // the parent. Before a successful open it is empty.
                requests[i++] = CIPXMLTransformer.BuildTransactionRequest(_hostCommunicationReference, cipTransaction);
            }

            // A null context makes the starter create a new one, so every call runs as an
            // independent sequence.
            Sequence_ExecuteTransactionsRequest(null, requestId, handle, lockReference, requests);
            LogTrace.Communication.TerminateNormally(this, "ExecuteTransactionsRequest");
        }

        /// <summary>
        /// A sequenced method for 'ExecuteTransactionsRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.ExecuteTransactionsRequest'.
        /// This sequence waits for an RPC: 'ExecuteTransactionsResponse'.
        /// This sequence sends an RPC: 'ExecuteTransactionsResponse'.
        /// </remarks>
        void Sequence_ExecuteTransactionsRequest_Impl_3bc36ee5(SequenceContext context, int requestId, ConnectionHandle handle, string lockReference, FdtTransactionRequestParameters[] transactions)
        {
            // Local variables that are going to be saved on context stack
            TransactionResponseBase[] oServerTransactionResponseList = default(TransactionResponseBase[]);
            ProtocolConnectionHandle oClientConnectionHandle = default(ProtocolConnectionHandle);
            TransactionManagementClientData.ExecuteTransactionsResponse oExecuteTransactionsResponse = default(TransactionManagementClientData.ExecuteTransactionsResponse);
            CoDIAException oException = default(CoDIAException);
            Int32 i = default(Int32);
            CIPTransactionResponseBase cipReponse = default(CIPTransactionResponseBase);
            FdtTransactionResponse fdtReponse = default(FdtTransactionResponse);
            object[] _userLocals = default(object[]);
            // ExecutionPosition drives the resume. 0 means the sequence starts here, 1 means it is
            // re-entered after the parent's response, and a negative value means it was never
            // started.
            if ((context.ExecutionPosition < 0))
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            // On a resume, the saved locals come back off the context stack in reverse push order.
            // _userLocals was pushed last and pops first, and oServerTransactionResponseList was
            // pushed first and pops last. A new local has to be added to both lists in mirrored
            // positions.
            if ((context.ExecutionPosition != 0))
            {
                _userLocals = ((object[])(context.PopObject()));
                fdtReponse = ((FdtTransactionResponse)(context.PopObject()));
                cipReponse = ((CIPTransactionResponseBase)(context.PopObject()));
                i = ((Int32)(context.PopObject()));
                oException = ((CoDIAException)(context.PopObject()));
                oExecuteTransactionsResponse = ((TransactionManagementClientData.ExecuteTransactionsResponse)(context.PopObject()));
                oClientConnectionHandle = ((ProtocolConnectionHandle)(context.PopObject()));
                oServerTransactionResponseList = ((TransactionResponseBase[])(context.PopObject()));
            }
            // Position 1 skips the request and goes straight to reading the response. Any position
            // above 1 means the sequence already ran to its end.
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new ExecutionFinishedException();
                }
                LogTrace.Communication.Call(this, "Server.ExecuteTransactionsRequest", requestId, handle, lockReference, transactions);
                // The parent request is tagged with context.RequestIdentifier and the stored host
                // handle, not with the caller's requestId and handle. Those two stay in the
                // sequence parameters for the final answer to _client.
                this._server.ExecuteTransactionsRequest(context.RequestIdentifier, this._hostConnectionHandle, lockReference, transactions);
                context.Yield();
                // When WaitForResponse returns true, the answer has not arrived: locals and
                // parameters are saved and the method returns, to be re-entered at position 1.
                // Otherwise the answer is already in ExecutionResult, BreakAfterYield is set and
                // execution continues below without a second entry.
                if (context.WaitForResponse(1))
                {
                    // local variables that were saved on context stack
                    context.PushObject(oServerTransactionResponseList);
                    context.PushObject(oClientConnectionHandle);
                    context.PushObject(oExecuteTransactionsResponse);
                    context.PushObject(oException);
                    context.PushObject(i);
                    context.PushObject(cipReponse);
                    context.PushObject(fdtReponse);
                    context.PushObject(_userLocals);
                    // sequence input parameters that were changed
                    context.SequenceParameters[0] = requestId;
                    context.SequenceParameters[1] = handle;
                    context.SequenceParameters[2] = lockReference;
                    context.SequenceParameters[3] = transactions;
                    return;
                }
                context.BreakAfterYield = true;
            }
            // A caller handle of any type other than ProtocolConnectionHandle becomes null here
            // and reaches _client as null.
            oClientConnectionHandle = (handle as ProtocolConnectionHandle);
            oExecuteTransactionsResponse = (context.ExecutionResult.Result as TransactionManagementClientData.ExecuteTransactionsResponse);
            // The parent's response code is kept as the exception passed to the client on success
            // too. Only the failure branch replaces it.
            oException = context.ExecutionResult.Result.ResponseCode;
            // On success, the result array has the parent's length and order; for example, three
            // parent responses give a three-element array. Each entry is copied unchanged, so the
            // loop only checks that every entry is either a CIPTransactionResponseBase or an
            // FdtTransactionResponse.
            if (context.ExecutionResult.Result.IsSuccessful())
            {
                // convert CIP response into layer 7 TransactionResponseBase 
                oServerTransactionResponseList = new TransactionResponseBase[oExecuteTransactionsResponse.TransactionResponses.Length];
                i = 0;
                for (; (i < oExecuteTransactionsResponse.TransactionResponses.Length); i = (i + 1))
                {
                    cipReponse = (oExecuteTransactionsResponse.TransactionResponses[i] as CIPTransactionResponseBase);
                    fdtReponse = (oExecuteTransactionsResponse.TransactionResponses[i] as FdtTransactionResponse);
                    // DbC.Require is reached only when both casts fail, and its message names the
                    // unexpected entry.
                    if(cipReponse == null && fdtReponse == null)
                        DbC.Require(this, ((cipReponse != null) 
                                          || (fdtReponse != null)), 
                                          "XML Transformation Failed. Type is " + oExecuteTransactionsResponse.TransactionResponses[i]);

                    oServerTransactionResponseList[i] = oExecuteTransactionsResponse.TransactionResponses[i];
                }
            }
            else
            {
                Log.Error(this, "Transaction can not be executed. Send TransactionAbortedException", context.ExecutionResult.Result.ResponseCode);

                // On failure no responses are passed on. The list is null, and the parent's code
                // is wrapped in a TransactionAbortedException, which is what the client receives.
                oServerTransactionResponseList = null;
                oException = new TransactionAbortedException(context.ExecutionResult.Result.ResponseCode);
            }
            LogTrace.Communication.Call(this, "Client.ExecuteTransactionsResponse", context.ExecutionResult.Result.ResponseCode, oClientConnectionHandle, oServerTransactionResponseList);
            // The answer carries the caller's requestId, so the client can match it to its own
            // ExecuteTransactionsRequest.
            _client.ExecuteTransactionsResponse(requestId, oException, oClientConnectionHandle, oServerTransactionResponseList);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Entry point the coroutine runtime calls with the context. It unpacks SequenceParameters
        /// by the same indices the starter fills and the save code rewrites, so indices and casts
        /// must stay in step across all three.
        /// </summary>
        [SequenceImplementationFoundAttribute()]
        private void Sequence_ExecuteTransactionsRequest_Proxy_3bc36ee5(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            Sequence_ExecuteTransactionsRequest_Impl_3bc36ee5(context, ((int)(_parameters[0])), ((ConnectionHandle)(_parameters[1])), ((string)(_parameters[2])), ((FdtTransactionRequestParameters[])(_parameters[3])));
        }

        void Sequence_ExecuteTransactionsRequest(SequenceContext context, int requestId, ConnectionHandle handle, string lockReference, FdtTransactionRequestParameters[] transactions)
        {
            // Binds the proxy as the context's sequence function, packs the arguments into an
            // object array by fixed index and hands both to CoRoutine.ExecuteSequence. A context
            // that was disposed after finishing is refused with ObjectDisposedException.
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_ExecuteTransactionsRequest_Proxy_3bc36ee5);
            if ((context == null))
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = _sequenceFunction;
            object[] _parameters = new object[4];
            _parameters[0] = requestId;
            _parameters[1] = handle;
            _parameters[2] = lockReference;
            _parameters[3] = transactions;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        #endregion

        #region ICommunicationManagementServer Members

        /// <summary>
        /// Locking is not passed on. The call is reported through DbC.Fail, and neither the parent
        /// nor the client is contacted.
        /// </summary>
        public void UnlockConnectionRequest(int requestId, ConnectionHandle handle, string lockReference)
        {
            DbC.Fail(this, "Not Used");
        }

        /// <summary>
        /// Same as UnlockConnectionRequest: reported through DbC.Fail, with nothing forwarded.
        /// </summary>
        public void LockConnectionRequest(int requestId, ConnectionHandle handle)
        {
            DbC.Fail(this, "Not Used");
        }

        /// <summary>
        /// Asks the parent to protect its connection under the stored host handle. The client is
        /// then answered with the parent's response code and the caller's own handle.
        /// </summary>
        public void ProtectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Communication.Enter(this, "ProtectConnectionRequest", requestId, handle);
            Sequence_ProtectConnectionRequest(null, requestId, handle);
            LogTrace.Communication.TerminateNormally(this, "ProtectConnectionRequest");
        }

        /// <summary>
        /// A sequenced method for 'ProtectConnectionRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.ProtectConnectionRequest'.
        /// This sequence waits for an RPC: 'ProtectConnectionResponse'.
        /// This sequence sends an RPC: 'ProtectConnectionResponse'.
        /// </remarks>
        void Sequence_ProtectConnectionRequest_Impl_e1818762(SequenceContext context, int requestId, ConnectionHandle handle)
        {
            // Local variables that are going to be saved on context stack
            object[] _userLocals = default(object[]);
            if ((context.ExecutionPosition < 0))
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            if ((context.ExecutionPosition != 0))
            {
                // Only _userLocals needs saving here, because the response is read directly from
                // ExecutionResult after the wait.
                _userLocals = ((object[])(context.PopObject()));
            }
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new ExecutionFinishedException();
                }
                LogTrace.Communication.Call(this, "Server.ProtectConnectionRequest", context.RequestIdentifier, _hostConnectionHandle);                
                // The parent gets the stored host handle. The caller's handle is kept in the
                // sequence parameters and returned unchanged in the response.
                this._server.ProtectConnectionRequest(context.RequestIdentifier, this._hostConnectionHandle);
                context.Yield();
                // Same suspend-or-continue rule as the execute sequence. True means save and
                // return; false means the response is already present and the code below runs at
                // once.
                if (context.WaitForResponse(1))
                {
                    // local variables that were saved on context stack
                    context.PushObject(_userLocals);
                    // sequence input parameters that were changed
                    context.SequenceParameters[0] = requestId;
                    context.SequenceParameters[1] = handle;
                    return;
                }
                context.BreakAfterYield = true;
            }
            LogTrace.Communication.Call(this, "Client.ProtectConnectionResponse", context.ExecutionResult.Result.ResponseCode, handle);
            // The parent's response code goes straight to the client, whether it signals success
            // or failure.
            this._client.ProtectConnectionResponse(requestId, context.ExecutionResult.Result.ResponseCode, handle);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Unpacks requestId and handle from indices 0 and 1, matching the starter below.
        /// </summary>
        [SequenceImplementationFoundAttribute()]
        private void Sequence_ProtectConnectionRequest_Proxy_e1818762(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            Sequence_ProtectConnectionRequest_Impl_e1818762(context, ((int)(_parameters[0])), ((ConnectionHandle)(_parameters[1])));
        }

        void Sequence_ProtectConnectionRequest(SequenceContext context, int requestId, ConnectionHandle handle)
        {
            // Packs two parameters, so the proxy reads exactly indices 0 and 1.
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_ProtectConnectionRequest_Proxy_e1818762);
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
            _parameters[0] = requestId;
            _parameters[1] = handle;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        /// <summary>
        /// Checks and completes the open parameters, converts them to FDT form with the protocol
        /// settings and starts the open sequence. Null parameters are replaced by defaults and flag
        /// the request, so that a failed open also shows an error message to the user.
        /// </summary>
        public void OpenConnectionRequest(int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            LogTrace.Communication.Enter(this, "OpenConnectionRequest", requestId, clientReference, connectionName, parameters);
            bool handleError = false;

            // A value that is not CIPOpenRequestParameters is first reported through DbC.Fail if
            // it is non-null. After that, defaults are built from the CIP path in
            // DeviceAddressDataSet, with an empty first argument and active communication.
            if ((parameters as CIPOpenRequestParameters) == null)
            {
                if (parameters != null)
                {
                    DbC.Fail(this, "OpenRequestParameters of type CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP.CIPOpenRequestParameters expected");
                }

                // create OpenRequestParameters respectively add missing 
                CIPPath sourcePath = DeviceAddressDataSet.CIPAddress.CIPPath.Value;
                parameters = new CIPOpenRequestParameters(string.Empty, sourcePath, CommunicationType.Active);

                // Only defaulted requests show the message box on failure. A caller that passed
                // its own parameters gets just the exception.
                handleError = true;
            }

            // Active is the only communication type passed on; any other value is reported through
            // DbC.Fail.
            if (((CIPOpenRequestParameters)parameters).CIPType != CommunicationType.Active)
            {
                DbC.Fail(this, "unsupported communication type: " + ((CIPOpenRequestParameters)parameters).CIPType);
            }
            // The transformer also receives RequiredProtocol and
            // AddSystemTagToOpenConnectionRequest. A null result is rejected by the check that
            // follows.
            FdtOpenRequestParameters openRequestParameters = CIPXMLTransformer.BuildOpenConnectionRequest((CIPOpenRequestParameters)parameters, RequiredProtocol, AddSystemTagToOpenConnectionRequest);
            DbC.RequireParameterNotNull(this, openRequestParameters);

            Sequence_OpenConnectionRequest(null, requestId, clientReference, connectionName, openRequestParameters, handleError);
            LogTrace.Communication.TerminateNormally(this, "OpenConnectionRequest");
        }

        /// <summary>
        /// A sequenced method for 'OpenConnectionRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.OpenConnectionRequest'.
        /// This sequence waits for an RPC: 'OpenConnectionResponse'.
        /// This sequence shows a message 'ShowErrorMessageRequest'.
        /// This sequence waits for a response to the message.
        /// This sequence sends an RPC: 'OpenConnectionResponse'.
        /// </remarks>
        void Sequence_OpenConnectionRequest_Impl_08acc7a4(SequenceContext context, int requestId, int clientReference, string connectionName, FdtOpenRequestParameters parameters, bool handleError)
        {
            // Local variables that are going to be saved on context stack
            CIPOpenResponseParameters oResponseParameters = default(CIPOpenResponseParameters);
            CoDIAException oException = default(CoDIAException);
            CommunicationManagementClientData.OpenConnectionResponse openConnectionResponse = default(CommunicationManagementClientData.OpenConnectionResponse);
            CIPBasedAdapterOpenResponseParameter cipBasedAdapterOpenResponse = default(CIPBasedAdapterOpenResponseParameter);

            LocalizedStringValue errorMessage = default(LocalizedStringValue);
            LocalizedStringValue errorMessageTitle = default(LocalizedStringValue);

            object[] _userLocals = default(object[]);
            if ((context.ExecutionPosition < 0))
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            if ((context.ExecutionPosition != 0))
            {
                // Seven values come back in reverse push order. errorMessage pops before
                // errorMessageTitle because it was pushed after it.
                _userLocals = ((object[])(context.PopObject()));
                errorMessage = ((LocalizedStringValue)(context.PopObject()));
                errorMessageTitle = ((LocalizedStringValue)(context.PopObject()));
                cipBasedAdapterOpenResponse = ((CIPBasedAdapterOpenResponseParameter)(context.PopObject()));
                openConnectionResponse = ((CommunicationManagementClientData.OpenConnectionResponse)(context.PopObject()));
                oException = ((CoDIAException)(context.PopObject()));
                oResponseParameters = ((CIPOpenResponseParameters)(context.PopObject()));
            }

            // This sequence has two waits. Position 1 follows the parent's open response, and
            // position 2 follows the user's reply to the error message. Resuming at 2 skips the
            // request and result handling and only marks the exception as reported before
            // answering the client.
            bool resumeAfterMessage = (context.ExecutionPosition == 2);
            if (!resumeAfterMessage)
            {
                if ((context.ExecutionPosition != 1))
                {
                    // Position 0 sends the request, and any position above 2 means the sequence
                    // already ended.
                    if ((context.ExecutionPosition > 2))
                    {
                        throw new ExecutionFinishedException();
                    }
                    LogTrace.Communication.Call(this, "Server.OpenConnectionRequest", CONNECTION_CLIENT_ID, CONNECTION_NAME, parameters);
                    // The parent always sees the adapter's fixed name and client id, not the
                    // caller's connectionName and clientReference.
                    _server.OpenConnectionRequest(context.RequestIdentifier, CONNECTION_CLIENT_ID, CONNECTION_NAME, parameters);
                    context.Yield();
                    if (context.WaitForResponse(1))
                    {
                        // local variables that were saved on context stack
                        context.PushObject(oResponseParameters);
                        context.PushObject(oException);
                        context.PushObject(openConnectionResponse);
                        context.PushObject(cipBasedAdapterOpenResponse);
                        context.PushObject(errorMessageTitle);
                        context.PushObject(errorMessage);
                        context.PushObject(_userLocals);
                        // sequence input parameters that were changed
                        context.SequenceParameters[0] = requestId;
                        context.SequenceParameters[1] = clientReference;
                        context.SequenceParameters[2] = connectionName;
                        context.SequenceParameters[3] = parameters;
                        context.SequenceParameters[4] = handleError;
                        return;
                    }
                    context.BreakAfterYield = true;
                }
                // oResponseParameters stays null unless the open succeeds, so a failed open
                // answers the client with null parameters.
                oResponseParameters = null;
                oException = context.ExecutionResult.Result.ResponseCode;
                if (context.ExecutionResult.Result.IsSuccessful())
                {
                    // On success, the result must be an OpenConnectionResponse whose ResponseData
                    // is a CIPBasedAdapterOpenResponseParameter. Each other shape is reported
                    // through DbC.Fail.
                    openConnectionResponse = (context.ExecutionResult.Result as CommunicationManagementClientData.OpenConnectionResponse);
                    if (openConnectionResponse == null)
                    {
                        DbC.Fail(this, "OpenConnectionResponse of type CoDIA.Services.Implementation.Clients.Application.Communication.CommunicationManagementService.CommunicationManagementClientData.OpenConnectionResponse expected");
                    }

                    cipBasedAdapterOpenResponse = (openConnectionResponse.ResponseData as CIPBasedAdapterOpenResponseParameter);
                    if (cipBasedAdapterOpenResponse == null)
                    {
                        DbC.Fail(this, "OpenConnectionResponse has to contain ResponseData of type CIPBasedAdapterOpenResponseParameter and it must not be null");
                    }
                    oResponseParameters = cipBasedAdapterOpenResponse.ResponseParameters;
                    // These two values become the shared connection state that every later
                    // transaction, protect, unprotect, close and abort request sends to the
                    // parent.
                    _hostCommunicationReference = cipBasedAdapterOpenResponse.CommunicationReference;
                    _hostConnectionHandle = openConnectionResponse.Handle;
                }
                else if (handleError)
                {
                    // Reached only for a failed open that used default parameters. The message and
                    // its title are built as resource-based localized strings with fallback text.
                    errorMessage = new LocalizedStringValue("ZenbeFen.Components.CIPBasedAdapter.CIPBasedAdapterResources", "UnsuccessfulConnection", "EF6D0BC5-76C7-40FD-B2E4-7AE36BF12C3E", "Unsuccessful Connection", "error message for verification notification");
                    errorMessageTitle = new LocalizedStringValue("ZenbeFen.Components.CIPBasedAdapter.CIPBasedAdapterResources", "UnsuccessfulConnectionTitle", "40596A17-095B-465C-8BAE-3B5DC75EB334", "Connection Failed", "error message for failed connection");
                    // The user's reply is awaited like a server response, under the same request
                    // identifier, and resumes the sequence at position 2.
                    this._messagingServer.ShowErrorMessageRequest(context.RequestIdentifier,errorMessageTitle,errorMessage);

                    context.Yield();
                    if (context.WaitForResponse(2))
                    {
                        // local variables that were saved on context stack
                        context.PushObject(oResponseParameters);
                        context.PushObject(oException);
                        context.PushObject(openConnectionResponse);
                        context.PushObject(cipBasedAdapterOpenResponse);
                        context.PushObject(errorMessageTitle);
                        context.PushObject(errorMessage);
                        context.PushObject(_userLocals);
                        // sequence input parameters that were changed
                        context.SequenceParameters[0] = requestId;
                        context.SequenceParameters[1] = clientReference;
                        context.SequenceParameters[2] = connectionName;
                        context.SequenceParameters[3] = parameters;
                        context.SequenceParameters[4] = handleError;
                        return;
                    }
                    context.BreakAfterYield = true;
                    // When the reply was already there, this flag makes the code below mark the
                    // exception as reported, just as a resume at position 2 would.
                    resumeAfterMessage = true;
                }
            }

            if (resumeAfterMessage)
            {
                // oException holds the parent's failure code here, since this point is reached
                // only after a failed defaulted open. Marking it reported records that the user
                // has already seen the error. A failed open with caller parameters leaves Reported
                // untouched.
                oException.Reported = true;
            }
            
            // The adapter handle is built from the caller's name and reference even when the open
            // failed, and it replaces any earlier one.
            _adapterConnectionHandle = new ProtocolConnectionHandle(connectionName, clientReference);
            LogTrace.Communication.Call(this, "Client.OpenConnectionResponse", oException, _adapterConnectionHandle, oResponseParameters);
            // The client receives the parent's code, whether success or failure, together with the
            // adapter handle rather than the parent's handle.
            _client.OpenConnectionResponse(requestId, oException, _adapterConnectionHandle, oResponseParameters);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFoundAttribute()]
        private void Sequence_OpenConnectionRequest_Proxy_08acc7a4(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            // Five values are unpacked. The fourth is already the FDT form, so re-entry does not
            // run the conversion again.
            Sequence_OpenConnectionRequest_Impl_08acc7a4(context, ((int)(_parameters[0])), ((int)(_parameters[1])), ((string)(_parameters[2])), ((FdtOpenRequestParameters)(_parameters[3])), ((bool)(_parameters[4])));
        }

        void Sequence_OpenConnectionRequest(SequenceContext context, int requestId, int clientReference, string connectionName, FdtOpenRequestParameters parameters, bool handleError)
        {
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_OpenConnectionRequest_Proxy_08acc7a4);
            if ((context == null))
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = _sequenceFunction;
            object[] _parameters = new object[5];
            _parameters[0] = requestId;
            _parameters[1] = clientReference;
            _parameters[2] = connectionName;
            _parameters[3] = parameters;
            _parameters[4] = handleError;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        /// <summary>
        /// Chooses the close path by parameter type. CIP close parameters are rebuilt as FDT close
        /// parameters for the stored communication reference, and the hardware-disconnected
        /// parameter is passed through unchanged. The two checks are independent, and a parameter
        /// of neither type starts no sequence and fails the assertion.
        /// </summary>
        public void CloseConnectionRequest(int requestId, ConnectionHandle handle, CloseRequestParameters parameters)
        {
            LogTrace.Communication.Enter(this, "CloseConnectionRequest", requestId, handle, parameters);

            CIPCloseRequestParameters gatewayParameters = (parameters as CIPCloseRequestParameters);
            if(gatewayParameters != null)
            {
                FdtCloseRequestParameters closeRequestParameters = CIPXMLTransformer.BuildCloseConnectionRequest(_hostCommunicationReference);
                DbC.RequireParameterNotNull(this, closeRequestParameters);

                // Overload resolution on the static parameter type picks the close sequence for
                // FDT close parameters.
                Sequence_CloseConnectionRequest(null, requestId, handle, closeRequestParameters);
            }

            InternalSignalHardwareDisconnectedCloseRequestParameter commDTMParameters = (parameters as InternalSignalHardwareDisconnectedCloseRequestParameter);
            if (commDTMParameters != null)
            {
                // Picks the second close sequence, which sends the hardware-disconnected parameter
                // to the parent as it is.
                Sequence_CloseConnectionRequest(null, requestId, handle, commDTMParameters);
            }

            DbC.Assert(this, (gatewayParameters != null || commDTMParameters  != null), "outgoing CloseConnectionRequest has to be performed using either CIPCloseRequestParameters for a Gateway setup or using InternalSignalHardwareConnectedOpenRequestParameter for a commDTM setup.");
            LogTrace.Communication.TerminateNormally(this, "CloseConnectionRequest");
        }

        /// <summary>
        /// A sequenced method for 'CloseConnectionRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.CloseConnectionRequest'.
        /// This sequence waits for an RPC: 'CloseConnectionResponse'.
        /// This sequence sends an RPC: 'CloseConnectionResponse'.
        /// </remarks>
        void Sequence_CloseConnectionRequest_Impl_ad950009(SequenceContext context, int requestId, ConnectionHandle handle, FdtCloseRequestParameters parameters)
        {
            // Local variables that are going to be saved on context stack
            CIPCloseResponseParameters cipCloseResponseParameters = default(CIPCloseResponseParameters);
            object[] _userLocals = default(object[]);
            if ((context.ExecutionPosition < 0))
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            if ((context.ExecutionPosition != 0))
            {
                _userLocals = ((object[])(context.PopObject()));
                cipCloseResponseParameters = ((CIPCloseResponseParameters)(context.PopObject()));
            }
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new ExecutionFinishedException();
                }
                // Cleared before the request; it matters only for the saved state, because the
                // answer always builds a new one.
                cipCloseResponseParameters = null;

                LogTrace.Communication.Call(this, "Server.CloseConnectionRequest", this._hostConnectionHandle, parameters);
                // The parent is closed through the stored host handle. The caller's handle is only
                // carried in the sequence parameters.
                this._server.CloseConnectionRequest(context.RequestIdentifier, this._hostConnectionHandle, parameters);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    // local variables that were saved on context stack
                    context.PushObject(cipCloseResponseParameters);
                    context.PushObject(_userLocals);
                    // sequence input parameters that were changed
                    context.SequenceParameters[0] = requestId;
                    context.SequenceParameters[1] = handle;
                    context.SequenceParameters[2] = parameters;
                    return;
                }
                context.BreakAfterYield = true;
            }

            // The client always receives empty close response parameters together with the
            // parent's code. Nothing from the parent's answer is copied into them.
            cipCloseResponseParameters = new CIPCloseResponseParameters();
            LogTrace.Communication.Call(this, "Client.CloseConnectionResponse", context.ExecutionResult.Result.ResponseCode, cipCloseResponseParameters);
            this._client.CloseConnectionResponse(requestId, context.ExecutionResult.Result.ResponseCode, cipCloseResponseParameters);

            // All three connection fields are cleared after the client is answered, on success and
            // failure alike. Later requests then run with a null handle and an empty reference
            // until the next open.
            _hostConnectionHandle = null;
            _hostCommunicationReference = string.Empty;
            _adapterConnectionHandle = null;
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFoundAttribute()]
        private void Sequence_CloseConnectionRequest_Proxy_ad950009(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            // The third parameter is cast to FdtCloseRequestParameters, which matches only the
            // starter of this sequence.
            Sequence_CloseConnectionRequest_Impl_ad950009(context, ((int)(_parameters[0])), ((ConnectionHandle)(_parameters[1])), ((FdtCloseRequestParameters)(_parameters[2])));
        }

        void Sequence_CloseConnectionRequest(SequenceContext context, int requestId, ConnectionHandle handle, FdtCloseRequestParameters parameters)
        {
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_CloseConnectionRequest_Proxy_ad950009);
            if ((context == null))
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = _sequenceFunction;
            object[] _parameters = new object[3];
            _parameters[0] = requestId;
            _parameters[1] = handle;
            _parameters[2] = parameters;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        /// <summary>
        /// A sequenced method for 'CloseConnectionRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.CloseConnectionRequest'.
        /// This sequence waits for an RPC: 'CloseConnectionResponse'.
        /// This sequence sends an RPC: 'CloseConnectionResponse'.
        /// </remarks>
        void Sequence_CloseConnectionRequest_Impl_b0d5c5fb(SequenceContext context, int requestId, ConnectionHandle handle, InternalSignalHardwareDisconnectedCloseRequestParameter parameters)
        {
            // Local variables that are going to be saved on context stack
            CIPCloseResponseParameters cipCloseResponseParameters = default(CIPCloseResponseParameters);
            object[] _userLocals = default(object[]);
            if ((context.ExecutionPosition < 0))
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            if ((context.ExecutionPosition != 0))
            {
                _userLocals = ((object[])(context.PopObject()));
                cipCloseResponseParameters = ((CIPCloseResponseParameters)(context.PopObject()));
            }
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new ExecutionFinishedException();
                }
                // Same steps as the other close sequence; only the type of the parameter sent to
                // the parent differs.
                cipCloseResponseParameters = null;

                LogTrace.Communication.Call(this, "Server.CloseConnectionRequest", this._hostConnectionHandle, parameters);
                this._server.CloseConnectionRequest(context.RequestIdentifier, this._hostConnectionHandle, parameters);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    // local variables that were saved on context stack
                    context.PushObject(cipCloseResponseParameters);
                    context.PushObject(_userLocals);
                    // sequence input parameters that were changed
                    context.SequenceParameters[0] = requestId;
                    context.SequenceParameters[1] = handle;
                    context.SequenceParameters[2] = parameters;
                    return;
                }
                context.BreakAfterYield = true;
            }

            cipCloseResponseParameters = new CIPCloseResponseParameters();
            LogTrace.Communication.Call(this, "Client.CloseConnectionResponse", context.ExecutionResult.Result.ResponseCode, cipCloseResponseParameters);
            this._client.CloseConnectionResponse(requestId, context.ExecutionResult.Result.ResponseCode, cipCloseResponseParameters);

            // Clears the same three fields as the other close sequence, again regardless of the
            // parent's result.
            _hostConnectionHandle = null;
            _hostCommunicationReference = string.Empty;
            _adapterConnectionHandle = null;
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFoundAttribute()]
        private void Sequence_CloseConnectionRequest_Proxy_b0d5c5fb(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            // The third parameter is cast to the hardware-disconnected type, matching the second
            // starter.
            Sequence_CloseConnectionRequest_Impl_b0d5c5fb(context, ((int)(_parameters[0])), ((ConnectionHandle)(_parameters[1])), ((InternalSignalHardwareDisconnectedCloseRequestParameter)(_parameters[2])));
        }

        void Sequence_CloseConnectionRequest(SequenceContext context, int requestId, ConnectionHandle handle, InternalSignalHardwareDisconnectedCloseRequestParameter parameters)
        {
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_CloseConnectionRequest_Proxy_b0d5c5fb);
            if ((context == null))
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = _sequenceFunction;
            object[] _parameters = new object[3];
            _parameters[0] = requestId;
            _parameters[1] = handle;
            _parameters[2] = parameters;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        /// <summary>
        /// Builds FDT abort parameters from the stored communication reference and runs the abort
        /// sequence in a fresh context. The caller's AbortRequestParameters are not read.
        /// </summary>
        public void AbortConnectionRequest(int requestId, ConnectionHandle handle, AbortRequestParameters parameters)
        {
            LogTrace.Communication.Enter(this, "AbortConnectionRequest", requestId, handle, parameters);

            SequenceContext context = new SequenceContext();
            FdtAbortRequestParameters abortRequestParameters = CIPXMLTransformer.BuildAbortConnectionRequest(_hostCommunicationReference);
            Sequence_AbortConnectionRequest(context, requestId, handle, abortRequestParameters);
            LogTrace.Communication.TerminateNormally(this, "AbortConnectionRequest");
        }

        /// <summary>
        /// A sequenced method for 'AbortConnectionRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.AbortConnectionRequest'.
        /// This sequence waits for an RPC: 'AbortConnectionResponse'.
        /// This sequence sends an RPC: 'AbortConnectionResponse'.
        /// </remarks>
        void Sequence_AbortConnectionRequest_Impl_91a16d0f(SequenceContext context, int requestId, ConnectionHandle handle, FdtAbortRequestParameters parameters)
        {
            // Local variables that are going to be saved on context stack
            object[] _userLocals = default(object[]);
            if ((context.ExecutionPosition < 0))
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            if ((context.ExecutionPosition != 0))
            {
                _userLocals = ((object[])(context.PopObject()));
            }
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new ExecutionFinishedException();
                }
                LogTrace.Communication.Call(this, "Server.AbortConnectionRequest", _hostConnectionHandle, parameters);
                // The abort goes to the parent under the stored host handle, as with every other
                // request.
                _server.AbortConnectionRequest(context.RequestIdentifier, _hostConnectionHandle, parameters);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    // local variables that were saved on context stack
                    context.PushObject(_userLocals);
                    // sequence input parameters that were changed
                    context.SequenceParameters[0] = requestId;
                    context.SequenceParameters[1] = handle;
                    context.SequenceParameters[2] = parameters;
                    return;
                }
                context.BreakAfterYield = true;
            }
            // The host handle is cleared before the client hears of the abort, and the adapter
            // handle after it. Unlike close, _hostCommunicationReference keeps its value.
            _hostConnectionHandle = null;
            LogTrace.Communication.Call(this, "Client.AbortConnectionResponse", context.ExecutionResult.Result.ResponseCode, new AbortResponseParameters());
            // The client gets new, empty AbortResponseParameters with the parent's response code.
            _client.AbortConnectionResponse(requestId, context.ExecutionResult.Result.ResponseCode, new AbortResponseParameters());
            _adapterConnectionHandle = null;
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFoundAttribute()]
        private void Sequence_AbortConnectionRequest_Proxy_91a16d0f(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            Sequence_AbortConnectionRequest_Impl_91a16d0f(context, ((int)(_parameters[0])), ((ConnectionHandle)(_parameters[1])), ((FdtAbortRequestParameters)(_parameters[2])));
        }

        void Sequence_AbortConnectionRequest(SequenceContext context, int requestId, ConnectionHandle handle, FdtAbortRequestParameters parameters)
        {
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_AbortConnectionRequest_Proxy_91a16d0f);
            if ((context == null))
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = _sequenceFunction;
            object[] _parameters = new object[3];
            _parameters[0] = requestId;
            _parameters[1] = handle;
            _parameters[2] = parameters;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        /// <summary>
        /// Follows ProtectConnectionRequest: the parent is asked under the stored host handle, and
        /// the client is answered with the caller's handle and the parent's code.
        /// </summary>
        public void UnprotectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Communication.Enter(this, "UnprotectConnectionRequest", requestId, handle);
            SequenceContext context = new SequenceContext();
            Sequence_UnprotectConnectionRequest(context, requestId, handle);
            LogTrace.Communication.TerminateNormally(this, "UnprotectConnectionRequest");
        }

        /// <summary>
        /// A sequenced method for 'UnprotectConnectionRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.UnprotectConnectionRequest'.
        /// This sequence waits for an RPC: 'UnprotectConnectionResponse'.
        /// This sequence sends an RPC: 'UnprotectConnectionResponse'.
        /// </remarks>
        void Sequence_UnprotectConnectionRequest_Impl_3f4793cb(SequenceContext context, int requestId, ConnectionHandle handle)
        {
            // Local variables that are going to be saved on context stack
            object[] _userLocals = default(object[]);
            if ((context.ExecutionPosition < 0))
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            if ((context.ExecutionPosition != 0))
            {
                _userLocals = ((object[])(context.PopObject()));
            }
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new ExecutionFinishedException();
                }
                LogTrace.Communication.Call(this, "Server.AbortConnectionRequest", _hostConnectionHandle);
                // Connection state is left as it is; unprotecting clears none of the stored
                // fields.
                _server.UnprotectConnectionRequest(context.RequestIdentifier, _hostConnectionHandle);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    // local variables that were saved on context stack
                    context.PushObject(_userLocals);
                    // sequence input parameters that were changed
                    context.SequenceParameters[0] = requestId;
                    context.SequenceParameters[1] = handle;
                    return;
                }
                context.BreakAfterYield = true;
            }
            LogTrace.Communication.Call(this, "Client.AbortConnectionResponse", context.ExecutionResult.Result.ResponseCode, handle);
            _client.UnprotectConnectionResponse(requestId, context.ExecutionResult.Result.ResponseCode, handle);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFoundAttribute()]
        private void Sequence_UnprotectConnectionRequest_Proxy_3f4793cb(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            Sequence_UnprotectConnectionRequest_Impl_3f4793cb(context, ((int)(_parameters[0])), ((ConnectionHandle)(_parameters[1])));
        }

        void Sequence_UnprotectConnectionRequest(SequenceContext context, int requestId, ConnectionHandle handle)
        {
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_UnprotectConnectionRequest_Proxy_3f4793cb);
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
            _parameters[0] = requestId;
            _parameters[1] = handle;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        /// <summary>
        /// Registration passes straight through. The parent is asked under the sequence's request
        /// identifier, and the client receives the parent's response code under the original
        /// requestId.
        /// </summary>
        public void RegisterRequest(int requestId)
        {
            Sequence_RegisterRequest(null, requestId);
        }

        /// <summary>
        /// A sequenced method for 'RegisterRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.RegisterRequest'.
        /// This sequence waits for an RPC: 'RegisterResponse'.
        /// This sequence sends an RPC: 'RegisterResponse'.
        /// </remarks>
        void Sequence_RegisterRequest_Impl_7efc5430(SequenceContext context, int requestId)
        {
            // No locals are kept across the wait; only requestId survives, in
            // SequenceParameters[0].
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
                this._server.RegisterRequest(context.RequestIdentifier);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    // sequence input parameters that were changed
                    context.SequenceParameters[0] = requestId;
                    return;
                }
                context.BreakAfterYield = true;
            }
            this._client.RegisterResponse(requestId, context.ExecutionResult.Result.ResponseCode);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFoundAttribute()]
        private void Sequence_RegisterRequest_Proxy_7efc5430(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            Sequence_RegisterRequest_Impl_7efc5430(context, ((int)(_parameters[0])));
        }

        void Sequence_RegisterRequest(SequenceContext context, int requestId)
        {
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_RegisterRequest_Proxy_7efc5430);
            if ((context == null))
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = _sequenceFunction;
            object[] _parameters = new object[1];
            _parameters[0] = requestId;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        /// <summary>
        /// Same pass-through as RegisterRequest, for unregistering.
        /// </summary>
        public void UnregisterRequest(int requestId)
        {
            Sequence_UnregisterRequest(null, requestId);
        }

        /// <summary>
        /// A sequenced method for 'UnregisterRequest'.
        /// </summary>
        /// <remarks>
        /// This sequence sends an RPC: '_server.UnregisterRequest'.
        /// This sequence waits for an RPC: 'UnregisterResponse'.
        /// This sequence sends an RPC: 'UnregisterResponse'.
        /// </remarks>
        void Sequence_UnregisterRequest_Impl_6bab1210(SequenceContext context, int requestId)
        {
            // As in registration, only requestId is carried across the wait.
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
                this._server.UnregisterRequest(context.RequestIdentifier);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    // sequence input parameters that were changed
                    context.SequenceParameters[0] = requestId;
                    return;
                }
                context.BreakAfterYield = true;
            }
            this._client.UnregisterResponse(requestId, context.ExecutionResult.Result.ResponseCode);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFoundAttribute()]
        private void Sequence_UnregisterRequest_Proxy_6bab1210(SequenceContext context)
        {
            // Sequence input parameters are used to initialize local variables
            object[] _parameters = context.SequenceParameters;
            Sequence_UnregisterRequest_Impl_6bab1210(context, ((int)(_parameters[0])));
        }

        void Sequence_UnregisterRequest(SequenceContext context, int requestId)
        {
            SequenceFunction _sequenceFunction = new SequenceFunction(Sequence_UnregisterRequest_Proxy_6bab1210);
            if ((context == null))
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = _sequenceFunction;
            object[] _parameters = new object[1];
            _parameters[0] = requestId;
            CoRoutine.ExecuteSequence(context, _parameters);
        }

        #endregion ICommunicationManagementServer Members

        #region CommunicationManagementClient Event Functions

        /// <summary>
        /// Turns the parent's closing notification into a closing notification for the adapter
        /// handle, but only for the stored host handle. A null or unknown handle is logged as
        /// critical and dropped, so nothing is forwarded before an open succeeds or after a close.
        /// </summary>
        private void CloseConnectionNotificationFunction(ConnectionHandle handle)
        {
            if (handle != null && _hostConnectionHandle != null && _hostConnectionHandle == handle)
            {
                this._client.ConnectionClosingNotification(this._adapterConnectionHandle);
            }
            else
            {
                Log.Critical(this, String.Format("ConnectionClosedNotification: Handle '{0}' is not known. Cannot process it.", handle));
            }
        }

        /// <summary>
        /// Matches handles the same way as the closing notification. Here the adapter handle is
        /// cleared once the client has been told, while the host handle keeps its value.
        /// </summary>
        private void AbortConnectionNotificationFunction(ConnectionHandle handle, AbortResponseParameters parameters)
        {
            if (handle != null && _hostConnectionHandle != null && _hostConnectionHandle == handle)
            {
                this._client.ConnectionAbortedNotification(this._adapterConnectionHandle, parameters);
                _adapterConnectionHandle = null;
            }
            else
            {
                Log.Critical(this, String.Format("ConnectionAbortedNotification: Handle '{0}' is not known. Cannot process it.", handle));
            }
        }

        private void ProtectedStateChangedNotificationFunction(ConnectionHandle handle, bool newState)
        {
            DbC.Fail(this, "Not Implemented yet");
        }

        private void LockStateChangedNotificationFunction(ConnectionHandle handle, bool newLockState)
        {
            DbC.Fail(this, "Not Implemented yet");
        }

        /// <summary>
        /// Attaches the four handlers to the notifications of ClientForServer. They are detached
        /// first, so a repeated call does not attach them twice.
        /// </summary>
        private void RegisterNotification()
        {
            UnregisterNotification();
            _clientForServer.ConnectionClosing += new ConnectionClosingNotificationHandler(CloseConnectionNotificationFunction);
            _clientForServer.ConnectionAborted += new ConnectionAbortedNotificationHandler(AbortConnectionNotificationFunction);
            _clientForServer.ProtectedStateChanged += new ProtectedStateChangedNotificationHandler(ProtectedStateChangedNotificationFunction);
            _clientForServer.LockStateChanged += new LockStateChangedNotificationHandler(LockStateChangedNotificationFunction);
        }

        /// <summary>
        /// Detaches the handlers, so that no notification of the parent reaches the device
        /// application any more.
        /// </summary>
        public void UnregisterNotification()
        {
            // Removing a newly created delegate works because delegates to the same method on the
            // same instance compare equal. Removing one that was never added has no effect, which
            // lets RegisterNotification call this before the first attachment.
            _clientForServer.ConnectionClosing -= new ConnectionClosingNotificationHandler(CloseConnectionNotificationFunction);
            _clientForServer.ConnectionAborted -= new ConnectionAbortedNotificationHandler(AbortConnectionNotificationFunction);
            _clientForServer.ProtectedStateChanged -= new ProtectedStateChangedNotificationHandler(ProtectedStateChangedNotificationFunction);
            _clientForServer.LockStateChanged -= new LockStateChangedNotificationHandler(LockStateChangedNotificationFunction);
        }

        #endregion CommunicationManagementClient Event Functions
    }
}
