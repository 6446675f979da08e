// Stand-in for the CoDIA framework: CoDIA.Services.Application.UserInteraction.MessagingService (members the parts call).
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Application.UserInteraction.MessagingService
{
    /// <summary>
    /// Shows messages to the user. The server answers each request, once the user has seen the
    /// message, through the client with the same request id.
    /// </summary>
    public interface IMessagingServer
    {
        void ShowErrorMessageRequest(int requestId, LocalizedStringValue title, LocalizedStringValue message);
    }

    /// <summary>
    /// Receives the messaging answers.
    /// </summary>
    public interface IMessagingClient : IAbstractClient
    {
        void ShowErrorMessageResponse(int requestId, CoDIAException result);
    }
}
