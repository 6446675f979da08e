// Stand-in for the CoDIA framework: CoDIA.Extension.Services.Application.Communication.TransactionManagementService.CIP (only imported by the parts; no member used).
namespace CoDIA.Extension.Services.Application.Communication.TransactionManagementService.CIP
{
    public static class NamespacePlaceholder
    {
    }
}
