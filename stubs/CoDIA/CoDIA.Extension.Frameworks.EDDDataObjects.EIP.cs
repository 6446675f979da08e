// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.EDDDataObjects.EIP (imported by the parts; no type of it is used).

namespace CoDIA.Extension.Frameworks.EDDDataObjects.EIP
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Extension_Frameworks_EDDDataObjects_EIP
    {
    }
}
