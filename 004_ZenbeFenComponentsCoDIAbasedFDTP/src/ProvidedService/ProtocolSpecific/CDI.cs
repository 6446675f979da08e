using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// CDI plugin (BusAddress 'CDI'). Holds no bus logic yet: the module starts with the tag as
    /// bus parameter and the FDT requests are answered "not implemented for CDI".
    /// </summary>
    public class CDI : PlainProtocolSpecifics
    {
        internal CDI()
            : base("CDI")
        {
        }
    }
}
