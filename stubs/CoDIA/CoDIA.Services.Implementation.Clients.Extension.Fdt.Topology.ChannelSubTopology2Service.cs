// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.ChannelSubTopology2Service (only imported by the parts; no member used).
namespace CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.ChannelSubTopology2Service
{
    public static class NamespacePlaceholder
    {
    }
}
