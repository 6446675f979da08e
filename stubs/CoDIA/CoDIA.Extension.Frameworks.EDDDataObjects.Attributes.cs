// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.EDDDataObjects.Attributes (members the parts call).
using CoDIA.Extension.Frameworks.DataObjects.Attributes;

namespace CoDIA.Extension.Frameworks.EDDDataObjects.Attributes
{
    /// <summary>
    /// The size of an EDD string (characters).
    /// </summary>
    public class EDDStringSizeAttribute : DataObjectDecoratorAttributeBase
    {
        public EDDStringSizeAttribute(int size)
        {
        }
    }
}
