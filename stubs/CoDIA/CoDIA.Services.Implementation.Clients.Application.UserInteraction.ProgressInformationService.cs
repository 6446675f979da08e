// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Application.UserInteraction.ProgressInformationService (members the parts call).
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.UserInteraction.ProgressInformationService;

namespace CoDIA.Services.Implementation.Clients.Application.UserInteraction.ProgressInformationService
{
    /// <summary>
    /// Client of the progress information server: Create resumes the waiting sequence with a
    /// ProgressInformationClientData.CreateProgressResponse (carrying the handle), Update and Close
    /// with the answer's code.
    /// </summary>
    public class ProgressInformationClient : IProgressInformationClient, IAbstractClient
    {
        public ProgressInformationClient()
        {
        }

        public virtual void CreateProgressResponse(int requestId, CoDIAException result, ProgressInformationHandle handle)
        {
            CoRoutine.ContinueSequence(requestId, new ProgressInformationClientData.CreateProgressResponse(requestId, result, handle));
        }

        public virtual void UpdateProgressResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, new AsyncResult(requestId, result));
        }

        public virtual void CloseProgressResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, new AsyncResult(requestId, result));
        }
    }
}
