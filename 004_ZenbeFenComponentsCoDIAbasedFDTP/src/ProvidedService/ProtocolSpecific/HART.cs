using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// HART plugin (BusAddress 'HART'). Holds no bus logic yet: the module starts with the tag as
    /// bus parameter and the FDT requests are answered "not implemented for HART".
    /// </summary>
    public class HART : PlainProtocolSpecifics
    {
        internal HART()
            : base("HART")
        {
        }
    }
}
