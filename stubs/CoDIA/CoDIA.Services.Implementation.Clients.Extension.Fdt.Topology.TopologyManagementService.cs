// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.TopologyManagementService (members the parts call).
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Extension.Fdt.Topology;
using CoDIA.Services.Extension.Fdt.Topology.TopologyManagementService;

namespace CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.TopologyManagementService
{
    /// <summary>
    /// Client of the topology management service: each answer resumes the sequence waiting under
    /// its request id with a typed result (TopologyManagementClientData).
    /// </summary>
    public class TopologyManagementClient : ITopologyManagementClient
    {
        public void GetChildDtmsResponse(int requestId, CoDIAException result, DtmReference[] childDtms)
        {
            CoRoutine.ContinueSequence(requestId, new TopologyManagementClientData.GetChildDtmsResponse(requestId, result, childDtms));
        }
    }
}
