// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DataObjects.ProtocolSpecific.CIP (members the parts call).
using CoDIA.BasicDataTypes.DataTypes.ProtocolSpecific.CIP;
using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Frameworks.BasicDataObjects;

namespace CoDIA.Extension.Frameworks.DataObjects.ProtocolSpecific.CIP
{
    /// <summary>
    /// Root container of a CIP device model's offline data set.
    /// </summary>
    public class CIPOfflineMasterBase : DataObjectContainerBase
    {
        public CIPOfflineMasterBase()
        {
        }
    }

    /// <summary>
    /// A data object holding a CIP path; VariantValue is a CIPPathValue (a plain CIPPath is
    /// wrapped).
    /// </summary>
    public class CIPPathValueDataObject : ValueObject
    {
        public CIPPathValueDataObject()
        {
        }

        public CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.CIPPath Value
        {
            get
            {
                CIPPathValue value = _value as CIPPathValue;
                if (value != null)
                {
                    return value.Value;
                }
                return _value as CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.CIPPath;
            }
            set { VariantValue = value; }
        }

        public override object VariantValue
        {
            get { return _value; }
            set
            {
                CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.CIPPath path = value as CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.CIPPath;
                SetValue(path != null ? new CIPPathValue(path) : value);
            }
        }
    }

    /// <summary>
    /// The CIP address of a device: its CIP path and serial number.
    /// </summary>
    public class CIPDeviceAddressContainer : DataObjectContainerBase
    {
        public readonly CIPPathValueDataObject CIPPath = new CIPPathValueDataObject();

        public readonly CoDIA.Extension.Frameworks.DataObjects.StringDataObject SerialNumber = new CoDIA.Extension.Frameworks.DataObjects.StringDataObject();

        public CIPDeviceAddressContainer(AttributesProvider attributesProvider)
            : base(attributesProvider)
        {
        }
    }
}
