using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// AMI plugin (BusAddress 'AMI'). Holds no bus logic yet: the module starts with the tag as
    /// bus parameter and the FDT requests are answered "not implemented for AMI".
    /// </summary>
    public class AMI : PlainProtocolSpecifics
    {
        internal AMI()
            : base("AMI")
        {
        }
    }
}
