// Stand-in for the FDT frame application's message loop: every answer of the frame's stand-ins (frame
// services, parent channel, simulated gateway, delays) is posted here and runs on the thread that pumps
// it, one at a time, as calls into a DTM do in a frame.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace FdtFrame
{
    /// <summary>
    /// The frame's message queue. Post queues an action; PostDelayed queues it after a delay;
    /// RunUntilIdle runs the queued actions until none is queued or delayed.
    /// </summary>
    public class FrameDispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Action<Exception> _onError;
        private int _delayed;

        public FrameDispatcher(Action<Exception> onError)
        {
            _onError = onError;
        }

        public void Post(Action action)
        {
            _queue.Add(action);
        }

        public void PostDelayed(TimeSpan delay, Action action)
        {
            if (delay <= TimeSpan.Zero)
            {
                Post(action);
                return;
            }
            Interlocked.Increment(ref _delayed);
            Timer timer = null;
            timer = new Timer(delegate (object state)
            {
                timer.Dispose();
                _queue.Add(action);
                Interlocked.Decrement(ref _delayed);
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs queued actions until the queue is empty and nothing is delayed. Returns false when
        /// maxWait passed first.
        /// </summary>
        public bool RunUntilIdle(TimeSpan maxWait)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                Action action;
                if (_queue.TryTake(out action, 20))
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        _onError(e);
                    }
                }
                else if (Volatile.Read(ref _delayed) == 0 && _queue.Count == 0)
                {
                    return true;
                }
                if (watch.Elapsed > maxWait)
                {
                    return false;
                }
            }
        }
    }
}
