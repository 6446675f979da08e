// Stand-in for the CoDIA framework: CoDIA.Services.Application.Export.ExportService (imported by the parts; no type of it is used).

namespace CoDIA.Services.Application.Export.ExportService
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Services_Application_Export_ExportService
    {
    }
}
