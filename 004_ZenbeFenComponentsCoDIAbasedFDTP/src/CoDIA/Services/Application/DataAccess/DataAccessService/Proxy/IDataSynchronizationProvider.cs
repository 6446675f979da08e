using CoDIA.Services.Application.DataAccess.DataSynchronizationService;
using CoDIA.Infrastructure.Expansion;
using CoDIA.Services.Extension.Application.Identification;
using CoDIA.Infrastructure.Interfaces.Description;

namespace CoDIA.Services.Application.DataAccess.DataAccessService.Proxy
{
    /// <summary>
    /// Repräsentiert einen Container, der einen Synchronisations-Dienst enthält.
    /// </summary>
    public interface IDataSynchronizationProvider
    {
        /// <summary>
        /// Der Synchronisations-Dienst.
        /// </summary>
        IDataSynchronizationServer Synchronization { get; }
    }
}
