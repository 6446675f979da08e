// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Fdt.Topology.ChannelSubTopology2Service (members the parts call).
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Extension.Fdt.Topology.ChannelSubTopology2Service
{
    /// <summary>
    /// Sub-topology of a channel: the frame hands over the addresses of the channel's children.
    /// </summary>
    public interface IChannelSubTopology2Server
    {
        void SetChildrenAdresses(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, string dtmAddressList);
    }

    /// <summary>
    /// Receives the answers of an IChannelSubTopology2Server.
    /// </summary>
    public interface IChannelSubTopology2Client : IAbstractClient
    {
        void SetChildrenAdressesResponse(int requestId, CoDIAException result, string dtmAddressList);
    }
}
