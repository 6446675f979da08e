// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Application.UserInteraction.ProgressInformationService.ProgressInformationClientData (members the parts call).
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Application.UserInteraction.ProgressInformationService;

namespace CoDIA.Services.Implementation.Clients.Application.UserInteraction.ProgressInformationService.ProgressInformationClientData
{
    /// <summary>
    /// Answer to CreateProgressRequest; ResponseParameters are {handle}.
    /// </summary>
    public class CreateProgressResponse : AsyncResult
    {
        private readonly ProgressInformationHandle _handle;

        public CreateProgressResponse(int requestId, CoDIAException responseCode, ProgressInformationHandle handle)
            : base(requestId, responseCode, handle)
        {
            _handle = handle;
        }

        public ProgressInformationHandle Handle
        {
            get { return _handle; }
        }
    }
}
