// Stand-in for the CoDIA framework: CoDIA.BasicDataTypes.Null (imported by the parts; no type of it is used).

namespace CoDIA.BasicDataTypes.Null
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_BasicDataTypes_Null
    {
    }
}
