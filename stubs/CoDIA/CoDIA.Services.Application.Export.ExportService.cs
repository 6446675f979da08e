// Stand-in for the CoDIA framework: CoDIA.Services.Application.Export.ExportService (members the parts call).
// The parts only import this namespace; no type of it is used.

namespace CoDIA.Services.Application.Export.ExportService
{
    /// <summary>
    /// Gives the namespace a type, so that it exists in the assembly's metadata.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
