using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// Profibus plugin (BusAddress 'Profibus', 'PB'). Holds no bus logic yet: the module starts with the tag as
    /// bus parameter and the FDT requests are answered "not implemented for Profibus".
    /// </summary>
    public class Profibus : PlainProtocolSpecifics
    {
        internal Profibus()
            : base("Profibus")
        {
        }
    }
}
