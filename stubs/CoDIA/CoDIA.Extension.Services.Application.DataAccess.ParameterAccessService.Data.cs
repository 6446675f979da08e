// Stand-in for the CoDIA framework: CoDIA.Extension.Services.Application.DataAccess.ParameterAccessService.Data (imported by the parts; no type of it is used).

namespace CoDIA.Extension.Services.Application.DataAccess.ParameterAccessService.Data
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Extension_Services_Application_DataAccess_ParameterAccessService_Data
    {
    }
}
