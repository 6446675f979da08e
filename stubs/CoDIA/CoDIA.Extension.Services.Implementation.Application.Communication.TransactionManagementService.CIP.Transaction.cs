// Stand-in for the CoDIA framework: CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction (members the parts call).
// XmlSerializer-compatible; serialized e.g. as
// <DataExchangeRequest communicationReference="CR-1" cip:serviceCode="94"><cip:CIPObjectAddress classID="861" instanceID="2"/><fdt:CommunicationData byteArray="02"/></DataExchangeRequest>
// <DataExchangeResponse communicationReference="CR-1"><cip:ServiceResponse statusCode="0"/><fdt:CommunicationData byteArray="0200"/></DataExchangeResponse>
using System;
using System.Xml.Serialization;

namespace CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction
{
    internal static class XmlNamespaces
    {
        internal const string Fdt = "x-schema:FDTDataTypesSchema.xml";
        internal const string Cip = "x-schema:DTMCIPDataTypeSchema.xml";
    }

    /// <summary>
    /// One CIP explicit message: service code, the addressed object (class, instance, attribute) and
    /// the request data.
    /// </summary>
    [Serializable]
    public class DataExchangeRequest : CIPTransactionRequestBase
    {
        [XmlAttribute(Namespace = XmlNamespaces.Cip)]
        public byte serviceCode;

        [XmlElement(Namespace = XmlNamespaces.Cip)]
        public CIPObjectAddress CIPObjectAddress;

        [XmlElement(Namespace = XmlNamespaces.Fdt)]
        public CommunicationData CommunicationData;

        public DataExchangeRequest()
        {
        }

        public DataExchangeRequest(byte serviceCode, CIPObjectAddress address, byte[] data)
        {
            this.serviceCode = serviceCode;
            this.CIPObjectAddress = address;
            this.CommunicationData = new CommunicationData(data);
        }

        public override eRequestType RequestType
        {
            get { return eRequestType.DataExchangeRequest; }
        }

        public override string ToString()
        {
            return string.Format("DataExchangeRequest service 0x{0:X2} {1} data [{2}]", serviceCode, CIPObjectAddress, CommunicationData);
        }
    }

    /// <summary>
    /// Begins a sequence of requests on the connection.
    /// </summary>
    [Serializable]
    public class SequenceBegin : CIPTransactionRequestBase
    {
        public SequenceBegin()
        {
        }

        public override eRequestType RequestType
        {
            get { return eRequestType.SequenceBegin; }
        }
    }

    /// <summary>
    /// Ends a sequence of requests on the connection.
    /// </summary>
    [Serializable]
    public class SequenceEnd : CIPTransactionRequestBase
    {
        public SequenceEnd()
        {
        }

        public override eRequestType RequestType
        {
            get { return eRequestType.SequenceEnd; }
        }
    }

    /// <summary>
    /// Starts the execution of the requests collected since SequenceBegin.
    /// </summary>
    [Serializable]
    public class SequenceStart : CIPTransactionRequestBase
    {
        public SequenceStart()
        {
        }

        public override eRequestType RequestType
        {
            get { return eRequestType.SequenceStart; }
        }
    }

    /// <summary>
    /// Reply to a DataExchangeRequest: the CIP general status and the reply data.
    /// </summary>
    [Serializable]
    public class DataExchangeResponse : CIPTransactionResponseBase
    {
        [XmlElement(Namespace = XmlNamespaces.Cip)]
        public ServiceResponse ServiceResponse;

        [XmlElement(Namespace = XmlNamespaces.Fdt)]
        public CommunicationData CommunicationData;

        public DataExchangeResponse()
        {
        }

        public DataExchangeResponse(byte statusCode, byte[] data)
        {
            this.ServiceResponse = new ServiceResponse(statusCode);
            this.CommunicationData = new CommunicationData(data);
        }

        public override string ToString()
        {
            return string.Format("DataExchangeResponse status {0} data [{1}]",
                ServiceResponse == null ? "-" : ServiceResponse.statusCode.ToString(), CommunicationData);
        }
    }
}
