using System.Xml.Serialization;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer
{
    #region base classes leaf objects
    /// <summary>
    /// Version details carried inside FDTChannelType; all attributes are optional strings, and null
    /// ones are not written.
    /// </summary>
    public class VersionInformation : FdtRWBase
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string vendor;

        /// <summary>
        /// Version of the device or component that is described.
        /// </summary>
        [XmlAttribute]
        public string version;

        /// <summary>
        /// Optional timestamp information when these files were last changed. The format
        /// is "YYYY-MM-DD"
        /// </summary>
        [XmlAttribute]
        public string date;

        [XmlAttribute]
        public string descriptor;

        public VersionInformation()
        {
        }

        public VersionInformation(
	        string name)
        {
        	this.name = name;
        }
    }
    #endregion
}
