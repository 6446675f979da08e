// Stand-in for the CoDIA framework: CoDIA.BasicDataTypes.Extension.Interfaces (imported by the parts; no type of it is used).

namespace CoDIA.BasicDataTypes.Extension.Interfaces
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_BasicDataTypes_Extension_Interfaces
    {
    }
}
