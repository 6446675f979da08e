// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Interfaces.Description (imported by the parts; no type of it is used).

namespace CoDIA.Infrastructure.Interfaces.Description
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Infrastructure_Interfaces_Description
    {
    }
}
