// Stand-in for the CoDIA framework: CoDIA.Frameworks.DeviceApplicationModules.Factories (imported by the parts; no type of it is used).

namespace CoDIA.Frameworks.DeviceApplicationModules.Factories
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Frameworks_DeviceApplicationModules_Factories
    {
    }
}
