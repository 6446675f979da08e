/*
 * Data object container that declares a single public field, a CIP device address container
 * created at construction with the NoAttribute attribute provider.
 */
namespace ZenbeFen.Components.CIPBasedAdapter
{
    public class DeviceAddressDataset : CoDIA.Extension.Frameworks.DataObjects.Framework.DataObjectContainerBase
    {
        /// <summary>
        /// Readonly fixes which instance this field refers to for the dataset's lifetime.
        /// </summary>
        public readonly CoDIA.Extension.Frameworks.DataObjects.ProtocolSpecific.CIP.CIPDeviceAddressContainer CIPAddress = new CoDIA.Extension.Frameworks.DataObjects.ProtocolSpecific.CIP.CIPDeviceAddressContainer(CoDIA.Extension.Frameworks.DataObjects.DataObjects.Framework.CommonContainerAttrProviders.NoAttribute);
    }
}
