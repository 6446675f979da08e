// Stand-in for the CoDIA framework: CoDIA.Support.CodingStandards (imported by the parts; no type of it is used).

namespace CoDIA.Support.CodingStandards
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Support_CodingStandards
    {
    }
}
