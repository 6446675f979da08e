// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Extension.Fdt.Communication.CommunicationManagementService (only imported by the parts; no member used).
namespace CoDIA.Services.Implementation.Clients.Extension.Fdt.Communication.CommunicationManagementService
{
    public static class NamespacePlaceholder
    {
    }
}
