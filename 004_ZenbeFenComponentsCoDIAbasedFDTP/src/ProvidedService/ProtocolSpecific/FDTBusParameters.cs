namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// Parameter object of the Bus.xml.host template: the template's $UserDefinedBus$ placeholder
    /// is replaced with the UserDefinedBus element XML as it is (not escaped).
    /// </summary>
    public class FDTBusParameters
    {
        private readonly string _userDefinedBus;

        public FDTBusParameters(string userDefinedBusXml)
        {
            _userDefinedBus = userDefinedBusXml;
        }

        /// <summary>
        /// The UserDefinedBus element (XML text).
        /// </summary>
        public string UserDefinedBus
        {
            get { return _userDefinedBus; }
        }
    }
}
