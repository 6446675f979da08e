// Stand-in for the CoDIA framework: CoDIA.Services.Extension.NSDevice (imported by the parts; no type of it is used).

namespace CoDIA.Services.Extension.NSDevice
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Services_Extension_NSDevice
    {
    }
}
