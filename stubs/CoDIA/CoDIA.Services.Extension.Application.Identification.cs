// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Application.Identification (imported by the parts; no type of it is used).

namespace CoDIA.Services.Extension.Application.Identification
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Services_Extension_Application_Identification
    {
    }
}
