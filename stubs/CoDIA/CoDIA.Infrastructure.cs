// Stand-in for the CoDIA framework: CoDIA.Infrastructure (imported by the parts; no type of it is used).

namespace CoDIA.Infrastructure
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Infrastructure
    {
    }
}
