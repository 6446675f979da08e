namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer
{
	/// <summary>
	/// Namespace of the FDT data types schema, for the Namespace arguments of the Xml attributes.
	/// Must stay identical to SchemaNames.fdt, the Mapper.fdt constants and FdtElementBase.
	/// </summary>
	public abstract class FdtDataTypesSchemaFilter
	{
		public const string FDT = "x-schema:FDTDataTypesSchema.xml";
		private FdtDataTypesSchemaFilter(){}
	}
}
