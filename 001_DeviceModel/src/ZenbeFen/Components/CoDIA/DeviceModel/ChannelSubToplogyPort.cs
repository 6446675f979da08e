/*
 * Exposes a dynamic port that serves two provided services by creating ChannelSubTopologyServer
 * instances. During service initialization it fetches the topology management server under the
 * alias "TopologyManagementService". The topology-events GetService then hands that server, the
 * main port's DTM access and messaging servers, and the caller's client to each new server, so it
 * depends on initialization having run first. GetServiceClient supplies a TopologyManagementClient
 * for that same alias and type and defers everything else to the base port.
 */
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
#region  ; ;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Services.Extension.Fdt.Topology.TopologyManagementService;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Services.Extension.Fdt.Topology.DtmAccessService;
using CoDIA.Services.Extension.Fdt.Topology.ChannelSubTopology2Service;
using CoDIA.Services.AbstractService;
using DeviceModel.Functions.ChannelSubTopology;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService;
using CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.TopologyManagementService;
#endregion

namespace ZenbeFen.Components.CoDIA.DeviceModel
{
    [ProvidedService(typeof(IChannelSubTopology2Server), typeof(IChannelSubTopology2Client))]
    [PortDefinition("unknown", "ChannelSubToplogyPort")]
    [ProvidedService(typeof(ITopologyEventsServer), typeof(ITopologyEventsClient))]
    [RequiredService("", "" , "TopologyManagementService", typeof(ITopologyManagementServer))]
	public class ChannelSubToplogyPort : DynamicPortBase{

        public const string TopologyManagementService = "TopologyManagementService";

        private ITopologyManagementServer TopologyManagementServer;
        /// <summary>
        /// The as-cast gives null when MainPort is some other type, so the events GetService relies
        /// on the main port being a StaticMainPort.
        /// </summary>
        private StaticMainPort StaticMainPort { get { return this.MainPort as StaticMainPort; } }

		public ChannelSubToplogyPort() : base(false) {
		}

		protected override void Initialize() {
		}

		protected override void InitializeServicesRequest(RequiredServices requiredServices) {
            // This stays null if the returned service does not implement
            // ITopologyManagementServer, and that null then flows into each events server.
            this.TopologyManagementServer = requiredServices.GetService(TopologyManagementService, typeof(ITopologyManagementServer)) as ITopologyManagementServer;

		    base.InitializeServicesResponse();
        }
        public override IAbstractClient GetServiceClient(string portAliasName, System.Type requestedService)
        {
            IAbstractClient MyTopologyManagementServiceClient = null;
            if (portAliasName == TopologyManagementService && requestedService == typeof(ITopologyManagementServer))
            {
                MyTopologyManagementServiceClient = new TopologyManagementClient();
            }
            // A non-matching alias or type falls through to the base implementation.
            return MyTopologyManagementServiceClient ?? base.GetServiceClient(portAliasName, requestedService);
        }

        public ITopologyEventsServer GetService(ITopologyEventsClient serviceClient)
        {
            IDtmAccessServer dtmAccessServer = this.StaticMainPort.DtmAccessServer;
            DbC.Assert(this, dtmAccessServer != null, "DtmAccessServer cannot be null");

            return new ChannelSubTopologyServer() {
                TopologyManagementServer        = TopologyManagementServer,
                DTMAccessServer                 = dtmAccessServer,
                MessagingServer                 = StaticMainPort.MessagingServer,
                TopologyEventsClient            = serviceClient
            };
        }

        /// <summary>
        /// Only the client is set here. The topology, DTM access and messaging servers stay unset
        /// on this instance, and each call returns a new one.
        /// </summary>
        public IChannelSubTopology2Server GetService(IChannelSubTopology2Client serviceClient)
        {
            return new ChannelSubTopologyServer()
            {
                ChannelSubTopology2Client       = serviceClient
            };
        }
    }
}
