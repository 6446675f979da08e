// Stand-in for the CoDIA framework: System.Utilities (imported by the parts; no type of it is used).

namespace System.Utilities
{
    /// <summary>
    /// Keeps the namespace present in the compiled stand-in library.
    /// </summary>
    public static class NamespaceMarker_System_Utilities
    {
    }
}
