// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.TopologyManagementService.TopologyManagementClientData (members the parts call).
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Extension.Fdt.Topology;

namespace CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.TopologyManagementService.TopologyManagementClientData
{
    /// <summary>
    /// Result of a get-child-DTMs request: the child DTMs below the channel.
    /// </summary>
    public class GetChildDtmsResponse : AsyncResult
    {
        public GetChildDtmsResponse(int requestId, CoDIAException responseCode, DtmReference[] childDtms)
            : base(requestId, responseCode, new object[] { childDtms })
        {
            ChildDtms = childDtms;
        }

        public DtmReference[] ChildDtms { get; private set; }
    }
}
