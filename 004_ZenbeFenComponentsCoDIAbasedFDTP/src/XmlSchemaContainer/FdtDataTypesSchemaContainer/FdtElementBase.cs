using System.ComponentModel;
using System.Xml.Serialization;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer
{
    #region base class for a few element container types

    /// <summary>
    /// instance element base  
    /// To be extra safe in default handling: set values only in constructors. Possible in derived objescts, but not here 
    /// to prevent default serialization.
    /// </summary>
    public abstract class FdtElementBase
	{
		/// <summary>
		/// Shared by every element; an empty nodeId is the default and is left out of the output.
		/// </summary>
		[XmlAttribute(
            Namespace = "x-schema:FDTDataTypesSchema.xml")]
		[DefaultValue("")]
		public string nodeId;
	}
    #endregion
}
