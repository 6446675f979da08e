// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Extension.Fdt.Communication.TransactionManagementService (only imported by the parts; no member used).
namespace CoDIA.Services.Implementation.Clients.Extension.Fdt.Communication.TransactionManagementService
{
    public static class NamespacePlaceholder
    {
    }
}
