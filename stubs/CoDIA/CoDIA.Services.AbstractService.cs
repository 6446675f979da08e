// Stand-in for the CoDIA framework: CoDIA.Services.AbstractService (members the parts call).

namespace CoDIA.Services.AbstractService
{
    /// <summary>
    /// Marker of every service client (the object a port hands to the port that provides the
    /// service; the provider answers through it).
    /// </summary>
    public interface IAbstractClient
    {
    }

    /// <summary>
    /// Marker of a service server.
    /// </summary>
    public interface IAbstractServer
    {
    }
}
