// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService (members the parts call).
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService
{
    /// <summary>
    /// Topology events of the frame for the child DTMs below a DTM's channels. Every request is
    /// answered through the ITopologyEventsClient with the same request id.
    /// </summary>
    public interface ITopologyEventsServer
    {
        void AddChildDtmRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference);
        void ChildDtmParametersChangedRequest(int requestId, NestedCallHandle nestedCallHandle, DtmReference dtmReference);
        void RemoveChildDtmRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference);
        void ValidateAddChildDtmRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference);
        void ValidateRemoveChildDtmRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference);
    }

    /// <summary>
    /// Receives the answers of an ITopologyEventsServer.
    /// </summary>
    public interface ITopologyEventsClient : IAbstractClient
    {
        void AddChildDtmResponse(int requestId, CoDIAException result);
        void ChildDtmParametersChangedResponse(int requestId, CoDIAException result);
        void RemoveChildDtmResponse(int requestId, CoDIAException result);
        void ValidateAddChildDtmResponse(int requestId, CoDIAException result);
        void ValidateRemoveChildDtmResponse(int requestId, CoDIAException result);
    }

    /// <summary>
    /// The channel does not allow the requested change of its children.
    /// </summary>
    public class InvalidChannelException : CoDIAException
    {
        public InvalidChannelException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The child DTM cannot be added.
    /// </summary>
    public class CannotAddDtmException : CoDIAException
    {
        public CannotAddDtmException(string message)
            : base(message)
        {
        }
    }
}
