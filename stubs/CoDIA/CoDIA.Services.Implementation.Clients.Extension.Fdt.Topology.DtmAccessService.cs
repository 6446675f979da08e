// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.DtmAccessService (members the parts call).
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Extension.Fdt.Topology;
using CoDIA.Services.Extension.Fdt.Topology.DtmAccessService;

namespace CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.DtmAccessService
{
    /// <summary>
    /// Client of the DTM access service: each answer resumes the sequence waiting under its
    /// request id, with a typed result (DtmAccessClientData) where the answer carries data.
    /// </summary>
    public class DtmAccessClient : IDtmAccessClient
    {
        public void AllocateDtmInstanceResponse(int requestId, CoDIAException result, DtmInstance dtmInstance)
        {
            CoRoutine.ContinueSequence(requestId, new DtmAccessClientData.AllocateDtmInstanceResponse(requestId, result, dtmInstance));
        }

        public void GetDtmChannelsResponse(int requestId, CoDIAException result, DtmChannel[] channels)
        {
            CoRoutine.ContinueSequence(requestId, new DtmAccessClientData.GetDtmChannelsResponse(requestId, result, channels));
        }

        public void GetDtmParametersResponse(int requestId, CoDIAException result, string fdtDtmParametersDocument)
        {
            CoRoutine.ContinueSequence(requestId, new DtmAccessClientData.GetDtmParametersResponse(requestId, result, fdtDtmParametersDocument));
        }

        public void SetDtmParametersResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, result);
        }

        public void ReleaseDtmInstanceResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, result);
        }
    }
}
