// Stand-in for the parent EtherNet/IP communication channel of the FDT frame (the communication DTM above the
// gateway DTM, required by part 002 as t_DtmBusinessObject/PORT_PARENTCOMMUNICATION): it takes the FDT CIP
// communication XML of the requests, hands it to the simulated gateway, and turns the gateway's XML answers
// back into objects through the DTM's own translation port (part 002 FdtCommunicationTranslationPort).
using System;
using System.Collections.Generic;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService;
using CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication;

namespace FdtFrame
{
    public class ParentChannel : ITransactionManagementServer, IFdtCommunicationTranslationClient
    {
        private readonly SimulatedGateway _gateway;
        private readonly FrameDispatcher _dispatcher;
        private readonly Dictionary<int, Action<CoDIAException, object>> _translations = new Dictionary<int, Action<CoDIAException, object>>();
        private int _lastTranslation;

        public ParentChannel(SimulatedGateway gateway, FrameDispatcher dispatcher)
        {
            _gateway = gateway;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// The client of the port that requires the channel (set by the binding).
        /// </summary>
        public ITransactionManagementClient Client { get; set; }

        /// <summary>
        /// The DTM's translation service (part 002 FdtCommunicationTranslationPort).
        /// </summary>
        public IFdtCommunicationTranslationServer Translator { get; set; }

        /// <summary>
        /// Sends one translation request; answer gets the translator's result code and data (a
        /// translator that throws counts as a failed translation).
        /// </summary>
        private void Translate(Action<int> request, Action<CoDIAException, object> answer)
        {
            int id = ++_lastTranslation;
            _translations[id] = answer;
            try
            {
                request(id);
            }
            catch (Exception e)
            {
                _translations.Remove(id);
                answer(new CoDIAException("The answer cannot be translated: " + e.Message, e), null);
            }
        }

        private void Translated(int requestId, CoDIAException result, object data)
        {
            Action<CoDIAException, object> answer;
            if (_translations.TryGetValue(requestId, out answer))
            {
                _translations.Remove(requestId);
                answer(result ?? CoDIAException.Success, data);
            }
        }

        #region ITransactionManagementServer

        public void OpenConnectionRequest(int requestId, int clientReference, string connectionName, OpenRequestParameters parameters)
        {
            FdtOpenRequestParameters fdt = parameters as FdtOpenRequestParameters;
            if (fdt == null)
            {
                _dispatcher.Post(() => Client.OpenConnectionResponse(requestId, new CoDIAException("The parent channel takes FDT open parameters only."), null, null));
                return;
            }
            // The gateway answers this XML at once, in the same process and on the caller's
            // thread, where a real parent channel sends it over the network and answers later.
            string answer = _gateway.HandleFdtXml(fdt.XmlDocument);
            Translate(id => Translator.OnConnectResponseRequest(id, new OnConnectResponseRequestData(answer)), (result, data) =>
            {
                OnConnectResponseResponseData connect = data as OnConnectResponseResponseData;
                if (result.IsSuccess() && connect != null && connect.ResponseParameters != null)
                {
                    ConnectionHandle handle = new ConnectionHandle(connectionName, clientReference);
                    _dispatcher.Post(() => Client.OpenConnectionResponse(requestId, CoDIAException.Success, handle, connect.ResponseParameters));
                }
                else
                {
                    CoDIAException error = result.IsSuccess() ? new CoDIAException("The gateway gave no connect response.") : result;
                    _dispatcher.Post(() => Client.OpenConnectionResponse(requestId, error, null, null));
                }
            });
        }

        public void ExecuteTransactionsRequest(int requestId, ConnectionHandle handle, string lockReference, TransactionRequestBase[] transactions)
        {
            transactions = transactions ?? new TransactionRequestBase[0];
            TransactionResponseBase[] responses = new TransactionResponseBase[transactions.Length];
            CoDIAException error = null;
            int remaining = transactions.Length;
            if (remaining == 0)
            {
                _dispatcher.Post(() => Client.ExecuteTransactionsResponse(requestId, CoDIAException.Success, handle, responses));
                return;
            }
            for (int i = 0; i < transactions.Length; i++)
            {
                int index = i;
                FdtTransactionRequestParameters fdt = transactions[i] as FdtTransactionRequestParameters;
                string answer = _gateway.HandleFdtXml(fdt == null ? null : fdt.XmlDocument);
                Translate(id => Translator.OnTransactionResponseRequest(id, new OnTransactionResponseRequestData(answer)), (result, data) =>
                {
                    OnTransactionResponseResponseData transaction = data as OnTransactionResponseResponseData;
                    if (!result.IsSuccess() || transaction == null)
                    {
                        error = error ?? (result.IsSuccess() ? new CoDIAException("The gateway gave no transaction response.") : result);
                    }
                    else
                    {
                        responses[index] = transaction.TransactionResponse;
                    }
                    if (--remaining == 0)
                    {
                        CoDIAException code = error ?? CoDIAException.Success;
                        _dispatcher.Post(() => Client.ExecuteTransactionsResponse(requestId, code, handle, code.IsSuccess() ? responses : null));
                    }
                });
            }
        }

        public void CloseConnectionRequest(int requestId, ConnectionHandle handle, CloseRequestParameters parameters)
        {
            FdtCloseRequestParameters fdt = parameters as FdtCloseRequestParameters;
            if (fdt == null)
            {
                // e.g. the signal that the hardware is gone: nothing to send
                _dispatcher.Post(() => Client.CloseConnectionResponse(requestId, CoDIAException.Success, new CloseResponseParameters()));
                return;
            }
            string answer = _gateway.HandleFdtXml(fdt.XmlDocument);
            Translate(id => Translator.OnDisconnectResponseRequest(id, new OnDisconnectResponseRequestData(answer)), (result, data) =>
            {
                OnDisconnectResponseResponseData disconnect = data as OnDisconnectResponseResponseData;
                CloseResponseParameters closeParameters = disconnect == null ? null : disconnect.ResponseParameters;
                _dispatcher.Post(() => Client.CloseConnectionResponse(requestId, result, closeParameters));
            });
        }

        public void AbortConnectionRequest(int requestId, ConnectionHandle handle, AbortRequestParameters parameters)
        {
            FdtAbortRequestParameters fdt = parameters as FdtAbortRequestParameters;
            if (fdt != null)
            {
                _gateway.HandleFdtXml(fdt.XmlDocument);
            }
            _dispatcher.Post(() => Client.AbortConnectionResponse(requestId, CoDIAException.Success, new AbortResponseParameters()));
        }

        public void ProtectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            _dispatcher.Post(() => Client.ProtectConnectionResponse(requestId, CoDIAException.Success, handle));
        }

        public void UnprotectConnectionRequest(int requestId, ConnectionHandle handle)
        {
            _dispatcher.Post(() => Client.UnprotectConnectionResponse(requestId, CoDIAException.Success, handle));
        }

        /// <summary>
        /// Number of RegisterRequests the channel got.
        /// </summary>
        public int Registrations { get; private set; }

        public void RegisterRequest(int requestId)
        {
            Registrations++;
            _dispatcher.Post(() => Client.RegisterResponse(requestId, CoDIAException.Success));
        }

        public void UnregisterRequest(int requestId)
        {
            _dispatcher.Post(() => Client.UnregisterResponse(requestId, CoDIAException.Success));
        }

        public void LockConnectionRequest(int requestId, ConnectionHandle handle)
        {
            _dispatcher.Post(() => Client.LockConnectionResponse(requestId, CoDIAException.Success, handle, "lock-" + requestId));
        }

        public void UnlockConnectionRequest(int requestId, ConnectionHandle handle, string lockReference)
        {
            _dispatcher.Post(() => Client.UnlockConnectionResponse(requestId, CoDIAException.Success, handle));
        }

        #endregion

        #region IFdtCommunicationTranslationClient

        public void OnConnectResponseResponse(int requestId, CoDIAException result, OnConnectResponseResponseData data)
        {
            Translated(requestId, result, data);
        }

        public void OnDisconnectResponseResponse(int requestId, CoDIAException result, OnDisconnectResponseResponseData data)
        {
            Translated(requestId, result, data);
        }

        public void OnTransactionResponseResponse(int requestId, CoDIAException result, OnTransactionResponseResponseData data)
        {
            Translated(requestId, result, data);
        }

        public void ConnectRequestResponse(int requestId, CoDIAException result, ConnectRequestResponseData data)
        {
            Translated(requestId, result, data);
        }

        public void DisconnectRequestResponse(int requestId, CoDIAException result, DisconnectRequestResponseData data)
        {
            Translated(requestId, result, data);
        }

        public void TransactionRequestResponse(int requestId, CoDIAException result, TransactionRequestResponseData data)
        {
            Translated(requestId, result, data);
        }

        public void AbortResponse(int requestId, CoDIAException result, AbortResponseData data)
        {
            Translated(requestId, result, data);
        }

        #endregion
    }
}
