// Stand-in for the CoDIA framework: CoDIA.Services.Application.Common.CommunicationManagementService (only imported by the parts; no member used).
namespace CoDIA.Services.Application.Common.CommunicationManagementService
{
    public static class NamespacePlaceholder
    {
    }
}
