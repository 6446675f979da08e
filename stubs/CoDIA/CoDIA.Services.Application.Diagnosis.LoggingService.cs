// Stand-in for the CoDIA framework: CoDIA.Services.Application.Diagnosis.LoggingService (imported by the parts; no type of it is used).

namespace CoDIA.Services.Application.Diagnosis.LoggingService
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Services_Application_Diagnosis_LoggingService
    {
    }
}
