// Stand-in for the CoDIA framework: CoDIA.Extension.DataTypes.UnsignedIntegerDataType (imported by the parts; no type of it is used).

namespace CoDIA.Extension.DataTypes.UnsignedIntegerDataType
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Extension_DataTypes_UnsignedIntegerDataType
    {
    }
}
