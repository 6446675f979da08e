using CoDIA;
using CoDIA.Infrastructure;
using CoDIA.Frameworks.BasicDataObjects;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support
{
    /// <summary>
    /// Bus parameters of the protocols that have no bus logic yet: only the tag, persisted with the
    /// parameter value (the same field as in the CIP BusSpecificData).
    /// </summary>
    public class PlainBusSpecificData : BasicDataObjectContainerBase
    {
        /// <summary>
        /// Persisted with the parameter value; the default is the literal "tag".
        /// </summary>
        [Persistent()]
        [StringDefault("tag")]
        public StringDataObject Tag;
    }
}
