// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DataObjects (members the parts call).
using System;
using CoDIA.Extension.Frameworks.DataObjects.Attributes;
using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Frameworks.BasicDataObjects;

namespace CoDIA.Extension.Frameworks.DataObjects
{
    /// <summary>
    /// A string data object of the extension data object framework; decorator attributes from
    /// the AttributesProvider are applied on construction (e.g. the default text).
    /// </summary>
    public class StringDataObject : ValueObject
    {
        public StringDataObject()
            : this(null)
        {
        }

        public StringDataObject(AttributesProvider attributesProvider)
        {
            DataObjectDecoratorAttributeBase[] attributes = (attributesProvider != null ? attributesProvider() : null) ?? new DataObjectDecoratorAttributeBase[0];
            foreach (DataObjectDecoratorAttributeBase attribute in attributes)
            {
                if (attribute != null)
                {
                    attribute.Apply(this);
                }
            }
        }

        public string Value
        {
            get { return _value as string; }
            set { VariantValue = value; }
        }

        /// <summary>
        /// Non-string values are stored as their invariant text.
        /// </summary>
        public override object VariantValue
        {
            get { return _value; }
            set { SetValue(value == null || value is string ? value : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); }
        }
    }
}
