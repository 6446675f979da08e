// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules.ProtocolSpecific.CIP (members the parts call).
using System;
using System.Collections;
using CoDIA.Extension.Frameworks.DataObjects.DataAccessServiceProvider;
using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService;

namespace CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules.ProtocolSpecific.CIP
{
    /// <summary>
    /// Base of the static main port of an EtherNet/IP device model module. It supplies the
    /// clients for the bus parameter data of the parameter adapter ("BusParameterData") and,
    /// once the services are initialized, mirrors the bus parameters named by
    /// SetParameterAdapterMirrorHash (remote path to local dataset path) into the dataset.
    /// Module activation hooks are run by the host through the Host... methods.
    /// </summary>
    public abstract class EthernetIPDeviceModelStaticMainPortBase : MainPortBase
    {
        /// <summary>
        /// Port alias of the parameter adapter's bus parameter data.
        /// </summary>
        public const string BusParameterDataPortAlias = "BusParameterData";

        private readonly BaseSubscriptionClient _busParameterSubscriptionClient = new BaseSubscriptionClient();
        private readonly DataAccessClient _busParameterDataAccessClient = new DataAccessClient();
        private DataObjectsMirror _parameterAdapterMirror;

        /// <summary>
        /// dataset: the module dataset to use when the host gives none (may be null).
        /// </summary>
        protected EthernetIPDeviceModelStaticMainPortBase(DataObjectContainerDatasetBase dataset)
        {
            DefaultDataset = dataset;
        }

        /// <summary>
        /// The module dataset.
        /// </summary>
        public object Dataset
        {
            get { return ModuleDataset; }
        }

        /// <summary>
        /// The device tag data object (none in the base).
        /// </summary>
        public virtual CoDIA.Extension.Frameworks.DataObjects.StringDataObject Tag
        {
            get { return null; }
        }

        public override IAbstractClient GetServiceClient(string portAliasName, Type requestedService)
        {
            return InternalGetServiceClient(portAliasName, requestedService);
        }

        /// <summary>
        /// The base supplies the bus parameter data clients.
        /// </summary>
        protected virtual IAbstractClient InternalGetServiceClient(string portAliasName, Type requestedService)
        {
            if (portAliasName == BusParameterDataPortAlias)
            {
                if (requestedService == typeof(IBaseSubscriptionServer))
                {
                    return _busParameterSubscriptionClient;
                }
                if (requestedService == typeof(IDataAccessServer))
                {
                    return _busParameterDataAccessClient;
                }
            }
            if (requestedService == typeof(IBaseSubscriptionServer))
            {
                return new BaseSubscriptionClient();
            }
            if (requestedService == typeof(IDataAccessServer))
            {
                return new DataAccessClient();
            }
            return null;
        }

        /// <summary>
        /// Fills the mirror table: remote path of the parameter adapter to local dataset path. The
        /// base adds nothing.
        /// </summary>
        protected virtual void SetParameterAdapterMirrorHash(Hashtable h)
        {
        }

        internal override void OnInitializeServicesResponse()
        {
            IBaseSubscriptionServer server = RequiredServices.GetService(BusParameterDataPortAlias, typeof(IBaseSubscriptionServer)) as IBaseSubscriptionServer;
            if (server == null)
            {
                return;
            }
            Hashtable mirrorTable = new Hashtable();
            SetParameterAdapterMirrorHash(mirrorTable);
            if (mirrorTable.Count == 0)
            {
                return;
            }
            DataObjectContainerBase dataset = Dataset as DataObjectContainerBase;
            if (dataset == null)
            {
                Log.Error(this, "no dataset to mirror the bus parameters into");
                return;
            }
            _parameterAdapterMirror = new DataObjectsMirror(server, _busParameterSubscriptionClient);
            _parameterAdapterMirror.Sequence_Connect(new SequenceContext(), mirrorTable, dataset.ToplevelTreenode);
        }

        protected virtual void Sequence_ActivateOnlineServices(SequenceContext context)
        {
            FinishTrivially(context);
        }

        protected virtual void Sequence_ActivateOfflineServices(SequenceContext context)
        {
            FinishTrivially(context);
        }

        protected virtual void Sequence_DeactivateOfflineServices(SequenceContext context)
        {
            FinishTrivially(context);
        }

        protected virtual void Sequence_ActivateModule(SequenceContext context)
        {
            FinishTrivially(context);
        }

        protected virtual void Sequence_DeactivateModule(SequenceContext context)
        {
            FinishTrivially(context);
        }

        public void HostActivateOfflineServices(SequenceContext context)
        {
            Sequence_ActivateOfflineServices(context ?? new SequenceContext());
        }

        public void HostDeactivateOfflineServices(SequenceContext context)
        {
            Sequence_DeactivateOfflineServices(context ?? new SequenceContext());
        }

        public void HostActivateModule(SequenceContext context)
        {
            Sequence_ActivateModule(context ?? new SequenceContext());
        }

        public void HostDeactivateModule(SequenceContext context)
        {
            Sequence_DeactivateModule(context ?? new SequenceContext());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _parameterAdapterMirror != null)
            {
                DataObjectsMirror mirror = _parameterAdapterMirror;
                _parameterAdapterMirror = null;
                mirror.Sequence_Disconnect(new SequenceContext());
            }
            base.Dispose(disposing);
        }
    }
}
