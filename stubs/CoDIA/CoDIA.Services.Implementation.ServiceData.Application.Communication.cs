// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.ServiceData.Application.Communication (only imported by the parts; no member used).
namespace CoDIA.Services.Implementation.ServiceData.Application.Communication
{
    public static class NamespacePlaceholder
    {
    }
}
