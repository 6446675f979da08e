// Stand-in for the CoDIA framework: CoDIA.Services.Application.Communication.CommunicationChannelService (only imported by the parts; no member used).
namespace CoDIA.Services.Application.Communication.CommunicationChannelService
{
    public static class NamespacePlaceholder
    {
    }
}
