// Stand-in for the CoDIA framework: CoDIA.Extension.DataTypes.IntegerDataType (imported by the parts; no type of it is used).

namespace CoDIA.Extension.DataTypes.IntegerDataType
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Extension_DataTypes_IntegerDataType
    {
    }
}
