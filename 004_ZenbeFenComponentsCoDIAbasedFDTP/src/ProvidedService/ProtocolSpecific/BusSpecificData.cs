/*
 * Declares the bus-specific data stored with a parameter value: a tag, a CIP path and a serial
 * number, each persisted, with default strings for the tag and the serial number.
 * CIPPathDataObject wraps a CIPPath in a CIPPathValue so that the path can sit in the data object
 * container beside the string fields.
 */
using CoDIA;
using CoDIA.Infrastructure;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Extension.Frameworks.DataObjects.ProtocolSpecific.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.BasicDataTypes.DataTypes.ProtocolSpecific.CIP;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// parameter bus specific informations persistet with parameter value
    /// </summary>
    public class BusSpecificData : BasicDataObjectContainerBase
    {
        [Persistent()]
        [StringDefault("tag")]
        public StringDataObject Tag;

        [DAWritable]
        [Persistent()]
        public CIPPathDataObject CIPPath;

        [Persistent()]
        [DAWritable]
        [StringDefault("00000000")]
        public StringDataObject SerialNumber;
    }

    public class CIPPathDataObject : ValueObject
    {
        /// <summary>
        /// Builds a path from a single default node ID, so an object made with this constructor
        /// always holds a CIPPath.
        /// </summary>
        public CIPPathDataObject()
            : this(new CIPPathValue(
                new CIPPath(
                    new CIPNodeID(
                        new ExtendedIdentifier("192.168.1.1")
                        )
                    )))
        {
        }

        public CIPPathDataObject(CIPPath initial)
            : this(new CIPPathValue(initial))
        {
        }

        public CIPPathDataObject(CIPPathValue initial)
        {
            _value = initial;
        }

        public CIPPath Value
        {
            // Casts the stored variant, so a variant of any type other than CIPPathValue throws
            // InvalidCastException.
            get { return ((CIPPathValue)VariantValue).Value; }
            // Assigning replaces the variant with a new wrapper instead of changing the old one.
            set { VariantValue = new CIPPathValue(value); }
        }
    }
}
