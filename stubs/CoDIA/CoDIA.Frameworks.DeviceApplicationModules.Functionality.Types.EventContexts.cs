// Stand-in for the CoDIA framework: CoDIA.Frameworks.DeviceApplicationModules.Functionality.Types.EventContexts (imported by the parts; no type of it is used).

namespace CoDIA.Frameworks.DeviceApplicationModules.Functionality.Types.EventContexts
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Frameworks_DeviceApplicationModules_Functionality_Types_EventContexts
    {
    }
}
