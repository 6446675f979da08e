// Stand-in for a CIP device application of the DTM (a client of part 002's CIP2FDTPort) and for a child CIP DTM
// below the gateway (a client of part 002's FDT2CIPPort, talking FDT CIP communication XML): the frame commands
// of the CIP based adapter's jobs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text.RegularExpressions;
using CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService;
using CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication;

namespace FdtFrame
{
    public static partial class FrameCommands
    {
        #region CIP device application (client of CIP2FDTPort)

        [FrameCommand("cip-open", "[node-id]")]
        private static void CipOpen(Frame frame, string[] args)
        {
            CipApplication application = CipApplication.Of(frame);
            OpenRequestParameters parameters = args.Length > 0
                ? new CIPOpenRequestParameters(string.Empty, new CIPPath(new CIPNodeID(new ExtendedIdentifier(args[0]))), CommunicationType.Active)
                : null;
            application.Run(server =>
            {
                server.RegisterRequest(application.NextRequestId());
                server.OpenConnectionRequest(application.NextRequestId(), 5, "CipApplication", parameters);
            });
        }

        [FrameCommand("cip-xchg", "<service> <class> <instance> [data-hex]")]
        private static void CipExchange(Frame frame, string[] args)
        {
            if (args.Length < 3)
            {
                frame.Print("usage: cip-xchg <service> <class> <instance> [data-hex]");
                return;
            }
            DataExchangeRequest request = new DataExchangeRequest(ParseByte(args[0]), new CIPObjectAddress(ParseUShort(args[1]), ParseUShort(args[2])),
                args.Length > 3 ? SimulatedGateway.FromHex(args[3]) : new byte[0]);
            CipApplication application = CipApplication.Of(frame);
            application.Run(server => server.ExecuteTransactionsRequest(application.NextRequestId(), application.Handle, null, new TransactionRequestBase[] { request }));
        }

        [FrameCommand("cip-close", "")]
        private static void CipClose(Frame frame, string[] args)
        {
            CipApplication application = CipApplication.Of(frame);
            application.Run(server =>
            {
                server.CloseConnectionRequest(application.NextRequestId(), application.Handle, new CIPCloseRequestParameters());
                server.UnregisterRequest(application.NextRequestId());
            });
        }

        #endregion

        #region child CIP DTM (client of FDT2CIPPort)

        [FrameCommand("cip-child-connect", "[node-id]")]
        private static void ChildConnect(Frame frame, string[] args)
        {
            string nodeId = args.Length > 0 ? args[0] : frame.Gateway.Address;
            ChildCipDtm.Of(frame).Connect(nodeId);
        }

        [FrameCommand("cip-child-xchg", "<reference> <service> <class> <instance> [data-hex]")]
        private static void ChildExchange(Frame frame, string[] args)
        {
            if (args.Length < 4)
            {
                frame.Print("usage: cip-child-xchg <reference> <service> <class> <instance> [data-hex]");
                return;
            }
            ChildCipDtm.Of(frame).Exchange(args[0], ParseByte(args[1]), ParseUShort(args[2]), ParseUShort(args[3]), args.Length > 4 ? args[4] : string.Empty);
        }

        [FrameCommand("cip-child-disconnect", "<reference>")]
        private static void ChildDisconnect(Frame frame, string[] args)
        {
            if (args.Length < 1)
            {
                frame.Print("usage: cip-child-disconnect <reference>");
                return;
            }
            ChildCipDtm.Of(frame).Disconnect(args[0]);
        }

        [FrameCommand("cip-child-abort", "<reference>")]
        private static void ChildAbort(Frame frame, string[] args)
        {
            if (args.Length < 1)
            {
                frame.Print("usage: cip-child-abort <reference>");
                return;
            }
            ChildCipDtm.Of(frame).Abort(args[0]);
        }

        [FrameCommand("cip-scan", "")]
        private static void ChildScan(Frame frame, string[] args)
        {
            ChildCipDtm.Of(frame).Scan();
        }

        #endregion

        internal static byte ParseByte(string text)
        {
            return (byte)ParseUShort(text);
        }

        internal static ushort ParseUShort(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? ushort.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : ushort.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// What the frame's two clients of part 002's ports share: a printing prefix, the closing and
    /// aborted notifications they print, and the state notifications they ignore.
    /// </summary>
    public abstract class FrameTransactionClient
    {
        protected readonly Frame _frame;
        private readonly string _prefix;

        protected FrameTransactionClient(Frame frame, string prefix)
        {
            _frame = frame;
            _prefix = prefix;
        }

        protected void Print(string format, params object[] args)
        {
            _frame.Print(_prefix + format, args);
        }

        public void ConnectionClosingNotification(ConnectionHandle handle)
        {
            Print("connection closing {0}", handle);
        }

        public void ConnectionAbortedNotification(ConnectionHandle handle, AbortResponseParameters parameters)
        {
            Print("connection aborted {0}", handle);
        }

        public void CommunicationEnabledNotification()
        {
        }

        public void CommunicationDisabledNotification()
        {
        }

        public void ProtectedStateChangedNotification(ConnectionHandle handle, bool newState)
        {
        }

        public void LockStateChangedNotification(ConnectionHandle handle, bool newLockState)
        {
        }
    }

    /// <summary>
    /// A CIP device application of the DTM: a client of CIP2FDTPort that prints what comes back. The
    /// port serves one client, the device model; each command borrows the port and hands it back to the
    /// device model when the DTM is idle again.
    /// </summary>
    public class CipApplication : FrameTransactionClient, ITransactionManagementClient
    {
        private static readonly ConditionalWeakTable<Frame, CipApplication> _applications = new ConditionalWeakTable<Frame, CipApplication>();
        private int _lastRequestId;

        private CipApplication(Frame frame)
            : base(frame, "cip application: ")
        {
        }

        public static CipApplication Of(Frame frame)
        {
            return _applications.GetValue(frame, f => new CipApplication(f));
        }

        /// <summary>
        /// The handle of the open connection (from the last open response).
        /// </summary>
        public ConnectionHandle Handle { get; private set; }

        public int NextRequestId()
        {
            return ++_lastRequestId;
        }

        public void Run(Action<ITransactionManagementServer> requests)
        {
            ITransactionManagementServer server = (ITransactionManagementServer)_frame.ConnectToPort(Frame.CIPBasedAdapterModule, "PORT_TOFDT", typeof(ITransactionManagementServer), this);
            try
            {
                requests(server);
                _frame.RunUntilIdle();
            }
            finally
            {
                // give the port back to its client in the DTM, the device model
                object deviceModel = _frame.Builder[Frame.DeviceModelModule].MainPort.GetServiceClient("Communication", typeof(ITransactionManagementServer));
                _frame.ConnectToPort(Frame.CIPBasedAdapterModule, "PORT_TOFDT", typeof(ITransactionManagementServer), deviceModel);
            }
        }

        public void RegisterResponse(int requestId, CoDIAException result)
        {
            Print("register response {0}: {1}", requestId, result);
        }

        public void UnregisterResponse(int requestId, CoDIAException result)
        {
            Print("unregister response {0}: {1}", requestId, result);
        }

        public void OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, OpenResponseParameters parameters)
        {
            Handle = handle;
            CIPOpenResponseParameters cip = parameters as CIPOpenResponseParameters;
            Print("open response {0}: {1}{2}, handle {3}, device {4}", requestId, result, result.Reported ? " (reported)" : string.Empty, handle,
                cip == null || cip.CIPDevice == null ? "-" : (object)cip.CIPDevice.CIPDeviceIdentity);
        }

        public void ExecuteTransactionsResponse(int requestId, CoDIAException result, ConnectionHandle handle, TransactionResponseBase[] transactionResponses)
        {
            Print("transaction response {0}: {1}", requestId, result);
            foreach (TransactionResponseBase response in transactionResponses ?? new TransactionResponseBase[0])
            {
                DataExchangeResponse exchange = response as DataExchangeResponse;
                Print("  {0}", exchange == null ? (object)response
                    : string.Format("status 0x{0:X2} data {1}", exchange.ServiceResponse == null ? 0 : exchange.ServiceResponse.statusCode,
                        SimulatedGateway.ToHex(exchange.CommunicationData == null ? null : exchange.CommunicationData.byteArray)));
            }
        }

        public void CloseConnectionResponse(int requestId, CoDIAException result, CloseResponseParameters parameters)
        {
            Handle = null;
            Print("close response {0}: {1}", requestId, result);
        }

        public void AbortConnectionResponse(int requestId, CoDIAException result, AbortResponseParameters parameters)
        {
            Handle = null;
            Print("abort response {0}: {1}", requestId, result);
        }

        public void ProtectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            Print("protect response {0}: {1}", requestId, result);
        }

        public void UnprotectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            Print("unprotect response {0}: {1}", requestId, result);
        }

        public void LockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, string lockReference)
        {
            Print("lock response {0}: {1}", requestId, result);
        }

        public void UnlockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            Print("unlock response {0}: {1}", requestId, result);
        }
    }

    /// <summary>
    /// A child CIP DTM below the gateway, and the frame's FDT communication with it: the child's FDT CIP
    /// communication XML is turned into objects by the DTM's translation port and goes to FDT2CIPPort; the
    /// FDT XML that comes back is what the child gets, and is printed. The frame remembers the
    /// connection handle of each communication reference it handed to the child.
    /// </summary>
    public class ChildCipDtm : FrameTransactionClient, ITransactionManagementClient, IScanningClient, IFdtCommunicationTranslationClient
    {
        private const string Namespaces = "xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"\n     xmlns:cip=\"x-schema:DTMCIPDataTypeSchema.xml\"\n     xmlns=\"x-schema:FDTCIPCommunicationSchema.xml\"";
        private static readonly ConditionalWeakTable<Frame, ChildCipDtm> _children = new ConditionalWeakTable<Frame, ChildCipDtm>();
        private readonly Dictionary<string, ConnectionHandle> _connections = new Dictionary<string, ConnectionHandle>();
        private int _lastRequestId;
        private object _translated;
        private CoDIAException _translationResult;

        private ChildCipDtm(Frame frame)
            : base(frame, "child: ")
        {
        }

        public static ChildCipDtm Of(Frame frame)
        {
            return _children.GetValue(frame, f => new ChildCipDtm(f));
        }

        private ITransactionManagementServer Server
        {
            get { return (ITransactionManagementServer)_frame.ConnectToPort(Frame.CIPBasedAdapterModule, "PORT_FDTTO", typeof(ITransactionManagementServer), this); }
        }

        /// <summary>
        /// The child's document through the DTM's translation port (borrowed from the parent channel,
        /// which gets it back); null when it cannot be translated.
        /// </summary>
        private T Translate<T>(string xml, Action<IFdtCommunicationTranslationServer, int> request) where T : class
        {
            Print("sends\n{0}", xml);
            IFdtCommunicationTranslationServer translator = (IFdtCommunicationTranslationServer)_frame.ConnectToPort(Frame.CIPBasedAdapterModule, "PORT_TRANSLATION", typeof(IFdtCommunicationTranslationServer), this);
            _translated = null;
            _translationResult = null;
            try
            {
                request(translator, ++_lastRequestId);
            }
            catch (Exception e)
            {
                _translationResult = new CoDIAException(e.Message, e);
            }
            finally
            {
                _frame.ConnectToPort(Frame.CIPBasedAdapterModule, "PORT_TRANSLATION", typeof(IFdtCommunicationTranslationServer), _frame.ParentChannel);
            }
            if (_translationResult != null && !_translationResult.IsSuccess())
            {
                Print("translation failed: {0}", _translationResult);
                return null;
            }
            return _translated as T;
        }

        public void Connect(string nodeId)
        {
            string xml = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FDT {0}>\n  <ConnectRequest>\n    <cip:CIPPath><cip:CIPNodeID><cip:ExtendedIdentifier extendedIdentifier=\"{1}\" /></cip:CIPNodeID></cip:CIPPath>\n  </ConnectRequest>\n</FDT>",
                Namespaces, SecurityElement.Escape(nodeId));
            ConnectRequestResponseData data = Translate<ConnectRequestResponseData>(xml, (t, id) => t.ConnectRequestRequest(id, new ConnectRequestRequestData(xml)));
            if (data != null)
            {
                Server.OpenConnectionRequest(++_lastRequestId, 7, "ChildCipDtm", data.RequestParameters);
            }
        }

        public void Exchange(string communicationReference, byte service, ushort classId, ushort instanceId, string dataHex)
        {
            string xml = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FDT {0}>\n  <DataExchangeRequest communicationReference=\"{1}\" cip:serviceCode=\"{2}\">\n    <cip:CIPObjectAddress classID=\"{3}\" instanceID=\"{4}\" />\n    <fdt:CommunicationData byteArray=\"{5}\" />\n  </DataExchangeRequest>\n</FDT>",
                Namespaces, SecurityElement.Escape(communicationReference), service, classId, instanceId, dataHex);
            SendTransaction(xml);
        }

        /// <summary>
        /// The child's transaction request document (the frame's connection of the communication
        /// reference it names goes with it).
        /// </summary>
        public void SendTransaction(string xml)
        {
            TransactionRequestResponseData data = Translate<TransactionRequestResponseData>(xml, (t, id) => t.TransactionRequestRequest(id, new TransactionRequestRequestData(xml)));
            if (data != null)
            {
                Server.ExecuteTransactionsRequest(++_lastRequestId, HandleOf(data.CommunicationReference), null, new TransactionRequestBase[] { data.TransactionRequest });
            }
        }

        public void Disconnect(string communicationReference)
        {
            string xml = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FDT {0}>\n  <DisconnectRequest communicationReference=\"{1}\" />\n</FDT>",
                Namespaces, SecurityElement.Escape(communicationReference));
            DisconnectRequestResponseData data = Translate<DisconnectRequestResponseData>(xml, (t, id) => t.DisconnectRequestRequest(id, new DisconnectRequestRequestData(xml)));
            if (data != null)
            {
                Server.CloseConnectionRequest(++_lastRequestId, HandleOf(data.CommunicationReference), data.RequestParameters);
            }
        }

        public void Abort(string communicationReference)
        {
            string xml = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FDT {0}>\n  <Abort communicationReference=\"{1}\" />\n</FDT>",
                Namespaces, SecurityElement.Escape(communicationReference));
            AbortResponseData data = Translate<AbortResponseData>(xml, (t, id) => t.AbortRequest(id, new AbortRequestData(xml)));
            if (data != null)
            {
                Server.AbortConnectionRequest(++_lastRequestId, HandleOf(data.CommunicationReference), data.RequestParameters);
            }
        }

        /// <summary>
        /// The connection handle the frame keeps for the communication reference, or null.
        /// </summary>
        private ConnectionHandle HandleOf(string communicationReference)
        {
            ConnectionHandle handle;
            _connections.TryGetValue(communicationReference ?? string.Empty, out handle);
            return handle;
        }

        public void Scan()
        {
            IScanningServer scanner = (IScanningServer)_frame.ConnectToPort(Frame.CIPBasedAdapterModule, "PORT_FDTTO", typeof(IScanningServer), this);
            scanner.StartScanRequest(++_lastRequestId);
        }

        private void Received(string what, CoDIAException result, string xml)
        {
            Print("{0} ({1})\n{2}", what, result, xml);
        }

        #region ITransactionManagementClient

        public void OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, OpenResponseParameters parameters)
        {
            FdtOpenResponseParameters fdt = parameters as FdtOpenResponseParameters;
            string xml = fdt == null ? null : fdt.XmlDocument;
            Match reference = Regex.Match(xml ?? string.Empty, "communicationReference=\"([^\"]*)\"");
            if (result.IsSuccess() && reference.Success)
            {
                _connections[reference.Groups[1].Value] = handle;
            }
            Received("connect response", result, xml);
        }

        public void ExecuteTransactionsResponse(int requestId, CoDIAException result, ConnectionHandle handle, TransactionResponseBase[] transactionResponses)
        {
            foreach (TransactionResponseBase response in transactionResponses ?? new TransactionResponseBase[0])
            {
                FdtTransactionResponseParameters fdt = response as FdtTransactionResponseParameters;
                Received("transaction response", result, fdt == null ? null : fdt.XmlDocument);
            }
        }

        public void CloseConnectionResponse(int requestId, CoDIAException result, CloseResponseParameters parameters)
        {
            FdtCloseResponseParameters fdt = parameters as FdtCloseResponseParameters;
            string xml = fdt == null ? null : fdt.XmlDocument;
            Match reference = Regex.Match(xml ?? string.Empty, "communicationReference=\"([^\"]*)\"");
            if (reference.Success)
            {
                _connections.Remove(reference.Groups[1].Value);
            }
            Received("disconnect response", result, xml);
        }

        public void AbortConnectionResponse(int requestId, CoDIAException result, AbortResponseParameters parameters)
        {
            Print("abort response ({0})", result);
        }

        public void ProtectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
        }

        public void UnprotectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
        }

        public void RegisterResponse(int requestId, CoDIAException result)
        {
        }

        public void UnregisterResponse(int requestId, CoDIAException result)
        {
        }

        public void LockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, string lockReference)
        {
        }

        public void UnlockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
        }

        #endregion

        #region IScanningClient

        public void StartScanResponse(int requestId, CoDIAException result, ScanningHandle handle)
        {
            Print("scan started ({0}) {1}", result, handle);
        }

        public void CancelResponse(int requestId, CoDIAException result, ScanningHandle handle)
        {
        }

        public void ScanFinishedNotification(CoDIAException result, ScanningHandle handle, FoundDevicesInformation devices)
        {
            FdtFoundDevicesInformation fdt = devices as FdtFoundDevicesInformation;
            Received("scan finished " + handle, result, fdt == null ? null : fdt.XmlDocument);
        }

        #endregion

        #region IFdtCommunicationTranslationClient

        private void Translated(CoDIAException result, object data)
        {
            _translationResult = result;
            _translated = data;
        }

        public void OnConnectResponseResponse(int requestId, CoDIAException result, OnConnectResponseResponseData data)
        {
            Translated(result, data);
        }

        public void OnDisconnectResponseResponse(int requestId, CoDIAException result, OnDisconnectResponseResponseData data)
        {
            Translated(result, data);
        }

        public void OnTransactionResponseResponse(int requestId, CoDIAException result, OnTransactionResponseResponseData data)
        {
            Translated(result, data);
        }

        public void ConnectRequestResponse(int requestId, CoDIAException result, ConnectRequestResponseData data)
        {
            Translated(result, data);
        }

        public void DisconnectRequestResponse(int requestId, CoDIAException result, DisconnectRequestResponseData data)
        {
            Translated(result, data);
        }

        public void TransactionRequestResponse(int requestId, CoDIAException result, TransactionRequestResponseData data)
        {
            Translated(result, data);
        }

        public void AbortResponse(int requestId, CoDIAException result, AbortResponseData data)
        {
            Translated(result, data);
        }

        #endregion
    }
}
