// Stand-in for the EtherNet/IP gateway module with HART channels HART_CH0..HART_CH3 (the hardware): it owns
// one CIP address, answers the FDT CIP communication XML it receives (connect, data exchange, disconnect,
// abort) and the CIP services of its HART object (class 0x35D: 0x5E get device information, 0x5F pass-through
// init, 0x60 pass-through query) for the HART devices of the device file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Xml;

namespace FdtFrame
{
    public class SimulatedGateway
    {
        public const ushort HartClass = 0x35D;
        public const byte GetDeviceInformation = 0x5E;
        public const byte PassThroughInit = 0x5F;
        public const byte PassThroughQuery = 0x60;
        public const int ChannelCount = 4;

        // CIP general status
        public const byte StatusSuccess = 0x00;
        public const byte StatusPathDestinationUnknown = 0x05;
        public const byte StatusServiceNotSupported = 0x08;
        public const byte StatusNotEnoughData = 0x13;
        public const byte StatusObjectDoesNotExist = 0x16;

        // command status of the HART object (second reply byte)
        private const byte CommandSuccess = 0x00;
        private const byte CommandBusy = 0x20;
        private const byte CommandInitiated = 0x21;
        private const byte CommandDead = 0x23;

        private const string NsCommunication = "x-schema:FDTCIPCommunicationSchema.xml";
        private const string NsFdt = "x-schema:FDTDataTypesSchema.xml";
        private const string NsCip = "x-schema:DTMCIPDataTypeSchema.xml";

        private class PendingCommand
        {
            public HartDevice Device;
            public byte Command;
            public byte[] Data;
            public int BusyLeft;
        }

        private readonly Dictionary<int, HartDevice> _devices = new Dictionary<int, HartDevice>();
        private readonly Dictionary<int, Dictionary<byte, PendingCommand>> _pending = new Dictionary<int, Dictionary<byte, PendingCommand>>();
        private readonly HashSet<string> _connections = new HashSet<string>();
        private byte _lastHandle;
        private int _lastConnection;

        public SimulatedGateway(string address, GatewayIdentity identity, IEnumerable<HartDevice> devices)
        {
            Address = address;
            Identity = identity;
            foreach (HartDevice device in devices)
            {
                if (device.Channel < 0 || device.Channel >= ChannelCount)
                {
                    throw new FormatException("the gateway has no channel " + device.Channel + " (HART_CH0..HART_CH" + (ChannelCount - 1) + ")");
                }
                _devices[device.Channel] = device;
            }
        }

        /// <summary>
        /// The CIP address (node id) the gateway owns.
        /// </summary>
        public string Address { get; private set; }

        public GatewayIdentity Identity { get; private set; }

        public IEnumerable<HartDevice> Devices
        {
            get { return _devices.Values.OrderBy(d => d.Channel); }
        }

        public bool OwnsPath(string nodeId)
        {
            return string.Equals(nodeId, Address, StringComparison.Ordinal);
        }

        #region FDT CIP communication XML

        /// <summary>
        /// Answers one FDT CIP communication document: ConnectRequest → ConnectResponse,
        /// DataExchangeRequest → DataExchangeResponse, DisconnectRequest → DisconnectResponse,
        /// Abort → no answer (null). A path the gateway does not own, an unknown communication
        /// reference or a document it cannot read is answered with fdt:CommunicationError.
        /// </summary>
        public string HandleFdtXml(string requestXml)
        {
            XmlDocument document = new XmlDocument();
            if (string.IsNullOrEmpty(requestXml))
            {
                return CommunicationError("Other", StatusNotEnoughData);
            }
            try
            {
                document.LoadXml(requestXml);
            }
            catch (XmlException)
            {
                return CommunicationError("Other", 0x13);
            }
            XmlElement root = document.DocumentElement;
            XmlElement request = root == null || root.LocalName != "FDT" ? null : root.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (request == null)
            {
                return CommunicationError("Other", 0x13);
            }
            string reference = request.GetAttribute("communicationReference");
            switch (request.LocalName)
            {
                case "ConnectRequest":
                    XmlElement extended = Descendant(request, "ExtendedIdentifier");
                    XmlElement shortId = Descendant(request, "ShortIdentifier");
                    string nodeId = extended != null ? extended.GetAttribute("extendedIdentifier") : (shortId != null ? shortId.GetAttribute("shortIdentifier") : null);
                    if (!OwnsPath(nodeId))
                    {
                        return CommunicationError("Other", StatusPathDestinationUnknown);
                    }
                    string newReference = "CR-" + (++_lastConnection).ToString(CultureInfo.InvariantCulture);
                    _connections.Add(newReference);
                    return Document(string.Format("<ConnectResponse communicationReference=\"{0}\"><cip:CIPDevice>{1}</cip:CIPDevice></ConnectResponse>",
                        newReference, Identity.ToXml()));
                case "DataExchangeRequest":
                    if (!_connections.Contains(reference))
                    {
                        return CommunicationError("Other", 0x01);
                    }
                    XmlElement address = Descendant(request, "CIPObjectAddress");
                    XmlElement data = Descendant(request, "CommunicationData");
                    byte serviceCode;
                    ushort classId, instanceId;
                    if (address == null
                        || !byte.TryParse(request.GetAttribute("serviceCode", NsCip), NumberStyles.None, CultureInfo.InvariantCulture, out serviceCode)
                        || !ushort.TryParse(address.GetAttribute("classID"), NumberStyles.None, CultureInfo.InvariantCulture, out classId)
                        || !ushort.TryParse(address.GetAttribute("instanceID"), NumberStyles.None, CultureInfo.InvariantCulture, out instanceId))
                    {
                        return CommunicationError("Other", 0x13);
                    }
                    byte[] reply;
                    byte status = Execute(serviceCode, classId, instanceId, data == null ? new byte[0] : FromHex(data.GetAttribute("byteArray")), out reply);
                    return Document(string.Format("<DataExchangeResponse communicationReference=\"{0}\"><cip:ServiceResponse statusCode=\"{1}\" /><fdt:CommunicationData byteArray=\"{2}\" /></DataExchangeResponse>",
                        Escape(reference), status, ToHex(reply)));
                case "DisconnectRequest":
                    if (!_connections.Remove(reference))
                    {
                        return CommunicationError("Other", 0x01);
                    }
                    return Document(string.Format("<DisconnectResponse communicationReference=\"{0}\" />", Escape(reference)));
                case "Abort":
                    _connections.Remove(reference);
                    return null;
                default:
                    return CommunicationError("Other", StatusServiceNotSupported);
            }
        }

        private static XmlElement Descendant(XmlElement element, string localName)
        {
            return element.GetElementsByTagName("*").OfType<XmlElement>().FirstOrDefault(e => e.LocalName == localName);
        }

        private static string Document(string body)
        {
            return string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<FDT xmlns=\"{0}\" xmlns:fdt=\"{1}\" xmlns:cip=\"{2}\">{3}</FDT>",
                NsCommunication, NsFdt, NsCip, body);
        }

        private static string CommunicationError(string kind, byte code)
        {
            return Document(string.Format("<fdt:CommunicationError communicationError=\"{0}\" errorCode=\"{1:X2}\" />", kind, code));
        }

        private static string Escape(string text)
        {
            return SecurityElement.Escape(text ?? string.Empty);
        }

        public static string ToHex(byte[] data)
        {
            return data == null ? string.Empty : BitConverter.ToString(data).Replace("-", string.Empty);
        }

        public static byte[] FromHex(string text)
        {
            text = text ?? string.Empty;
            byte[] data = new byte[text.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = byte.Parse(text.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return data;
        }

        #endregion

        #region CIP services of the HART object

        /// <summary>
        /// Runs one CIP service; returns the CIP general status and the reply data. Instance n is
        /// channel HART_CHn; the first data byte names the channel, and every reply starts with it,
        /// followed by the command status (0x00 success, 0x20 busy, 0x21 initiated, 0x23 dead).
        /// </summary>
        public byte Execute(byte serviceCode, ushort classId, ushort instanceId, byte[] data, out byte[] reply)
        {
            reply = new byte[0];
            if (classId != HartClass)
            {
                return StatusPathDestinationUnknown;
            }
            if (instanceId >= ChannelCount)
            {
                return StatusObjectDoesNotExist;
            }
            if (serviceCode != GetDeviceInformation && serviceCode != PassThroughInit && serviceCode != PassThroughQuery)
            {
                return StatusServiceNotSupported;
            }
            if (data == null || data.Length < 1)
            {
                return StatusNotEnoughData;
            }
            byte channel = (byte)instanceId;
            HartDevice device;
            _devices.TryGetValue(channel, out device);
            Dictionary<byte, PendingCommand> pending;
            if (!_pending.TryGetValue(channel, out pending))
            {
                pending = new Dictionary<byte, PendingCommand>();
                _pending.Add(channel, pending);
            }

            switch (serviceCode)
            {
                case GetDeviceInformation:
                    if (device == null)
                    {
                        reply = new byte[] { channel, CommandDead, 1, 0 };
                    }
                    else
                    {
                        // channel, status, count, manufacturer, device type, preambles, universal
                        // revision, device revision, software revision, hardware revision, flags,
                        // reserved, device id (MSB first)
                        reply = new byte[] { channel, CommandSuccess, 12, device.ManufacturerId, device.DeviceType, 5, 6, 1, 1, 0x08, 0, 0,
                            (byte)(device.DeviceId >> 16), (byte)(device.DeviceId >> 8), (byte)device.DeviceId };
                    }
                    return StatusSuccess;

                case PassThroughInit:
                    // channel, 0x07, HART long frame: 0x82, address (5), command, byte count, data, checksum
                    if (data.Length < 11 || data.Length < 11 + data[9])
                    {
                        return StatusNotEnoughData;
                    }
                    byte handle = ++_lastHandle;
                    byte[] address = data.Skip(3).Take(5).ToArray();
                    pending[handle] = new PendingCommand
                    {
                        Device = device != null && address.SequenceEqual(device.LongAddress) ? device : null,
                        Command = data[8],
                        Data = data.Skip(10).Take(data[9]).ToArray(),
                        BusyLeft = device == null ? 0 : device.BusyCount
                    };
                    reply = new byte[] { channel, CommandInitiated, 1, handle };
                    return StatusSuccess;

                default:
                    // channel, 0x08, handle
                    PendingCommand command;
                    if (data.Length < 3 || !pending.TryGetValue(data[2], out command) || command.Device == null || command.Device.Silent)
                    {
                        if (data.Length >= 3)
                        {
                            pending.Remove(data[2]);
                        }
                        reply = new byte[] { channel, CommandDead, 1, 0 };
                        return StatusSuccess;
                    }
                    if (command.BusyLeft > 0)
                    {
                        command.BusyLeft--;
                        reply = new byte[] { channel, CommandBusy, 1, 0, data[2] };
                        return StatusSuccess;
                    }
                    pending.Remove(data[2]);
                    byte responseCode, deviceStatus;
                    byte[] hartData;
                    command.Device.Answer(command.Command, command.Data, out responseCode, out deviceStatus, out hartData);
                    // HART long frame slave answer: 0x86, address, command, byte count, response
                    // code, device status, data, checksum
                    List<byte> frame = new List<byte> { 0x86 };
                    frame.AddRange(command.Device.LongAddress);
                    frame.Add(command.Command);
                    frame.Add((byte)(hartData.Length + 2));
                    frame.Add(responseCode);
                    frame.Add(deviceStatus);
                    frame.AddRange(hartData);
                    frame.Add(frame.Aggregate((byte)0, (sum, b) => (byte)(sum ^ b)));
                    int length = frame.Count + 1;
                    List<byte> answer = new List<byte> { channel, CommandSuccess, (byte)length, (byte)(length >> 8), data[2] };
                    answer.AddRange(frame);
                    reply = answer.ToArray();
                    return StatusSuccess;
            }
        }

        #endregion
    }

    /// <summary>
    /// The gateway's own CIP identity, from the DTM settings (DeviceInformation.*).
    /// </summary>
    public class GatewayIdentity
    {
        public ushort VendorId;
        public ushort DeviceType;
        public ushort ProductCode;
        public byte MajorRevision;
        public byte MinorRevision;
        public string SerialNumber = "00000000";
        public string ProductName = string.Empty;

        /// <summary>
        /// From "DeviceInformation.DeviceTypeInformation2.IdManufacturer" (vendor), ".IdTypeID"
        /// ("deviceType-productCode"), ".IdHardwareRevision" ("major.minor") and
        /// "DeviceInformation.Name".
        /// </summary>
        public static GatewayIdentity FromSettings(DtmSettings settings, string moduleType)
        {
            GatewayIdentity identity = new GatewayIdentity();
            ushort.TryParse(settings.Get(moduleType, "DeviceInformation.DeviceTypeInformation2.IdManufacturer"), NumberStyles.None, CultureInfo.InvariantCulture, out identity.VendorId);
            string[] type = (settings.Get(moduleType, "DeviceInformation.DeviceTypeInformation2.IdTypeID") ?? string.Empty).Split('-');
            if (type.Length == 2)
            {
                ushort.TryParse(type[0], NumberStyles.None, CultureInfo.InvariantCulture, out identity.DeviceType);
                ushort.TryParse(type[1], NumberStyles.None, CultureInfo.InvariantCulture, out identity.ProductCode);
            }
            string[] revision = (settings.Get(moduleType, "DeviceInformation.DeviceTypeInformation2.IdHardwareRevision") ?? string.Empty).Split('.');
            if (revision.Length == 2)
            {
                byte.TryParse(revision[0], NumberStyles.None, CultureInfo.InvariantCulture, out identity.MajorRevision);
                byte.TryParse(revision[1], NumberStyles.None, CultureInfo.InvariantCulture, out identity.MinorRevision);
            }
            identity.ProductName = settings.Get(moduleType, "DeviceInformation.Name") ?? string.Empty;
            return identity;
        }

        public string ToXml()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "<cip:CIPDeviceIdentity vendorID=\"{0}\" deviceType=\"{1}\" productCode=\"{2}\" majorRevision=\"{3}\" minorRevision=\"{4}\" serialNumber=\"{5}\" productName=\"{6}\" />",
                VendorId, DeviceType, ProductCode, MajorRevision, MinorRevision, SecurityElement.Escape(SerialNumber), SecurityElement.Escape(ProductName));
        }
    }
}
