// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication (members the parts call).
// The FDT request parameters carry the FDT communication XML document that goes to the FDT
// (parent) channel; FdtTransactionResponse carries an FDT level communication error in place of a
// protocol reply. The FDT response parameters carry the FDT communication XML document that goes back
// to an FDT (child) client.
using System;
using System.Xml.Serialization;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService.Enumerations;

namespace CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication
{
    /// <summary>
    /// &lt;fdt:CommunicationError communicationError="Busy" errorCode="01"/&gt;. errorCode is hex; its last
    /// byte is the protocol (CIP) general status.
    /// </summary>
    [Serializable]
    public class CommunicationError
    {
        [XmlAttribute]
        public eCommunicationError communicationError;

        [XmlAttribute(DataType = "hexBinary")]
        public byte[] errorCode;

        public CommunicationError()
        {
        }

        public CommunicationError(eCommunicationError communicationError, byte[] errorCode)
        {
            this.communicationError = communicationError;
            this.errorCode = errorCode;
        }

        public override string ToString()
        {
            return string.Format("CommunicationError {0} [{1}]", communicationError, errorCode == null ? string.Empty : BitConverter.ToString(errorCode));
        }
    }

    /// <summary>
    /// A transaction answered with an FDT communication error instead of a protocol reply.
    /// </summary>
    [Serializable]
    public class FdtTransactionResponse : TransactionResponseBase
    {
        public CommunicationError CommError;

        public FdtTransactionResponse(CommunicationError commError)
        {
            CommError = commError;
        }

        public override string ToString()
        {
            return "FdtTransactionResponse " + CommError;
        }
    }

    /// <summary>
    /// Open request in FDT form: the ConnectRequest document and the id of the required protocol.
    /// </summary>
    [Serializable]
    public class FdtOpenRequestParameters : OpenRequestParameters
    {
        private readonly string _xmlDocument;

        public FdtOpenRequestParameters(string xmlDocument, Guid protocolId)
            : base(string.Empty)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }

    }

    /// <summary>
    /// Close request in FDT form: the DisconnectRequest document.
    /// </summary>
    [Serializable]
    public class FdtCloseRequestParameters : CloseRequestParameters
    {
        private readonly string _xmlDocument;

        public FdtCloseRequestParameters(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }

    /// <summary>
    /// Abort request in FDT form: the Abort document.
    /// </summary>
    [Serializable]
    public class FdtAbortRequestParameters : AbortRequestParameters
    {
        private readonly string _xmlDocument;

        public FdtAbortRequestParameters(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }

    /// <summary>
    /// One transaction in FDT form: the transaction request document.
    /// </summary>
    [Serializable]
    public class FdtTransactionRequestParameters : TransactionRequestBase
    {
        private readonly string _xmlDocument;

        public FdtTransactionRequestParameters(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }

    /// <summary>
    /// Open response in FDT form: the ConnectResponse document (or the fdt:CommunicationError document
    /// of a failed open).
    /// </summary>
    [Serializable]
    public class FdtOpenResponseParameters : OpenResponseParameters
    {
        private readonly string _xmlDocument;

        public FdtOpenResponseParameters(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }

    /// <summary>
    /// Close response in FDT form: the DisconnectResponse document (or an fdt:CommunicationError document).
    /// </summary>
    [Serializable]
    public class FdtCloseResponseParameters : CloseResponseParameters
    {
        private readonly string _xmlDocument;

        public FdtCloseResponseParameters(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }

    /// <summary>
    /// One transaction response in FDT form: the transaction response document (or an
    /// fdt:CommunicationError document).
    /// </summary>
    [Serializable]
    public class FdtTransactionResponseParameters : TransactionResponseBase
    {
        private readonly string _xmlDocument;

        public FdtTransactionResponseParameters(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }

    /// <summary>
    /// Scan result in FDT form: the ScanIdentifications document.
    /// </summary>
    [Serializable]
    public class FdtFoundDevicesInformation : FoundDevicesInformation
    {
        private readonly string _xmlDocument;

        public FdtFoundDevicesInformation(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }

    /// <summary>
    /// Close request sent when the hardware was disconnected; it is passed on unchanged.
    /// </summary>
    [Serializable]
    public class InternalSignalHardwareDisconnectedCloseRequestParameter : CloseRequestParameters
    {
    }
}
