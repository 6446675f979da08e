/*
 * Holds a single idref attribute and is one of the four value types that the OneField of an
 * AssemblyMember can hold.
 */
using System.Xml.Serialization;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer
{
    public class ChannelReference : FdtElementBase
    {
        [XmlAttribute]
        public string idref;

        public ChannelReference()
        {
        }

        public ChannelReference(
	        string idref)
        {
        	this.idref = idref;
        }
    }
}
