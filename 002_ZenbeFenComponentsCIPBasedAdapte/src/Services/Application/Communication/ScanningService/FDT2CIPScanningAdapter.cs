using System;

using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Implementation.Clients.Application.Communication.ScanningService;
using ZenbeFen.Components.CIPBasedAdapter.Services.Application.Communication.TransactionManagementService;

namespace ZenbeFen.Components.CIPBasedAdapter.Services.Application.Communication.ScanningService
{
    /// <summary>
    /// Scanning half of the FDT2CIPBasedAdapter: scan requests of the scanning client go to the
    /// scanning server with the request identifier of their own sequence; the answers come back
    /// through ScanningClientForServer and are handed to the scanning client under its request
    /// identifier. Scanning handles are passed on unchanged; the found CIP devices go to the client as
    /// the ScanIdentifications document for the child DTM (FdtFoundDevicesInformation).
    /// </summary>
    public class FDT2CIPScanningAdapter : IScanningServer
    {
        #region Constants

        /// <summary>
        /// Bus category of the scan result: the CIP bus category.
        /// </summary>
        const string CIP_BUS_CATEGORY = "6CD80F51-019D-4E60-AEAC-B10144943B4B";

        #endregion Constants

        #region Private Data Fields

        /// <summary>
        /// Scanning server the scans go to (may be null when not bound).
        /// </summary>
        IScanningServer _scanningServer;
        ScanningClient _scanningClientForServer = new ScanningClient();
        IScanningClient _scanningClient;

        #endregion Private Data Fields

        #region Properties

        public IScanningServer ScanningServer
        {
            set { _scanningServer = value; }
        }

        public IScanningClient ScanningClient
        {
            set { _scanningClient = value; }
        }

        /// <summary>
        /// The client the scanning server answers to.
        /// </summary>
        public ScanningClient ScanningClientForServer
        {
            get { return _scanningClientForServer; }
        }

        #endregion Properties

        #region Notifications

        /// <summary>
        /// Attaches the end-of-scan handler to ScanningClientForServer; it is detached first, so a
        /// repeated call does not attach it twice.
        /// </summary>
        public void RegisterScanningNotification()
        {
            _scanningClientForServer.ScanFinished -= new ScanFinishedNotificationHandler(ScanFinishedNotificationFunction);
            _scanningClientForServer.ScanFinished += new ScanFinishedNotificationHandler(ScanFinishedNotificationFunction);
        }

        /// <summary>
        /// Detaches the end-of-scan handler.
        /// </summary>
        public void UnregisterNotification()
        {
            _scanningClientForServer.ScanFinished -= new ScanFinishedNotificationHandler(ScanFinishedNotificationFunction);
        }

        /// <summary>
        /// A failed scan gives the ScanIdentifications document in the "error" state.
        /// </summary>
        private void ScanFinishedNotificationFunction(CoDIAException result, ScanningHandle handle, FoundDevicesInformation devices)
        {
            bool successful = (result == null || result.IsSuccess());
            _scanningClient.ScanFinishedNotification(result, handle, CIPXMLTransformer.BuildScanIdentifications(CIP_BUS_CATEGORY, successful ? devices : null));
        }

        #endregion Notifications

        #region IScanningServer Members

        public void StartScanRequest(int requestId)
        {
            LogTrace.Communication.Enter(this, "StartScanRequest", requestId);
            FDT2CIPBasedAdapter.Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _scanningServer.StartScanRequest(serverRequestId); },
                delegate(AsyncResult result)
                {
                    ScanningClientData.StartScanResponse response = (ScanningClientData.StartScanResponse)result;
                    _scanningClient.StartScanResponse(requestId, response.ResponseCode, response.Handle);
                });
            LogTrace.Communication.TerminateNormally(this, "StartScanRequest");
        }

        public void StartScanRequest(int requestId, ScanParameters parameters)
        {
            LogTrace.Communication.Enter(this, "StartScanRequest", requestId, parameters);
            FDT2CIPBasedAdapter.Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _scanningServer.StartScanRequest(serverRequestId, parameters); },
                delegate(AsyncResult result)
                {
                    ScanningClientData.StartScanResponse response = (ScanningClientData.StartScanResponse)result;
                    _scanningClient.StartScanResponse(requestId, response.ResponseCode, response.Handle);
                });
            LogTrace.Communication.TerminateNormally(this, "StartScanRequest");
        }

        public void CancelRequest(int requestId, ScanningHandle handle)
        {
            LogTrace.Communication.Enter(this, "CancelRequest", requestId, handle);
            FDT2CIPBasedAdapter.Sequence_ForwardRequest(null,
                delegate(int serverRequestId) { _scanningServer.CancelRequest(serverRequestId, handle); },
                delegate(AsyncResult result)
                {
                    ScanningClientData.CancelResponse response = (ScanningClientData.CancelResponse)result;
                    _scanningClient.CancelResponse(requestId, response.ResponseCode, response.Handle);
                });
            LogTrace.Communication.TerminateNormally(this, "CancelRequest");
        }

        #endregion IScanningServer Members
    }
}
