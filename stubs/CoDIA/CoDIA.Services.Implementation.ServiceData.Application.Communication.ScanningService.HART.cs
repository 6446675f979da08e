// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.ServiceData.Application.Communication.ScanningService.HART (members the parts call).
using System;
using CoDIA.Services.Application.Communication.ScanningService;

namespace CoDIA.Services.Implementation.ServiceData.Application.Communication.ScanningService.HART
{
    /// <summary>
    /// HART physical layer / protocol variant of a found device.
    /// </summary>
    public enum eBusProtocol
    {
        HART_P1
    }

    /// <summary>
    /// How a found HART device is addressed.
    /// </summary>
    public enum eAddressingMode
    {
        Short,
        Long
    }

    /// <summary>
    /// Scan of one HART channel.
    /// </summary>
    [Serializable]
    public class HartScanParameters : ScanParameters
    {
        private readonly string _channelIdentifier;

        public HartScanParameters(string channelIdentifier)
        {
            _channelIdentifier = channelIdentifier;
        }

        public string ChannelIdentifier
        {
            get { return _channelIdentifier; }
        }
    }

    [Serializable]
    public class HartScanningHandle : ScanningHandle
    {
    }

    /// <summary>
    /// The HART devices found by a scan.
    /// </summary>
    [Serializable]
    public class HartFoundDevicesInformation : FoundDevicesInformation
    {
        public void Add(HartFoundDeviceInformation device)
        {
            AddDevice(device);
        }
    }

    /// <summary>
    /// Identity of one found HART device (from commands 0 and 13).
    /// </summary>
    [Serializable]
    public class HartFoundDeviceInformation : FoundDeviceInformation
    {
        public HartFoundDeviceInformation(string tag, byte manufacturerId, byte deviceTypeId, byte shortAddress,
                                          byte address1, byte address2, byte address3, string longTag,
                                          byte universalCommandRevision, byte softwareRevision, byte hardwareRevision,
                                          uint deviceId, byte flags, byte deviceRevision, ushort extendedManufacturerId,
                                          eBusProtocol busProtocol, eAddressingMode addressingMode)
        {
            Tag = tag;
            ManufacturerId = manufacturerId;
            DeviceTypeId = deviceTypeId;
            ShortAddress = shortAddress;
            Address1 = address1;
            Address2 = address2;
            Address3 = address3;
            LongTag = longTag;
            UniversalCommandRevision = universalCommandRevision;
            SoftwareRevision = softwareRevision;
            HardwareRevision = hardwareRevision;
            DeviceId = deviceId;
            Flags = flags;
            DeviceRevision = deviceRevision;
            ExtendedManufacturerId = extendedManufacturerId;
            BusProtocol = busProtocol;
            AddressingMode = addressingMode;
        }

        public string Tag { get; private set; }
        public byte ManufacturerId { get; private set; }
        public byte DeviceTypeId { get; private set; }
        public byte ShortAddress { get; private set; }
        public byte Address1 { get; private set; }
        public byte Address2 { get; private set; }
        public byte Address3 { get; private set; }
        public string LongTag { get; private set; }
        public byte UniversalCommandRevision { get; private set; }
        public byte SoftwareRevision { get; private set; }
        public byte HardwareRevision { get; private set; }
        public uint DeviceId { get; private set; }
        public byte Flags { get; private set; }
        public byte DeviceRevision { get; private set; }
        public ushort ExtendedManufacturerId { get; private set; }
        public eBusProtocol BusProtocol { get; private set; }
        public eAddressingMode AddressingMode { get; private set; }

        public override string ToString()
        {
            return string.Format("Tag=\"{0}\" Manuf={1} DevType={2} Short={3} Address={4:X2} {5:X2} {6:X2} LongTag={7} Univ={8} SW={9} HW={10} DeviceId=0x{11:X8} Flags={12} DevRev={13} ExtManuf={14} {15} {16}",
                Tag, ManufacturerId, DeviceTypeId, ShortAddress, Address1, Address2, Address3, LongTag ?? "null",
                UniversalCommandRevision, SoftwareRevision, HardwareRevision, DeviceId, Flags, DeviceRevision, ExtendedManufacturerId,
                BusProtocol, AddressingMode);
        }
    }
}
