// Stand-in for a child HART DTM under the gateway DTM: the frame as a user of the device model's
// ChildCommunicationPort (HART transactions and scans on the gateway's channels), and the frame commands
// "hart" (one HART command on a channel) and "scan" (scan channels for their HART device, cancel scans).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.CommunicationManagementService.HART;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.ScanningService.HART;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.TransactionManagementService.HART;

namespace FdtFrame
{
    /// <summary>
    /// One answer of the device model to a request of the child DTM.
    /// </summary>
    public class HartChildAnswer
    {
        public CoDIAException Result;
        public ConnectionHandle Handle;
        public TransactionResponseBase[] Data;
    }

    /// <summary>
    /// The frame as a child HART DTM: bound to the device model's ChildCommunicationPort (transactions and
    /// scanning, one binding per frame), registered once. Requests take the next request id and return
    /// it; their answers are kept by request id and printed as they arrive.
    /// </summary>
    public class FrameHartChild : ITransactionManagementClient, IScanningClient
    {
        public const string Port = "PORT_EXTENDEDCOMMUNICATION";

        private static readonly ConditionalWeakTable<Frame, FrameHartChild> _children = new ConditionalWeakTable<Frame, FrameHartChild>();
        private readonly Frame _frame;
        private readonly Dictionary<int, HartChildAnswer> _answers = new Dictionary<int, HartChildAnswer>();
        private readonly List<ConnectionHandle> _aborted = new List<ConnectionHandle>();
        private readonly Dictionary<ScanningHandle, string> _scanNames = new Dictionary<ScanningHandle, string>();
        private readonly Dictionary<int, string> _scanRequests = new Dictionary<int, string>();
        private readonly Dictionary<int, ScanningHandle> _scanHandles = new Dictionary<int, ScanningHandle>();
        private int _lastRequest = 1000;

        private FrameHartChild(Frame frame)
        {
            _frame = frame;
        }

        public ITransactionManagementServer Server { get; private set; }
        public IScanningServer Scanner { get; private set; }

        /// <summary>
        /// The frame's child DTM, bound and registered on first use.
        /// </summary>
        public static FrameHartChild Of(Frame frame)
        {
            FrameHartChild child;
            if (_children.TryGetValue(frame, out child))
            {
                return child;
            }
            child = new FrameHartChild(frame);
            _children.Add(frame, child);
            // the transactions first: a scan runs its transactions through the same relay
            child.Server = (ITransactionManagementServer)frame.ConnectToPort(Frame.DeviceModelModule, Port, typeof(ITransactionManagementServer), child);
            child.Scanner = (IScanningServer)frame.ConnectToPort(Frame.DeviceModelModule, Port, typeof(IScanningServer), child);
            int register = child.NextId();
            child.Server.RegisterRequest(register);
            frame.RunUntilIdle();
            frame.Print("child DTM: registered: {0}", Text(child.Answer(register)));
            return child;
        }

        public int NextId()
        {
            return ++_lastRequest;
        }

        /// <summary>
        /// The answer to the request, or null while none came.
        /// </summary>
        public HartChildAnswer Answer(int requestId)
        {
            HartChildAnswer answer;
            _answers.TryGetValue(requestId, out answer);
            return answer;
        }

        /// <summary>
        /// True when the device model has aborted the connection (ConnectionAbortedNotification).
        /// </summary>
        public bool IsAborted(ConnectionHandle handle)
        {
            return _aborted.Contains(handle);
        }

        public int OpenRequest(string channel)
        {
            int id = NextId();
            Server.OpenConnectionRequest(id, id, channel + "-" + id.ToString(CultureInfo.InvariantCulture), new OpenRequestParameters(channel));
            return id;
        }

        public int ExecuteRequest(ConnectionHandle handle, byte command, byte[] data)
        {
            int id = NextId();
            Server.ExecuteTransactionsRequest(id, handle, string.Empty, new TransactionRequestBase[] { new HartTransactionRequest(command, data ?? new byte[0]) });
            return id;
        }

        public int AbortRequest(ConnectionHandle handle)
        {
            int id = NextId();
            Server.AbortConnectionRequest(id, handle, new AbortRequestParameters());
            return id;
        }

        public int CloseRequest(ConnectionHandle handle)
        {
            int id = NextId();
            Server.CloseConnectionRequest(id, handle, new HartCloseRequestParameters());
            return id;
        }

        /// <summary>
        /// Starts a scan of the channel; its name ("S" and the request id) tags what the scan prints.
        /// </summary>
        public int ScanRequest(string channel)
        {
            int id = NextId();
            _scanRequests[id] = "S" + id.ToString(CultureInfo.InvariantCulture) + " (" + channel + ")";
            Scanner.StartScanRequest(id, new HartScanParameters(channel));
            return id;
        }

        /// <summary>
        /// Cancels the scan started by the request scanRequestId.
        /// </summary>
        public int CancelRequest(int scanRequestId)
        {
            int id = NextId();
            ScanningHandle handle;
            _scanHandles.TryGetValue(scanRequestId, out handle);
            Scanner.CancelRequest(id, handle);
            return id;
        }

        #region output

        public static string Text(HartChildAnswer answer)
        {
            return answer == null ? "no answer" : Text(answer.Result);
        }

        public static string Text(CoDIAException result)
        {
            if (result == null || result.IsSuccess())
            {
                return "Success";
            }
            string text = result.GetType().Name;
            if (result.InnerException != null)
            {
                text += " (" + result.InnerException.GetType().Name + ")";
            }
            return text;
        }

        public static string Hex(byte[] data)
        {
            return data == null ? "-" : string.Join(" ", data.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }

        private void Keep(int requestId, CoDIAException result, ConnectionHandle handle, TransactionResponseBase[] data)
        {
            _answers[requestId] = new HartChildAnswer { Result = result, Handle = handle, Data = data };
        }

        #endregion

        #region ITransactionManagementClient

        public void ExecuteTransactionsResponse(int requestId, CoDIAException result, ConnectionHandle handle, TransactionResponseBase[] transactions)
        {
            Keep(requestId, result, handle, transactions);
        }

        public void LockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, string lockReference)
        {
            Keep(requestId, result, handle, null);
        }

        public void LockStateChangedNotification(ConnectionHandle handle, bool locked)
        {
        }

        public void UnlockConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            Keep(requestId, result, handle, null);
        }

        public void AbortConnectionResponse(int requestId, CoDIAException result, AbortResponseParameters parameters)
        {
            Keep(requestId, result, null, null);
        }

        public void CloseConnectionResponse(int requestId, CoDIAException result, CloseResponseParameters parameters)
        {
            Keep(requestId, result, null, null);
        }

        public void ConnectionAbortedNotification(ConnectionHandle handle, AbortResponseParameters parameters)
        {
            _aborted.Add(handle);
            _frame.Print("child DTM: connection {0} aborted by the DTM", handle);
        }

        public void ConnectionClosingNotification(ConnectionHandle handle)
        {
            _frame.Print("child DTM: connection {0} closing", handle);
        }

        public void CommunicationEnabledNotification()
        {
        }

        public void CommunicationDisabledNotification()
        {
        }

        public void ProtectedStateChangedNotification(ConnectionHandle handle, bool isProtected)
        {
        }

        public void ProtectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            Keep(requestId, result, handle, null);
        }

        public void UnprotectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle)
        {
            Keep(requestId, result, handle, null);
        }

        public void OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, OpenResponseParameters parameters)
        {
            Keep(requestId, result, handle, null);
        }

        public void RegisterResponse(int requestId, CoDIAException result)
        {
            Keep(requestId, result, null, null);
        }

        public void UnregisterResponse(int requestId, CoDIAException result)
        {
            Keep(requestId, result, null, null);
        }

        #endregion

        #region IScanningClient

        public void StartScanResponse(int requestId, CoDIAException result, ScanningHandle handle)
        {
            string name;
            _scanRequests.TryGetValue(requestId, out name);
            name = name ?? "scan " + requestId.ToString(CultureInfo.InvariantCulture);
            if (handle != null)
            {
                _scanNames[handle] = name;
                _scanHandles[requestId] = handle;
            }
            Keep(requestId, result, null, null);
            _frame.Print("scan {0}: started: {1}", name, Text(result));
        }

        public void CancelResponse(int requestId, CoDIAException result, ScanningHandle handle)
        {
            Keep(requestId, result, null, null);
            string name;
            _frame.Print("scan {0}: cancel: {1}", handle != null && _scanNames.TryGetValue(handle, out name) ? name : "?", Text(result));
        }

        public void ScanFinishedNotification(CoDIAException result, ScanningHandle handle, FoundDevicesInformation devices)
        {
            string name;
            if (handle == null || !_scanNames.TryGetValue(handle, out name))
            {
                name = "?";
            }
            List<FoundDeviceInformation> found = devices == null ? new List<FoundDeviceInformation>() : devices.ToList();
            _frame.Print("scan {0}: finished: {1}, {2} device(s)", name, Text(result), found.Count);
            foreach (FoundDeviceInformation device in found)
            {
                HartFoundDeviceInformation hart = device as HartFoundDeviceInformation;
                if (hart == null)
                {
                    _frame.Print("  device {0}", device);
                    continue;
                }
                _frame.Print("  device: tag \"{0}\", manufacturer 0x{1:X2}, device type 0x{2:X2}, device id 0x{3:X6}, address {4:X2} {5:X2} {6:X2}, universal revision {7}, device revision {8}, software revision {9}, hardware revision 0x{10:X2}, flags 0x{11:X2}",
                    hart.Tag, hart.ManufacturerId, hart.DeviceTypeId, hart.DeviceId, hart.Address1, hart.Address2, hart.Address3,
                    hart.UniversalCommandRevision, hart.DeviceRevision, hart.SoftwareRevision, hart.HardwareRevision, hart.Flags);
            }
            ScansFinished.Add(name + ": " + Text(result) + ", " + found.Count + " device(s)");
        }

        /// <summary>
        /// "name: result, n device(s)" of every finished scan, in order.
        /// </summary>
        public readonly List<string> ScansFinished = new List<string>();

        #endregion
    }

    public static partial class FrameCommands
    {
        /// <summary>
        /// "2" or "HART_CH2": the channel identifier HART_CH2.
        /// </summary>
        private static string HartChannel(string text)
        {
            int number;
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number) ? "HART_CH" + number.ToString(CultureInfo.InvariantCulture) : text;
        }

        [FrameCommand("hart", "<channel> <command> [data bytes (hex)]")]
        private static void Hart(Frame frame, string[] args)
        {
            if (args.Length < 2)
            {
                frame.Print("usage: hart <channel> <command> [data bytes (hex)]");
                return;
            }
            string channel = HartChannel(args[0]);
            byte command = byte.Parse(args[1], NumberStyles.None, CultureInfo.InvariantCulture);
            byte[] data = args.Skip(2).Select(a => byte.Parse(a.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? a.Substring(2) : a, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray();
            FrameHartChild child = FrameHartChild.Of(frame);

            int open = child.OpenRequest(channel);
            frame.RunUntilIdle();
            HartChildAnswer opened = child.Answer(open);
            if (opened == null || !opened.Result.IsSuccess())
            {
                frame.Print("hart {0}: open: {1}", channel, FrameHartChild.Text(opened));
                return;
            }

            int execute = child.ExecuteRequest(opened.Handle, command, data);
            frame.RunUntilIdle();
            HartChildAnswer executed = child.Answer(execute);
            HartTransactionResponse response = executed == null || executed.Data == null ? null : executed.Data.OfType<HartTransactionResponse>().FirstOrDefault();
            if (response == null)
            {
                frame.Print("hart {0} command {1}: {2}", channel, command, FrameHartChild.Text(executed));
            }
            else
            {
                frame.Print("hart {0} command {1}: response code {2}, device status 0x{3:X2}, data {4}", channel, response.CommandNumber,
                    response.ResponseCode, response.DeviceStatus, FrameHartChild.Hex(response.CommunicationData));
            }

            if (!child.IsAborted(opened.Handle))
            {
                int close = child.CloseRequest(opened.Handle);
                frame.RunUntilIdle();
                frame.Print("hart {0}: closed: {1}", channel, FrameHartChild.Text(child.Answer(close)));
            }
        }

        [FrameCommand("scan", "<channel>... [cancel <n>...]")]
        private static void Scan(Frame frame, string[] args)
        {
            int split = Array.IndexOf(args, "cancel");
            string[] channels = (split < 0 ? args : args.Take(split)).Select(HartChannel).ToArray();
            if (channels.Length == 0)
            {
                frame.Print("usage: scan <channel>... [cancel <n>...]");
                return;
            }
            FrameHartChild child = FrameHartChild.Of(frame);
            List<int> scans = channels.Select(child.ScanRequest).ToList();
            foreach (string n in split < 0 ? new string[0] : args.Skip(split + 1))
            {
                child.CancelRequest(scans[int.Parse(n, NumberStyles.None, CultureInfo.InvariantCulture) - 1]);
            }
        }
    }
}
