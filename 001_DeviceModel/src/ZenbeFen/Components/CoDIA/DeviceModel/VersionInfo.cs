/*
 * Exposes the module version string as an internal compile-time constant.
 */
namespace ZenbeFen.Components.CoDIA.DeviceModel
{
    internal class VersionInfo
    {
        internal const string ModuleVersion = "1.0.2.27";
    }
}
