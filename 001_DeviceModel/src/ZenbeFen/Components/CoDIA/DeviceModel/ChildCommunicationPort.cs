using CoDIA.Services.Application.Communication.ScanningService;
using IScanningServer = CoDIA.Services.Application.Communication.ScanningService.IScanningServer;
using ScanningPortMode = CoDIA.Services.Application.Communication.ScanningService.ScanningPortMode;
using CoDIA.Services.Application.Communication.ScanningService.Argument;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;

namespace ZenbeFen.Components.CoDIA.DeviceModel
{
    /// <summary>
    /// Registers this class as the secondary port and offers the scanning and transaction
    /// management services through the GetService overloads below.
    /// </summary>
    [PortDefinition("PORT_EXTENDEDCOMMUNICATION", "ChildCommunicationPort")]
    [ProvidedService(typeof(IScanningServer), typeof(global::CoDIA.Services.Application.Communication.ScanningService.IScanningClient))]
    [ProvidedService(typeof(global::CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementServer), typeof(global::CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementClient))]
    public class ChildCommunicationPort : DynamicPortBase
    {
        private StaticMainPort StaticMainPort
        {
            // Yields null when the main port is not a StaticMainPort, so each GetService call
            // would then throw a NullReferenceException.
            get { return MainPort as StaticMainPort; }
        }

        public ChildCommunicationPort()
            : base(false)
        {
        }

        protected override void Initialize()
        {
            // DO NOT DELETE THIS METHOD! DeviceApplicationModule Builder wants to call this
            // method in the initialization sequence. Even if the method is not used,
            // it is not allowd to delete it, because the host instructs it for synchronization
            // purposes!
        }

        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            // DO NOT DELETE THIS METHOD! DeviceApplicationModule Builder wants to call this
            // method in the initialization sequence. Even if the method is not used,
            // it is not allowd to delete it, because the host instructs it for synchronization
            // purposes!
            base.InitializeServicesResponse();
        }

        public global::CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementServer GetService(global::CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementClient serviceClient)
        {
            // Transactions from the main port's protocol mapping are routed into ChildScanService,
            // which passes them on to the caller's client; the port keeps no state of its own.
            StaticMainPort.ProtocolMappingService.ChildTransactionManagementClient = this.StaticMainPort.ChildScanService;
            StaticMainPort.ChildScanService.ChildTransactionManagementClient = serviceClient;
            return this.StaticMainPort.ChildScanService;
        }

        public IScanningServer GetService(global::CoDIA.Services.Application.Communication.ScanningService.IScanningClient serviceClient)
        {
            // Later calls replace the client, so only the last scanning client connected is
            // served.
            this.StaticMainPort.ChildScanService.ScanningClient = serviceClient;
            return this.StaticMainPort.ChildScanService;
        }
    }
}
