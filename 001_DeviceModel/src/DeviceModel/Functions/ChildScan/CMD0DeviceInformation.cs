/*
 * Declares a packed byte layout of nine single-byte device fields followed by a 32-bit device ID.
 * Pack = 1 leaves no padding, so the ID starts at offset 9 and the struct is 13 bytes long.
 */
namespace DeviceModel.Functions.ChildScan
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CMD0DeviceInformation
    {
        public byte Expansion;
        public byte HARTManufID;
        public byte HARTDeviceType;
        public byte HARTPreamble;
        public byte HARTUnivCmdCode;
        public byte HARTTransSpecRev;
        public byte HARTSoftwareRevision;
        public byte HARTHardwareRevision;
        public byte HARTFlags;
        public UInt32 HARTDeviceIDNumber;
    };
}
