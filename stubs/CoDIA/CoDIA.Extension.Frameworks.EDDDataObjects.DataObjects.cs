// Stand-in for the CoDIA framework: CoDIA.Extension.Frameworks.EDDDataObjects.DataObjects (members the parts call).
using CoDIA.Extension.Frameworks.DataObjects.Framework;

namespace CoDIA.Extension.Frameworks.EDDDataObjects.DataObjects
{
    /// <summary>
    /// An EDD ASCII string data object.
    /// </summary>
    public class EDDStringASCIIDataObject : CoDIA.Extension.Frameworks.DataObjects.StringDataObject
    {
        public EDDStringASCIIDataObject(AttributesProvider attributesProvider)
            : base(attributesProvider)
        {
        }
    }
}
