// Stand-in for the CoDIA framework: CoDIA.Services.Application.DataAccess.DataAccessService (members the parts call).
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Application.DataAccess.DataAccessService
{
    /// <summary>
    /// Reads and writes data object values by dotted path (e.g. "BusParameters.Tag"). Every
    /// request is answered through the client with the same request id.
    /// </summary>
    public interface IDataAccessServer : IAbstractServer
    {
        void ReadRequest(int requestId, string[] paths);

        void WriteRequest(int requestId, string[] paths, object[] values);
    }

    public interface IDataAccessClient : IAbstractClient
    {
        /// <summary>
        /// values[i] is the value of paths[i] of the request.
        /// </summary>
        void ReadResponse(int requestId, CoDIAException result, object[] values);

        void WriteResponse(int requestId, CoDIAException result);
    }
}
