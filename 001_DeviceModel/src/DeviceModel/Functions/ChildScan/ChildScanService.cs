using System;
using System.Collections.Generic;
using System.Linq;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Application.UserInteraction.ProgressInformationService;
using CoDIA.Services.Implementation;
using CoDIA.Services.Implementation.Clients.Application.UserInteraction.ProgressInformationService.ProgressInformationClientData;
using CoDIA.Services.Implementation.ServiceData.Application.Communication;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.CommunicationManagementService.HART;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.ScanningService.HART;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;


namespace DeviceModel.Functions.ChildScan
{
    /// <summary>
    /// ChildServices for the communication container to enable child devices discovery
    /// </summary>
    public class ChildScanService : ServiceBase, IScanningServer,
                                    ITransactionManagementServer,
                                    ICommunicationManagementServer,
                                    ITransactionManagementClient,
                                    ICommunicationManagementClient
    {
        /// <summary>
        /// Current _connectionHandle for child service
        /// </summary>
        private ConnectionHandle _connectionHandle = null;

        /// <summary>
        /// Parent TransactionManagement server
        /// </summary>
        private ITransactionManagementServer _parentServer = null;

        /// <summary>
        /// Child TransactionServer client
        /// </summary>
        private ITransactionManagementClient _childClient = null;

        /// <summary>
        /// Child ScanningServer client
        /// </summary>
        private IScanningClient _scanningClient = null;

        /// <summary>
        /// Messaging server to alert user
        /// </summary>
        private IMessagingServer _messagingServer = null;

        /// <summary>
        /// Progress information server that will show scan progress
        /// </summary>
        private IProgressInformationServer _progressInformationServer = null;


        /// <summary>
        /// List of active scanning handle
        /// </summary>
        private List<ScanningHandle> _activeScanningHandle = new List<ScanningHandle>();

        /// <summary>
        /// Communication scanning request queues
        /// </summary>
        private List<int> _communicationScanWaitingRequestQueue = new List<int>();
        private List<int> _communicationScanPendingRequestQueue = new List<int>();


        /// <summary>
        /// Retry behavior configuration from the device model configuration
        /// </summary>
        private DeviceModel.Configuration.RetryBehaviorConfiguration _retryBehaviorConfiguration;


        /// <summary>
        /// Constructor for ChildScan Service
        /// </summary>
        /// <param name="retryBehaviorConfiguration">Retry behavior configuration from the device model configuration</param>
        public ChildScanService(DeviceModel.Configuration.RetryBehaviorConfiguration retryBehaviorConfiguration)
        {
            _retryBehaviorConfiguration = retryBehaviorConfiguration;
        }


        /// <summary>
        /// Releases all references held by this service
        /// </summary>
        protected override void DisposeService()
        {
            // References are cleared rather than disposed. This service does not own the parent,
            // clients or servers it was given.
            _connectionHandle = null;
            _parentServer = null;
            _childClient = null;
            _scanningClient = null;
            _messagingServer = null;
            _progressInformationServer = null;

            if (_activeScanningHandle != null)
            {
                _activeScanningHandle.Clear();
                _activeScanningHandle = null;
            }

            if (_communicationScanWaitingRequestQueue != null)
            {
                _communicationScanWaitingRequestQueue.Clear();
                _communicationScanWaitingRequestQueue = null;
            }

            if (_communicationScanPendingRequestQueue != null)
            {
                _communicationScanPendingRequestQueue.Clear();
                _communicationScanPendingRequestQueue = null;
            }

            base.DisposeService();
        }


        #region Sequence helpers

        /// <summary>
        /// Checks if the context object argument is null, if so creates a new one,
        /// checks if the sequence context is already disposed and
        /// sets the procedure for continuing in case of response arrived.
        /// </summary>
        /// <param name="context">Sequence context, may be null</param>
        /// <param name="sequenceFunction">Procedure that executes the sequence</param>
        /// <returns>The prepared sequence context</returns>
        private static SequenceContext PrepareSequenceContext(SequenceContext context, SequenceFunction sequenceFunction)
        {
            // A null context starts a fresh sequence. A non-null one is reused, which is how
            // resumed calls carry their position and stored state.
            if (context == null)
            {
                context = new SequenceContext();
            }

            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            // The sequence function is what the coroutine runner calls again when a response
            // arrives, so it must point to the proxy that unpacks the stored arguments.
            context.ContextInformation.SequenceFunction = sequenceFunction;

            return context;
        }

        /// <summary>
        /// Validates the execution position of a sequence and marks it as running
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="lastPosition">Last position at which the sequence can be resumed</param>
        private static void StartSequenceStep(SequenceContext context, int lastPosition)
        {
            // A negative position means ExecuteSequence never initialised the context.
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }

            // Marked as running before the upper-bound check, so even a context rejected as
            // finished is left in the running state when the exception is thrown.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

            if (context.ExecutionPosition > lastPosition)
            {
                throw new ExecutionFinishedException();
            }
        }

        /// <summary>
        /// Yields execution till we get the response from the underlying service
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="position">Position at which the sequence is resumed</param>
        /// <returns>true if the sequence has to be suspended until the response arrives</returns>
        private static bool WaitForSequenceResponse(SequenceContext context, int position)
        {
            // Yield must come before WaitForResponse so the runner can hand control back to the
            // caller while the request is outstanding.
            context.Yield();

            // True means the response has not yet arrived, and the caller must save its state and
            // return. The sequence is later re-entered at the given position.
            if (context.WaitForResponse(position))
            {
                return true;
            }

            // False means the response arrived during the request call itself. The caller
            // continues inline, and BreakAfterYield tells the runner the yield was not used for a
            // real suspension.
            context.BreakAfterYield = true;

            return false;
        }

        /// <summary>
        /// Stores the sequence arguments so that they are available when the sequence is resumed
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="values">Sequence arguments in declaration order</param>
        private static void StoreSequenceParameters(SequenceContext context, params object[] values)
        {
            // Arguments are written in declaration order, matching the indices the proxy methods
            // read back. The SequenceParameters array must have at least as many slots as values
            // are passed.
            for (int i = 0; i < values.Length; i++)
            {
                context.SequenceParameters[i] = values[i];
            }
        }

        #endregion


        #region IScanning service function definitions

        /// <summary>
        /// Start a scan request without channel information, the request is always rejected
        /// </summary>
        /// <param name="requestId">Request Identifier as defined in ICommunicationManagementServer</param>
        void IScanningServer.StartScanRequest(int requestId)
        {
            LogTrace.Method.Enter(this, "StartScanRequest", new string[] { "requestId" }, new object[] { requestId });


            Log.Warn(this, "Scanning without channel information is not supported, therefore the request will be rejected.");
            // Without a channel there is nothing to scan. The request is answered at once with an
            // error and no handle, so no sequence or queue entry is created.
            _scanningClient.StartScanResponse(requestId, new CannotStartScanningException(), null);

            
            LogTrace.Method.TerminateNormally(this);
        }


        /// <summary>
        /// Start a scan request, this function will scan a selected HART channel
        /// </summary>
        /// <param name="requestId">Request Identifier as defined in ICommunicationManagementServer</param>
        /// <param name="parameters">Scanning parameter with channel identifier</param>
        void IScanningServer.StartScanRequest(int requestId, ScanParameters parameters)
        {
            LogTrace.Method.Enter(this, "StartScanRequest", new string[] { "requestId", "parameters" }, new object[] { requestId, parameters });

            HartScanningHandle scanningHandle = new HartScanningHandle();

            // The handle is registered before the response goes out, so a cancel that arrives at
            // any later point can find it and remove it.
            _activeScanningHandle.Add(scanningHandle);

            // The start is acknowledged with the handle before scanning begins. The actual
            // outcome, including cancellation, arrives later through ScanFinishedNotification.
            _scanningClient.StartScanResponse(requestId, CoDIAException.Success, scanningHandle);

            Sequence_StartScan(null, requestId, parameters as HartScanParameters, scanningHandle);

            LogTrace.Method.TerminateNormally(this);
        }

        /// <summary>
        /// Start Scanning Sequence
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId">Request identifier</param>
        /// <param name="parameters">Parameters needed to determin the transactions to execute </param>
        /// <param name="scanningHandle">Scanning handle of the request</param>
        private void Sequence_StartScan(SequenceContext context, int requestId, HartScanParameters parameters, ScanningHandle scanningHandle)
        {
            context = PrepareSequenceContext(context, Sequence_StartScan_Proxy);
            CoRoutine.ExecuteSequence(context, new object[] { requestId, parameters, scanningHandle });
        }

        /// <summary>
        /// Resumes the scanning sequence with the stored arguments
        /// </summary>
        /// <param name="context">Sequence context</param>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_StartScan_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            // The casts must match the argument order used in Sequence_StartScan and
            // StoreSequenceParameters.
            Sequence_StartScan_Impl(context, (int)sequenceParameters[0], (HartScanParameters)sequenceParameters[1], (ScanningHandle)sequenceParameters[2]);
        }

        /// <summary>
        /// Scanning sequence implementation
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId">Request identifier</param>
        /// <param name="parameters">Parameters needed to determin the transactions to execute </param>
        /// <param name="scanningHandle">Scanning handle of the request</param>
        [SynchronousExecutionAllowed]
        private void Sequence_StartScan_Impl(SequenceContext context, int requestId, HartScanParameters parameters, ScanningHandle scanningHandle)
        {
            ScanDeviceInformation scannedDeviceInformation = default(ScanDeviceInformation);
            CoDIAException responseResult = default(CoDIAException);
            ProgressInformationHandle progressInformationHandle = default(ProgressInformationHandle);
            uint progressStep = default(uint);
            uint progressCurrentSection = default(uint);
            string openConnectionName = default(string);
            int clientReference = default(int);
            DeviceModel.Configuration.ScanOpenRequestParameters scanOpenRequestParameters = default(DeviceModel.Configuration.ScanOpenRequestParameters);
            FoundDevicesInformation foundDeviceInformation = default(FoundDevicesInformation);
            HartFoundDevicesInformation hartFoundDevicesInformation = default(HartFoundDevicesInformation);
            Guid guid = default(Guid);
            int index = default(int);
            bool connectionFailed = false;

            // Ten is the highest resume position this sequence passes to WaitForSequenceResponse.
            // A context positioned beyond it has already run to the end.
            StartSequenceStep(context, 10);

            /// IMPORTANT: ALL VARIABLES ARE VOLITILE AND MUST BE STORE/RESTORED
            /// Note: URI: DTM-111:A0017302.0000382: Mandatory to save all local variable before Wait and
            /// restore after receiving the response.
            if (context.ExecutionPosition != 0)
            {
                // Values are popped in the reverse of the order storeSequenceState pushes them,
                // because the context behaves as a stack. Any local added, removed or reordered
                // must change both lists in mirror order, or a resumed step will cast the wrong
                // object.
                index = (int)context.PopObject();
                guid = (Guid)context.PopObject();
                hartFoundDevicesInformation = (HartFoundDevicesInformation)context.PopObject();
                foundDeviceInformation = (FoundDevicesInformation)context.PopObject();
                scanOpenRequestParameters = (DeviceModel.Configuration.ScanOpenRequestParameters)context.PopObject();
                clientReference = (int)context.PopObject();
                openConnectionName = (string)context.PopObject();
                progressCurrentSection = (uint)context.PopObject();
                progressStep = (uint)context.PopObject();
                progressInformationHandle = (ProgressInformationHandle)context.PopObject();
                responseResult = (CoDIAException)context.PopObject();
                scannedDeviceInformation = (ScanDeviceInformation)context.PopObject();
            }

            // Runs just before every suspension. Every local that a later step reads must be
            // pushed here, because the method is re-entered from the top when the response arrives
            // and the locals start again at their defaults. The call arguments are stored last so
            // the proxy can pass them back in on resume.
            Action storeSequenceState = () =>
            {
                context.PushObject(scannedDeviceInformation);
                context.PushObject(responseResult);
                context.PushObject(progressInformationHandle);
                context.PushObject(progressStep);
                context.PushObject(progressCurrentSection);
                context.PushObject(openConnectionName);
                context.PushObject(clientReference);
                context.PushObject(scanOpenRequestParameters);
                context.PushObject(foundDeviceInformation);
                context.PushObject(hartFoundDevicesInformation);
                context.PushObject(guid);
                context.PushObject(index);
                StoreSequenceParameters(context, requestId, parameters, scanningHandle);
            };

            // From here on the local position, not the context, selects the step. Each block
            // advances it itself when a reply arrives synchronously, so several steps can run in
            // one call. The later blocks test ranges such as "position <= 2" so that code reached
            // by falling through also runs.
            int position = context.ExecutionPosition;

            if (position == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_StartScan", new string[] { "requestId", "parameters", "scanningHandle" }, new object[] { requestId, parameters, scanningHandle });


                // Check PreCondition
                DbC.RequireParameterNotNull(this, parameters);
                // The cast in StartScanRequest yields null for parameters that are not HART
                // parameters. The null check above then rejects them before any queue or progress
                // work begins.
                DbC.RequireParameterNotNull(this, parameters.ChannelIdentifier);
                DbC.Ensure(this, parameters.ChannelIdentifier != string.Empty, "Channel identifier not set for scanning.");


                scannedDeviceInformation = new ScanDeviceInformation();

                responseResult = CoDIAException.Success;

                progressInformationHandle = null;

                // The bar is split into equal sections: one before the connection opens, one per
                // identification transaction, and one before the close. With 3 transactions, 100 /
                // (3 + 2) = 20, giving 20, 40, 60, 80, 100. The integer division drops any
                // remainder, so the last update sets 100 directly rather than relying on the sum.
                progressStep = (uint)(100 / (ScanDeviceInformation.scanTransactionSequence.Count + 2));
                progressCurrentSection = 0;


                // prepare two (Wait Queues) - one for execution and another for waiting as per _communicationScanPendingRequestQueue
                if (_communicationScanPendingRequestQueue.Count > 0)
                {
                    // put into waiting queue
                    _communicationScanWaitingRequestQueue.Add(context.RequestIdentifier);

                    // A non-empty pending list means another scan is running. This request is
                    // parked in the waiting list and suspended at position 1 until
                    // ContinueWaitingScanRequest resumes it by request identifier, so only one
                    // scan uses a channel connection at a time.
                    if (WaitForSequenceResponse(context, 1)) { storeSequenceState(); return; }

                    // Reached only when the resume reply came back synchronously. Execution then
                    // falls straight into the position-1 block.
                    position = 1;
                }
            }

            // resume
            if (position == 1)
            {
                // The entry may already have been removed by ContinueWaitingScanRequest.
                // List.Remove on a missing value just returns false, so this is harmless either
                // way.
                _communicationScanWaitingRequestQueue.Remove(context.RequestIdentifier);

                // The scan may have been cancelled while it waited in the queue. In that case it
                // is reported as cancelled with an empty device list, without opening a connection
                // or creating progress. It also never enters the pending list, so nothing needs
                // removing.
                if (!_activeScanningHandle.Contains(scanningHandle))
                {
                    hartFoundDevicesInformation = new HartFoundDevicesInformation();
                    _scanningClient.ScanFinishedNotification(new ScanningCanceledException(), scanningHandle, hartFoundDevicesInformation);
                    ContinueWaitingScanRequest();
                    context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
                    return;
                }
            }

            if (position <= 1)
            {
                // Entering the pending list marks this request as the running scan. It must stay
                // there until the final notification is sent, otherwise a newly arriving scan
                // would start at once instead of queueing.
                _communicationScanPendingRequestQueue.Add(context.RequestIdentifier);


                // create progress request
                if (_progressInformationServer != null)
                {
                    // Progress display is optional. Without a progress server the sequence skips
                    // straight to updating and opening, and progressInformationHandle stays null,
                    // which disables every later progress step.
                    _progressInformationServer.CreateProgressRequest(context.RequestIdentifier, DeviceModel.Localization.LocalizedStrings.ChildScan_Progress_Title);

                    if (WaitForSequenceResponse(context, 2)) { storeSequenceState(); return; }

                    position = 2;
                }
            }

            // validate the progress request
            if (position == 2)
            {
                // A failed progress creation is only logged. The scan still runs, just without a
                // progress bar, because every later update is guarded by a null check on the
                // handle.
                if (context.ExecutionResult.IsSuccessful())
                {
                    progressInformationHandle = (context.ExecutionResult.Result as CreateProgressResponse).Handle;
                }
                else
                {
                    Log.Error(this, "CreateProgressRequest failed.");
                }
            }


            // the progress handle may be null when error occured
            // increase the progress
            if (position <= 2)
            {
                if (progressInformationHandle != null)
                {
                    // First section, shown before the connection is opened. The pre-increment
                    // means the first update shows one step, not zero.
                    _progressInformationServer.UpdateProgressRequest(context.RequestIdentifier, progressInformationHandle, DeviceModel.Localization.LocalizedStrings.ChildScan_Progress_Title, (progressStep * ++progressCurrentSection));

                    if (WaitForSequenceResponse(context, 3)) { storeSequenceState(); return; }
                }

                // Set even when no update was sent, so the open-connection block below runs in the
                // same pass.
                position = 3;
            }

            if (position == 3)
            {
                // prepare arguments
                guid = Guid.NewGuid();
                // The GUID keeps the connection name unique when the same channel is scanned again
                // or while an earlier scan connection still exists.
                openConnectionName = string.Format("SCAN_{0}_{1}", parameters.ChannelIdentifier, guid.ToString());
                // Passed as the client reference of the open request. The parent reflects it back
                // in its notifications for this connection.
                clientReference = 0;
                scanOpenRequestParameters = new DeviceModel.Configuration.ScanOpenRequestParameters(parameters.ChannelIdentifier, _retryBehaviorConfiguration);

                // open connection
                _parentServer.OpenConnectionRequest(context.RequestIdentifier, clientReference, openConnectionName, scanOpenRequestParameters);

                if (WaitForSequenceResponse(context, 4)) { storeSequenceState(); return; }

                position = 4;
            }

            // verify connection is established
            if (position == 4)
            {
                if (!context.ExecutionResult.IsSuccessful())
                {
                    // The parent's response code is wrapped so the scanning client sees a scanning
                    // failure. connectionFailed skips the transaction loop and the close step,
                    // since there is no handle to close.
                    responseResult = new ScanningFailedException(context.ExecutionResult.Result.ResponseCode);
                    connectionFailed = true;
                    scannedDeviceInformation = null;
                }
                else
                {
                    // For an open response, ResponseParameters holds the arguments that
                    // OpenConnectionResponse passed to ContinueSequence after the result: [0] is
                    // the handle and [1] the open response parameters.
                    _connectionHandle = ((object[])context.ExecutionResult.Result.ResponseParameters)[0] as ConnectionHandle;
                    // index is one-based. Transaction index - 1 is sent, and the loop ends after
                    // the last one has been deserialised.
                    index = 1;
                }
            }


            // scan device information
            if (!connectionFailed && position <= 6)
            {
                while (true)
                {
                    // the progress handle may be null when error occured
                    // increase the progress
                    if (position == 4)
                    {
                        if (progressInformationHandle != null)
                        {
                            // One progress section per transaction, sent before the transaction
                            // runs.
                            _progressInformationServer.UpdateProgressRequest(context.RequestIdentifier, progressInformationHandle, DeviceModel.Localization.LocalizedStrings.ChildScan_Progress_Title, (progressStep * ++progressCurrentSection));

                            if (WaitForSequenceResponse(context, 5)) { storeSequenceState(); return; }
                        }

                        position = 5;
                    }

                    if (position == 5)
                    {
                        // check if user cancel scan
                        if (_connectionHandle == null)
                        {
                            // A null handle here means ConnectionAbortedNotification cleared it
                            // while the sequence was suspended. The scan ends as failed, and the
                            // close step is skipped because there is nothing left to close.
                            responseResult = new ScanningFailedException();
                            scannedDeviceInformation = null;
                            break;
                        }

                        // Cancellation is checked before each transaction, so a cancel takes
                        // effect at the next transaction boundary rather than interrupting one in
                        // progress.
                        if (!_activeScanningHandle.Contains(scanningHandle))
                        {
                            responseResult = new ScanningCanceledException();
                            scannedDeviceInformation = null;
                            break;
                        }

                        // execute the transaction
                        _parentServer.ExecuteTransactionsRequest(context.RequestIdentifier, _connectionHandle, string.Empty, new TransactionRequestBase[] { ScanDeviceInformation.scanTransactionSequence[index - 1] });

                        // Only one transaction is sent per request. This lets cancellation and
                        // abort be checked between transactions and the progress bar advance for
                        // each one.
                        if (WaitForSequenceResponse(context, 6)) { storeSequenceState(); return; }

                        position = 6;
                    }


                    // validate and deserialized response
                    if (!context.ExecutionResult.Result.ResponseCode.IsSuccess())
                    {
                        // A failed transaction ends the scan with a success result and no devices,
                        // so the client receives an empty found list rather than an error.
                        // Contrast this with a reply that arrives but cannot be deserialised,
                        // which is reported as a scan failure.
                        responseResult = CoDIAException.Success;
                        scannedDeviceInformation = null;
                        break;
                    }

                    // Element [1] of ResponseParameters is the transaction response array, after
                    // the connection handle at [0].
                    if (!scannedDeviceInformation.Deserialize(((object[])context.ExecutionResult.Result.ResponseParameters)[1] as TransactionResponseBase[]))
                    {
                        responseResult = new ScanningFailedException();
                        scannedDeviceInformation = null;
                        break;
                    }

                    // The post-increment compares the index just used. With 3 transactions, index
                    // 1 and 2 continue and index 3 breaks, so exactly three are sent.
                    if (index++ >= ScanDeviceInformation.scanTransactionSequence.Count)
                    {
                        break;
                    }

                    // Loops back to the progress update for the next transaction.
                    position = 4;
                }

                // Every exit from the loop, whether finished, failed or cancelled, leads to the
                // close step, provided a handle still exists.
                position = 6;
            }
         

            // close connection
            if (position == 6 && _connectionHandle != null)
            {
                // the progress handle may be null when error occured
                // increase the progress
                if (progressInformationHandle != null)
                {
                    // Section shown before closing. When the handle was cleared by an abort, this
                    // block and the close are both skipped, and position stays at 6 so the final
                    // 100 percent update still runs.
                    _progressInformationServer.UpdateProgressRequest(context.RequestIdentifier, progressInformationHandle, DeviceModel.Localization.LocalizedStrings.ChildScan_Progress_Title, (progressStep * ++progressCurrentSection));

                    if (WaitForSequenceResponse(context, 7)) { storeSequenceState(); return; }
                }

                position = 7;
            }

            if (position == 7)
            {
                // ignore the result!!!
                _parentServer.CloseConnectionRequest(context.RequestIdentifier, _connectionHandle, new HartCloseRequestParameters());

                // The close result is not checked. Scan success or failure is already decided in
                // responseResult, and the handle is dropped regardless.
                if (WaitForSequenceResponse(context, 8)) { storeSequenceState(); return; }

                position = 8;
            }

            if (position == 8)
            {
                // cleanup
                _connectionHandle = null;
            }

            // scanning finished, the progress handle may be null when error occured
            // increase the progress to complete
            if (position <= 8 && progressInformationHandle != null)
            {
                // This block is reached from positions 4, 6 and 8, covering a failed open, an
                // aborted connection and a normal close. Each of those ends with the bar at 100.
                _progressInformationServer.UpdateProgressRequest(context.RequestIdentifier, progressInformationHandle, DeviceModel.Localization.LocalizedStrings.ChildScan_Progress_Title, 100);

                if (WaitForSequenceResponse(context, 9)) { storeSequenceState(); return; }

                position = 9;
            }

            // close the progress
            if (position == 9)
            {
                // Runs only when the progress request was created, because position 9 is set only
                // inside the guarded block above.
                _progressInformationServer.CloseProgressRequest(context.RequestIdentifier, progressInformationHandle);

                if (WaitForSequenceResponse(context, 10)) { storeSequenceState(); return; }

                position = 10;
            }

            if (position == 10)
            {
                // cleanup
                progressInformationHandle = null;
            }

            // create response based on scanned information
            {
                // A null scannedDeviceInformation, from failure, cancellation, abort or an
                // unsuccessful transaction, still produces an empty HART result. The client never
                // receives a null device list.
                foundDeviceInformation = scannedDeviceInformation != null ? scannedDeviceInformation.GetFoundDevicesInformation() : new HartFoundDevicesInformation();
            }


            // send out the result
            _scanningClient.ScanFinishedNotification(responseResult, scanningHandle, foundDeviceInformation);

            // The finished scan's handle leaves the active list, so a late cancel no longer finds
            // it.
            _activeScanningHandle.Remove(scanningHandle);

            // Removed after the notification so no new scan can become the running one before this
            // one has reported.
            _communicationScanPendingRequestQueue.Remove(context.RequestIdentifier);

            // Resuming the next waiting scan comes after this scan has left the pending list.
            // Otherwise the resumed scan would find the list still occupied when it re-adds
            // itself.
            ContinueWaitingScanRequest();

            LogTrace.Method.TerminateNormally(this, "Sequence_StartScan", context.RequestIdentifier);

            // Marks the context as done. PrepareSequenceContext rejects a disposed context, so the
            // same context cannot restart the sequence.
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

          

        /// <summary>
        /// Continue the waiting request in the queue
        /// </summary>
        private void ContinueWaitingScanRequest()
        {
            if (_communicationScanWaitingRequestQueue.Count > 0)
            {
                // The oldest waiting scan is resumed first, so queued scans run in arrival order.
                int requestId = _communicationScanWaitingRequestQueue.First();

                CoRoutine.ContinueSequence(requestId);

                // Removed after resuming. By then the resumed scan may already have removed
                // itself, and removing a missing value has no effect.
                _communicationScanWaitingRequestQueue.Remove(requestId);
            }
        }


        /// <summary>
        /// Cancels the pending scanning request
        /// </summary>
        /// <param name="requestId">Request Identifier as defined in ICommunicationManagementServer</param>
        /// <param name="handle">Scanning handle of the request to cancel</param>
        void IScanningServer.CancelRequest(int requestId, ScanningHandle handle)
        {
            // remove canceled request 
            if (_activeScanningHandle.Contains(handle))
            {
                // Removing the handle is the only cancellation signal. A running scan notices it
                // before its next transaction, and a queued scan notices it when resumed. An
                // unknown or already finished handle is still acknowledged as a success.
                _activeScanningHandle.Remove(handle);
            }

            // send response
            _scanningClient.CancelResponse(requestId, CoDIAException.Success, handle);
        }


        #endregion


        #region ICommunicationManagementServer Members


        /// <summary>
        /// Sets the parent TransactionServer to this child service
        /// </summary>
        public ITransactionManagementServer ParentTransactionManagementServer
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);
                // Each collaborator may be assigned only once. A second assignment fails the
                // contract instead of silently replacing a connection partner.
                DbC.Ensure(this, _parentServer == null, "Parent communication server is already set");

                _parentServer = value;
            }
        }

        /// <summary>
        /// Sets the child TransactionClient to this child service
        /// </summary>
        public ITransactionManagementClient ChildTransactionManagementClient
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);
                DbC.Ensure(this, _childClient == null, "Child communication client is already set");

                _childClient = value;
            }
        }

        /// <summary>
        /// Sets the ScanningClient to this child service
        /// </summary>
        public IScanningClient ScanningClient
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);
                DbC.Ensure(this, _scanningClient == null, "Scanning client is already set");

                _scanningClient = value;
            }
        }

        /// <summary>
        /// Set the messaging server to this communication service
        /// </summary>
        public IMessagingServer MessagingServer
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);
                DbC.Ensure(this, _messagingServer == null, "MessagingServer is already set");

                _messagingServer = value;
            }
        }

        /// <summary>
        /// Sets the progress information server
        /// </summary>
        public IProgressInformationServer ProgressInformationServer
        {
            set
            {
                DbC.RequireParameterNotNull(this, value);
                DbC.Ensure(this, _progressInformationServer == null, "ProgressInformationServer is already set");

                _progressInformationServer = value;
            }
        }


        /// <summary>
        /// Aborts a connection
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="handle">Connection handle</param>
        /// <param name="parameters">Abort request parameters</param>
        void ICommunicationManagementServer.AbortConnectionRequest(int requestId, ConnectionHandle handle, AbortRequestParameters parameters)
        {
            LogTrace.Method.Enter(this, "AbortConnectionRequest", new string[] { "requestId", "handle", "parameters" }, new object[] { requestId, handle, parameters });

            // Pure pass-through. The parent's response comes back through AbortConnectionResponse,
            // which forwards it to the child client.
            _parentServer.AbortConnectionRequest(requestId, handle, parameters);

            LogTrace.Method.TerminateNormally(this);
        }


        /// <summary>
        /// Closes an open connection
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="handle">Connection handle</param>
        /// <param name="parameters">Close request parameters</param>
        void ICommunicationManagementServer.CloseConnectionRequest(int requestId, ConnectionHandle handle, CloseRequestParameters parameters)
        {
            LogTrace.Method.Enter(this, "CloseConnectionRequest", new string[] { "requestId", "handle", "parameters" }, new object[] { requestId, handle, parameters });

            // Unlike abort, close runs as a sequence, because CloseConnectionResponse resumes
            // sequences by request identifier rather than forwarding directly.
            Sequence_CloseConnection(null, requestId, handle, parameters);

            LogTrace.Method.TerminateNormally(this);
        }


        /// <summary>
        /// Sequence that handles closing a connection
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="handle">Connection handle to close</param>
        /// <param name="parameters">Close parameters</param>
        private void Sequence_CloseConnection(SequenceContext context, int requestId, ConnectionHandle handle, CloseRequestParameters parameters)
        {
            context = PrepareSequenceContext(context, Sequence_CloseConnection_Proxy);
            CoRoutine.ExecuteSequence(context, new object[] { requestId, handle, parameters });
        }

        /// <summary>
        /// Resumes the close connection sequence with the stored arguments
        /// </summary>
        /// <param name="context">Sequence context</param>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_CloseConnection_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_CloseConnection_Impl(context, (int)sequenceParameters[0], (ConnectionHandle)sequenceParameters[1], (CloseRequestParameters)sequenceParameters[2]);
        }

        /// <summary>
        /// Close connection sequence implementation
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="handle">Connection handle to close</param>
        /// <param name="parameters">Close parameters</param>
        [SynchronousExecutionAllowed]
        private void Sequence_CloseConnection_Impl(SequenceContext context, int requestId, ConnectionHandle handle, CloseRequestParameters parameters)
        {
            StartSequenceStep(context, 1);

            if (context.ExecutionPosition == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_CloseConnection", new string[] { "requestId", "ConnectionHandle", "CloseRequestParameters" }, new object[] { requestId, handle, parameters });

                /// Step: Send Request To Underlying Service
                _parentServer.CloseConnectionRequest(context.RequestIdentifier, handle, parameters);

                /// Step: Yield execution till we get reponse from underlying service
                if (WaitForSequenceResponse(context, 1))
                {
                    // Arguments are stored only when suspending. When the reply arrived inline,
                    // the locals are still valid and the response is sent at once.
                    StoreSequenceParameters(context, requestId, handle, parameters);
                    return;
                }
            }

            /// Generate Response.
            _childClient.CloseConnectionResponse(requestId, context.ExecutionResult.Result.ResponseCode, ((object[])context.ExecutionResult.Result.ResponseParameters)[0] as CloseResponseParameters);


            LogTrace.Method.TerminateNormally(this, "Sequence_CloseConnection", context.RequestIdentifier);

            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }



        /// <summary>
        /// Protect connection (for user action)
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="handle">Connection handle</param>
        void ICommunicationManagementServer.ProtectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, "ProtectConnectionRequest", new string[] { "requestId", "handle" }, new object[] { requestId, handle });

            // Protect and unprotect replies arrive through ProtectConnectionResponse and
            // UnprotectConnectionResponse, which forward straight to the child.
            _parentServer.ProtectConnectionRequest(requestId, handle);

            LogTrace.Method.TerminateNormally(this, "ProtectConnectionRequest", requestId);
        }


        /// <summary>
        /// Unprotect a connection (for user action)
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="handle">Connection handle</param>
        void ICommunicationManagementServer.UnprotectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, "UnprotectConnectionRequest", new string[] { "requestId", "handle" }, new object[] { requestId, handle });

            _parentServer.UnprotectConnectionRequest(requestId, handle);

            LogTrace.Method.TerminateNormally(this, "UnprotectConnectionRequest", requestId);
        }


        /// <summary>
        /// Opens a connection to a specific channel
        /// </summary>
        /// <param name="requestId">Request identifier</param>
        /// <param name="clientReference">Client reference. A client may provide a client reference that is reflected within all 
        /// notifications, eases connection management for the client module</param>
        /// <param name="connectionName">Identifier of the connection. Unique within the communication framework</param>
        /// <param name="parameters">Open request parmaters</param>
        void ICommunicationManagementServer.OpenConnectionRequest(int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            LogTrace.Method.Enter(this, "OpenConnectionRequest", new string[] { "requestId", "clientReference", "connectionName", "parameters" }, new object[] { requestId, clientReference, connectionName, parameters });

            Sequence_OpenConnection(null, requestId, clientReference, connectionName, parameters);

            LogTrace.Method.TerminateNormally(this);

        }

        /// <summary>
        /// Sequence_OpenConnection
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId"></param>
        /// <param name="clientReference"></param>
        /// <param name="connectionName"></param>
        /// <param name="parameters"></param>
        private void Sequence_OpenConnection(SequenceContext context, int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            context = PrepareSequenceContext(context, Sequence_OpenConnection_Proxy);
            CoRoutine.ExecuteSequence(context, new object[] { requestId, clientReference, connectionName, parameters });
        }

        /// <summary>
        /// Resumes the open connection sequence with the stored arguments
        /// </summary>
        /// <param name="context">Sequence context</param>
        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_OpenConnection_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_OpenConnection_Impl(context, (int)sequenceParameters[0], (int)sequenceParameters[1], (string)sequenceParameters[2], (OpenRequestParameters)sequenceParameters[3]);
        }

        /// <summary>
        /// Open connection sequence implementation
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId"></param>
        /// <param name="clientReference"></param>
        /// <param name="connectionName"></param>
        /// <param name="parameters"></param>
        [SynchronousExecutionAllowed]
        private void Sequence_OpenConnection_Impl(SequenceContext context, int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            StartSequenceStep(context, 1);

            if (context.ExecutionPosition == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_OpenConnection", new string[] { "requestId", "clientReference", "connectionName", "parameters" }, new object[] { requestId, clientReference, connectionName, parameters });

                /// Step: Send Request To Underlying Service
                _parentServer.OpenConnectionRequest(context.RequestIdentifier, clientReference, connectionName, parameters);

                /// Step: Yield execution till we get reponse from underlying service
                if (WaitForSequenceResponse(context, 1))
                {
                    StoreSequenceParameters(context, requestId, clientReference, connectionName, parameters);
                    return;
                }
            }

            /// Generate Response.
            _childClient.OpenConnectionResponse(requestId, context.ExecutionResult.Result.ResponseCode, ((object[])context.ExecutionResult.Result.ResponseParameters)[0] as ConnectionHandle, ((object[])context.ExecutionResult.Result.ResponseParameters)[1] as OpenResponseParameters);

            LogTrace.Method.TerminateNormally(this, "Sequence_OpenConnection", context.RequestIdentifier);

            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }


        /// <summary>
        /// Register scan request
        /// </summary>
        /// <param name="requestId">Request Id</param>
        void ICommunicationManagementServer.RegisterRequest(int requestId)
        {
            LogTrace.Method.Enter(this, "RegisterRequest", new string[] { "requestId" }, new object[] { requestId });

            Sequence_Register(null, requestId);

            LogTrace.Method.TerminateNormally(this, "RegisterRequest", requestId);
        }


        /// <summary>
        /// Sequence_Register
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId">Request id</param>
        private void Sequence_Register(SequenceContext context, int requestId)
        {
            context = PrepareSequenceContext(context, Sequence_Register_Proxy);
            CoRoutine.ExecuteSequence(context, new object[] { requestId });
        }

        /// <summary>
        /// Resumes the register sequence with the stored arguments
        /// </summary>
        /// <param name="context">Sequence context</param>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_Register_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_Register_Impl(context, (int)sequenceParameters[0]);
        }

        /// <summary>
        /// Register sequence implementation
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId">Request id</param>
        [SynchronousExecutionAllowed]
        private void Sequence_Register_Impl(SequenceContext context, int requestId)
        {
            StartSequenceStep(context, 1);

            if (context.ExecutionPosition == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_Register", new string[] { "requestId" }, new object[] { requestId });

                /// Step: Send Request To Underlying Service
                _parentServer.RegisterRequest(context.RequestIdentifier);

                /// Step: Yield execution till we get reponse from underlying service
                if (WaitForSequenceResponse(context, 1))
                {
                    StoreSequenceParameters(context, requestId);
                    return;
                }
            }

            /// Generate Response.
            _childClient.RegisterResponse(requestId, context.ExecutionResult.Result.ResponseCode);

            LogTrace.Method.TerminateNormally(this, "Sequence_Register", context.RequestIdentifier);

            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }


        /// <summary>
        /// Unregister scan request
        /// </summary>
        /// <param name="requestId">Request Id</param>
        void ICommunicationManagementServer.UnregisterRequest(int requestId)
        {
            LogTrace.Method.Enter(this, "UnregisterRequest", new string[] { "requestId" }, new object[] { requestId });

            Sequence_Unregister(null, requestId);

            LogTrace.Method.TerminateNormally(this, "UnregisterRequest", requestId);
        }


        /// <summary>
        /// Sequence_Unregister
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId">Request id</param>
        private void Sequence_Unregister(SequenceContext context, int requestId)
        {
            context = PrepareSequenceContext(context, Sequence_Unregister_Proxy);
            CoRoutine.ExecuteSequence(context, new object[] { requestId });
        }

        /// <summary>
        /// Resumes the unregister sequence with the stored arguments
        /// </summary>
        /// <param name="context">Sequence context</param>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_Unregister_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_Unregister_Impl(context, (int)sequenceParameters[0]);
        }

        /// <summary>
        /// Unregister sequence implementation
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId">Request id</param>
        [SynchronousExecutionAllowed]
        private void Sequence_Unregister_Impl(SequenceContext context, int requestId)
        {
            StartSequenceStep(context, 1);

            if (context.ExecutionPosition == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_Unregister", new string[] { "requestId" }, new object[] { requestId });

                /// Step: Send Request To Underlying Service
                _parentServer.UnregisterRequest(context.RequestIdentifier);

                /// Step: Yield execution till we get reponse from underlying service
                if (WaitForSequenceResponse(context, 1))
                {
                    StoreSequenceParameters(context, requestId);
                    return;
                }
            }

            /// Generate Response.
            _childClient.UnregisterResponse(requestId, context.ExecutionResult.Result.ResponseCode);

            LogTrace.Method.TerminateNormally(this, "Sequence_Unregister", context.RequestIdentifier);

            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        #endregion


        #region ITransactionManagementServer Members


        /// <summary>
        /// Executes a transaction sequence
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="handle">Server connection handle to receive transactions</param>
        /// <param name="lockReference">Lock reference (provide if the connection is locked)</param>
        /// <param name="transactions">Transaction array to be executed</param>
        void ITransactionManagementServer.ExecuteTransactionsRequest(int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            LogTrace.Method.Enter(this, "ExecuteTransactionsRequest", new string[] { "requestId", "handle", "lockReference", "transactions" }, new object[] { requestId, handle, lockReference, transactions });

            Sequence_ExecuteTransactions(null, requestId, handle, lockReference, transactions);

            LogTrace.Method.TerminateNormally(this);
        }


        /// <summary>
        /// Sequence_ExecuteTransactions
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId"></param>
        /// <param name="handle"></param>
        /// <param name="lockReference"></param>
        /// <param name="transactions"></param>
        private void Sequence_ExecuteTransactions(SequenceContext context, int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            context = PrepareSequenceContext(context, Sequence_ExecuteTransactions_Proxy);
            CoRoutine.ExecuteSequence(context, new object[] { requestId, handle, lockReference, transactions });
        }

        /// <summary>
        /// Resumes the execute transactions sequence with the stored arguments
        /// </summary>
        /// <param name="context">Sequence context</param>
        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_ExecuteTransactions_Proxy(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_ExecuteTransactions_Impl(context, (int)sequenceParameters[0], (ConnectionHandle)sequenceParameters[1], (string)sequenceParameters[2], (TransactionRequestBase[])sequenceParameters[3]);
        }

        /// <summary>
        /// Execute transactions sequence implementation
        /// </summary>
        /// <param name="context">Sequence context</param>
        /// <param name="requestId"></param>
        /// <param name="handle"></param>
        /// <param name="lockReference"></param>
        /// <param name="transactions"></param>
        [SynchronousExecutionAllowed]
        private void Sequence_ExecuteTransactions_Impl(SequenceContext context, int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            StartSequenceStep(context, 1);

            if (context.ExecutionPosition == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_ExecuteTransactions", new string[] { "RequestIdentifier", "serviceRequestId", "handle", "lockReference", "transactions" }, new object[] { context.RequestIdentifier, requestId, handle, lockReference, transactions });

                /// Step: Send Request To Underlying Service
                _parentServer.ExecuteTransactionsRequest(context.RequestIdentifier, handle, lockReference, transactions);

                /// Step: Yield execution till we get reponse from underlying service
                if (WaitForSequenceResponse(context, 1))
                {
                    StoreSequenceParameters(context, requestId, handle, lockReference, transactions);
                    return;
                }
            }

            /// Generate Response.
            _childClient.ExecuteTransactionsResponse(requestId, context.ExecutionResult.Result.ResponseCode, handle, ((object[])context.ExecutionResult.Result.ResponseParameters)[1] as TransactionResponseBase[]);

            LogTrace.Method.TerminateNormally(this, "Sequence_ExecuteTransactions", context.RequestIdentifier);

            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }


        /// <summary>
        /// Locks a connection 
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="handle">Connection handle</param>
        void ITransactionManagementServer.LockConnectionRequest(int requestId, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, "LockConnectionRequest", new string[] { "requestId", "handle" }, new object[] { requestId, handle });

            // Lock and unlock do not use sequences. The parent's replies are forwarded to the
            // child by LockConnectionResponse and UnlockConnectionResponse.
            _parentServer.LockConnectionRequest(requestId, handle);

            LogTrace.Method.TerminateNormally(this, "LockConnectionRequest", requestId);
        }

        /// <summary>
        /// Unlocks a connection.
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="handle">Connection lock</param>
        /// <param name="lockReference">Lock reference parameter</param>
        void ITransactionManagementServer.UnlockConnectionRequest(int requestId, ConnectionHandle handle, string lockReference)
        {
            LogTrace.Method.Enter(this, "UnlockConnectionRequest", new string[] { "requestId", "handle", "lockReference" }, new object[] { requestId, handle, lockReference });

            _parentServer.UnlockConnectionRequest(requestId, handle, lockReference);

            LogTrace.Method.TerminateNormally(this, "UnlockConnectionRequest", requestId);
        }


        #endregion



    


        #region ICommunicationManagementClient Members



        /// <summary>
        /// Receive abort Request
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="result">Abort response code</param>
        /// <param name="parameters">Abort Response Parameters</param>
        void ICommunicationManagementClient.AbortConnectionResponse(int requestId, CoDIAException result, AbortResponseParameters parameters)
        {
            LogTrace.Method.Enter(this, "AbortConnectionResponse", new string[] { "requestId", "result", "parameters" }, new object[] { requestId, result, parameters });

            _childClient.AbortConnectionResponse(requestId, result, parameters);

            LogTrace.Method.TerminateNormally(this, "AbortConnectionResponse", requestId);
        }


        /// <summary>
        /// Receives close response 
        /// </summary>
        /// <param name="requestId">Request identifier</param>
        /// <param name="result">Close response code</param>
        /// <param name="parameters">Close response parameters</param>
        void ICommunicationManagementClient.CloseConnectionResponse(int requestId, CoDIAException result, CloseResponseParameters parameters)
        {
            LogTrace.Method.Enter(this, "CloseConnectionResponse", new string[] { "requestId", "result", "closeResponseParameters" }, new object[] { requestId, result, parameters });

            // Resumes whichever sequence owns the request identifier: either a child close or the
            // scan's own close step.
            CoRoutine.ContinueSequence(requestId, result, parameters);

            LogTrace.Method.TerminateNormally(this, "CloseConnectionResponse", requestId);
        }


        /// <summary>
        /// Notifies about a aborted connection
        /// </summary>
        /// <param name="handle">Aborted connection's handle</param>
        /// <param name="parameters">Abort parameters</param>
        void ICommunicationManagementClient.ConnectionAbortedNotification(ConnectionHandle handle, AbortResponseParameters parameters)
        {
            LogTrace.Method.Enter(this, "ConnectionAbortedNotification", new string[] { "handle", "parameters" }, new object[] { handle, parameters });

            // The abort of the scan's own connection is absorbed here, not forwarded. Clearing the
            // handle makes the running scan end as failed and skip its close request.
            if (handle == _connectionHandle)
            {
                _connectionHandle = null;
            }
            else
            {
                _childClient.ConnectionAbortedNotification(handle, parameters);
            }

            LogTrace.Method.TerminateNormally(this);
        }


        /// <summary>
        /// Notifies that a connection is closing
        /// </summary>
        /// <param name="handle">Connection handle of closed connection</param>
        void ICommunicationManagementClient.ConnectionClosingNotification(ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, "ConnectionClosingNotification", new string[] { "handle" }, new object[] { handle });

            // Closing of the scan's own connection is not reported to the child, which never
            // opened it.
            if (handle != _connectionHandle)
            {
                _childClient.ConnectionClosingNotification(handle);
            }

            LogTrace.Method.TerminateNormally(this);
        }



        /// <summary>
        /// Notifies that communication was enabled by user action
        /// </summary>
        void ICommunicationManagementClient.CommunicationEnabledNotification()
        {
            LogTrace.Method.Enter(this, "CommunicationEnabledNotification");

            _childClient.CommunicationEnabledNotification();

            LogTrace.Method.TerminateNormally(this, "CommunicationEnabledNotification");
        }

        /// <summary>
        /// Notifies that communication was disabled by user action
        /// </summary>
        void ICommunicationManagementClient.CommunicationDisabledNotification()
        {
            LogTrace.Method.Enter(this, "CommunicationDisabledNotification");

            _childClient.CommunicationDisabledNotification();

            LogTrace.Method.TerminateNormally(this, "CommunicationDisabledNotification");
        }


        /// <summary>
        /// Notifies change in the protect state of a connection.
        /// </summary>
        /// <param name="handle">Connection handle</param>
        /// <param name="newState">true, if connection is protected, false otherwise</param>
        void ICommunicationManagementClient.ProtectedStateChangedNotification(ConnectionHandle handle, bool newState)
        {
            LogTrace.Method.Enter(this, "ProtectedStateChangedNotification", new string[] { "handle", "newState" }, new object[] { handle, newState });

            _childClient.ProtectedStateChangedNotification(handle, newState);

            LogTrace.Method.TerminateNormally(this, "ProtectedStateChangedNotification", handle);
        }

        /// <summary>
        /// Protect connection response (for user action)
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="result">Response result</param>
        /// <param name="handle">Connection handle</param>
        void ICommunicationManagementClient.ProtectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, "ProtectConnectionResponse", new string[] { "requestId", "result", "handle" }, new object[] { requestId, result, handle });

            _childClient.ProtectConnectionResponse(requestId, result, handle);

            LogTrace.Method.TerminateNormally(this, "ProtectConnectionResponse", requestId);
        }

        /// <summary>
        /// Unprotect connection response (for user action)
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="result">Response result</param>
        /// <param name="handle">Connection handle</param>
        void ICommunicationManagementClient.UnprotectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, "UnprotectConnectionResponse", new string[] { "requestId", "result", "handle" }, new object[] { requestId, result, handle });

            _childClient.UnprotectConnectionResponse(requestId, result, handle);

            LogTrace.Method.TerminateNormally(this, "UnprotectConnectionResponse", requestId);
        }

        



        /// <summary>
        /// Response for open connection request
        /// </summary>
        /// <param name="requestId">Request Identifier</param>
        /// <param name="result">Result</param>
        /// <param name="handle">Handle</param>
        /// <param name="parameters">Parameters</param>
        void ICommunicationManagementClient.OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, OpenResponseParameters parameters)
        {
            LogTrace.Method.Enter(this, "OpenConnectionResponse", new string[] { "requestId", "result", "handle", "parameters" }, new object[] { requestId, result, handle, parameters });

            // The handle and parameters become ResponseParameters [0] and [1] of the resumed
            // sequence, in this order.
            CoRoutine.ContinueSequence(requestId, result, handle, parameters);

            LogTrace.Method.TerminateNormally(this, "OpenConnectionResponse", requestId);
        }



        /// <summary>
        /// Register Response Notification
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="result">Request Response result</param>
        void ICommunicationManagementClient.RegisterResponse(int requestId, CoDIAException result)
        {
            LogTrace.Method.Enter(this, "RegisterResponse", new string[] { "requestId", "result" }, new object[] { requestId, result });

            CoRoutine.ContinueSequence(requestId, result);

            LogTrace.Method.TerminateNormally(this, "RegisterResponse", requestId);
        }



        /// <summary>
        /// Unregister Response Notification
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="result">Response result</param>
        void ICommunicationManagementClient.UnregisterResponse(int requestId, CoDIAException result)
        {
            LogTrace.Method.Enter(this, "UnregisterResponse", new string[] { "requestId", "result" }, new object[] { requestId, result });

            CoRoutine.ContinueSequence(requestId, result);

            LogTrace.Method.TerminateNormally(this, "UnregisterResponse", requestId);
        }


        #endregion


        #region ITransactionManagementClient Members


        /// <summary>
        /// Response for execute transaction sequence
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="result">Response code</param>
        /// <param name="handle">Connection handle</param>
        /// <param name="transactionResponses">Array of transactions</param>
        void ITransactionManagementClient.ExecuteTransactionsResponse(int requestId, CoDIAException result, ConnectionHandle handle, TransactionResponseBase[] transactionResponses)
        {
            LogTrace.Method.Enter(this, "ExecuteTransactionsResponse", new string[] { "requestId", "result", "handle", "transactionResponses" }, new object[] { requestId, result, handle, transactionResponses });

            // The handle and responses become ResponseParameters [0] and [1]. The scan and
            // transaction sequences read the responses from [1].
            CoRoutine.ContinueSequence(requestId, result, handle, transactionResponses);

            LogTrace.Method.TerminateNormally(this, "ExecuteTransactionsResponse", requestId);
        }


        /// <summary>
        /// Response to lock connection request
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="result">Response result</param>
        /// <param name="handle">Connection handle</param>
        /// <param name="lockReference">Lock reference value</param>
        void ITransactionManagementClient.LockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, string lockReference)
        {
            LogTrace.Method.Enter(this, "LockConnectionResponse", new string[] { "requestId", "result", "handle", "lockReference" }, new object[] { requestId, result, handle, lockReference });

            _childClient.LockConnectionResponse(requestId, result, handle, lockReference);

            LogTrace.Method.TerminateNormally(this, "LockConnectionResponse", requestId);
        }

        /// <summary>
        /// Notifies a change in connection locking state.
        /// </summary>
        /// <param name="handle">Connection handle</param>
        /// <param name="newLockState">true, if connection is locked, false otherwise</param>
        void ITransactionManagementClient.LockStateChangedNotification(ConnectionHandle handle, bool newLockState)
        {
            LogTrace.Method.Enter(this, "LockStateChangedNotification", new string[] { "handle", "newLockState" }, new object[] { handle, newLockState });

            _childClient.LockStateChangedNotification(handle, newLockState);

            LogTrace.Method.TerminateNormally(this, "LockStateChangedNotification", handle);
        }


        /// <summary>
        /// Response to unlock a connection request.
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <param name="result">Response result</param>
        /// <param name="handle">Connection handle</param>
        void ITransactionManagementClient.UnlockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            LogTrace.Method.Enter(this, "UnlockConnectionResponse", new string[] { "requestId", "result", "handle" }, new object[] { requestId, result, handle });

            _childClient.UnlockConnectionResponse(requestId, result, handle);

            LogTrace.Method.TerminateNormally(this, "UnlockConnectionResponse", requestId);
        }



        #endregion

    }
}
