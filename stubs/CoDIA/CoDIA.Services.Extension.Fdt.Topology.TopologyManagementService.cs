// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Fdt.Topology.TopologyManagementService (members the parts call).
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Extension.Fdt.Topology.TopologyManagementService
{
    /// <summary>
    /// The frame's topology: which child DTMs sit below a channel. Every request is answered
    /// through the ITopologyManagementClient with the same request id.
    /// </summary>
    public interface ITopologyManagementServer
    {
        void GetChildDtmsRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel);
    }

    /// <summary>
    /// Receives the answers of an ITopologyManagementServer.
    /// </summary>
    public interface ITopologyManagementClient : IAbstractClient
    {
        void GetChildDtmsResponse(int requestId, CoDIAException result, DtmReference[] childDtms);
    }
}
