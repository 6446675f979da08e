// Stand-in for the CoDIA framework: CoDIA.Services.Application.UserInteraction.ProgressInformationService (members the parts call).
using System;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Application.UserInteraction.ProgressInformationService
{
    /// <summary>
    /// Shows the progress of a long operation. Create answers with a handle, Update and Close with a
    /// code; each answer goes through the client with the request id.
    /// </summary>
    public interface IProgressInformationServer
    {
        void CreateProgressRequest(int requestId, LocalizedStringValue title);
        void UpdateProgressRequest(int requestId, ProgressInformationHandle handle, LocalizedStringValue title, uint percent);
        void CloseProgressRequest(int requestId, ProgressInformationHandle handle);
    }

    /// <summary>
    /// Receives the progress answers.
    /// </summary>
    public interface IProgressInformationClient : IAbstractClient
    {
        void CreateProgressResponse(int requestId, CoDIAException result, ProgressInformationHandle handle);
        void UpdateProgressResponse(int requestId, CoDIAException result);
        void CloseProgressResponse(int requestId, CoDIAException result);
    }

    /// <summary>
    /// Identifies one progress display. Each handle is unique; ToString shows its number.
    /// </summary>
    [Serializable]
    public class ProgressInformationHandle
    {
        private static int _lastId;
        private readonly int _id;

        public ProgressInformationHandle()
        {
            _id = System.Threading.Interlocked.Increment(ref _lastId);
        }

        public override string ToString()
        {
            return "ProgressInformationHandle#" + _id;
        }
    }
}
