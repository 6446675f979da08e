// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService (members the parts call).
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService;

namespace CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService
{
    /// <summary>
    /// Translation of FDT communication XML documents into service objects. Each request is answered on
    /// the client with the same request identifier.
    /// </summary>
    public interface IFdtCommunicationTranslationServer
    {
        /// <summary>Parses a connect response document received from the parent channel.</summary>
        void OnConnectResponseRequest(int requestId, OnConnectResponseRequestData parameters);

        /// <summary>Parses a disconnect response document received from the parent channel.</summary>
        void OnDisconnectResponseRequest(int requestId, OnDisconnectResponseRequestData parameters);

        /// <summary>Parses a transaction response document received from the parent channel.</summary>
        void OnTransactionResponseRequest(int requestId, OnTransactionResponseRequestData parameters);

        /// <summary>Parses a connect request document sent by a child.</summary>
        void ConnectRequestRequest(int requestId, ConnectRequestRequestData parameters);

        /// <summary>Parses a disconnect request document sent by a child.</summary>
        void DisconnectRequestRequest(int requestId, DisconnectRequestRequestData parameters);

        /// <summary>Parses a transaction request document sent by a child.</summary>
        void TransactionRequestRequest(int requestId, TransactionRequestRequestData parameters);

        /// <summary>Parses an abort document sent by a child.</summary>
        void AbortRequest(int requestId, AbortRequestData parameters);
    }

    /// <summary>
    /// Receives the translated objects.
    /// </summary>
    public interface IFdtCommunicationTranslationClient : IAbstractClient
    {
        void OnConnectResponseResponse(int requestId, CoDIAException result, OnConnectResponseResponseData data);

        void OnDisconnectResponseResponse(int requestId, CoDIAException result, OnDisconnectResponseResponseData data);

        void OnTransactionResponseResponse(int requestId, CoDIAException result, OnTransactionResponseResponseData data);

        void ConnectRequestResponse(int requestId, CoDIAException result, ConnectRequestResponseData data);

        void DisconnectRequestResponse(int requestId, CoDIAException result, DisconnectRequestResponseData data);

        void TransactionRequestResponse(int requestId, CoDIAException result, TransactionRequestResponseData data);

        void AbortResponse(int requestId, CoDIAException result, AbortResponseData data);
    }

    #region Request data (an FDT communication XML document)

    public class OnConnectResponseRequestData
    {
        public OnConnectResponseRequestData(string xmlDocument)
        {
            XmlDocument = xmlDocument;
        }

        /// <summary>The FDT communication XML document.</summary>
        public string XmlDocument { get; private set; }
    }

    public class OnDisconnectResponseRequestData
    {
        public OnDisconnectResponseRequestData(string xmlDocument)
        {
            XmlDocument = xmlDocument;
        }

        /// <summary>The FDT communication XML document.</summary>
        public string XmlDocument { get; private set; }
    }

    public class OnTransactionResponseRequestData
    {
        public OnTransactionResponseRequestData(string xmlDocument)
        {
            XmlDocument = xmlDocument;
        }

        /// <summary>The FDT communication XML document.</summary>
        public string XmlDocument { get; private set; }
    }

    public class OnAbortRequestData
    {
    }

    public class ConnectRequestRequestData
    {
        public ConnectRequestRequestData(string xmlDocument)
        {
            XmlDocument = xmlDocument;
        }

        /// <summary>The FDT communication XML document.</summary>
        public string XmlDocument { get; private set; }
    }

    public class DisconnectRequestRequestData
    {
        public DisconnectRequestRequestData(string xmlDocument)
        {
            XmlDocument = xmlDocument;
        }

        /// <summary>The FDT communication XML document.</summary>
        public string XmlDocument { get; private set; }
    }

    public class TransactionRequestRequestData
    {
        public TransactionRequestRequestData(string xmlDocument)
        {
            XmlDocument = xmlDocument;
        }

        /// <summary>The FDT communication XML document.</summary>
        public string XmlDocument { get; private set; }
    }

    public class AbortRequestData
    {
        public AbortRequestData(string xmlDocument)
        {
            XmlDocument = xmlDocument;
        }

        /// <summary>The FDT communication XML document.</summary>
        public string XmlDocument { get; private set; }
    }

    #endregion

    #region Response data (the translated objects)

    public class OnConnectResponseResponseData
    {
        public OnConnectResponseResponseData(OpenResponseParameters responseParameters)
        {
            ResponseParameters = responseParameters;
        }

        /// <summary>The open response parameters to hand to the client of the connection.</summary>
        public OpenResponseParameters ResponseParameters { get; private set; }
    }

    public class OnDisconnectResponseResponseData
    {
        public OnDisconnectResponseResponseData(string communicationReference, CloseResponseParameters responseParameters)
        {
            CommunicationReference = communicationReference;
            ResponseParameters = responseParameters;
        }

        /// <summary>The communication reference of the closed connection.</summary>
        public string CommunicationReference { get; private set; }

        public CloseResponseParameters ResponseParameters { get; private set; }
    }

    public class OnTransactionResponseResponseData
    {
        public OnTransactionResponseResponseData(TransactionResponseBase transactionResponse)
        {
            TransactionResponse = transactionResponse;
        }

        /// <summary>The transaction response (or the communication error) of the document.</summary>
        public TransactionResponseBase TransactionResponse { get; private set; }
    }

    public class ConnectRequestResponseData
    {
        public ConnectRequestResponseData(OpenRequestParameters requestParameters)
        {
            RequestParameters = requestParameters;
        }

        /// <summary>The open request parameters of the connect request.</summary>
        public OpenRequestParameters RequestParameters { get; private set; }
    }

    public class DisconnectRequestResponseData
    {
        public DisconnectRequestResponseData(string communicationReference, CloseRequestParameters requestParameters)
        {
            CommunicationReference = communicationReference;
            RequestParameters = requestParameters;
        }

        /// <summary>The communication reference of the connection to close.</summary>
        public string CommunicationReference { get; private set; }

        public CloseRequestParameters RequestParameters { get; private set; }
    }

    public class TransactionRequestResponseData
    {
        public TransactionRequestResponseData(string communicationReference, TransactionRequestBase transactionRequest)
        {
            CommunicationReference = communicationReference;
            TransactionRequest = transactionRequest;
        }

        /// <summary>The communication reference of the connection the transaction runs on.</summary>
        public string CommunicationReference { get; private set; }

        public TransactionRequestBase TransactionRequest { get; private set; }
    }

    public class AbortResponseData
    {
        public AbortResponseData(string communicationReference, AbortRequestParameters requestParameters)
        {
            CommunicationReference = communicationReference;
            RequestParameters = requestParameters;
        }

        /// <summary>The communication reference of the connection to abort.</summary>
        public string CommunicationReference { get; private set; }

        public AbortRequestParameters RequestParameters { get; private set; }
    }

    #endregion
}
