// Stand-in for the CoDIA framework: CoDIA.InformationModel.Services.Master (imported by the parts; no type of it is used).

namespace CoDIA.InformationModel.Services.Master
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_InformationModel_Services_Master
    {
    }
}
