// Stand-in for the CoDIA framework: CoDIA.Extension.Services.Implementation.Application.Communication.ScanningService.CIP
// (scan data of a CIP network, for the FDT-to-CIP scan that part 002's FDT2CIPPort carries: a CIP scanning
// server reports each found device with its CIP identity and path).
using System;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Services.Application.Communication.ScanningService;

namespace CoDIA.Extension.Services.Implementation.Application.Communication.ScanningService.CIP
{
    [Serializable]
    public class CIPScanningHandle : ScanningHandle
    {
    }

    /// <summary>
    /// One CIP device found by a scan: its identity and the path it answers on.
    /// </summary>
    [Serializable]
    public class CIPFoundDeviceInformation : FoundDeviceInformation
    {
        private readonly CIPDevice _cipDevice;
        private readonly CIPPath _cipPath;

        public CIPFoundDeviceInformation(CIPDevice cipDevice, CIPPath cipPath)
        {
            _cipDevice = cipDevice;
            _cipPath = cipPath;
        }

        public CIPDevice CIPDevice
        {
            get { return _cipDevice; }
        }

        public override string ToString()
        {
            return string.Format("CIPDevice {0} at {1}", _cipDevice == null ? null : _cipDevice.CIPDeviceIdentity, _cipPath);
        }
    }

    /// <summary>
    /// The CIP devices found by a scan.
    /// </summary>
    [Serializable]
    public class CIPFoundDevicesInformation : FoundDevicesInformation
    {
        public void Add(CIPFoundDeviceInformation device)
        {
            AddDevice(device);
        }
    }
}
