/*
 * Builds the port's two services in Initialize: a ProtocolMappingService and a ChildScanService,
 * each configured from integer module attributes read through GetModuleAttributes.
 * InitializeServicesRequest then wires them into a chain in which ChildScanService sends
 * transactions to ProtocolMappingService, and ProtocolMappingService sends them to the transaction
 * manager obtained from the "Communication" port. ProtocolMappingService is also the client that
 * InternalGetServiceClient returns for that same port. The request identifier is registered with
 * the transaction manager during service initialization and unregistered when the module is
 * deactivated. Initialize must run before InternalGetServiceClient and InitializeServicesRequest,
 * because both use ProtocolMappingService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DeviceModel.Configuration;
using DeviceModel.Functions.ChildScan;
using DeviceModel.Functions.ProtocolMapping;
using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules.ProtocolSpecific.CIP;
using CoDIA.Extension.Frameworks.EDDDataObjects.EIP;
using CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework;
using CoDIA.Extension.Services.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Application.DataAccess.ParameterAccessService.Data;
using CoDIA.Extension.Services.Application.DataAccess.ParameterAccessService.Data.VariableDefinition;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.DataAccess.ParameterAccessService.Data;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.BasicDataTypes;
using CoDIA.Infrastructure.BasicDataTypes.Values;
using CoDIA.Infrastructure.BasicDataTypes.ValueSpace;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Application.DataAccess.ParameterAccessService.Data;
using CoDIA.Services.Application.DataAccess.ParameterAccessService.MetaDataAccessService;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Application.UserInteraction.ProgressInformationService;
using CoDIA.Services.Extension.Fdt.Topology.DtmAccessService;
using CoDIA.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Services.Implementation.Application.DataAccess.ParameterAccessService.Data;

namespace ZenbeFen.Components.CoDIA.DeviceModel
{
    /// <summary>
    /// Each attribute pairs a port alias with an interface type; InitializeServicesRequest looks
    /// services up by the "Communication", "DtmAccessService", "ProgressInformation" and
    /// "Messaging" pairs.
    /// </summary>
    [RequiredService("t_FdtParameterAdapter", "PORT_BUSPARAMETER", "BusParameterData", typeof(IBaseSubscriptionServer))]
    [RequiredService("t_CommunicationManager", "PORT_COMMUNICATIONQUEUEMANAGER", "Communication", typeof(ITransactionManagementServer))]
    [RequiredService("unknown", "unknown", "DtmAccessService", typeof(IDtmAccessServer))]
    [RequiredService("t_DtmBusinessObject", "PORT_MESSAGING", "Messaging", typeof(IMessagingServer))]
    [RequiredService("t_FdtParameterAdapter", "PORT_BUSPARAMETER", "BusParameterData", typeof(IDataAccessServer))]
    [RequiredService("t_DtmBusinessObject", "PORT_HOSTINFORMATION", "HostData", typeof(IBaseSubscriptionServer))]
    [RequiredService("t_DtmBusinessObject", "PORT_PROGRESSINFORMATION", "ProgressInformation", typeof(IProgressInformationServer))]
    [StaticMainPortAttribute]
    public class StaticMainPort : EthernetIPDeviceModelStaticMainPortBase
    {
        // port alias for _dtmAccessServer
        public const string DtmAccessServicePortAlias = "DtmAccessService";

        // port alias for _progressInformationServer
        public const string ProgressInformationPortAlias = "ProgressInformation";

        /// <summary>
        /// Parent transaction manager from the "Communication" port; used to register and
        /// unregister the request identifier, and cleared in Dispose.
        /// </summary>
        private ITransactionManagementServer _transactionManagementServer;
        private IMessagingServer _messagingServer;

        /// <summary>
        /// Set from the required services during InitializeServicesRequest; read by
        /// ChannelSubToplogyPort.
        /// </summary>
        public IMessagingServer MessagingServer
        {
            get { return _messagingServer; }
        }

        /// <summary>
        /// Assigned in InitializeServicesRequest through an "as" cast, so it stays null until then,
        /// or if the returned service is not an IDtmAccessServer.
        /// </summary>
        public IDtmAccessServer DtmAccessServer
        {
            get; private set;
        }

        /// <summary>
        /// Created in Initialize and cleared in Dispose; it is both the client handed out for the
        /// "Communication" port and the parent server of ChildScanService.
        /// </summary>
        public ProtocolMappingService ProtocolMappingService
        {
            get; private set;
        }

        /// <summary>
        /// Created in Initialize; InitializeServicesRequest gives it its parent server, progress
        /// server and messaging server.
        /// </summary>
        public ChildScanService ChildScanService
        {
            get; private set;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public StaticMainPort()
            : base(null)
        { }

        protected override void Initialize()
        {
            // call base class implementation...
            base.Initialize();

            // Selects attributes named "Status.Communication.<name>", allowing leading whitespace,
            // and keys them by the captured rest of the name. For example, "
            // Status.Communication.Retry.Count" with value "3" becomes the entry "Retry.Count" ->
            // 3. The lazy group still runs to the end because of the $ anchor.
            var protocolMappingRetryBehaviorConfiguration =
                Configuration_DeviceModelBasis.GetRetryBehaviorConfiguration(GetModuleAttributes("^\\s*Status\\.Communication\\.(?<attrName>[A-Za-z0-9\\.]+?)$"));

            int maxParallelTransactions;
            // A missing or non-integer MaxParallelTransactions leaves the value at 0, and 0 is
            // what the else branch passes on.
            if (GetModuleAttributeAsInt("MaxParallelTransactions", out maxParallelTransactions))
            {
                ProtocolMappingService = new ProtocolMappingService(protocolMappingRetryBehaviorConfiguration, maxParallelTransactions);
            }
            else
            {
                ProtocolMappingService = new ProtocolMappingService(protocolMappingRetryBehaviorConfiguration, 0);
            }

            // Same selection scheme as above, here for "Status.Scan.<name>" attributes, which feed
            // the scan service configuration.
            var scanRetryBehaviorConfiguration =
                Configuration_DeviceModelBasis.GetScanServiceErrorCodeConfiguration(GetModuleAttributes("^\\s*Status\\.Scan\\.(?<attrName>[A-Za-z0-9\\.]+?)$"));

            // create services...
            ChildScanService = new ChildScanService(scanRetryBehaviorConfiguration);
        }

        /// <summary>
        /// A request is served only when both the alias and the type match. "Communication" returns
        /// the same ProtocolMappingService instance every time, while the other three branches
        /// create a new client on each call. Anything else falls through to the base class.
        /// </summary>
        protected override IAbstractClient InternalGetServiceClient(string portAliasName, Type requestedService)
        {
            // Communication server
            if (portAliasName == "Communication" &&
                requestedService == typeof(ITransactionManagementServer))
            {
                return ProtocolMappingService;
            }
            else if (portAliasName == DtmAccessServicePortAlias &&
                     requestedService == typeof(IDtmAccessServer))
            {
                return new global::CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.DtmAccessService.DtmAccessClient();
            }
            else if (portAliasName == ProgressInformationPortAlias &&
                     requestedService == typeof(IProgressInformationServer))
            {
                return new global::CoDIA.Services.Implementation.Clients.Application.UserInteraction.ProgressInformationService.ProgressInformationClient();
            }
            else if (portAliasName == "Messaging" &&
                     requestedService == typeof(IMessagingServer))
            {
                return new global::CoDIA.Services.Implementation.Clients.Application.UserInteraction.MessagingService.MessagingClient();
            }

            return base.InternalGetServiceClient(portAliasName, requestedService);
        }

        /// <summary>
        /// Order matters here. The transaction chain and the messaging server must be set before
        /// the sequence runs, because Sequence_InitializeServicesRequest uses
        /// _transactionManagementServer. ApplicationServer is handed to ProtocolMappingService only
        /// after the base response and the sequence have run.
        /// </summary>
        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            // get the required services
            // transaction manager
            _transactionManagementServer = requiredServices.GetService("Communication", typeof(ITransactionManagementServer)) as ITransactionManagementServer;
            // The host transaction manager becomes the top of the chain; the next line puts
            // ProtocolMappingService between it and ChildScanService.
            ProtocolMappingService.ParentTransactionManagementServer = _transactionManagementServer;
            // ChildScanService receives transactions from the ProtocolMappingService
            this.ChildScanService.ParentTransactionManagementServer = ProtocolMappingService;

            this.DtmAccessServer = requiredServices.GetService(DtmAccessServicePortAlias, typeof(IDtmAccessServer))
                as IDtmAccessServer;

            // progress information server
            var progressInformationServer = requiredServices.GetService(ProgressInformationPortAlias, typeof(IProgressInformationServer))
                as IProgressInformationServer;
            this.ChildScanService.ProgressInformationServer = progressInformationServer;

            // One messaging server instance is shared by both services and exposed through the
            // MessagingServer property.
            this._messagingServer = requiredServices.GetService("Messaging", typeof(IMessagingServer))
                as IMessagingServer;
            // Child Scan Service only writes messages to the message box
            this.ChildScanService.MessagingServer = this._messagingServer;
            // Protocol Mapping Service requests user interactions like login dialog
            this.ProtocolMappingService.MessagingServer = this._messagingServer;


            // call the base class, this initializes the dtmbusinessobject


            base.InitializeServicesResponse();

            // call sequences that make the module "ready" after the initialized state
            Sequence_InitializeServicesRequest(new SequenceContext());

            ProtocolMappingService.SetApplicationServer(this.ApplicationServer, ModuleName);
        }

        private void Sequence_InitializeServicesRequest(SequenceContext context)
        {
            // Registers this sequence's request identifier with the parent transaction manager; if
            // the "Communication" lookup returned null, this throws. Sequence_DeactivateModule
            // holds the matching UnregisterRequest.
            _transactionManagementServer.RegisterRequest(context.RequestIdentifier);
        }

        /// <summary>
        /// Online and offline activation, offline deactivation and module activation add no work at
        /// this port.
        /// </summary>
        protected override void Sequence_ActivateOnlineServices(SequenceContext context)
        {
            // do nothing
            return;
        }

        protected override void Sequence_ActivateOfflineServices(SequenceContext context)
        {
            // do nothing
            return;
        }

        protected override void Sequence_DeactivateOfflineServices(SequenceContext context)
        {
            // do nothing
            return;
        }

        protected override void Sequence_ActivateModule(SequenceContext context)
        {
            // do nothing
            return;
        }

        protected override void Sequence_DeactivateModule(SequenceContext context)
        {
            // Counterpart of the registration in Sequence_InitializeServicesRequest, made with the
            // deactivation context's request identifier.
            _transactionManagementServer.UnregisterRequest(context.RequestIdentifier);
        }

        public override global::CoDIA.Extension.Frameworks.DataObjects.StringDataObject Tag
        {
            get
            {
                // Looks up "Parameters.DeviceTag" in the dataset tree. The result is null if that
                // node is not a StringDataObject, and the direct cast throws if Dataset is not a
                // DataObjectContainerBase.
                return (((DataObjectContainerBase)Dataset).ToplevelTreenode as IDataObjectNavigation).FindDataObject("Parameters.DeviceTag") as global::CoDIA.Extension.Frameworks.DataObjects.StringDataObject;
            }
        }

        protected override void SetParameterAdapterMirrorHash(Hashtable h)
        {
            base.SetParameterAdapterMirrorHash(h);
            // Mirrors the bus parameter "BusParameters.Tag" onto the same data object that Tag
            // returns; it is written after the base call, so it replaces any base entry with that
            // key.
            h["BusParameters.Tag"] = "Parameters.DeviceTag";
        }

        protected override void Dispose(bool disposing)
        {
            // The two services are disposed only on the disposing path. Setting the properties to
            // null makes a second Dispose call skip them.
            if (disposing)
            {
                if (this.ProtocolMappingService != null)
                {
                    this.ProtocolMappingService.Dispose();
                    this.ProtocolMappingService = null;
                }
                if (this.ChildScanService != null)
                {
                    this.ChildScanService.Dispose();
                    this.ChildScanService = null;
                }
            }

            // The server references are cleared on both the disposing and the finalizer path.
            this._transactionManagementServer = null;
            this._messagingServer = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns true with the parsed value only for a present, integer-parsable string. An
        /// absent key, a non-numeric string, or a non-string value caught as a cast exception all
        /// give false and 0. For example, "8" gives true and 8; "eight" gives false and 0.
        /// </summary>
        private bool GetModuleAttributeAsInt(string attrName, out int attrValue)
        {
            bool parseSuccess = false;
            attrValue = 0;
            if (this.ModuleConfig[attrName] != null)
            {
                try
                {
                    parseSuccess = int.TryParse((string)this.ModuleConfig[attrName], out attrValue);
                }
                catch (Exception)
                {
                }
            }

            return parseSuccess;
        }

        /// <summary>
        /// Returns all present DTM_MODULE_DEFINITION attributes whose name matches attrNamePattern.
        /// The portion of the attribute name matching the group "attrName" will be the dictionary key.
        /// Doesn't differentiate way the attribute values are defined, the attribute value is returned as int.
        /// If the attribute value convertion to int fails, it won't be added.
        /// </summary>
        /// <param name="attrNamePattern"></param>
        /// <returns></returns>
        private Dictionary<string, int> GetModuleAttributes(string attrNamePattern)
        {
            Dictionary<string, int> attributes = new Dictionary<string, int>();
            foreach (DictionaryEntry de in this.ModuleConfig)
            {
                // Match collects only the named group "attrName"; callers pass patterns that
                // define that group.
                Match m = Regex.Match(de.Key as string, attrNamePattern);
                if (m.Success)
                {
                    string attrName = m.Groups["attrName"].Value;
                    // Reads the value again through the indexer with the same key; it must be a
                    // string or the cast throws outside the try block.
                    string attrValueSTR = (string)this.ModuleConfig[de.Key as string];
                    try
                    {
                        // Convert.ToInt32 returns 0 for a null string, so an attribute whose value
                        // is null is stored as 0.
                        int attrValue = Convert.ToInt32(attrValueSTR);
                        // When two keys yield the same captured name, for example with and without
                        // leading whitespace, the first one enumerated is kept and the later ones
                        // are only logged.
                        if (!attributes.ContainsKey(attrName))
                        {
                            attributes.Add(attrName, attrValue);
                        }
                        else
                        {
                            Log.Critical(this, string.Format("Attribute '{0}' already defined", attrName));
                        }
                    }
                    catch (FormatException ex)
                    {
                        // A non-numeric value such as "abc" is logged and skipped, so the returned
                        // dictionary has no entry for that name.
                        Log.Critical(this, string.Format("Wrong value format '{0}', must be Int32", attrValueSTR), ex);
                    }
                    catch (OverflowException ex)
                    {
                        // A value outside Int32 range, such as "2147483648", is logged and skipped
                        // in the same way; other exception types are not caught here.
                        Log.Critical(this, string.Format("Value '{0}' is to high/low for Int32 format", attrValueSTR), ex);
                    }
                }
            }
            return attributes;
        }
    }
}
