// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DataObjects.DataAccessServiceProvider (members the parts call).
using System;
using System.Collections;
using System.Collections.Generic;
using CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Frameworks.BasicDataObjects.Framework;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService;

namespace CoDIA.Extension.Frameworks.DataObjects.DataAccessServiceProvider
{
    /// <summary>
    /// Mirrors data objects of another module into local data objects: Sequence_Connect
    /// subscribes to the remote paths (keys of the table) at the subscription server, copies
    /// their values into the local objects (values of the table, paths below the given top-level
    /// node) and copies every later change; Sequence_Disconnect ends the subscription.
    /// </summary>
    public class DataObjectsMirror
    {
        private readonly IBaseSubscriptionServer _server;
        private readonly BaseSubscriptionClient _client;
        private readonly Dictionary<string, ValueObject> _localObjects = new Dictionary<string, ValueObject>();
        private SubscriptionHandle _handle;

        public DataObjectsMirror(IBaseSubscriptionServer server, BaseSubscriptionClient client)
        {
            _server = server;
            _client = client;
            _client.ValueChanged += new EventHandler<SubscriptionValueChangedEventArgs>(OnValueChanged);
        }

        /// <summary>
        /// remotePathToLocalPath: remote path (string) to local path (string); toplevelNode: the
        /// local tree the local paths are relative to. The context finishes with the subscribe
        /// result.
        /// </summary>
        public void Sequence_Connect(SequenceContext context, Hashtable remotePathToLocalPath, object toplevelNode)
        {
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed.");
            }
            context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_Connect_Impl);
            CoRoutine.ExecuteSequence(context, new object[] { remotePathToLocalPath, toplevelNode });
        }

        private void Sequence_Connect_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            if (context.ExecutionPosition > 1)
            {
                throw new ExecutionFinishedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
            Hashtable table = (Hashtable)context.SequenceParameters[0];
            object toplevelNode = context.SequenceParameters[1];

            if (context.ExecutionPosition == 0)
            {
                List<string> remotePaths = new List<string>();
                _localObjects.Clear();
                foreach (DictionaryEntry entry in table)
                {
                    string remotePath = (string)entry.Key;
                    string localPath = (string)entry.Value;
                    ValueObject local = FindLocal(toplevelNode, localPath);
                    if (local == null)
                    {
                        Log.Error(this, "mirror: local data object not found: " + localPath);
                        continue;
                    }
                    _localObjects[remotePath] = local;
                    remotePaths.Add(remotePath);
                }
                remotePaths.Sort(StringComparer.Ordinal);
                context.PushObject(remotePaths.ToArray());
                _server.SubscribeRequest(context.RequestIdentifier, remotePaths.ToArray());
                if (context.WaitForResponse(1))
                {
                    return;
                }
            }

            string[] paths = (string[])context.PopObject();
            AsyncResult result = context.ExecutionResult.Result;
            BaseSubscriptionClientData.SubscribeResponse response = result as BaseSubscriptionClientData.SubscribeResponse;
            if (result != null && result.IsSuccessful() && response != null)
            {
                _handle = response.Handle;
                for (int i = 0; i < paths.Length && response.Values != null && i < response.Values.Length; i++)
                {
                    Copy(paths[i], response.Values[i]);
                }
                context.SetSequenceResult(CoDIAException.Success);
            }
            else
            {
                Log.Error(this, "mirror: subscription failed: " + (result == null ? "no response" : result.ToString()));
                context.SetSequenceResult(result != null && result.ResponseCode != null && !result.ResponseCode.IsSuccess() ? result.ResponseCode : new CoDIAException("Subscription failed"));
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Ends the subscription; the context finishes with the unsubscribe result (Success when
        /// not connected).
        /// </summary>
        public void Sequence_Disconnect(SequenceContext context)
        {
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed.");
            }
            context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_Disconnect_Impl);
            CoRoutine.ExecuteSequence(context, new object[0]);
        }

        private void Sequence_Disconnect_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            if (context.ExecutionPosition > 1)
            {
                throw new ExecutionFinishedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
            if (context.ExecutionPosition == 0)
            {
                if (_handle == null)
                {
                    context.SetSequenceResult(CoDIAException.Success);
                    context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
                    return;
                }
                SubscriptionHandle handle = _handle;
                _handle = null;
                _localObjects.Clear();
                _server.UnsubscribeRequest(context.RequestIdentifier, handle);
                if (context.WaitForResponse(1))
                {
                    return;
                }
            }
            AsyncResult result = context.ExecutionResult.Result;
            context.SetSequenceResult(result != null && result.ResponseCode != null ? result.ResponseCode : CoDIAException.Success);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        private void OnValueChanged(object sender, SubscriptionValueChangedEventArgs e)
        {
            if (_handle == null || !object.ReferenceEquals(e.Handle, _handle))
            {
                return;
            }
            Copy(e.Path, e.Value);
        }

        private void Copy(string remotePath, object value)
        {
            ValueObject local;
            if (_localObjects.TryGetValue(remotePath, out local))
            {
                local.VariantValue = value;
            }
        }

        private static ValueObject FindLocal(object toplevelNode, string path)
        {
            IDataObjectNavigation navigation = toplevelNode as IDataObjectNavigation;
            object found = navigation != null ? navigation.FindDataObject(path) : DataObjectPath.Find(toplevelNode, path);
            return found as ValueObject;
        }
    }
}
