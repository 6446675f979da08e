/*
 * XML-serializable enumeration of positive or negative signal logic.
 */
namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.CIPChannelParameterSchemaContainer {
    public enum logic {
        
        positive,
        
        negative,
    }
}
