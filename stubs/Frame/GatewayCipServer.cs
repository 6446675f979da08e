// Stand-in for the simulated gateway's CIP server as the frame binds it for part 002's FDT2CIPPort (alias
// "FDT2CIPPort"): CIP connections and data exchanges with the gateway's HART object, and a scan that finds
// the gateway itself.
using System.Collections.Generic;
using CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.ScanningService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;

namespace FdtFrame
{
    /// <summary>
    /// One binding of the gateway's CIP server: the transaction client or the scanning client of
    /// the port that requires it. Every answer is posted to the frame's message loop.
    /// </summary>
    public class GatewayCipServer : ITransactionManagementServer, IScanningServer
    {
        private readonly SimulatedGateway _gateway;
        private readonly FrameDispatcher _dispatcher;
        private readonly HashSet<ConnectionHandle> _open = new HashSet<ConnectionHandle>();

        public GatewayCipServer(SimulatedGateway gateway, FrameDispatcher dispatcher)
        {
            _gateway = gateway;
            _dispatcher = dispatcher;
        }

        public ITransactionManagementClient Client { get; set; }

        public IScanningClient ScanningClient { get; set; }

        /// <summary>
        /// The gateway's identity and address as a found CIP device.
        /// </summary>
        public CIPFoundDeviceInformation GatewayDevice
        {
            get
            {
                GatewayIdentity identity = _gateway.Identity;
                CIPDevice device = new CIPDevice(new CIPDeviceIdentity
                {
                    vendorID = identity.VendorId,
                    deviceType = identity.DeviceType,
                    productCode = identity.ProductCode,
                    majorRevision = identity.MajorRevision,
                    minorRevision = identity.MinorRevision,
                    serialNumber = identity.SerialNumber,
                    productName = identity.ProductName
                });
                return new CIPFoundDeviceInformation(device, new CIPPath(new CIPNodeID(new ExtendedIdentifier(_gateway.Address))));
            }
        }

        public void OpenConnectionRequest(int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            CIPOpenRequestParameters cip = parameters as CIPOpenRequestParameters;
            if (cip == null || cip.CIPPath == null || !_gateway.OwnsPath(cip.CIPPath.ToString()))
            {
                _dispatcher.Post(() => Client.OpenConnectionResponse(requestId, new CoDIAException("The gateway does not own the CIP path '" + (cip == null ? null : cip.CIPPath) + "'."), null, null));
                return;
            }
            ConnectionHandle handle = new ConnectionHandle(connectionName, clientReference);
            _open.Add(handle);
            _dispatcher.Post(() => Client.OpenConnectionResponse(requestId, CoDIAException.Success, handle, new CIPOpenResponseParameters(GatewayDevice.CIPDevice)));
        }

        public void ExecuteTransactionsRequest(int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            if (handle == null || !_open.Contains(handle))
            {
                _dispatcher.Post(() => Client.ExecuteTransactionsResponse(requestId, new InvalidConnectionHandleException(), handle, null));
                return;
            }
            List<TransactionResponseBase> responses = new List<TransactionResponseBase>();
            foreach (TransactionRequestBase transaction in transactions ?? new TransactionRequestBase[0])
            {
                DataExchangeRequest request = transaction as DataExchangeRequest;
                byte[] reply = new byte[0];
                byte status = request == null || request.CIPObjectAddress == null
                    ? SimulatedGateway.StatusServiceNotSupported
                    : _gateway.Execute(request.serviceCode, request.CIPObjectAddress.classID, request.CIPObjectAddress.instanceID,
                        request.CommunicationData == null ? new byte[0] : request.CommunicationData.byteArray, out reply);
                DataExchangeResponse response = new DataExchangeResponse(status, reply);
                response.communicationReference = request == null ? null : request.communicationReference;
                responses.Add(response);
            }
            _dispatcher.Post(() => Client.ExecuteTransactionsResponse(requestId, CoDIAException.Success, handle, responses.ToArray()));
        }

        public void CloseConnectionRequest(int requestId, ConnectionHandle handle, CloseRequestParameters parameters)
        {
            CoDIAException result = handle != null && _open.Remove(handle) ? CoDIAException.Success : new InvalidConnectionHandleException();
            _dispatcher.Post(() => Client.CloseConnectionResponse(requestId, result, new CIPCloseResponseParameters()));
        }

        public void AbortConnectionRequest(int requestId, ConnectionHandle handle, AbortRequestParameters parameters)
        {
            CoDIAException result = handle != null && _open.Remove(handle) ? CoDIAException.Success : new InvalidConnectionHandleException();
            _dispatcher.Post(() => Client.AbortConnectionResponse(requestId, result, new AbortResponseParameters()));
        }

        public void ProtectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            _dispatcher.Post(() => Client.ProtectConnectionResponse(requestId, CoDIAException.Success, handle));
        }

        public void UnprotectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            _dispatcher.Post(() => Client.UnprotectConnectionResponse(requestId, CoDIAException.Success, handle));
        }

        public void RegisterRequest(int requestId)
        {
            _dispatcher.Post(() => Client.RegisterResponse(requestId, CoDIAException.Success));
        }

        public void UnregisterRequest(int requestId)
        {
            _dispatcher.Post(() => Client.UnregisterResponse(requestId, CoDIAException.Success));
        }

        public void LockConnectionRequest(int requestId, ConnectionHandle handle)
        {
            _dispatcher.Post(() => Client.LockConnectionResponse(requestId, CoDIAException.Success, handle, "lock-" + requestId));
        }

        public void UnlockConnectionRequest(int requestId, ConnectionHandle handle, string lockReference)
        {
            _dispatcher.Post(() => Client.UnlockConnectionResponse(requestId, CoDIAException.Success, handle));
        }

        public void StartScanRequest(int requestId)
        {
            StartScanRequest(requestId, null);
        }

        /// <summary>
        /// A scan of the gateway's network finds the gateway itself.
        /// </summary>
        public void StartScanRequest(int requestId, ScanParameters parameters)
        {
            CIPScanningHandle handle = new CIPScanningHandle();
            CIPFoundDevicesInformation found = new CIPFoundDevicesInformation();
            found.Add(GatewayDevice);
            _dispatcher.Post(() => ScanningClient.StartScanResponse(requestId, CoDIAException.Success, handle));
            _dispatcher.Post(() => ScanningClient.ScanFinishedNotification(CoDIAException.Success, handle, found));
        }

        public void CancelRequest(int requestId, ScanningHandle handle)
        {
            _dispatcher.Post(() => ScanningClient.CancelResponse(requestId, CoDIAException.Success, handle));
        }
    }
}
