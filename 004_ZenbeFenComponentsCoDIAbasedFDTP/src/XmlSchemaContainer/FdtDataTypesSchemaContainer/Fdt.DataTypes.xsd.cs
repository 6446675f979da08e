/*
 * XML-serializable FDT data types: a Variant that holds one value of several kinds, a
 * SubstituteValue that holds a substitute type or a Variant, a structured variable, and
 * enumerations for data, alarm, signal and substitute types. Variant and SubstituteValue keep the
 * held object in a private field. The OneField setter records the object's runtime type name in a
 * Selector enum, so callers can switch on Selector instead of testing types. XmlSerializer writes
 * the held value only through OneField, and the held object's type picks the element name.
 */
namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer {
    using System;
    
    
    public class StructuredVariable : FdtElementBase {
        
        [System.Xml.Serialization.XmlElement()]
        public BinaryVariable BinaryVariable;
        
        [System.Xml.Serialization.XmlElement()]
        public StructuredElements StructuredElements;
        
        [System.Xml.Serialization.XmlAttribute()]
        public string dataTypeDescriptor;
        
        public StructuredVariable() {
        }
        
        /// <summary>
        /// dataTypeDescriptor is not set here and stays null.
        /// </summary>
        public StructuredVariable(BinaryVariable BinaryVariable, StructuredElements StructuredElements) {
            this.BinaryVariable = BinaryVariable;
            this.StructuredElements = StructuredElements;
        }
    }
    
    public enum alarmType {
        
        highHighAlarm,
        
        highAlarm,
        
        lowLowAlarm,
        
        lowAlarm,
    }
    
    /// <summary>
    /// The @ only escapes C# keywords and is not part of the name, so the XML holds values such as
    /// byte and float.
    /// </summary>
    public enum dataType {
        
        @byte,
        
        @float,
        
        @double,
        
        @int,
        
        unsigned,
        
        enumerator,
        
        bitEnumerator,
        
        index,
        
        ascii,
        
        packedAscii,
        
        password,
        
        bitString,
        
        hexString,
        
        date,
        
        time,
        
        dateAndTime,
        
        duration,
        
        binary,
        
        structured,
        
        dtmSpecific,
    }
    
    public class Variant : FdtElementBase {
        
        /// <summary>
        /// These three fields carry no serialization attribute, so XmlSerializer writes them as
        /// child elements rather than attributes.
        /// </summary>
        public dataType dataType;
        
        public uint byteLength;
        
        public string displayFormat;
        
        /// <summary>
        /// Not serialized itself; its content reaches XML through OneField.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        private object _OneField;
        
        /// <summary>
        /// Derived from OneField and not read from XML. The parameterless constructor leaves it at
        /// StringData, the enum's first member, while OneField is null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public FieldKindSelector Selector;
        
        public Variant() {
        }
        
        /// <summary>
        /// Each typed constructor goes through the OneField setter, so passing NumberData yields
        /// Selector NumberData.
        /// </summary>
        public Variant(dataType dataType, StringData StringData) {
            this.dataType = dataType;
            OneField = StringData;
        }
        
        public Variant(dataType dataType, NumberData NumberData) {
            this.dataType = dataType;
            OneField = NumberData;
        }
        
        public Variant(dataType dataType, TimeData TimeData) {
            this.dataType = dataType;
            OneField = TimeData;
        }
        
        public Variant(dataType dataType, EnumeratorVariable EnumeratorVariable) {
            this.dataType = dataType;
            OneField = EnumeratorVariable;
        }
        
        public Variant(dataType dataType, BitEnumeratorVariable BitEnumeratorVariable) {
            this.dataType = dataType;
            OneField = BitEnumeratorVariable;
        }
        
        public Variant(dataType dataType, BinaryVariable BinaryVariable) {
            this.dataType = dataType;
            OneField = BinaryVariable;
        }
        
        public Variant(dataType dataType, StructuredVariable StructuredVariable) {
            this.dataType = dataType;
            OneField = StructuredVariable;
        }
        
        /// <summary>
        /// On reading, the element name picks the type to create, and XmlSerializer assigns the
        /// result through this setter, so Selector is set after deserializing too. On writing, the
        /// object's type picks the element name.
        /// </summary>
        [System.Xml.Serialization.XmlElement("NumberData", typeof(NumberData))]
        [System.Xml.Serialization.XmlElement("StructuredVariable", typeof(StructuredVariable))]
        [System.Xml.Serialization.XmlElement("BinaryVariable", typeof(BinaryVariable))]
        [System.Xml.Serialization.XmlElement("StringData", typeof(StringData))]
        [System.Xml.Serialization.XmlElement("TimeData", typeof(TimeData))]
        [System.Xml.Serialization.XmlElement("EnumeratorVariable", typeof(EnumeratorVariable))]
        [System.Xml.Serialization.XmlElement("BitEnumeratorVariable", typeof(BitEnumeratorVariable))]
        public object OneField {
            get {
                return this._OneField;
            }
            set {
                this._OneField = value;
                // The simple type name is matched against the FieldKindSelector names. _OneField
                // is assigned first, so on failure it already holds the new value: a null value
                // throws here, and a type name that is not a member, including the name of a
                // subclass, makes Enum.Parse throw ArgumentException.
                string fieldName = value.GetType().Name;
                this.Selector = (FieldKindSelector)Enum.Parse(typeof(FieldKindSelector), fieldName);
            }
        }
        
        /// <summary>
        /// Member names must equal the class names of the allowed OneField types, because the
        /// setter parses the type name.
        /// </summary>
        public enum FieldKindSelector {
            
            StringData,
            
            NumberData,
            
            TimeData,
            
            EnumeratorVariable,
            
            BitEnumeratorVariable,
            
            BinaryVariable,
            
            StructuredVariable,
        }
    }
    
    /// <summary>
    /// Holds either a SubstituteType object or a Variant, tracked by Selector the same way as in
    /// Variant.
    /// </summary>
    public class SubstituteValue : FdtElementBase {
        
        [System.Xml.Serialization.XmlIgnore()]
        private object _OneField;
        
        [System.Xml.Serialization.XmlIgnore()]
        public FieldKindSelector Selector;
        
        public SubstituteValue() {
        }
        
        public SubstituteValue(SubstituteType SubstituteType) {
            OneField = SubstituteType;
        }
        
        public SubstituteValue(Variant Variant) {
            OneField = Variant;
        }
        
        [System.Xml.Serialization.XmlElement("Variant", typeof(Variant))]
        [System.Xml.Serialization.XmlElement("SubstituteType", typeof(SubstituteType))]
        public object OneField {
            get {
                return this._OneField;
            }
            set {
                this._OneField = value;
                // This uses the same name-to-enum mapping as Variant: a held Variant gives
                // Selector Variant, and a null value or any other type name throws.
                string fieldName = value.GetType().Name;
                this.Selector = (FieldKindSelector)Enum.Parse(typeof(FieldKindSelector), fieldName);
            }
        }
        
        public enum FieldKindSelector {
            
            SubstituteType,
            
            Variant,
        }
    }
    
    public enum signalType {
        
        input,
        
        output,
    }
    
    public enum substituteType {
        
        lastValue,
        
        lastValidValue,
        
        upperRange,
        
        lowerRange,
    }
}
