// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Localization (members the parts call).
namespace CoDIA.Infrastructure.Localization
{
    /// <summary>
    /// Source of user texts by resource set and key (the parts only hand it on).
    /// </summary>
    public interface IResourceManager
    {
    }

    /// <summary>
    /// Resource manager without texts (no resource files).
    /// </summary>
    public class DefaultResourceManager : IResourceManager
    {
    }
}
