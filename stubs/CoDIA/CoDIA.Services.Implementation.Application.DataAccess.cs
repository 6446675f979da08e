// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.Application.DataAccess (the framework's data access server over a data object tree).
using System;
using System.Collections.Generic;
using CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Frameworks.BasicDataObjects.Framework;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;

namespace CoDIA.Services.Implementation.Application.DataAccess
{
    /// <summary>
    /// A data object path that does not exist.
    /// </summary>
    [Serializable]
    public class DataObjectNotFoundException : CoDIAException
    {
        public DataObjectNotFoundException(string path)
            : base("Data object not found: " + path)
        {
        }
    }

    /// <summary>
    /// A data object that data access may not write.
    /// </summary>
    [Serializable]
    public class DataObjectNotWritableException : CoDIAException
    {
        public DataObjectNotWritableException(string path)
            : base("Data object is not writable: " + path)
        {
        }
    }

    /// <summary>
    /// Data access and subscription server over one data object tree (a module dataset), bound
    /// to the client of the port that asked for the service. Requests are answered synchronously
    /// through that client; changes of subscribed objects are notified to it.
    /// </summary>
    public class DataObjectTreeServer : IDataAccessServer, IBaseSubscriptionServer
    {
        private readonly object _root;
        private readonly Dictionary<SubscriptionHandle, List<KeyValuePair<ValueObject, EventHandler>>> _subscriptions = new Dictionary<SubscriptionHandle, List<KeyValuePair<ValueObject, EventHandler>>>();

        /// <summary>
        /// root: the tree (e.g. a dataset or its top-level node); paths are relative to it.
        /// </summary>
        public DataObjectTreeServer(object root)
        {
            _root = root;
        }

        public DataObjectTreeServer(object root, IDataAccessClient accessClient)
            : this(root)
        {
            AccessClient = accessClient;
        }

        public DataObjectTreeServer(object root, IBaseSubscriptionClient subscriptionClient)
            : this(root)
        {
            SubscriptionClient = subscriptionClient;
        }

        public IDataAccessClient AccessClient
        {
            get; set;
        }

        public IBaseSubscriptionClient SubscriptionClient
        {
            get; set;
        }

        /// <summary>
        /// The value object at path (null when there is none).
        /// </summary>
        public ValueObject Find(string path)
        {
            IDataObjectNavigation navigation = _root as IDataObjectNavigation;
            object found = navigation != null ? navigation.FindDataObject(path) : DataObjectPath.Find(_root, path);
            return found as ValueObject;
        }

        public void ReadRequest(int requestId, string[] paths)
        {
            CoDIAException result = CoDIAException.Success;
            object[] values = new object[paths == null ? 0 : paths.Length];
            for (int i = 0; i < values.Length; i++)
            {
                ValueObject dataObject = Find(paths[i]);
                if (dataObject == null)
                {
                    result = new DataObjectNotFoundException(paths[i]);
                    Log.Error(this, result.Message);
                }
                else
                {
                    values[i] = dataObject.VariantValue;
                }
            }
            AccessClient.ReadResponse(requestId, result, values);
        }

        public void WriteRequest(int requestId, string[] paths, object[] values)
        {
            CoDIAException result = CoDIAException.Success;
            int count = paths == null ? 0 : paths.Length;
            if (values == null || values.Length != count)
            {
                result = new InvalidParameterException("WriteRequest: the number of values does not match the number of paths");
            }
            else
            {
                // check all first, so that a failing request writes nothing
                ValueObject[] dataObjects = new ValueObject[count];
                for (int i = 0; i < count && result.IsSuccess(); i++)
                {
                    dataObjects[i] = Find(paths[i]);
                    if (dataObjects[i] == null)
                    {
                        result = new DataObjectNotFoundException(paths[i]);
                    }
                    else if (!dataObjects[i].DAWritable)
                    {
                        result = new DataObjectNotWritableException(paths[i]);
                    }
                }
                if (result.IsSuccess())
                {
                    for (int i = 0; i < count; i++)
                    {
                        dataObjects[i].VariantValue = values[i];
                    }
                }
                else
                {
                    Log.Error(this, result.Message);
                }
            }
            AccessClient.WriteResponse(requestId, result);
        }

        public void SubscribeRequest(int requestId, string[] paths)
        {
            CoDIAException result = CoDIAException.Success;
            int count = paths == null ? 0 : paths.Length;
            ValueObject[] dataObjects = new ValueObject[count];
            object[] values = new object[count];
            for (int i = 0; i < count && result.IsSuccess(); i++)
            {
                dataObjects[i] = Find(paths[i]);
                if (dataObjects[i] == null)
                {
                    result = new DataObjectNotFoundException(paths[i]);
                    Log.Error(this, result.Message);
                }
                else
                {
                    values[i] = dataObjects[i].VariantValue;
                }
            }
            SubscriptionHandle handle = null;
            if (result.IsSuccess())
            {
                handle = new SubscriptionHandle();
                List<KeyValuePair<ValueObject, EventHandler>> handlers = new List<KeyValuePair<ValueObject, EventHandler>>();
                for (int i = 0; i < count; i++)
                {
                    ValueObject dataObject = dataObjects[i];
                    string path = paths[i];
                    SubscriptionHandle subscription = handle;
                    EventHandler handler = delegate (object sender, EventArgs e)
                    {
                        IBaseSubscriptionClient client = SubscriptionClient;
                        if (client != null)
                        {
                            client.ValueChangedNotification(subscription, path, dataObject.VariantValue);
                        }
                    };
                    dataObject.ValueChanged += handler;
                    handlers.Add(new KeyValuePair<ValueObject, EventHandler>(dataObject, handler));
                }
                _subscriptions[handle] = handlers;
            }
            SubscriptionClient.SubscribeResponse(requestId, result, handle, values);
        }

        public void UnsubscribeRequest(int requestId, SubscriptionHandle handle)
        {
            CoDIAException result = CoDIAException.Success;
            List<KeyValuePair<ValueObject, EventHandler>> handlers;
            if (handle != null && _subscriptions.TryGetValue(handle, out handlers))
            {
                foreach (KeyValuePair<ValueObject, EventHandler> entry in handlers)
                {
                    entry.Key.ValueChanged -= entry.Value;
                }
                _subscriptions.Remove(handle);
            }
            else
            {
                result = new InvalidParameterException("Unknown subscription handle");
            }
            SubscriptionClient.UnsubscribeResponse(requestId, result);
        }
    }
}
