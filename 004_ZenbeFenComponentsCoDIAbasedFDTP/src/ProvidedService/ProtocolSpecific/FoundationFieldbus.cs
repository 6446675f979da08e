using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// Foundation Fieldbus plugin (BusAddress 'FoundationFieldbus', 'FF'). Holds no bus logic yet: the module starts with the tag as
    /// bus parameter and the FDT requests are answered "not implemented for FoundationFieldbus".
    /// </summary>
    public class FoundationFieldbus : PlainProtocolSpecifics
    {
        internal FoundationFieldbus()
            : base("FoundationFieldbus")
        {
        }
    }
}
