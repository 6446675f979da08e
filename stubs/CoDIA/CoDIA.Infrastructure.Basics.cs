// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Basics (imported by the parts; no type of it is used).

namespace CoDIA.Infrastructure.Basics
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Infrastructure_Basics
    {
    }
}
