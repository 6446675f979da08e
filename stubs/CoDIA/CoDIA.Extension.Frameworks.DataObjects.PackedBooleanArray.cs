// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DataObjects.PackedBooleanArray (imported by the parts; no type of it is used).

namespace CoDIA.Extension.Frameworks.DataObjects.PackedBooleanArray
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Extension_Frameworks_DataObjects_PackedBooleanArray
    {
    }
}
