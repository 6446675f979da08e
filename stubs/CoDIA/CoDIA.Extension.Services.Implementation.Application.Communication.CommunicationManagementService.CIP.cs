// Stand-in for the CoDIA framework: CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP (members the parts call).
using System;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Services.Application.Communication.CommunicationManagementService;

namespace CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP
{
    /// <summary>
    /// How a CIP connection communicates.
    /// </summary>
    public enum CommunicationType
    {
        /// <summary>The client sends explicit requests.</summary>
        Active
    }

    /// <summary>
    /// Open request for a CIP connection to the node named by CIPPath.
    /// </summary>
    [Serializable]
    public class CIPOpenRequestParameters : OpenRequestParameters
    {
        private readonly CIPPath _cipPath;
        private readonly CommunicationType _cipType;

        public CIPOpenRequestParameters(string channelIdentifier, CIPPath cipPath, CommunicationType cipType)
            : base(channelIdentifier)
        {
            _cipPath = cipPath;
            _cipType = cipType;
        }

        public CIPPath CIPPath
        {
            get { return _cipPath; }
        }

        public CommunicationType CIPType
        {
            get { return _cipType; }
        }
    }

    /// <summary>
    /// Open response of a CIP connection: the identity of the connected device (may be null).
    /// </summary>
    [Serializable]
    public class CIPOpenResponseParameters : OpenResponseParameters
    {
        private readonly CIPDevice _cipDevice;

        public CIPOpenResponseParameters(CIPDevice cipDevice)
        {
            _cipDevice = cipDevice;
        }

        public CIPDevice CIPDevice
        {
            get { return _cipDevice; }
        }
    }

    [Serializable]
    public class CIPCloseRequestParameters : CloseRequestParameters
    {
    }

    [Serializable]
    public class CIPCloseResponseParameters : CloseResponseParameters
    {
    }
}
