// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Application.DataAccess.ParameterAccessService.Data (imported by the parts; no type of it is used).

namespace CoDIA.Services.Implementation.Application.DataAccess.ParameterAccessService.Data
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Services_Implementation_Application_DataAccess_ParameterAccessService_Data
    {
    }
}
