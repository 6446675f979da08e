/*
 * XML-serializable Profibus channel parameter types: a DPV1 address and status information whose
 * signal logic and bit positions are written as attributes.
 */
namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.ProfibusChannelParameterSchemaContainer {
    public class DpV1Address : ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer.FdtElementBase {
        
        /// <summary>
        /// Each of the three address bytes ranges from 0 to 255 and is written as an XML attribute
        /// of the element.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public byte api;
        
        [System.Xml.Serialization.XmlAttribute()]
        public byte slotNumber;
        
        [System.Xml.Serialization.XmlAttribute()]
        public byte index;
        
        public DpV1Address() {
        }
    }
    
    public enum logic {
        
        positive,
        
        negative,
    }
    
    public class StatusInformation : ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer.FdtElementBase {
        
        [System.Xml.Serialization.XmlAttribute()]
        public logic logic;
        
        /// <summary>
        /// XmlSerializer leaves each of these bit attributes out of the XML while it holds its
        /// default of 0, so a missing attribute reads back as 0.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(((uint)(0)))]
        [System.Xml.Serialization.XmlAttribute()]
        public uint invalidBit;
        
        [System.ComponentModel.DefaultValueAttribute(((uint)(0)))]
        [System.Xml.Serialization.XmlAttribute()]
        public uint simulationBit;
        
        [System.ComponentModel.DefaultValueAttribute(((uint)(0)))]
        [System.Xml.Serialization.XmlAttribute()]
        public uint substituteValueBit;
        
        public StatusInformation() {
        }
        
        /// <summary>
        /// The three bit fields stay 0 here.
        /// </summary>
        public StatusInformation(logic logic) {
            this.logic = logic;
        }
    }
}
