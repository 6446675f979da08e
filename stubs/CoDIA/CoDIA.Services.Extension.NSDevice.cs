// Stand-in for the CoDIA framework: CoDIA.Services.Extension.NSDevice (only imported by the parts; no member used).
namespace CoDIA.Services.Extension.NSDevice
{
    internal static class NamespacePlaceholder
    {
    }
}
