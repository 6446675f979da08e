// Stand-in for the CoDIA framework: CoDIA.Infrastructure.BasicDataTypes.ValueSpace (imported by the parts; no type of it is used).

namespace CoDIA.Infrastructure.BasicDataTypes.ValueSpace
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Infrastructure_BasicDataTypes_ValueSpace
    {
    }
}
