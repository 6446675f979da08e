// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Clients.Application.UserInteraction.MessagingService (members the parts call).
using System;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.UserInteraction.MessagingService;

namespace CoDIA.Services.Implementation.Clients.Application.UserInteraction.MessagingService
{
    /// <summary>
    /// Client of the messaging server: the answer to a message resumes the sequence that waits under
    /// the request id, with the answer's code.
    /// </summary>
    public class MessagingClient : IMessagingClient, IAbstractClient
    {
        public MessagingClient()
        {
        }

        public virtual void ShowErrorMessageResponse(int requestId, CoDIAException result)
        {
            CoRoutine.ContinueSequence(requestId, new AsyncResult(requestId, result));
        }
    }
}
