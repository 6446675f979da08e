/*
 * Describes the FDTChannelType element of the CIP channel parameter document: its version
 * information, an optional gateway bus category GUID and a status channel flag. The GUID follows
 * the XmlSerializer Specified pattern, so it is written only after it has been set. The flag is
 * written through a string property as "0" or "1".
 */
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Basics;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer;
using CoDIA.Infrastructure.DesignByContract;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.CIPChannelParameterSchemaContainer
{
    #region mapping, serialization classs
    /// <summary>
    /// all descendents of FDTElementBase are for generated member 
    /// type for the complex types of the scheme mixy.xsd
    /// so coordinate edits.
    /// Use [AttributeName]firstCharUp [E,R,W] or [XmlType]firstCharUp [RWBase] suffix in that case
    /// </summary>
    //--- container types ---
 
    public class FDTChannelType : FdtElementBase
    {
        [XmlElement(Namespace = Mapper.fdt)]
        public VersionInformation VersionInformation = new VersionInformation();

        /// <summary>
        /// XmlSerializer writes gatewayBusCategory only while this is true; it starts false, so an
        /// unset Guid.Empty is not written.
        /// </summary>
        [XmlIgnore]
        // to prevent default assignment
        public bool gatewayBusCategorySpecified;

        private System.Guid _gatewayBusCategory = System.Guid.Empty;

        [XmlAttribute]
        public System.Guid gatewayBusCategory
        {
            get
            {
                return _gatewayBusCategory;
            }
            set
            {
                // Any assignment, even of Guid.Empty, turns writing on, and reading the attribute
                // from XML does the same.
                _gatewayBusCategory = value;
                gatewayBusCategorySpecified = true;
            }
        }

        /// <summary>
        /// With DefaultValue "0", a false flag is left out of the XML, and only "1" is written.
        /// </summary>
        [DefaultValue("0")]
        [XmlAttribute("statusChannel")]
        public string statusChannelSerialize
        {
            get { 
                if( !statusChannel)
                    return "0";
               return "1";
            }
            set { statusChannel = System.Xml.XmlConvert.ToBoolean(value);}
        }

        [XmlIgnore]
        public bool statusChannel;

        public FDTChannelType()
        {
        }

        public FDTChannelType(
	        VersionInformation versionInformation)
        {
        	VersionInformation = versionInformation;
        }
    }
    #endregion
}
