// Stand-in for the CoDIA framework: CoDIA.Services.Application.Communication.OperationService (only imported by the parts; no member used).
namespace CoDIA.Services.Application.Communication.OperationService
{
    public static class NamespacePlaceholder
    {
    }
}
