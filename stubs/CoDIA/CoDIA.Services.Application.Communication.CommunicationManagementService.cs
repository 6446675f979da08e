// Stand-in for the CoDIA framework: CoDIA.Services.Application.Communication.CommunicationManagementService (members the parts call).
using System;
using System.Collections;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Application.Communication.CommunicationManagementService
{
    /// <summary>
    /// Connection management server. Every request is answered through the client, later or at once,
    /// with the same request id.
    /// </summary>
    public interface ICommunicationManagementServer
    {
        void OpenConnectionRequest(int requestId, int clientReference, string connectionName, OpenRequestParameters parameters);
        void CloseConnectionRequest(int requestId, ConnectionHandle handle, CloseRequestParameters parameters);
        void AbortConnectionRequest(int requestId, ConnectionHandle handle, AbortRequestParameters parameters);
        void ProtectConnectionRequest(int requestId, ConnectionHandle handle);
        void UnprotectConnectionRequest(int requestId, ConnectionHandle handle);
        void RegisterRequest(int requestId);
        void UnregisterRequest(int requestId);
    }

    /// <summary>
    /// Connection management client: the answers (request id echoed) and the notifications.
    /// </summary>
    public interface ICommunicationManagementClient : IAbstractClient
    {
        void OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle, OpenResponseParameters parameters);
        void CloseConnectionResponse(int requestId, CoDIAException result, CloseResponseParameters parameters);
        void AbortConnectionResponse(int requestId, CoDIAException result, AbortResponseParameters parameters);
        void ProtectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle);
        void UnprotectConnectionResponse(int requestId, CoDIAException result, ConnectionHandle handle);
        void RegisterResponse(int requestId, CoDIAException result);
        void UnregisterResponse(int requestId, CoDIAException result);
        void ConnectionAbortedNotification(ConnectionHandle handle, AbortResponseParameters parameters);
        void ConnectionClosingNotification(ConnectionHandle handle);
        void CommunicationEnabledNotification();
        void CommunicationDisabledNotification();
        void ProtectedStateChangedNotification(ConnectionHandle handle, bool newState);
    }

    /// <summary>
    /// Parameters of an open request; the channel identifier names the channel to connect through.
    /// </summary>
    [Serializable]
    public class OpenRequestParameters
    {
        private readonly string _channelIdentifier;

        public OpenRequestParameters()
            : this(string.Empty)
        {
        }

        public OpenRequestParameters(string channelIdentifier)
        {
            _channelIdentifier = channelIdentifier;
        }

        public string ChannelIdentifier
        {
            get { return _channelIdentifier; }
        }
    }

    /// <summary>
    /// Parameters of an open response. Built with compareByHashData = true, two instances are equal
    /// when the fields given by OnGetHashData are equal.
    /// </summary>
    [Serializable]
    public class OpenResponseParameters
    {
        private readonly bool _compareByHashData;

        public OpenResponseParameters()
            : this(false)
        {
        }

        protected OpenResponseParameters(bool compareByHashData)
        {
            _compareByHashData = compareByHashData;
        }

        protected virtual void OnGetHashData(ArrayList customHashFields)
        {
        }

        private ArrayList GetHashData()
        {
            ArrayList fields = new ArrayList();
            OnGetHashData(fields);
            return fields;
        }

        public override bool Equals(object obj)
        {
            if (!_compareByHashData)
            {
                return base.Equals(obj);
            }
            OpenResponseParameters other = obj as OpenResponseParameters;
            if (other == null || other.GetType() != GetType())
            {
                return false;
            }
            return HashData.AreEqual(GetHashData(), other.GetHashData());
        }

        public override int GetHashCode()
        {
            if (!_compareByHashData)
            {
                return base.GetHashCode();
            }
            return HashData.GetHashCode(GetType(), GetHashData());
        }
    }

    [Serializable]
    public class CloseRequestParameters
    {
    }

    [Serializable]
    public class CloseResponseParameters
    {
    }

    [Serializable]
    public class AbortRequestParameters
    {
    }

    [Serializable]
    public class AbortResponseParameters
    {
    }

    /// <summary>
    /// The handle given with a request names no open connection (or one in the wrong state).
    /// </summary>
    [Serializable]
    public class InvalidConnectionHandleException : CoDIAException
    {
        public InvalidConnectionHandleException()
            : base("Invalid connection handle.")
        {
        }
    }
}
