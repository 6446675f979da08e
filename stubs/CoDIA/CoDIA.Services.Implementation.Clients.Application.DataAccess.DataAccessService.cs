// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService (members the parts call).
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.DataAccess.DataAccessService;

namespace CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService
{
    /// <summary>
    /// Typed responses the DataAccessClient hands to the waiting sequence.
    /// </summary>
    public static class DataAccessClientData
    {
        /// <summary>
        /// ResponseParameters = { values }.
        /// </summary>
        public class ReadResponse : AsyncResult
        {
            public ReadResponse(int requestId, CoDIAException result, object[] values)
                : base(requestId, result, new object[] { values })
            {
            }
        }
    }

    /// <summary>
    /// Client of a data access server: every response resumes the sequence with the request id.
    /// </summary>
    public class DataAccessClient : IDataAccessClient, IAbstractClient, IDisposable
    {
        public DataAccessClient()
        {
        }

        public void ReadResponse(int requestId, CoDIAException result, object[] values)
        {
            CoRoutine.ContinueSequence(requestId, new DataAccessClientData.ReadResponse(requestId, result, values));
        }

        public void WriteResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, new AsyncResult(requestId, result));
        }

        public void Dispose()
        {
        }
    }
}
