// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.DataObjects.DataObjects.Framework (members the parts call).
using CoDIA.Extension.Frameworks.DataObjects.Attributes;

namespace CoDIA.Extension.Frameworks.DataObjects.DataObjects.Framework
{
    /// <summary>
    /// Common attribute providers for containers.
    /// </summary>
    public static class CommonContainerAttrProviders
    {
        /// <summary>
        /// No attributes.
        /// </summary>
        public static DataObjectDecoratorAttributeBase[] NoAttribute()
        {
            return new DataObjectDecoratorAttributeBase[0];
        }
    }
}
