// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.ServiceData.Application.Communication.CommunicationManagementService.HART (members the parts call).
using System;
using CoDIA.Services.Application.Communication.CommunicationManagementService;

namespace CoDIA.Services.Implementation.ServiceData.Application.Communication.CommunicationManagementService.HART
{
    [Serializable]
    public class HartOpenResponseParameters : OpenResponseParameters
    {
    }

    [Serializable]
    public class HartCloseRequestParameters : CloseRequestParameters
    {
    }

    [Serializable]
    public class HartCloseResponseParameters : CloseResponseParameters
    {
    }
}
