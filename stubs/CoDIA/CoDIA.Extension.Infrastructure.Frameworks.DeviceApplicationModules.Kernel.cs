// Stand-in for the CoDIA framework: CoDIA.Extension.Infrastructure.Frameworks.DeviceApplicationModules.Kernel (imported by the parts; no type of it is used).

namespace CoDIA.Extension.Infrastructure.Frameworks.DeviceApplicationModules.Kernel
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Extension_Infrastructure_Frameworks_DeviceApplicationModules_Kernel
    {
    }
}
