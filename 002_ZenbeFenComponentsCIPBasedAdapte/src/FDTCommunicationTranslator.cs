using System;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Implementation;
using CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService;

namespace ZenbeFen.Components.CIPBasedAdapter
{

    /// <summary>
    /// Translates internal CoDIA types to protocol specific (CIP) data
    /// </summary>
    public class FDTCommunicationTranslator : ServiceBase, IFdtCommunicationTranslationServer
    {
        private IFdtCommunicationTranslationClient _client;
  
        /// <summary>
        /// Constructor
        /// </summary>
        public FDTCommunicationTranslator()
        {
            _client = null;
        }

        #region IFdtCommunicationTranslationServer Members

        /// <summary>
        /// Sets the client reference
        /// </summary>
        /// <param name="value">reference to the calling client</param>
        public IFdtCommunicationTranslationClient Client
        {
            set 
            {
                // Every forwarding method dereferences _client, so a null client is rejected here
                // rather than failing later inside a response call.
                DbC.RequireParameterNotNull(this, value);
                _client = value;
            }
        }
        #endregion

        #region IFdtCommunicationTranslationServer Members

        /// <summary> Called by Server after a open connection response is received.</summary>
        /// <param name="requestId"> Request identifier.</param>
        /// <param name="parameters"> Request parameters.</param>
        public void OnConnectResponseRequest(int requestId, OnConnectResponseRequestData parameters)
        {
            LogTrace.Communication.Enter(this, "OnConnectResponseRequest", new object[] { requestId, parameters });

            // parse CIP telegram
            OnConnectResponseResponseData data = CIPXMLTransformer.ParseOpenConnectionResponse(parameters);

            LogTrace.Communication.Call(this, "Client.OnConnectResponseResponse", new object[] { requestId, CoDIAException.Success, data });
            // Parse failures are not caught here, so an exception from the transformer propagates
            // to the caller and the client never gets a response for this requestId.
            _client.OnConnectResponseResponse(requestId, CoDIAException.Success, data);
            
            LogTrace.Communication.TerminateNormally(this, "OnConnectResponseRequest");  
        }               

        /// <summary> Called by Server after a close connection response is received.</summary>
        /// <param name="requestId"> Request identifier.</param>
        /// <param name="parameters"> Request parameters.</param>
        public void OnDisconnectResponseRequest(int requestId, OnDisconnectResponseRequestData parameters)
        {
            LogTrace.Communication.Enter(this,"OnDisconnectResponseRequest", new object[] { requestId, parameters });

            // parse CIP telegram
            OnDisconnectResponseResponseData data = CIPXMLTransformer.ParseCloseConnectionResponse(parameters);

            LogTrace.Communication.Call(this, "Client.OnDisconnectResponseRequest", new object[] { requestId, CoDIAException.Success, data });
            // Like the connect path, a parse exception escapes before the client is answered.
            _client.OnDisconnectResponseResponse(requestId, CoDIAException.Success, data);
            
            LogTrace.Communication.TerminateNormally(this, "OnDisconnectResponseRequest");

        }
        
        /// <summary> Called by Server after a transaction (read or write) response is received. </summary>
        /// <param name="requestId"> Request identifier.</param>
        /// <param name="parameters"> Request parameters.</param>
        public void OnTransactionResponseRequest(int requestId, OnTransactionResponseRequestData parameters)
        {
            LogTrace.Communication.Enter(this, "OnTransactionResponseRequest", new object[] { requestId, parameters });
            
            // parse CIP telegram
            OnTransactionResponseResponseData data = CIPXMLTransformer.ParseTransactionResponse(parameters);

            LogTrace.Communication.Call(this, "Client.OnTransactionResponseRequest", new object[] { requestId, CoDIAException.Success, data });
            // Same pattern: the result code is always Success because any parse error leaves the
            // method by exception.
            _client.OnTransactionResponseResponse(requestId, CoDIAException.Success, data);
            LogTrace.Communication.TerminateNormally(this, "OnTransactionResponseRequest");
        }

        /// <summary> Called by Server after a abort response (and notification) is received. </summary>
        /// <param name="requestId"> Request identifier.</param>
        /// <param name="parameters"> Request parameters.</param>
        public void OnAbortRequest(int requestId, OnAbortRequestData parameters)
        {
            // This call fails the contract, so the trace below is only reached if the contract
            // framework does not throw.
            DbC.Fail(this, "OnAbortRequest not implemented");
            LogTrace.Communication.TerminateAbnormal(this, "OnAbortRequest");
        }

        /// <summary> Called by Client for connecting with a server. </summary>
        /// <param name="requestId"> Request identifier.</param>
        /// <param name="parameters"> Request parameters.</param>
        public void ConnectRequestRequest(int requestId, ConnectRequestRequestData parameters)
        {
            LogTrace.Communication.Enter(this, "ConnectRequestRequest", new object[] { requestId, parameters });

            // parse CIP telegram  
            ConnectRequestResponseData data = CIPXMLTransformer.ParseOpenConnectionRequest(parameters);

            LogTrace.Communication.Call(this, "Client.ConnectRequestRequest", new object[] { requestId, CoDIAException.Success, data });
            // The connect request is answered with Success unconditionally; only transaction and
            // abort requests convert parse errors into a result code.
            _client.ConnectRequestResponse(requestId, CoDIAException.Success, data);

            LogTrace.Communication.TerminateNormally(this, "ConnectRequestRequest");
        }

        /// <summary> Called by Client for disconnecting from the server. </summary>
        /// <param name="requestId"> Request identifier.</param>
        /// <param name="parameters"> Request parameters.</param>
        public void DisconnectRequestRequest(int requestId, DisconnectRequestRequestData parameters)
        {
            LogTrace.Communication.Enter(this, "DisconnectRequestRequest", new object[] {requestId, parameters});

            // parse CIP telegram
            DisconnectRequestResponseData data = CIPXMLTransformer.ParseCloseConnectionRequest(parameters);

            LogTrace.Communication.Call(this, "Client.DisconnectRequestRequest", new object[] { requestId, CoDIAException.Success, data });
            _client.DisconnectRequestResponse(requestId, CoDIAException.Success, data);

            LogTrace.Communication.TerminateNormally(this, "DisconnectRequestRequest");
        }

        /// <summary> Called by Client for read or write a variable or method. </summary>
        /// <param name="requestId"> Request identifier.</param>
        /// <param name="parameters"> Request parameters.</param>
        public void TransactionRequestRequest(int requestId, TransactionRequestRequestData parameters)
        {
            LogTrace.Communication.Enter(this, "TransactionRequestRequest", new object[] { requestId, parameters });

            CoDIAException resultException;
            TransactionRequestResponseData data;
            try
            {

                // parse CIP telegram  
                data = CIPXMLTransformer.ParseTransactionRequest(parameters);
                // Set on the success path only; the catch block replaces it so the client always
                // gets exactly one response for this requestId.
                resultException = CoDIAException.Success;
            }
            catch (Exception e)
            {
                data = null;
                // The original parse exception is kept as inner exception, and data is null so the
                // client must check the result before using it.
                resultException = new InvalidTranslationDataException("Can not parse CIP Transaction Telegram.", e);
            }

            // The trace always records Success, even when resultException holds the translation
            // error passed below.
            LogTrace.Communication.Call(this, "Client.TransactionRequestRequest", new object[] { requestId, CoDIAException.Success, data });
            _client.TransactionRequestResponse(requestId, resultException, data);

            LogTrace.Communication.TerminateNormally(this, "TransactionRequestRequest");
        }

        /// <summary> Called by Client for abort a read or write transaction. </summary>
        /// <param name="requestId"> Request identifier.</param>
        /// <param name="parameters"> Request parameters.</param>
        public void AbortRequest(int requestId, AbortRequestData parameters)
        {

            LogTrace.Communication.Enter(this, "AbortRequest", new object[] { requestId, parameters });

            CoDIAException resultException;
            AbortResponseData data;
            try
            {

                // parse CIP telegram  
                data = CIPXMLTransformer.ParseAbortConnectionRequest(parameters);
                // As in TransactionRequestRequest, the client always receives a response, with
                // null data when parsing failed.
                resultException = CoDIAException.Success;
            }
            catch (Exception e)
            {
                data = null;
                resultException = new InvalidTranslationDataException("Can not CIP Abort Telegram.", e);
            }

            // The trace records Success regardless of the actual result passed to the client.
            LogTrace.Communication.Call(this, "Client.AbortRequest", new object[] { requestId, CoDIAException.Success, data });
            _client.AbortResponse(requestId, resultException, data);

            LogTrace.Communication.TerminateNormally(this, "AbortRequest");
        }              
        #endregion
    }
}
