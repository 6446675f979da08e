/*
 * Bundles five device-related strings, each paired with a boolean flag of the matching name, into
 * one value type whose public fields stay mutable and are copied on assignment.
 */
namespace BribeVik.StandardReduced
{
    public struct CompareConfiguration
    {
        public string CmpHDeviceName;
        public string CmpHDeviceTag;
        public string CmpHDeviceType;
        public string CmpHDeviceRevision;
        public string CmpHDeviceFwVersion;

        /// <summary>
        /// A default instance leaves all five strings null and all five flags false.
        /// </summary>
        public bool CmpHDeviceTagIsEnum;
        public bool CmpHDeviceNameIsEnum;
        public bool CmpHDeviceTypeIsEnum;
        public bool CmpHDeviceRevisionIsEnum;
        public bool CmpHDeviceFwVersionIsEnum;

        /// <summary>
        /// The flag parameters come in a different order from the strings, with the Tag flag ahead
        /// of the Name flag, so positional callers must follow this order.
        /// </summary>
        public CompareConfiguration(string CmpHDeviceName, string CmpHDeviceTag, string CmpHDeviceType, string CmpHDeviceRevision, string CmpHDeviceFwVersion,
                                    bool CmpHDeviceTagIsEnum, bool CmpHDeviceNameIsEnum, bool CmpHDeviceTypeIsEnum, bool CmpHDeviceRevisionIsEnum, bool CmpHDeviceFwVersionIsEnum)
        {
            this.CmpHDeviceName = CmpHDeviceName;
            this.CmpHDeviceTag = CmpHDeviceTag;
            this.CmpHDeviceType = CmpHDeviceType;
            this.CmpHDeviceRevision = CmpHDeviceRevision;
            this.CmpHDeviceFwVersion = CmpHDeviceFwVersion;

            this.CmpHDeviceTagIsEnum = CmpHDeviceTagIsEnum;
            this.CmpHDeviceNameIsEnum = CmpHDeviceNameIsEnum;
            this.CmpHDeviceTypeIsEnum = CmpHDeviceTypeIsEnum;
            this.CmpHDeviceRevisionIsEnum = CmpHDeviceRevisionIsEnum;
            this.CmpHDeviceFwVersionIsEnum = CmpHDeviceFwVersionIsEnum;
        }
    }
}
