// Stand-in for the CoDIA framework: CoDIA.Services.Infrastructure.ApplicationService (members the parts call).
using System;

namespace CoDIA.Services.Infrastructure.ApplicationService
{
    /// <summary>
    /// Application services of the module host.
    /// </summary>
    public interface IApplicationServer
    {
        /// <summary>
        /// Resumes the sequence with requestId (Success) after the delay.
        /// </summary>
        void DelayRequest(int requestId, string moduleName, TimeSpan delay);
    }
}
