using System;
using System.Collections.Generic;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.BasicDataTypes;
using CoDIA.Services;
using CoDIA.Extension.DataTypes;
using CoDIA.Extension.Frameworks.DataObjects.DataAccessServiceProvider;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Implementation;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService;


namespace ZenbeFen.Components.CIPBasedAdapter.Ports
{
	/// <summary>
	/// MainPort of CIP to FDT MessageAdapter for connecting a CIP Devicetype with DTM
	/// </summary>
	[StaticMainPort()]
	[RequiredService("t_DtmBusinessObject", "PORT_MESSAGING", CIPBasedAdapterMainPort.MessagingPortAlias, typeof(IMessagingServer))]
	[RequiredService("t_FdtParameterAdapter", "PORT_BUSPARAMETER", CIPBasedAdapterMainPort.ParameterAdapterDataPortAlias, typeof(IBaseSubscriptionServer))]
	[RequiredService("t_FdtParameterAdapter", "PORT_BUSPARAMETER", CIPBasedAdapterMainPort.ParameterAdapterDataPortAlias, typeof(IDataAccessServer))]
	[OptionallyRequiredService("t_DtmBusinessObject", "PORT_PARENTCOMMUNICATION", "CIPBasedAdapterMainPort", typeof(ITransactionManagementServer))]
	public class CIPBasedAdapterMainPort : MainPortBase
	{
		#region Constants

		/// <summary>
		/// alias name of required port used to provide messaging service in behavior
		/// </summary>
		public const string MessagingPortAlias = "Messaging";

		/// <summary>
		/// Configuration parameter for protocol version
		/// </summary>
		internal const string AttributeFdtAnnexVersion	= "FdtAnnexVersion";
		
		/// <summary>
		/// Configuration parameter for defining the Protocol value
		/// </summary>
		internal const string AttributeRequiredProtocol = "DeviceInformation.RequiredProtocol";

        /// <summary>
        /// Declared but not read by any code in this module.
        /// </summary>
        internal const string AttributeXmlNamespacePefix = "XmLNamespacePrefix";
	  
		/// <summary>
		/// alias name of required port used to communicate Parameter Adapter BusparameterData dataset
		/// </summary>
		internal const string ParameterAdapterDataPortAlias = "BusParameterData";

		#endregion

		/// <summary>
		/// Communication service implementation instance
		/// </summary>
		private CIP2FDTAdapter _CIP2FDTAdapter;
		/// <summary>
		/// Connect to Main DCPM
		/// </summary>
		private TransactionManagementClient _TransactionManagementClient;
        /// <summary>
        /// Communication Port towards the Messaging
        /// </summary>
        private IMessagingServer _messagingServer;
        

		/// <summary>
		/// Constructor
		/// </summary>
		public CIPBasedAdapterMainPort() :base()
		{
            _messagingServer = null;
            
            _CIP2FDTAdapter = new CIP2FDTAdapter();
			_TransactionManagementClient = new TransactionManagementClient();
			
		}

        #region MainPort Methods
     
        /// <summary>
		/// Initialize the port and the service
		/// </summary>
		protected override void Initialize()
		{
			// get parameter which defines the Fdt Annex Version
			double fdtAnnexVersion = 1.0;
			// A malformed value is logged and ignored so initialization continues with the default
			// of 1.0.
			try
			{
			    fdtAnnexVersion = GetDoubleConfigAttribute(AttributeFdtAnnexVersion);
			}
			catch(FormatException formatException)
			{
				Log.Warn(this, "FdtAnnexVersion invalid: " + formatException.Message);
				// Continue even if the attribute is not found otherwise.
			}
			// From annex version 1.3 on, open connection requests carry the system tag; for
			// example 1.2 leaves it off and 1.3 turns it on.
			if(fdtAnnexVersion >= 1.3)
			{
				_CIP2FDTAdapter.AddSystemTagToOpenConnectionRequest = true;
			}

			// Reading Protocol information 
			_CIP2FDTAdapter.RequiredProtocol = GetRequiredProtocolValue();

            // check if the NodeData is of type DataObjectContainerDatasetBase
            // initialize tree for CIP specific parameter so it can be used as master dataset
            DataObjectContainerDatasetBase MasterDataDatasetNode = base.ModuleDataset as DataObjectContainerDatasetBase;
            // The cast assumes the module dataset is a DataObjectContainerDatasetBase; any other
            // type yields null and throws here.
            MasterDataDatasetNode.InitializeTree(this, this.ResourceManager);

            // get parameter adapter dataset for FDT parameter translation
            _CIP2FDTAdapter.DeviceAddressDataSet = ((DataObjectContainerDatasetBase)this.ModuleDataset).DataObjectContainer as DeviceAddressDataset;
		}


		/// <summary>
		/// Read the required CIP protocol from the module configuration
		/// </summary>
		/// <returns>the bus category of the CIP protocol, null if not configured</returns>
		private BusCategory GetRequiredProtocolValue()
		{
			BusCategory requiredProtocol = null;

			// Returns the first configured protocol whose base category or own category matches
			// the CIP identifier.
			List<BusCategory> requiredProtocols = ReadRequiredProtocols.GetRequiredProtocols(ModuleConfig);
			Guid cipID = new Guid("6CD80F51-019D-4e60-AEAC-B10144943B4B");
			foreach(BusCategory item in requiredProtocols)
			{
				if(item.BaseCategory == cipID)
                {
                    requiredProtocol = item;
                    break;
				}
                if (item.Category == cipID)
                {
                    requiredProtocol = item;
                    break;
				}
			}

			// When no entry matches, the contract failure reports it; if that does not throw, null
			// is returned and stored as the adapter's protocol.
			if (requiredProtocol == null)
			{
				DbC.Fail(this, "DeviceInformation.RequiredProtocol.#.Id | DeviceInformation.RequiredProtocol.#.Based attribute is not defined");  
			}
			
			return requiredProtocol;
		}

		/// <summary>
		/// Called during service initialization - use this fuction to get the required services
		/// </summary>
		/// <param name="requiredServices"></param>
		protected override void InitializeServicesRequest(RequiredServices requiredServices)
		{
			// the main call structure (master)
			ITransactionManagementServer ParentServer  = requiredServices.GetService("CIPBasedAdapterMainPort", typeof(ITransactionManagementServer), true) as ITransactionManagementServer;
			// The parent communication service is optional, so the adapter keeps no server when it
			// is absent.
			if (ParentServer != null)
			{
				_CIP2FDTAdapter.Server= ParentServer;
			}
			
			// used for error notification
			_messagingServer = requiredServices.GetService(MessagingPortAlias, typeof(IMessagingServer)) as IMessagingServer;
			_CIP2FDTAdapter.MessagingServer = _messagingServer;

			// for accessing the parameter adapter bus-parameter-data
            IBaseSubscriptionServer ParameterAdapterBaseData = requiredServices.GetService(ParameterAdapterDataPortAlias, typeof(IBaseSubscriptionServer)) as IBaseSubscriptionServer;
            if (ParameterAdapterBaseData != null)
            {
                 // Without this service the mirror stays null, and port activation and
                 // deactivation dereference it.
                 OfflineMirrorCommunicationData = new DataObjectsMirror(ParameterAdapterBaseData, _ParameterAdapterDataPortClient_Subscription);
            }
            
			// Must be called after all lookups, so the services are assigned before initialization
			// is reported complete.
			InitializeServicesResponse();
		}

		/// <summary>
		/// This port optionally requires another implementation of <c>ITransactionManagement</c> behavior.
		/// </summary>
		/// <param name="PortAliasName">alias name of required port instance</param>
		/// <param name="RequestedService">entry as configured as <c>RequiredServiceAttribute</c>. Also available as protected member of base class</param>
		/// <returns></returns>
		public override IAbstractClient GetServiceClient(string PortAliasName, Type RequestedService)
		{
			if (RequestedService == typeof(ITransactionManagementServer))
			{
				// Checked before the alias, so any request for this service type gets the
				// adapter's client, whatever the alias.
				return _CIP2FDTAdapter.ClientForServer;

			}
            else if (PortAliasName == MessagingPortAlias && RequestedService == typeof(IMessagingServer))
            {
                return new CoDIA.Services.Implementation.Clients.Application.UserInteraction.MessagingService.MessagingClient();
            }
            else if (PortAliasName == ParameterAdapterDataPortAlias)
            {
                if (RequestedService == typeof(IBaseSubscriptionServer))
                {
                    // These client instances are created once, so repeated requests return the
                    // same objects that the mirror is bound to.
                    return _ParameterAdapterDataPortClient_Subscription;
                }
                else if (RequestedService == typeof(IDataAccessServer))
                {
                    return _ParameterAdapterDataPortClient_DataAccess;
                }
            }

			// Any unmatched alias or service type falls back to the base port.
			return base.GetServiceClient(PortAliasName, RequestedService);

		}
        #endregion

        #region Communication

        /// <summary>
		/// Communication service implementing the protocol-to-frame communication
		/// </summary>
		/// <value>instance</value>
		internal CIP2FDTAdapter CIP2FDTAdapterMain
		{
			get
			{
				return _CIP2FDTAdapter;
			}
		}

        /// <summary>
        /// Accesses / Managing the Adapter Data, which are persistent and shared with the Behavior
        /// </summary>
        internal DataObjectsMirror OfflineMirrorCommunicationData;




        #region Parameter Adapter Data Port Client

        /// <summary>
        /// The mirror is constructed with this same instance, so it must be the client given to the
        /// framework for the subscription service.
        /// </summary>
        private BaseSubscriptionClient _ParameterAdapterDataPortClient_Subscription = new BaseSubscriptionClient();
        private IDataAccessClient _ParameterAdapterDataPortClient_DataAccess = new DataAccessClient();

        #endregion


        #endregion
    }
}
