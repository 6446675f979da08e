// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Application.Identification (only imported by the parts; no member used).
namespace CoDIA.Services.Extension.Application.Identification
{
    internal static class NamespacePlaceholder
    {
    }
}
