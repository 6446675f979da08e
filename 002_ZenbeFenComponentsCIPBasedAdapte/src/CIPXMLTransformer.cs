using System;
using System.Collections.Generic;

using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService;
using CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication;
using CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.ScanningService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using ZenbeFen.Components.CIPBasedAdapter.XMLObjects;

namespace ZenbeFen.Components.CIPBasedAdapter
{
    /// <summary>
    /// Turns CIP service objects into FDT CIP communication documents (Build*) and FDT CIP
    /// communication documents into CIP service objects (Parse*), through XMLParser and the
    /// XMLObjects. A document that does not parse, or does not hold the expected message, throws.
    /// </summary>
    internal static class CIPXMLTransformer
    {
        #region Build (CIP objects to FDT documents)

        /// <summary>
        /// ConnectRequest for the path of the open parameters. The system tag is taken from the
        /// channel identifier of the open parameters and is written only if addSystemTag is set
        /// (FDT annex version 1.3 and later). The protocol id is the category of the required protocol.
        /// </summary>
        public static FdtOpenRequestParameters BuildOpenConnectionRequest(CIPOpenRequestParameters parameters, BusCategory requiredProtocol, bool addSystemTag)
        {
            ConnectRequest connectRequest = new ConnectRequest(parameters.CIPPath);
            if (addSystemTag)
            {
                connectRequest.systemTag = (parameters.ChannelIdentifier == null ? string.Empty : parameters.ChannelIdentifier);
            }

            string xml = XMLParser.Serialize(FDT.CreateConnectRequest(connectRequest));
            return new FdtOpenRequestParameters(xml, requiredProtocol.Category);
        }

        /// <summary>
        /// Transaction request document of one CIP transaction on the given connection. The
        /// communication reference is written into the transaction.
        /// </summary>
        public static FdtTransactionRequestParameters BuildTransactionRequest(string communicationReference, CIPTransactionRequestBase transaction)
        {
            transaction.communicationReference = communicationReference;
            string xml = XMLParser.Serialize(FDT.CreateTransactionRequest(transaction));
            return new FdtTransactionRequestParameters(xml);
        }

        /// <summary>
        /// DisconnectRequest document of the given connection.
        /// </summary>
        public static FdtCloseRequestParameters BuildCloseConnectionRequest(string communicationReference)
        {
            string xml = XMLParser.Serialize(FDT.CreateDisconnectRequest(new DisconnectRequest(communicationReference)));
            return new FdtCloseRequestParameters(xml);
        }

        /// <summary>
        /// Abort document of the given connection.
        /// </summary>
        public static FdtAbortRequestParameters BuildAbortConnectionRequest(string communicationReference)
        {
            string xml = XMLParser.Serialize(FDT.CreateAbort(communicationReference));
            return new FdtAbortRequestParameters(xml);
        }

        #endregion

        #region Parse responses of the parent channel

        /// <summary>
        /// ConnectResponse: the device identity and the communication reference of the new
        /// connection, as CIPBasedAdapterOpenResponseParameter.
        /// </summary>
        public static OnConnectResponseResponseData ParseOpenConnectionResponse(OnConnectResponseRequestData data)
        {
            FDT fdt = Parse(data.XmlDocument);
            if (fdt.ConnectResponse == null)
            {
                // e.g. a refused path: the answer is a communication error
                throw new InvalidOperationException(fdt.CommunicationError != null
                    ? "The connect request was answered with " + fdt.CommunicationError + "."
                    : "The document holds no ConnectResponse.");
            }

            CIPOpenResponseParameters responseParameters = new CIPOpenResponseParameters(fdt.ConnectResponse.CIPDevice);
            return new OnConnectResponseResponseData(new CIPBasedAdapterOpenResponseParameter(responseParameters, fdt.ConnectResponse.communicationReference));
        }

        /// <summary>
        /// DisconnectResponse: the communication reference of the closed connection.
        /// </summary>
        public static OnDisconnectResponseResponseData ParseCloseConnectionResponse(OnDisconnectResponseRequestData data)
        {
            FDT fdt = Parse(data.XmlDocument);
            if (fdt.DisconnectResponse == null)
            {
                throw new InvalidOperationException("The document holds no DisconnectResponse.");
            }

            return new OnDisconnectResponseResponseData(fdt.DisconnectResponse.communicationReference, new CIPCloseResponseParameters());
        }

        /// <summary>
        /// DataExchangeResponse becomes the CIP transaction response; a communication error becomes
        /// an FdtTransactionResponse that carries it.
        /// </summary>
        public static OnTransactionResponseResponseData ParseTransactionResponse(OnTransactionResponseRequestData data)
        {
            FDT fdt = Parse(data.XmlDocument);

            TransactionResponseBase transactionResponse;
            if (fdt.DataExchangeResponse != null)
            {
                transactionResponse = fdt.DataExchangeResponse;
            }
            else if (fdt.CommunicationError != null)
            {
                transactionResponse = new FdtTransactionResponse(fdt.CommunicationError);
            }
            else
            {
                throw new InvalidOperationException("The document holds neither a DataExchangeResponse nor a CommunicationError.");
            }

            return new OnTransactionResponseResponseData(transactionResponse);
        }

        #endregion

        #region Parse requests of child DTMs

        /// <summary>
        /// ConnectRequest: open parameters for the requested path; the system tag, if any, becomes
        /// the channel identifier.
        /// </summary>
        public static ConnectRequestResponseData ParseOpenConnectionRequest(ConnectRequestRequestData data)
        {
            FDT fdt = Parse(data.XmlDocument);
            if (fdt.ConnectRequest == null)
            {
                throw new InvalidOperationException("The document holds no ConnectRequest.");
            }

            string channelIdentifier = (fdt.ConnectRequest.systemTag == null ? string.Empty : fdt.ConnectRequest.systemTag);
            CIPOpenRequestParameters requestParameters = new CIPOpenRequestParameters(channelIdentifier, fdt.ConnectRequest.CIPPath, CommunicationType.Active);
            return new ConnectRequestResponseData(requestParameters);
        }

        /// <summary>
        /// DisconnectRequest: the communication reference of the connection to close.
        /// </summary>
        public static DisconnectRequestResponseData ParseCloseConnectionRequest(DisconnectRequestRequestData data)
        {
            FDT fdt = Parse(data.XmlDocument);
            if (fdt.DisconnectRequest == null)
            {
                throw new InvalidOperationException("The document holds no DisconnectRequest.");
            }

            return new DisconnectRequestResponseData(fdt.DisconnectRequest.communicationReference, new CIPCloseRequestParameters());
        }

        /// <summary>
        /// DataExchangeRequest, SequenceBegin, SequenceEnd or SequenceStart: the CIP transaction and
        /// the communication reference it names.
        /// </summary>
        public static TransactionRequestResponseData ParseTransactionRequest(TransactionRequestRequestData data)
        {
            FDT fdt = Parse(data.XmlDocument);

            CIPTransactionRequestBase transactionRequest = null;
            if (fdt.DataExchangeRequest != null)
            {
                transactionRequest = fdt.DataExchangeRequest;
            }
            else if (fdt.SequenceBegin != null)
            {
                transactionRequest = fdt.SequenceBegin;
            }
            else if (fdt.SequenceEnd != null)
            {
                transactionRequest = fdt.SequenceEnd;
            }
            else if (fdt.SequenceStart != null)
            {
                transactionRequest = fdt.SequenceStart;
            }
            else
            {
                throw new InvalidOperationException("The document holds no CIP transaction request.");
            }

            return new TransactionRequestResponseData(transactionRequest.communicationReference, transactionRequest);
        }

        /// <summary>
        /// Abort: the communication reference of the connection to abort.
        /// </summary>
        public static AbortResponseData ParseAbortConnectionRequest(AbortRequestData data)
        {
            FDT fdt = Parse(data.XmlDocument);
            if (fdt.Abort == null)
            {
                throw new InvalidOperationException("The document holds no Abort.");
            }

            return new AbortResponseData(fdt.Abort.communicationReference, new AbortRequestParameters());
        }

        #endregion

        #region Build answers for child DTMs

        /// <summary>
        /// ConnectResponse document of a new connection: its communication reference and the
        /// identity of the connected device.
        /// </summary>
        public static FdtOpenResponseParameters BuildOpenConnectionResponse(string communicationReference, CIPOpenResponseParameters responseParameters)
        {
            ConnectResponse connectResponse = new ConnectResponse();
            connectResponse.communicationReference = communicationReference;
            connectResponse.CIPDevice = (responseParameters == null ? null : responseParameters.CIPDevice);

            string xml = XMLParser.Serialize(FDT.CreateConnectResponse(connectResponse));
            return new FdtOpenResponseParameters(xml);
        }

        /// <summary>
        /// Transaction response document of one CIP transaction on the given connection; a response
        /// that carries a communication error becomes the fdt:CommunicationError document.
        /// </summary>
        public static FdtTransactionResponseParameters BuildTransactionResponse(string communicationReference, TransactionResponseBase transactionResponse)
        {
            FdtTransactionResponse errorResponse = transactionResponse as FdtTransactionResponse;
            if (errorResponse != null)
            {
                return new FdtTransactionResponseParameters(BuildCommunicationError(errorResponse.CommError));
            }

            CIPTransactionResponseBase cipResponse = (CIPTransactionResponseBase)transactionResponse;
            cipResponse.communicationReference = communicationReference;
            string xml = XMLParser.Serialize(FDT.CreateTransactionResponse(cipResponse));
            return new FdtTransactionResponseParameters(xml);
        }

        /// <summary>
        /// DisconnectResponse document of the given connection.
        /// </summary>
        public static FdtCloseResponseParameters BuildCloseConnectionResponse(string communicationReference)
        {
            DisconnectResponse disconnectResponse = new DisconnectResponse();
            disconnectResponse.communicationReference = communicationReference;

            string xml = XMLParser.Serialize(FDT.CreateDisconnectResponse(disconnectResponse));
            return new FdtCloseResponseParameters(xml);
        }

        /// <summary>
        /// fdt:CommunicationError document.
        /// </summary>
        public static string BuildCommunicationError(CommunicationError communicationError)
        {
            return XMLParser.Serialize(FDT.CreateCommunicationError(communicationError));
        }

        /// <summary>
        /// ScanIdentifications document (scan identification schema) with one entry per CIP device
        /// found; without found devices (a failed scan) the result state is "error".
        /// </summary>
        public static FdtFoundDevicesInformation BuildScanIdentifications(string protocolId, FoundDevicesInformation foundDevices)
        {
            ScanIdentifications scanIdentifications;
            if (foundDevices == null)
            {
                scanIdentifications = new ScanIdentifications(protocolId);
            }
            else
            {
                List<ScanIdentification> entries = new List<ScanIdentification>();
                foreach (FoundDeviceInformation foundDevice in foundDevices)
                {
                    CIPFoundDeviceInformation cipDevice = foundDevice as CIPFoundDeviceInformation;
                    if (cipDevice != null)
                    {
                        entries.Add(new ScanIdentification(cipDevice.CIPDevice));
                    }
                }
                scanIdentifications = new ScanIdentifications(protocolId, entries.ToArray());
            }

            string xml = XMLParser.Serialize(FDT.CreateScanIdentifications(scanIdentifications), "x-schema:FDTCIPScanIdentSchema.xml");
            return new FdtFoundDevicesInformation(xml);
        }

        #endregion

        #region Help methods

        /// <summary>
        /// Deserializes the document; a document that is not XML or whose root is not FDT throws.
        /// </summary>
        private static FDT Parse(string xmlDocument)
        {
            FDT fdt = XMLParser.Deserialize(xmlDocument);
            if (fdt == null)
            {
                throw new InvalidOperationException("The document is not an FDT communication document.");
            }
            return fdt;
        }

        #endregion
    }
}
