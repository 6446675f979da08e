// Stand-in for the CoDIA framework: CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP (members the parts call).
// The classes are XmlSerializer-compatible: the FDT CIP communication documents carry them as elements
// in the cip namespace "x-schema:DTMCIPDataTypeSchema.xml" (the element namespace is given by the member
// that holds them; nested elements take the namespace of their parent element).
using System;
using System.Xml.Serialization;
using CoDIA.Services.Application.Communication.TransactionManagementService;

namespace CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP
{
    /// <summary>
    /// Path to a CIP node: &lt;cip:CIPPath&gt;&lt;cip:CIPNodeID&gt;...&lt;/cip:CIPNodeID&gt;&lt;/cip:CIPPath&gt;.
    /// Two paths are equal when they name the same node.
    /// </summary>
    [Serializable]
    public class CIPPath
    {
        [XmlElement("CIPNodeID")]
        public CIPNodeID CIPNodeID;

        public CIPPath()
        {
        }

        public CIPPath(CIPNodeID cipNodeID)
        {
            CIPNodeID = cipNodeID;
        }

        public override bool Equals(object obj)
        {
            CIPPath other = obj as CIPPath;
            return other != null && string.Equals(ToString(), other.ToString(), StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// The node identifier (extended identifier text, or the short identifier number).
        /// </summary>
        public override string ToString()
        {
            return CIPNodeID == null ? string.Empty : CIPNodeID.ToString();
        }
    }

    /// <summary>
    /// Node identifier: either an extended identifier (e.g. an IP address) or a short identifier.
    /// </summary>
    [Serializable]
    public class CIPNodeID
    {
        [XmlElement("ExtendedIdentifier")]
        public ExtendedIdentifier ExtendedIdentifier;

        [XmlElement("ShortIdentifier")]
        public ShortIdentifier ShortIdentifier;

        public CIPNodeID()
        {
        }

        public CIPNodeID(ExtendedIdentifier extendedIdentifier)
        {
            ExtendedIdentifier = extendedIdentifier;
        }

        public override string ToString()
        {
            if (ExtendedIdentifier != null)
            {
                return ExtendedIdentifier.extendedIdentifier ?? string.Empty;
            }
            if (ShortIdentifier != null)
            {
                return ShortIdentifier.shortIdentifier.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }
    }

    [Serializable]
    public class ExtendedIdentifier
    {
        [XmlAttribute]
        public string extendedIdentifier;

        public ExtendedIdentifier()
        {
        }

        public ExtendedIdentifier(string extendedIdentifier)
        {
            this.extendedIdentifier = extendedIdentifier;
        }
    }

    [Serializable]
    public class ShortIdentifier
    {
        [XmlAttribute]
        public byte shortIdentifier;

        public ShortIdentifier()
        {
        }
    }

    /// <summary>
    /// Address of a CIP object: class, instance and (optionally) attribute.
    /// </summary>
    [Serializable]
    public class CIPObjectAddress
    {
        [XmlAttribute]
        public ushort classID;

        [XmlAttribute]
        public ushort instanceID;

        [XmlAttribute]
        public ushort attributeID;

        /// <summary>
        /// attributeID is written only when set.
        /// </summary>
        [XmlIgnore]
        public bool attributeIDSpecified;

        public CIPObjectAddress()
        {
        }

        public CIPObjectAddress(ushort classID, ushort instanceID)
        {
            this.classID = classID;
            this.instanceID = instanceID;
        }

        public override string ToString()
        {
            return attributeIDSpecified
                ? string.Format("class 0x{0:X} instance {1} attribute {2}", classID, instanceID, attributeID)
                : string.Format("class 0x{0:X} instance {1}", classID, instanceID);
        }
    }

    /// <summary>
    /// A CIP device as the FDT documents describe it: &lt;cip:CIPDevice&gt;&lt;cip:CIPDeviceIdentity .../&gt;&lt;/cip:CIPDevice&gt;.
    /// </summary>
    [Serializable]
    public class CIPDevice
    {
        [XmlElement("CIPDeviceIdentity")]
        public CIPDeviceIdentity CIPDeviceIdentity;

        public CIPDevice()
        {
        }

        public CIPDevice(CIPDeviceIdentity identity)
        {
            CIPDeviceIdentity = identity;
        }
    }

    /// <summary>
    /// Identity of a CIP device (identity object attributes). serialNumber is the hexadecimal text.
    /// </summary>
    [Serializable]
    public class CIPDeviceIdentity
    {
        [XmlAttribute]
        public ushort vendorID;

        [XmlAttribute]
        public ushort deviceType;

        [XmlAttribute]
        public ushort productCode;

        [XmlAttribute]
        public byte majorRevision;

        [XmlAttribute]
        public byte minorRevision;

        [XmlAttribute]
        public string serialNumber;

        [XmlAttribute]
        public string productName;

        public CIPDeviceIdentity()
        {
        }

        public override string ToString()
        {
            return string.Format("vendorID={0} deviceType={1} productCode={2} revision={3}.{4} serialNumber={5} productName={6}",
                vendorID, deviceType, productCode, majorRevision, minorRevision, serialNumber, productName);
        }
    }

    /// <summary>
    /// Data bytes of a CIP request or reply: &lt;fdt:CommunicationData byteArray="0A1B"/&gt; (hex).
    /// </summary>
    [Serializable]
    public class CommunicationData
    {
        [XmlAttribute(DataType = "hexBinary")]
        public byte[] byteArray;

        public CommunicationData()
        {
        }

        public CommunicationData(byte[] byteArray)
        {
            this.byteArray = byteArray;
        }

        public override string ToString()
        {
            return byteArray == null ? string.Empty : BitConverter.ToString(byteArray);
        }
    }

    /// <summary>
    /// Status of a CIP service reply: statusCode is the CIP general status (0 = success).
    /// </summary>
    [Serializable]
    public class ServiceResponse
    {
        [XmlAttribute]
        public byte statusCode;

        public ServiceResponse()
        {
        }

        public ServiceResponse(byte statusCode)
        {
            this.statusCode = statusCode;
        }
    }

    /// <summary>
    /// Base of the CIP transaction requests. RequestType tells the concrete kind (read only, so it is
    /// not serialized); communicationReference names the FDT connection the request belongs to.
    /// </summary>
    [Serializable]
    public abstract class CIPTransactionRequestBase : TransactionRequestBase
    {
        public enum eRequestType
        {
            DataExchangeRequest,
            SequenceBegin,
            SequenceEnd,
            SequenceStart
        }

        [XmlAttribute]
        public string communicationReference;

        public abstract eRequestType RequestType { get; }
    }

    /// <summary>
    /// Base of the CIP transaction responses.
    /// </summary>
    [Serializable]
    public abstract class CIPTransactionResponseBase : TransactionResponseBase
    {
        [XmlAttribute]
        public string communicationReference;
    }
}
