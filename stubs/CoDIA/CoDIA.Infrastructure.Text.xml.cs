// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Text.xml (imported by the parts; no type of it is used).

namespace CoDIA.Infrastructure.Text.xml
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_CoDIA_Infrastructure_Text_xml
    {
    }
}
