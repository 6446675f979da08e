// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.DtmAccessService.DtmAccessClientData (members the parts call).
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Extension.Fdt.Topology;
using CoDIA.Services.Extension.Fdt.Topology.DtmAccessService;

namespace CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.DtmAccessService.DtmAccessClientData
{
    /// <summary>
    /// Result of an allocate request: the allocated instance (null on failure).
    /// </summary>
    public class AllocateDtmInstanceResponse : AsyncResult
    {
        public AllocateDtmInstanceResponse(int requestId, CoDIAException responseCode, DtmInstance dtmInstance)
            : base(requestId, responseCode, new object[] { dtmInstance })
        {
            DtmInstance = dtmInstance;
        }

        public DtmInstance DtmInstance { get; private set; }
    }

    /// <summary>
    /// Result of a get-channels request: the channels of the DTM instance.
    /// </summary>
    public class GetDtmChannelsResponse : AsyncResult
    {
        public GetDtmChannelsResponse(int requestId, CoDIAException responseCode, DtmChannel[] channels)
            : base(requestId, responseCode, new object[] { channels })
        {
            Channels = channels;
        }

        public DtmChannel[] Channels { get; private set; }
    }

    /// <summary>
    /// Result of a get-parameters request: the DTM's parameter document.
    /// </summary>
    public class GetDtmParametersResponse : AsyncResult
    {
        public GetDtmParametersResponse(int requestId, CoDIAException responseCode, string fdtDtmParametersDocument)
            : base(requestId, responseCode, new object[] { fdtDtmParametersDocument })
        {
            FdtDtmParametersDocument = fdtDtmParametersDocument;
        }

        public string FdtDtmParametersDocument { get; private set; }
    }
}
