// Stand-in for the CoDIA framework: CoDIA.Infrastructure.AsynchronousExecution.Implementation (members the parts call).
using System;
using System.Collections.Generic;

namespace CoDIA.Infrastructure.AsynchronousExecution.Implementation
{
    /// <summary>
    /// The body of a sequence; CoRoutine calls it at the context's ExecutionPosition.
    /// </summary>
    public delegate void SequenceFunction(SequenceContext context);

    /// <summary>
    /// Marks the proxy method of a sequence (no behaviour).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class SequenceImplementationFoundAttribute : Attribute
    {
        public SequenceImplementationFoundAttribute()
        {
        }
    }

    /// <summary>
    /// Thrown by a sequence body that is called before its sequence was started.
    /// </summary>
    public class ExecutionNotStartedException : Exception
    {
        public ExecutionNotStartedException()
            : base("Sequence execution has not been started.")
        {
        }
    }

    /// <summary>
    /// Thrown by a sequence body that is resumed after its end.
    /// </summary>
    public class ExecutionFinishedException : Exception
    {
        public ExecutionFinishedException()
            : base("Sequence execution is already finished.")
        {
        }
    }

    /// <summary>
    /// Context information of a sequence: the function CoRoutine runs.
    /// </summary>
    public class SequenceContextInformation
    {
        public SequenceFunction SequenceFunction
        {
            get; set;
        }
    }

    /// <summary>
    /// Parks child sequences (Sequence_WaitOne) until ContinueWaitingSequences finishes them, which
    /// resumes their parents.
    /// </summary>
    public class SequenceWaitEvent
    {
        private readonly List<int> _waiting = new List<int>();

        public SequenceWaitEvent()
        {
        }

        public void Sequence_WaitOne(SequenceContext context)
        {
            if (context == null)
            {
                context = new SequenceContext();
            }
            context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_WaitOne_Impl);
            CoRoutine.ExecuteSequence(context, new object[0]);
        }

        private void Sequence_WaitOne_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition == 0)
            {
                context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
                lock (CoRoutine.SyncRoot)
                {
                    _waiting.Add(context.RequestIdentifier);
                }
                if (context.WaitForResponse(1))
                {
                    return;
                }
            }
            context.SetSequenceResult(CoDIA.Infrastructure.Exceptions.CoDIAException.Success);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        public void ContinueWaitingSequences()
        {
            int[] waiting;
            lock (CoRoutine.SyncRoot)
            {
                waiting = _waiting.ToArray();
                _waiting.Clear();
            }
            foreach (int requestId in waiting)
            {
                CoRoutine.ContinueSequence(requestId);
            }
        }
    }
}
