// Stand-in for the CoDIA framework: CoDIA.Services.Application.Communication.ScanningService.Argument (only imported by the parts; no member used).
namespace CoDIA.Services.Application.Communication.ScanningService.Argument
{
    public static class NamespacePlaceholder
    {
    }
}
