// Stand-in for the CoDIA framework: CoDIA.Services.Application.DataAccess.DataSynchronizationService (members the parts call).
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Application.DataAccess.DataSynchronizationService
{
    /// <summary>
    /// Data synchronization service of the host (only required and bound; no member is called).
    /// </summary>
    public interface IDataSynchronizationServer : IAbstractServer
    {
    }

}
