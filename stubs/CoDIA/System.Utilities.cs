// Stand-in for the CoDIA framework: System.Utilities (only imported by the parts; no member used).
namespace System.Utilities
{
    internal static class NamespacePlaceholder
    {
    }
}
