// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules (members the parts call).
using System;
using System.Collections.Generic;
using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Frameworks.BasicDataObjects.Framework;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Implementation.Application.DataAccess;

namespace CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules
{
    /// <summary>
    /// A module dataset over a data object container (its root). Paths (FindDataObject, data
    /// access) are relative to the root container; ToplevelTreenode is the root.
    /// </summary>
    public class DataObjectContainerDatasetBase : DataObjectContainerBase
    {
        private readonly DataObjectContainerBase _container;

        public DataObjectContainerDatasetBase(DataObjectContainerBase container, int flags)
        {
            _container = container;
            NameValueObjects();
        }

        /// <summary>
        /// The root container.
        /// </summary>
        public DataObjectContainerBase DataObjectContainer
        {
            get { return _container; }
        }

        public override DataObjectContainerBase ToplevelTreenode
        {
            get { return _container.ToplevelTreenode; }
        }

        public override bool Decorating
        {
            get { return _container.Decorating; }
            set { _container.Decorating = value; }
        }

        public override void AddSubnode(BasicDataObjectTreenode subnode)
        {
            _container.AddSubnode(subnode);
            NameValueObjects();
        }

        public override object FindDataObject(string path)
        {
            return _container.FindDataObject(path);
        }

        /// <summary>
        /// Prepares the tree for use by its owner: names every value object by its path.
        /// </summary>
        public void InitializeTree(object owner, IResourceManager resourceManager)
        {
            NameValueObjects();
        }

        private void NameValueObjects()
        {
            foreach (KeyValuePair<string, ValueObject> entry in DataObjectPath.ListValueObjects(_container))
            {
                if (entry.Value.Path == null)
                {
                    entry.Value.Path = entry.Key;
                }
            }
        }
    }

    /// <summary>
    /// Base of a dynamic port that serves data access and subscription over the module dataset
    /// (the host calls GetService with the requiring port's client). Activation runs
    /// Sequence_ActivateOfflinePort, deactivation Sequence_DeactivateOfflinePort.
    /// </summary>
    public abstract class DataAccessServerOfflinePortBase : DynamicPortBase
    {
        protected DataAccessServerOfflinePortBase(bool portFlag)
            : base(portFlag)
        {
        }

        public IDataAccessServer GetService(IDataAccessClient client)
        {
            return new DataObjectTreeServer(ModuleDataset, client);
        }

        public IBaseSubscriptionServer GetService(IBaseSubscriptionClient client)
        {
            return new DataObjectTreeServer(ModuleDataset, client);
        }

        protected virtual void Sequence_ActivateOfflinePort(SequenceContext context)
        {
            FinishTrivially(context);
        }

        protected virtual void Sequence_DeactivateOfflinePort(SequenceContext context)
        {
            FinishTrivially(context);
        }

        protected override void Sequence_ActivatePort(SequenceContext context)
        {
            Sequence_ActivateOfflinePort(context);
        }

        protected override void Sequence_DeactivatePort(SequenceContext context)
        {
            Sequence_DeactivateOfflinePort(context);
        }
    }
}
