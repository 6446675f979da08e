// Stand-in for the CoDIA framework: CoDIA.Services.Implementation (members the parts call).
using System;

namespace CoDIA.Services.Implementation
{
    /// <summary>
    /// Base of service implementations. Dispose calls DisposeService once.
    /// </summary>
    public abstract class ServiceBase : IDisposable
    {
        private bool _serviceDisposed;

        protected ServiceBase()
        {
        }

        public void Dispose()
        {
            if (_serviceDisposed)
            {
                return;
            }
            _serviceDisposed = true;
            DisposeService();
        }

        protected virtual void DisposeService()
        {
        }
    }
}
