// Stand-in for the CoDIA framework: CoDIA.Extension.Services.Fdt.Device.DataTypes.Device (imported by the parts; no type of it is used).

namespace CoDIA.Extension.Services.Fdt.Device.DataTypes.Device
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Extension_Services_Fdt_Device_DataTypes_Device
    {
    }
}
