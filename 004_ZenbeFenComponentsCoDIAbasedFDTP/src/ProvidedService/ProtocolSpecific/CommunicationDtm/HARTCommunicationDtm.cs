using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.CommunicationDtm
{
    /// <summary>
    /// HART plugin of a communication DTM (DtmKind 'CommunicationDtm', BusAddress 'HART'). Holds no
    /// bus logic yet: the module starts with the tag as bus parameter and the FDT requests are
    /// answered "not implemented for HART".
    /// </summary>
    public class HARTCommunicationDtm : PlainProtocolSpecifics
    {
        internal HARTCommunicationDtm()
            : base("HART")
        {
        }
    }
}
