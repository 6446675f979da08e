namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtH1SchemaContainer
{
    #region base class for the FF H1 element container types

    /// <summary>
    /// instance element base of the FF H1 elements.
    /// Unlike the FDT data types base it has no nodeId: H1NmaVfd carries its own UInt16 nodeId in
    /// the FF namespace, and a string nodeId here would make XmlSerializer refuse the type.
    /// </summary>
    public abstract class FdtElementBase
	{
	}
    #endregion
}
