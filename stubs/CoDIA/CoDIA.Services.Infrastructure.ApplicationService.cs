// Stand-in for the CoDIA framework: CoDIA.Services.Infrastructure.ApplicationService (members the parts call).
using System;
using System.Collections.Generic;
using System.Threading;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;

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

    /// <summary>
    /// Default application server. DelayRequest resumes the sequence from a timer thread after
    /// the delay; with <see cref="SynchronousDelays"/> it answers at once instead (tests).
    /// </summary>
    public class ApplicationServer : IApplicationServer, IDisposable
    {
        private readonly List<Timer> _timers = new List<Timer>();

        public bool SynchronousDelays
        {
            get; set;
        }

        /// <summary>
        /// Number of DelayRequest calls so far.
        /// </summary>
        public int DelayRequestCount
        {
            get; private set;
        }

        public void DelayRequest(int requestId, string moduleName, TimeSpan delay)
        {
            DelayRequestCount++;
            if (SynchronousDelays || delay <= TimeSpan.Zero)
            {
                CoRoutine.ContinueSequence(requestId, CoDIAException.Success);
                return;
            }
            Timer timer = null;
            timer = new Timer(delegate (object state)
            {
                lock (_timers)
                {
                    _timers.Remove(timer);
                }
                timer.Dispose();
                CoRoutine.ContinueSequence(requestId, CoDIAException.Success);
            }, null, Timeout.Infinite, Timeout.Infinite);
            lock (_timers)
            {
                _timers.Add(timer);
            }
            timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }

        public void Dispose()
        {
            lock (_timers)
            {
                foreach (Timer timer in _timers)
                {
                    timer.Dispose();
                }
                _timers.Clear();
            }
        }
    }
}
