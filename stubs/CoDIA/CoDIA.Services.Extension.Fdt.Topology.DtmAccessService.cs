// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Fdt.Topology.DtmAccessService (members the parts call).
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Extension.Fdt.Topology.DtmAccessService
{
    /// <summary>
    /// Access of the frame to DTM instances: allocate, read channels and parameter documents,
    /// write parameter documents, release. Every request is answered through the
    /// IDtmAccessClient with the same request id.
    /// </summary>
    public interface IDtmAccessServer
    {
        void AllocateDtmInstanceRequest(int requestId, NestedCallHandle nestedCallHandle, DtmReference dtmReference);
        void GetDtmChannelsRequest(int requestId, NestedCallHandle nestedCallHandle, DtmInstance dtmInstance);
        void GetDtmParametersRequest(int requestId, NestedCallHandle nestedCallHandle, DtmInstance dtmInstance, string documentType);
        void SetDtmParametersRequest(int requestId, NestedCallHandle nestedCallHandle, DtmInstance dtmInstance, string fdtDtmParametersDocument);
        void ReleaseDtmInstanceRequest(int requestId, NestedCallHandle nestedCallHandle, DtmInstance dtmInstance);
    }

    /// <summary>
    /// Receives the answers of an IDtmAccessServer.
    /// </summary>
    public interface IDtmAccessClient : IAbstractClient
    {
        void AllocateDtmInstanceResponse(int requestId, CoDIAException result, DtmInstance dtmInstance);
        void GetDtmChannelsResponse(int requestId, CoDIAException result, DtmChannel[] channels);
        void GetDtmParametersResponse(int requestId, CoDIAException result, string fdtDtmParametersDocument);
        void SetDtmParametersResponse(int requestId, CoDIAException result);
        void ReleaseDtmInstanceResponse(int requestId, CoDIAException result);
    }

    /// <summary>
    /// An allocated instance of a DTM, valid until it is released.
    /// </summary>
    public class DtmInstance
    {
        public DtmInstance(DtmReference dtmReference)
        {
            DtmReference = dtmReference;
        }

        /// <summary>
        /// The DTM this instance belongs to.
        /// </summary>
        public DtmReference DtmReference { get; private set; }
    }
}
