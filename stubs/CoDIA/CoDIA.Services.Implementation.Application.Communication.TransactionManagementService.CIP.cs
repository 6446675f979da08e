// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Application.Communication.TransactionManagementService.CIP (only imported by the parts; no member used).
namespace CoDIA.Services.Implementation.Application.Communication.TransactionManagementService.CIP
{
    public static class NamespacePlaceholder
    {
    }
}
