/*
 * Forwards transaction requests from a child connection to a parent connection, one request at a
 * time. Each child batch goes through a Translator, which may send several parent requests before
 * it produces the child's response. ExecuteTransactionsRequest starts a resumable coroutine
 * sequence. Requests that arrive while another one runs, or while the connection is not Active,
 * are parked in a FIFO list and later resumed with CoRoutine.ContinueSequence by Activate, by
 * Abort or by the end of the running sequence. After each response the connection goes back to
 * Idle and invokes the activation callback, or it answers a waiting Close and disposes itself.
 * Abort marks the connection Aborted, so every parked request is answered with a
 * TransactionAbortedException before the object disposes itself.
 */
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation.ServiceData.Application.Communication.CommunicationManagementService.HART;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Infrastructure.ApplicationService;
using DeviceModel.Configuration;
using DeviceModel.Functions.ProtocolMapping.Exceptions;
using DeviceModel.Functions.ProtocolMapping.Translation;
using DeviceModel.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceModel.Functions.ProtocolMapping
{
  /// <summary>
  /// The state moves between Idle, Active, Aborted and Disposed; only while Active does a sequence
  /// talk to the parent server, and Activate is the only place that sets Active.
  /// </summary>
  internal class ChildConnection
  {
    #region Variables

    #region Constructor Parameters

    /// <summary>
    /// Identifies the parent connection in every ExecuteTransactionsRequest sent to the parent
    /// server.
    /// </summary>
    private ConnectionHandle _parentConnectionHandle;
    /// <summary>
    /// Passed back to the child client in transaction responses and in the abort notification.
    /// </summary>
    private ConnectionHandle _childConnectionHandle;

    private RetryBehaviorConfiguration _retryBehaviorConfiguration;

    private IMessagingServer _messagingServer;
    private IApplicationServer _applicationServer;

    /// <summary>
    /// Receives the translated requests; its responses resume the sequence at position 2.
    /// </summary>
    private ITransactionManagementServer _parentServer;
    /// <summary>
    /// Receives the final transaction responses, close responses and the abort notification.
    /// </summary>
    private ITransactionManagementClient _childClient;

    /// <summary>
    /// Invoked after each transaction leaves the connection Idle, and once more on disposal.
    /// </summary>
    private TriggerActivationLoop _triggerActivationLoop;

    #endregion 

    /// <summary>
    /// The same dictionary instance is handed to every Translator of this connection, so entries
    /// written there carry over from one transaction to the next; it is cleared on disposal.
    /// </summary>
    private Dictionary<string, object> _connectionInfo = new Dictionary<string, object>();

    /// <summary>
    /// Request identifier of the sequence that currently owns the connection, or null when it is
    /// free; while set, new requests are parked.
    /// </summary>
    private int? _activeTransaction;
    /// <summary>
    /// Parked sequence identifiers in arrival order; Add appends and First picks the oldest, so
    /// parked requests resume in the order they were received.
    /// </summary>
    private List<int> _pendingTransactions;
    
    /// <summary>
    /// Close request that had to wait for running or parked transactions; the sequence that
    /// finishes last while Active answers it.
    /// </summary>
    private int? _closingRequest;
    private string _moduleName = string.Empty;

    #endregion

    #region Properties

    public string ChannelIdentification { get; private set; }

    public Connectionstate ConnectionState { get; private set; }

    #endregion

    #region Constructors, Destructor

    /// <summary>
    /// Only the two handles, the messaging server, the parent server and the callback are checked
    /// for null; the application server may be null, in which case retry delays are skipped.
    /// </summary>
    public ChildConnection(string channelIdentification,
      ConnectionHandle parentConnectionHandle,
      ConnectionHandle childConnectionHandle,
      string moduleName,
      RetryBehaviorConfiguration retryBehaviorConfiguration,
      IMessagingServer messagingServer,
      IApplicationServer applicationServer,
      ITransactionManagementServer parentServer,
      ITransactionManagementClient childClient,
      TriggerActivationLoop triggerActivationLoop)
    {
      DbC.RequireParameterNotNull(this, parentConnectionHandle);
      DbC.RequireParameterNotNull(this, childConnectionHandle);
      DbC.RequireParameterNotNull(this, messagingServer);
      DbC.RequireParameterNotNull(this, parentServer);
      DbC.RequireParameterNotNull(this, triggerActivationLoop);
      // moduleName is only checked against the empty string; it is sent as the module name of each
      // DelayRequest.
      DbC.Require(this, moduleName != string.Empty, "moduleName must be set.");

      ChannelIdentification = channelIdentification;

      _parentConnectionHandle = parentConnectionHandle;
      _childConnectionHandle = childConnectionHandle;
      _moduleName = moduleName;

      _retryBehaviorConfiguration = retryBehaviorConfiguration;

      _messagingServer = messagingServer;
      _applicationServer = applicationServer;
      _parentServer = parentServer;
      _childClient = childClient;

      _triggerActivationLoop = triggerActivationLoop;

      _pendingTransactions = new List<int>();
    }

    /// <summary>
    /// A second call does nothing because the Disposed state is set on the first call; all
    /// references are nulled, so later calls that use them fail.
    /// </summary>
    private void Dispose()
    {
      LogTrace.Method.Enter(this);

      if (ConnectionState != Connectionstate.Disposed)
      {
        Log.Trace(this, "Disposing");

        ConnectionState = Connectionstate.Disposed;

        _parentConnectionHandle = null;
        _childConnectionHandle = null;

        _retryBehaviorConfiguration = null;

        _messagingServer = null;
        _applicationServer = null;
        _parentServer = null;
        _childClient = null;

        _connectionInfo?.Clear();
        _connectionInfo = null;

        _pendingTransactions?.Clear();
        _pendingTransactions = null;

        _triggerActivationLoop?.Invoke();
        _triggerActivationLoop = null;
      }

      LogTrace.Method.TerminateNormally(this);
    }

    #endregion    

    #region ITransactionManagementServer

    /// <summary>
    /// Closes immediately when nothing is running or parked; otherwise it only records the request,
    /// and the last sequence to finish while Active sends the close response and disposes.
    /// </summary>
    public void Close(int requestID)
    {
      LogTrace.Method.Enter(this, requestID);

      _closingRequest = requestID;

      if ((_activeTransaction == null) &&
          (_pendingTransactions.Count == 0))
      {
        LogTrace.Communication.Call(this, "child.CloseConnectionResponse", requestID);
        _childClient.CloseConnectionResponse(requestID, CoDIAException.Success, 
          new HartCloseResponseParameters());
        Dispose();
      }

      LogTrace.Method.TerminateNormally(this);
    }

    /// <summary>
    /// Example: with no active transaction and parked requests A and B, A resumes, sees the
    /// non-Active state and replies with a TransactionAbortedException, then resumes B; B does the
    /// same and, finding the list empty, disposes. With a transaction active, Abort only changes
    /// the state and leaves the rest to that sequence.
    /// </summary>
    public void Abort(bool abortChildConnection)
    {
      LogTrace.Method.Enter(this, abortChildConnection);

      ConnectionState = Connectionstate.Aborted;

      if (abortChildConnection)
      {
        LogTrace.Communication.Call(this, "child.ConnectionAbortedNotification", _childConnectionHandle);
        _childClient.ConnectionAbortedNotification(_childConnectionHandle, 
          new AbortResponseParameters());
      }

      if ((_activeTransaction == null) &&
          (_pendingTransactions.Count == 0))
      {
        Dispose();
      }
      else if (_activeTransaction == null)
      {
        // parked requests only: the first one replies and resumes the next
        CoRoutine.ContinueSequence(_pendingTransactions.First());
      }

      LogTrace.Method.TerminateNormally(this);
    }

    #endregion
    
    /// <summary>
    /// Only an Idle connection becomes Active; in any other state, Aborted and Disposed included,
    /// the call does nothing. The resumed request removes itself from the parked list at position
    /// 1.
    /// </summary>
    public void Activate()
    {
      LogTrace.Method.Enter(this);

      if (ConnectionState == Connectionstate.Idle)
      {
        ConnectionState = Connectionstate.Active;

        if ((_activeTransaction == null) &&
            (_pendingTransactions.Count > 0))
        {
          int transactionRequestIdentifier = _pendingTransactions.First();
          LogTrace.Communication.Call(this, "Continue TransactionRequest", transactionRequestIdentifier);
          CoRoutine.ContinueSequence(transactionRequestIdentifier);
        }
      }

      LogTrace.Method.TerminateNormally(this);
    }

    /// <summary>
    /// Wird vom Child Communication Manager (CCM) bei der Übertragung von Transaktionen aufgerufen.
    /// </summary>
    /// <param name="requestId">Request-Identifier. Bei ccm remote handelt es sich um das requestId des CCR,</param>
    /// <param name="transactions">Transaktionen, die über den Kanal des ursprünglichen CCM durchgeführt werden sollen.</param>
    public void ExecuteTransactionsRequest(int requestId, 
      TransactionRequestBase[] transactions)
    {
      LogTrace.Method.Enter(this, requestId, transactions);
      // A null context makes Sequence_ExecuteTransactions create a fresh one, so each call starts
      // a new sequence; this call can return before the child gets its response if the sequence
      // suspends.
      Sequence_ExecuteTransactions(null, requestId, transactions);
      LogTrace.Method.TerminateNormally(this, requestId);
    }

    #region Sequence ExecuteTransactions

    /// <summary>
    /// Resumable state machine: ExecutionPosition tells where to re-enter (0 start, 1 unparked, 2
    /// parent response, 3 delay finished, 4 specific error dialog closed, 5 abort dialog closed),
    /// and resumePosition goes back to 0 after the resumed step so the following steps run as on a
    /// first pass.
    /// </summary>
    [SynchronousExecutionAllowed]
    private void Sequence_ExecuteTransactions_Impl_35f93290(SequenceContext context,
      int requestId,
      TransactionRequestBase[] transactions)
    {
      CoDIAException responseCode = null;
      TransactionResponseBase[] responseData = null;
      // Holds the Translator's result for the latest parent response and is read after the loop to
      // choose the outcome.
      AsyncResult parentCcmResults = null;
      Translator translator = null;
      TransactionRequestBase[] parentTransactions = null;
      int delayMs = 0;
      AbortChildCommunicationException abortException = null;
      int pendingRequestId = 0;

      // Stores the state of the sequence while it waits for a response.
      void SuspendSequence()
      {
        // Push order must be the exact reverse of the pop order below; a new local has to be added
        // to both lists.
        context.PushObject(responseCode);
        context.PushObject(responseData);
        context.PushObject(parentCcmResults);
        context.PushObject(translator);
        context.PushObject(parentTransactions);
        context.PushObject(delayMs);
        context.PushObject(abortException);
        context.PushObject(pendingRequestId);
        // The proxy reads requestId and transactions from these slots on every resumption, so they
        // must be written back before returning.
        context.SequenceParameters[0] = requestId;
        context.SequenceParameters[1] = transactions;
      }

      // A negative position means the sequence was never started; anything above 5 means it
      // already finished, because no wait point uses a higher number.
      if (context.ExecutionPosition < 0)
      {
        throw new ExecutionNotStartedException();
      }

      // Protocol Handling
      context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

      if (context.ExecutionPosition != 0)
      {
        // Restores the locals saved by SuspendSequence, popped in reverse of the push order.
        pendingRequestId = (int)context.PopObject();
        abortException = (AbortChildCommunicationException)context.PopObject();
        delayMs = (int)context.PopObject();
        parentTransactions = (TransactionRequestBase[])context.PopObject();
        translator = (Translator)context.PopObject();
        parentCcmResults = (AsyncResult)context.PopObject();
        responseData = (TransactionResponseBase[])context.PopObject();
        responseCode = (CoDIAException)context.PopObject();
      }

      if (context.ExecutionPosition > 5)
      {
        throw new ExecutionFinishedException();
      }

      int resumePosition = context.ExecutionPosition;

      if (resumePosition == 0)
      {
        LogTrace.Method.Enter(this, nameof(Sequence_ExecuteTransactions),
          new[] { nameof(context.RequestIdentifier), nameof(requestId), nameof(transactions) },
          new object[] { context.RequestIdentifier, requestId, transactions });

        // Executed in parallel with kind of loop.
        if ((ConnectionState != Connectionstate.Active) ||
            (_activeTransaction != null))
        {
          // Child connection is in use from another transaction. 
          // Pending transactions should be executed in the order that they have been requested from the "parentServer".
          Log.Debug(this, $"Park TransactionRequest {context.RequestIdentifier}, due to limitation in parallel execution.");
          // Parks both when another transaction holds the lock and when the connection is Idle or
          // Aborted; Activate, Abort or a finishing sequence resumes it.
          _pendingTransactions.Add(context.RequestIdentifier);
          context.Yield();
          // If WaitForResponse returns false, execution does not suspend and continues straight
          // into the position 1 step.
          if (context.WaitForResponse(1))
          {
            SuspendSequence();
            return;
          }
          context.BreakAfterYield = true;
          resumePosition = 1;
        }
      }

      if (resumePosition == 1)
      {
        Log.Debug(this, $"Continue parked TransactionRequest {context.RequestIdentifier}.");
        // Removes by identifier, so the order of the remaining parked requests is kept.
        _pendingTransactions.Remove(context.RequestIdentifier);
        resumePosition = 0;
      }

      if (resumePosition == 0)
      {
        // Child connection is free. Lock access for this transaction execution.
        _activeTransaction = context.RequestIdentifier;

        // Reset here because a resumed parked request also passes through this block.
        responseCode = CoDIAException.Success;
        responseData = null;
        parentCcmResults = null;

        // On a non-Active connection no translator is built; translating stays false and the
        // request is answered with a TransactionAbortedException further down.
        if (ConnectionState == Connectionstate.Active)
        {
          translator = new Translator(
            _connectionInfo,
            ChannelIdentification,
            _retryBehaviorConfiguration,
            transactions[0]);
        }
      }

      // Re-entry at position 2 or 3 must go back into the loop without the state check; re-entry
      // at 4 or 5 skips translation entirely.
      bool translating = ((resumePosition == 0) && (ConnectionState == Connectionstate.Active)) ||
        (resumePosition == 2) || (resumePosition == 3);

      while (translating)
      {
        if (resumePosition == 0)
        {
          // Each pass asks the translator for the next parent batch; every parent call uses this
          // context's request identifier.
          parentTransactions = translator.GetParentTransactionRequest();
          LogTrace.Communication.Call(this, "parent.ExecuteTransactionsRequest", _parentConnectionHandle, parentTransactions);
          _parentServer.ExecuteTransactionsRequest(context.RequestIdentifier,
            _parentConnectionHandle, string.Empty, parentTransactions);
          context.Yield();
          if (context.WaitForResponse(2))
          {
            SuspendSequence();
            return;
          }
          context.BreakAfterYield = true;
          resumePosition = 2;
        }

        if (resumePosition == 2)
        {
          // The translator turns the parent response into the child's result and uses Finished to
          // signal whether further parent rounds are needed.
          parentCcmResults = translator.GetChildTransactionResponse(
            context.ExecutionResult.Result.ResponseCode,
            (object[])context.ExecutionResult.Result.ResponseParameters);
          // For RetryCommunicationException the first response parameter is a delay in
          // milliseconds; for example, 200 runs a child delay sequence and resumes at position 3,
          // while 0 goes straight to the next pass.
          if (parentCcmResults.ResponseCode is RetryCommunicationException)
          {
            delayMs = (int)((object[])parentCcmResults.ResponseParameters)[0];
            if (delayMs > 0)
            {
              // NewChild gives the delay its own context; this sequence waits for it at position
              // 3.
              Sequence_DelayRequest_ms(context.NewChild(), delayMs);
              context.Yield();
              if (context.WaitForResponse(3))
              {
                SuspendSequence();
                return;
              }
              context.BreakAfterYield = true;
            }
          }
        }

        // Re-entries at 2 and 3 also arrive here, so the loop condition is checked again after
        // every resumption, and an Abort during a wait ends the loop.
        resumePosition = 0;
        translating = !translator.Finished && (ConnectionState == Connectionstate.Active);
      }

      bool abortChildConnection = (resumePosition == 4) || (resumePosition == 5);

      if (resumePosition == 0)
      {
        if (ConnectionState == Connectionstate.Active)
        {
          // Success delivers the translated response array; IgnoreCommunicationErrorException
          // fails only this transaction; any other code also aborts the child connection after
          // showing error dialogs.
          if (parentCcmResults.ResponseCode.IsSuccess())
          {
            DbC.Assert(this, ((object[])parentCcmResults.ResponseParameters)[0] != null,
              "Successfull response must contain response data.");
            // The as cast gives null if the payload is not a TransactionResponseBase array.
            responseData = ((object[])parentCcmResults.ResponseParameters)[0] as TransactionResponseBase[];
          }
          else if (parentCcmResults.ResponseCode is IgnoreCommunicationErrorException)
          {
            responseData = null;
            responseCode = new TransactionAbortedException(parentCcmResults.ResponseCode);
          }
          else
          {
            abortChildConnection = true;

            if (parentCcmResults.ResponseCode is AbortChildCommunicationException)
            {
              Log.Info(this, "Response is not success: " + nameof(AbortChildCommunicationException) + ".");
              // The specific localized message is shown first; after it closes, position 4 wraps
              // this exception as the response code and the generic abort dialog follows.
              abortException = parentCcmResults.ResponseCode as AbortChildCommunicationException;
              _messagingServer.ShowErrorMessageRequest(context.RequestIdentifier,
                LocalizedStrings.ProtocolMapping_Translation_Title, abortException.LocalizedErrorMessage);
              context.Yield();
              if (context.WaitForResponse(4))
              {
                SuspendSequence();
                return;
              }
              context.BreakAfterYield = true;
              resumePosition = 4;
            }
            else if (parentCcmResults.ResponseCode is TransactionAbortedException)
            {
              Log.Debug(this, "Response is not success: " + nameof(TransactionAbortedException));
              responseCode = parentCcmResults.ResponseCode as TransactionAbortedException;
            }
            else
            {
              Log.Error(this, "Response is not success: " + nameof(TransactionAbortedException));
              responseCode = new TransactionAbortedException(parentCcmResults.ResponseCode);
            }
          }
        }
        else
        {
          // Reached when the connection was Aborted before or during translation, including for
          // resumed parked requests.
          responseData = null;
          responseCode = new TransactionAbortedException();
        }
      }

      if (abortChildConnection)
      {
        if (resumePosition == 4)
        {
          responseCode = new TransactionAbortedException(abortException);
          resumePosition = 0;
        }

        if (resumePosition == 0)
        {
          // Shown on every abort path, after the specific message when there was one.
          _messagingServer.ShowErrorMessageRequest(context.RequestIdentifier,
            LocalizedStrings.ProtocolMapping_Translation_Title,
            LocalizedStrings.ProtocolMapping_Translation_AbortChildConnection);
          context.Yield();
          if (context.WaitForResponse(5))
          {
            SuspendSequence();
            return;
          }
          context.BreakAfterYield = true;
        }

        // Abort still sees _activeTransaction set, so it only marks the state and notifies the
        // child; resuming parked requests or disposing is left to the end of this sequence.
        Abort(true);
        responseData = null;
      }

      LogTrace.Communication.Call(this, "child.ExecuteTransactionsResponse", requestId, responseCode, _childConnectionHandle, responseData);
      // Answers with the child's own requestId, not the context identifier used for the parent
      // calls and dialogs.
      _childClient.ExecuteTransactionsResponse(requestId, responseCode, 
        _childConnectionHandle, responseData);

      // Unlock execution of pending transactions
      _activeTransaction = null;

      if (ConnectionState == Connectionstate.Active)
      {
        // A waiting Close is answered only once no request is parked; otherwise the remaining
        // requests run first and the last of them closes.
        if ((_closingRequest != null) &&
            (_pendingTransactions.Count == 0))
        {
          LogTrace.Communication.Call(this, "child.CloseConnectionResponse", _closingRequest);
          _childClient.CloseConnectionResponse(_closingRequest.Value, CoDIAException.Success,
            new HartCloseResponseParameters());
          Dispose();
        }
        else
        {
          Log.Trace(this, "Deactivate connection\n" + _childConnectionHandle);
          // Once Idle, new requests park until Activate is called again.
          ConnectionState = Connectionstate.Idle;
          // Compensate polling after bursts
          _triggerActivationLoop();
        }
      }
      else
      {
        Log.Trace(this, "Connection is aborted.");

        // When Aborted, parked requests are drained one at a time, each resuming the next, and the
        // last one disposes the connection.
        if (_pendingTransactions.Count > 0)
        {
          pendingRequestId = _pendingTransactions.First();
          Log.Trace(this, "Continue pending transaction " + pendingRequestId + "\n" +
            "Number of pending transactions: " + _pendingTransactions.Count);

          CoRoutine.ContinueSequence(pendingRequestId);
        }
        else
        {
          Dispose();
        }
      }

      LogTrace.Method.TerminateNormally(this, nameof(Sequence_ExecuteTransactions), context.RequestIdentifier);
      context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
    }

    [SynchronousExecutionAllowed]
    [SequenceImplementationFound]
    private void Sequence_ExecuteTransactions_Proxy_35f93290(SequenceContext context)
    {
      // Called by CoRoutine on start and on every resumption; it unpacks the parameters stored in
      // the context and passes them to the implementation.
      object[] parameters = context.SequenceParameters;
      Sequence_ExecuteTransactions_Impl_35f93290(context, (int)parameters[0], (TransactionRequestBase[])parameters[1]);
    }

    /// <summary>
    /// Wird vom Child Communication Manager (CCM) bei der Übertragung von Transaktionen aufgerufen.
    /// </summary>
    /// <param name="requestId">Request-Identifier des neuen CCR. Bei der Antwort ist diese ccm local</param>
    /// <param name="transactions">Transaktionen, die über den Kanal des ursprünglichen CCM durchgeführt werden sollen.</param>
    private void Sequence_ExecuteTransactions(SequenceContext context,
      int requestId,
      TransactionRequestBase[] transactions)
    {
      SequenceFunction sequenceFunction = new SequenceFunction(Sequence_ExecuteTransactions_Proxy_35f93290);

      // A null context starts a new sequence; reusing a disposed context throws.
      if (context == null) context = new SequenceContext();

      // No parameter check. This function is a local entry point.

      if (context.IsDisposed())
      {
        throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      }

      context.ContextInformation.SequenceFunction = sequenceFunction;
      // The array becomes the context's SequenceParameters, which the proxy reads back.
      CoRoutine.ExecuteSequence(context, new object[] { requestId, transactions });
    }

    #endregion Sequence ExecuteTransactions

    #region Sequence DelayRequest_ms

    /// <summary>
    /// Two positions: 0 sends the delay request to the application server, and 1 is the resumption
    /// after the server responds. Without an application server the sequence finishes at once
    /// without delaying.
    /// </summary>
    [SynchronousExecutionAllowed]
    private void Sequence_DelayRequest_ms_Impl_ccee5c34(SequenceContext context,
      int delayMs)
    {
      if (context.ExecutionPosition < 0)
      {
        throw new ExecutionNotStartedException();
      }

      // Protocol Handling
      context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

      if (context.ExecutionPosition > 1)
      {
        throw new ExecutionFinishedException();
      }

      if (context.ExecutionPosition == 0)
      {
        LogTrace.Method.Enter(this, nameof(Sequence_DelayRequest_ms),
          new[] { nameof(context.RequestIdentifier), nameof(delayMs) },
          new object[] { context.RequestIdentifier, delayMs });

        if (_applicationServer != null)
        {
          // The delay is requested under this sequence's own request identifier with the module
          // name given to the constructor.
          _applicationServer.DelayRequest(context.RequestIdentifier, _moduleName, 
            TimeSpan.FromMilliseconds(delayMs));
          context.Yield();
          if (context.WaitForResponse(1))
          {
            // Only delayMs needs saving, because this sequence keeps no other state across the
            // wait.
            context.SequenceParameters[0] = delayMs;
            return;
          }
          context.BreakAfterYield = true;
        }
      }

      LogTrace.Method.TerminateNormally(this, nameof(Sequence_DelayRequest_ms), context.RequestIdentifier);
      context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
    }

    [SynchronousExecutionAllowed]
    [SequenceImplementationFound]
    private void Sequence_DelayRequest_ms_Proxy_ccee5c34(SequenceContext context)
    {
      object[] parameters = context.SequenceParameters;
      Sequence_DelayRequest_ms_Impl_ccee5c34(context, (int)parameters[0]);
    }

    /// <summary>
    /// Used by the translation loop with a child context to wait for retries; a null context starts
    /// a separate sequence.
    /// </summary>
    public void Sequence_DelayRequest_ms(SequenceContext context,
      int delayMs)
    {
      SequenceFunction sequenceFunction = new SequenceFunction(Sequence_DelayRequest_ms_Proxy_ccee5c34);

      if (context == null) context = new SequenceContext();

      if (context.IsDisposed())
      {
        throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      }

      context.ContextInformation.SequenceFunction = sequenceFunction;
      CoRoutine.ExecuteSequence(context, new object[] { delayMs });
    }

    #endregion Sequence DelayRequest_ms
  }

}
