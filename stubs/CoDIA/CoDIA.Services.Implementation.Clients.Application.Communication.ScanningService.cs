// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Application.Communication.ScanningService (client side of the scanning service).
// The client receives the scanning server's answers and resumes the sequence waiting under the request
// id with a typed response (ScanningClientData); ScanFinishedNotification is raised as an event.
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.Communication.ScanningService;

namespace CoDIA.Services.Implementation.Clients.Application.Communication.ScanningService
{
    public delegate void ScanFinishedNotificationHandler(CoDIAException result, ScanningHandle handle, FoundDevicesInformation devices);

    /// <summary>
    /// Typed scanning answers; ResponseParameters are {handle}.
    /// </summary>
    public static class ScanningClientData
    {
        public class StartScanResponse : AsyncResult
        {
            private readonly ScanningHandle _handle;

            public StartScanResponse(int requestId, CoDIAException responseCode, ScanningHandle handle)
                : base(requestId, responseCode, handle)
            {
                _handle = handle;
            }

            public ScanningHandle Handle
            {
                get { return _handle; }
            }
        }

        public class CancelResponse : AsyncResult
        {
            private readonly ScanningHandle _handle;

            public CancelResponse(int requestId, CoDIAException responseCode, ScanningHandle handle)
                : base(requestId, responseCode, handle)
            {
                _handle = handle;
            }

            public ScanningHandle Handle
            {
                get { return _handle; }
            }
        }
    }

    /// <summary>
    /// Client of a scanning server.
    /// </summary>
    public class ScanningClient : IScanningClient, IAbstractClient
    {
        public event ScanFinishedNotificationHandler ScanFinished;

        public ScanningClient()
        {
        }

        public virtual void StartScanResponse(int requestId, CoDIAException result, ScanningHandle handle)
        {
            CoRoutine.ContinueSequence(requestId, new ScanningClientData.StartScanResponse(requestId, result, handle));
        }

        public virtual void CancelResponse(int requestId, CoDIAException result, ScanningHandle handle)
        {
            CoRoutine.ContinueSequence(requestId, new ScanningClientData.CancelResponse(requestId, result, handle));
        }

        public virtual void ScanFinishedNotification(CoDIAException result, ScanningHandle handle, FoundDevicesInformation devices)
        {
            ScanFinishedNotificationHandler handler = ScanFinished;
            if (handler != null)
            {
                handler(result, handle, devices);
            }
        }
    }
}
