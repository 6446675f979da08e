// Stand-in for the CoDIA framework: CoDIA.Infrastructure.AsynchronousExecution (members the parts call).
using System;
using System.Collections.Generic;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;

namespace CoDIA.Infrastructure.AsynchronousExecution
{
    /// <summary>
    /// Marks a sequence method that may run to its end synchronously (no behaviour).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class SynchronousExecutionAllowedAttribute : Attribute
    {
        public SynchronousExecutionAllowedAttribute()
        {
        }
    }

    /// <summary>
    /// A response to a request: the response code and the response parameters. Typed client
    /// responses derive from it.
    /// </summary>
    public class AsyncResult
    {
        private readonly int _requestId;
        private readonly CoDIAException _responseCode;
        private readonly object[] _responseParameters;

        public AsyncResult(int requestId, CoDIAException responseCode, params object[] responseParameters)
        {
            _requestId = requestId;
            _responseCode = responseCode;
            _responseParameters = responseParameters;
        }

        public CoDIAException ResponseCode
        {
            get { return _responseCode; }
        }

        /// <summary>
        /// The response parameters in the order they were given, e.g. { handle, parameters } for
        /// an open response.
        /// </summary>
        public object[] ResponseParameters
        {
            get { return _responseParameters; }
        }

        /// <summary>
        /// True when the response code is CoDIAException.Success (or not set).
        /// </summary>
        public bool IsSuccessful()
        {
            return _responseCode == null || _responseCode.IsSuccess();
        }

        /// <summary>
        /// The first response parameter, or null when there is none.
        /// </summary>
        public object ToObject()
        {
            if (_responseParameters == null || _responseParameters.Length == 0)
            {
                return null;
            }
            return _responseParameters[0];
        }

        public override string ToString()
        {
            string code = _responseCode == null ? "Success" : (_responseCode.IsSuccess() ? "Success" : _responseCode.GetType().Name + ": " + _responseCode.Message);
            return string.Format("AsyncResult(id={0}, {1}, {2} parameter(s))", _requestId, code, _responseParameters == null ? 0 : _responseParameters.Length);
        }
    }

    /// <summary>
    /// The result of the last response a sequence received.
    /// </summary>
    public class SequenceExecutionResult
    {
        public AsyncResult Result
        {
            get; internal set;
        }

        /// <summary>
        /// True when a response is present and its code is a success.
        /// </summary>
        public bool IsSuccessful()
        {
            return Result != null && Result.IsSuccessful();
        }
    }

    /// <summary>
    /// The state of one sequence (a resumable method driven by <see cref="CoRoutine"/>).
    /// A sequence function is called with ExecutionPosition 0 on its start; when it has sent a
    /// request with <see cref="RequestIdentifier"/> it calls <see cref="WaitForResponse"/>: true
    /// means the response is still pending (the function saves its locals with PushObject and
    /// returns; it is called again at the given position when the response arrives), false means
    /// the response is already there (in ExecutionResult.Result). Setting ExecutionState to
    /// Finished ends the sequence; a child context (NewChild) then delivers its result
    /// (SetSequenceResult, else its last response, else Success) to its parent as a response.
    /// </summary>
    public class SequenceContext
    {
        public enum SequenceExecutionState
        {
            NotStarted = 0,
            Executing = 1,
            Running = 1,
            InProgress = 1,
            INPROGRESS = 1,
            IN_EXECUTION = 1,
            Finished = 2,
            FINISHED = 2,
            IS_FINISHED = 2
        }

        private static int _lastRequestIdentifier;

        private readonly int _requestIdentifier;
        private readonly SequenceContext _parent;
        private readonly SequenceContextInformation _contextInformation = new SequenceContextInformation();
        private readonly SequenceExecutionResult _executionResult = new SequenceExecutionResult();
        private readonly Stack<object> _stack = new Stack<object>();
        private SequenceExecutionState _executionState = SequenceExecutionState.NotStarted;
        private int _executionPosition;
        private object[] _sequenceParameters = new object[0];
        private bool _disposed;

        // response bookkeeping, used by CoRoutine
        internal int RunDepth;
        internal bool Waiting;
        internal int WaitPosition;
        internal bool HasPendingResponse;
        internal AsyncResult PendingResponse;
        internal AsyncResult SequenceResultValue;

        /// <summary>
        /// A new root context (ExecutionPosition -1 until CoRoutine.ExecuteSequence runs it).
        /// </summary>
        public SequenceContext()
            : this(null)
        {
        }

        /// <summary>
        /// A new context; with a parent it is a child context like <see cref="NewChild"/>.
        /// </summary>
        public SequenceContext(SequenceContext parent)
        {
            _parent = parent;
            _requestIdentifier = System.Threading.Interlocked.Increment(ref _lastRequestIdentifier);
            // A child is handed to a callee that runs it, so it starts at position 0; a root
            // context counts as not started until ExecuteSequence.
            _executionPosition = parent == null ? -1 : 0;
            CoRoutine.Register(this);
        }

        /// <summary>
        /// Raised once when the sequence has finished (after its result went to the parent).
        /// </summary>
        public event EventHandler SequenceFinished;

        /// <summary>
        /// Unique for every context; the request id of the requests the sequence sends and the key
        /// of CoRoutine.ContinueSequence.
        /// </summary>
        public int RequestIdentifier
        {
            get { return _requestIdentifier; }
        }

        public SequenceContext Parent
        {
            get { return _parent; }
        }

        public int ExecutionPosition
        {
            get { return _executionPosition; }
            internal set { _executionPosition = value; }
        }

        public SequenceExecutionState ExecutionState
        {
            get { return _executionState; }
            set
            {
                lock (CoRoutine.SyncRoot)
                {
                    _executionState = value;
                    // A sequence body called directly (not through CoRoutine) ends here; one run
                    // by CoRoutine ends when its function returns.
                    if (value == SequenceExecutionState.Finished && RunDepth == 0 && !_disposed)
                    {
                        CoRoutine.Complete(this);
                    }
                }
            }
        }

        /// <summary>
        /// No effect in this single-threaded stand-in.
        /// </summary>
        public bool BreakAfterYield
        {
            get; set;
        }

        public object[] SequenceParameters
        {
            get { return _sequenceParameters; }
            internal set { _sequenceParameters = value ?? new object[0]; }
        }

        public SequenceContextInformation ContextInformation
        {
            get { return _contextInformation; }
        }

        public SequenceExecutionResult ExecutionResult
        {
            get { return _executionResult; }
        }

        /// <summary>
        /// The result set with SetSequenceResult (null when none was set).
        /// </summary>
        public AsyncResult SequenceResult
        {
            get { return SequenceResultValue; }
        }

        public void PushObject(object value)
        {
            _stack.Push(value);
        }

        public object PopObject()
        {
            return _stack.Pop();
        }

        /// <summary>
        /// No effect in this single-threaded stand-in.
        /// </summary>
        public void Yield()
        {
        }

        /// <summary>
        /// True: no response yet; the sequence must save its state and return, and is resumed at
        /// resumePosition. False: the response is already there (ExecutionResult.Result).
        /// </summary>
        public bool WaitForResponse(int resumePosition)
        {
            lock (CoRoutine.SyncRoot)
            {
                if (HasPendingResponse)
                {
                    HasPendingResponse = false;
                    _executionResult.Result = PendingResponse;
                    PendingResponse = null;
                    Waiting = false;
                    return false;
                }
                Waiting = true;
                WaitPosition = resumePosition;
                return true;
            }
        }

        /// <summary>
        /// A sub-sequence context; when it finishes, its result resumes this context.
        /// </summary>
        public SequenceContext NewChild()
        {
            return new SequenceContext(this);
        }

        /// <summary>
        /// The result of this sequence; a parent receives it as its response.
        /// </summary>
        public void SetSequenceResult(CoDIAException code, params object[] values)
        {
            SequenceResultValue = new AsyncResult(_requestIdentifier, code, values);
        }

        public bool IsDisposed()
        {
            return _disposed;
        }

        internal void MarkDisposed()
        {
            _disposed = true;
        }

        internal SequenceExecutionState RawState
        {
            get { return _executionState; }
        }

        internal void ClearStack()
        {
            _stack.Clear();
        }

        internal void RaiseFinished()
        {
            EventHandler handler = SequenceFinished;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return string.Format("SequenceContext(id={0}, position={1}, state={2})", _requestIdentifier, _executionPosition, _executionState);
        }
    }

    /// <summary>
    /// Runs sequences and routes responses to them by request id. All entry points hold one
    /// global (re-entrant) lock, so timer threads may resume sequences safely.
    /// </summary>
    public static class CoRoutine
    {
        public const int UndefinedRequestIdentifier = -1;

        public static readonly object SyncRoot = new object();

        private static readonly Dictionary<int, SequenceContext> _contexts = new Dictionary<int, SequenceContext>();

        internal static void Register(SequenceContext context)
        {
            lock (SyncRoot)
            {
                _contexts[context.RequestIdentifier] = context;
            }
        }

        /// <summary>
        /// Stores the parameters, sets position 0 and calls the context's SequenceFunction.
        /// </summary>
        public static void ExecuteSequence(SequenceContext context, params object[] parameters)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (context.ContextInformation.SequenceFunction == null)
            {
                throw new InvalidOperationException("SequenceContext has no SequenceFunction");
            }
            lock (SyncRoot)
            {
                if (!_contexts.ContainsKey(context.RequestIdentifier) && !context.IsDisposed())
                {
                    _contexts[context.RequestIdentifier] = context;
                }
                context.SequenceParameters = parameters;
                context.ExecutionPosition = 0;
                context.Waiting = false;
                Run(context);
            }
        }

        /// <summary>
        /// Delivers a response to the sequence with this request id. response[0] may be the
        /// response code (a CoDIAException) or a complete AsyncResult; the other elements become
        /// the response parameters. Called with the id only, it resumes with Success. Unknown ids
        /// are ignored; a response that arrives before the sequence waits is kept for it.
        /// </summary>
        public static void ContinueSequence(int requestId, params object[] response)
        {
            AsyncResult result;
            if (response == null || response.Length == 0)
            {
                result = new AsyncResult(requestId, CoDIAException.Success);
            }
            else if (response.Length == 1 && response[0] is AsyncResult)
            {
                result = (AsyncResult)response[0];
            }
            else
            {
                CoDIAException code;
                int start;
                if (response[0] is CoDIAException || response[0] == null)
                {
                    code = (CoDIAException)response[0] ?? CoDIAException.Success;
                    start = 1;
                }
                else
                {
                    code = CoDIAException.Success;
                    start = 0;
                }
                object[] parameters = new object[response.Length - start];
                Array.Copy(response, start, parameters, 0, parameters.Length);
                result = new AsyncResult(requestId, code, parameters);
            }
            ContinueSequence(requestId, result);
        }

        /// <summary>
        /// Delivers a typed response (e.g. a client's response class) to the sequence with this
        /// request id.
        /// </summary>
        public static void ContinueSequence(int requestId, AsyncResult result)
        {
            lock (SyncRoot)
            {
                SequenceContext context;
                if (!_contexts.TryGetValue(requestId, out context) || context.IsDisposed())
                {
                    Log.Trace(typeof(CoRoutine), "response for unknown request id " + requestId + " ignored");
                    return;
                }
                if (context.Waiting && context.RunDepth == 0)
                {
                    context.Waiting = false;
                    context.ExecutionResult.Result = result;
                    context.ExecutionPosition = context.WaitPosition;
                    Run(context);
                }
                else
                {
                    context.HasPendingResponse = true;
                    context.PendingResponse = result;
                }
            }
        }

        private static void Run(SequenceContext context)
        {
            while (true)
            {
                context.RunDepth++;
                try
                {
                    context.ContextInformation.SequenceFunction(context);
                }
                finally
                {
                    context.RunDepth--;
                }

                if (context.RawState == SequenceContext.SequenceExecutionState.Finished)
                {
                    if (!context.IsDisposed())
                    {
                        Complete(context);
                    }
                    return;
                }

                // a response that came in while the function was still running
                if (context.Waiting && context.HasPendingResponse && context.RunDepth == 0)
                {
                    context.Waiting = false;
                    context.HasPendingResponse = false;
                    context.ExecutionResult.Result = context.PendingResponse;
                    context.PendingResponse = null;
                    context.ExecutionPosition = context.WaitPosition;
                    continue;
                }
                return;
            }
        }

        /// <summary>
        /// Ends a sequence: unregisters and disposes it, and hands its result to the parent.
        /// </summary>
        internal static void Complete(SequenceContext context)
        {
            AsyncResult result;
            lock (SyncRoot)
            {
                if (context.IsDisposed())
                {
                    return;
                }
                context.MarkDisposed();
                _contexts.Remove(context.RequestIdentifier);
                context.ClearStack();
                result = context.SequenceResultValue ?? context.ExecutionResult.Result ?? new AsyncResult(context.RequestIdentifier, CoDIAException.Success);
                context.RaiseFinished();
                if (context.Parent != null && !context.Parent.IsDisposed())
                {
                    // A typed response (e.g. a client's GetChildDtmsResponse) reaches the parent as it is.
                    ContinueSequence(context.Parent.RequestIdentifier, result.GetType() != typeof(AsyncResult) ? result : new AsyncResult(context.Parent.RequestIdentifier, result.ResponseCode, result.ResponseParameters));
                }
            }
        }
    }
}
