// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DataObjects.Attributes (members the parts call).
using System;
using CoDIA.Frameworks.BasicDataObjects;

namespace CoDIA.Extension.Frameworks.DataObjects.Attributes
{
    /// <summary>
    /// An attribute that decorates a data object; it is applied to the object it is given to.
    /// </summary>
    public abstract class DataObjectDecoratorAttributeBase : Attribute
    {
        /// <summary>
        /// Applies the attribute to the data object.
        /// </summary>
        public virtual void Apply(ValueObject dataObject)
        {
        }
    }

    /// <summary>
    /// Whether the device can read and write the value.
    /// </summary>
    public class DeviceReadableWritableAttribute : DataObjectDecoratorAttributeBase
    {
        public DeviceReadableWritableAttribute(bool readable, bool writable)
        {
        }
    }

    /// <summary>
    /// The initial text of a string data object.
    /// </summary>
    public class ConstantStringDefaultAttribute : DataObjectDecoratorAttributeBase
    {
        public ConstantStringDefaultAttribute(string value)
        {
            Value = value;
        }

        public string Value
        {
            get; private set;
        }

        public override void Apply(ValueObject dataObject)
        {
            dataObject.VariantValue = Value;
        }
    }
}
