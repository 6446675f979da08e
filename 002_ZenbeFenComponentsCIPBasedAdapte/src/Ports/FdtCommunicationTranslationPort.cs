using ZenbeFen.Components.CIPBasedAdapter.Services.Application.Communication.TransactionManagementService;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService;


namespace ZenbeFen.Components.CIPBasedAdapter.Ports
{
    /// <summary>
    /// this class represents the FDT communication translation port; a dynamic port  
    /// </summary>
    [ProvidedService(typeof(IFdtCommunicationTranslationServer), typeof(IFdtCommunicationTranslationClient))]
    [PortDefinition("PORT_TRANSLATION", "FdtCommunicationTranslationPort")]
    public class FdtCommunicationTranslationPort : CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules.DynamicPortBase
    {
        /// <summary>
        /// object holding the state of the FdtCommunicationTranslationPort
        /// </summary>
        /// <remarks>
        /// This translator object is nedded in order to translate
        ///  the communication between FDT and CIP levels. 
        /// </remarks>
        private FDTCommunicationTranslator _FDTCommTranslator;


        /// <summary>
        /// Initializes a new instance of the FdtCommunicationTranslationPort
        /// </summary>
        public FdtCommunicationTranslationPort()
            : base(false)
        {
            // The translator is created once per port and returned to every client that asks for
            // the service.
            _FDTCommTranslator = new FDTCommunicationTranslator();
        }

        /// <summary>
        /// Empty on purpose; this port needs no setup before its services are requested.
        /// </summary>
        protected override void Initialize() { }

        


        /// <summary>
        /// the methom initilizes the required services when activating the port
        /// </summary>
        /// <param name="requiredServices">required services as specified in the XML<param>
        protected override void InitializeServicesRequest(CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.RequiredServices requiredServices)
        {
            // This port requires no services, so initialization is confirmed at once.
            this.InitializeServicesResponse();
        }

        /// <summary>
        /// gets Server object for FdtCommunicationTranslationService service.
        /// the CoDIA runtime environment calls this function to create 
        /// the services required by other components.
        /// </summary>
        /// <param name="client">client interface</param>
        /// <returns>CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService.IFdtCommunicationTranslationServer interface</returns>
        public CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService.IFdtCommunicationTranslationServer GetService(CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService.IFdtCommunicationTranslationClient client)
        {
            // The last client to request the service replaces the earlier one on the shared
            // translator.
            _FDTCommTranslator.Client = client;
            return _FDTCommTranslator;
        }

        
    }
}
