/*
 * Defines the shared FDT data type building blocks that the channel containers embed: values,
 * enumerations, ranges, alarms, units and structured elements. FdtRWBase adds readAccess and
 * writeAccess flags, which are written as "1" or "0" strings under the FDT namespace. Several
 * classes keep an XML choice in one object property, OneField. Its setter takes the value's
 * runtime type name and parses it into a FieldKindSelector, so Selector always follows whatever
 * was last stored. List classes such as EnumeratorEntries, Ranges and Alarms start with one
 * default entry, while EnumeratorVariable and BitVariable start with empty arrays.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer;
using CoDIA.Infrastructure.Basics;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer
{
	/// <summary>
	/// Holds only constants; the private constructor stops outside code from creating an instance.
	/// </summary>
	public abstract class SchemaNames
	{
		private struct SchemaFileNames
		{
			internal const string fdtDataTypesSchema = "FDTDataTypesSchema.xml";
		}
		public const string fdt = "x-schema:FDTDataTypesSchema.xml";
		private SchemaNames(){}
	}
	#region FdtRWBase
	/// <summary>
	/// Base for elements that carry access flags; the bools are ignored by the serializer and
	/// travel only through the string properties below.
	/// </summary>
	public abstract class FdtRWBase : FdtElementBase
	{
		[XmlIgnore]
		public bool readAccess;
		[XmlIgnore]
		public bool readAccessVisible;
		[XmlIgnore]
		public bool writeAccess;

		/// <summary>
		/// Returns null unless readAccessVisible is set, so the attribute is omitted by default.
		/// When visible, true gives "1", which equals the default and is also omitted, so in
		/// practice only a visible false is written, as "0".
		/// </summary>
		[XmlAttribute("readAccess", Namespace = FdtDataTypesSchemaFilter.FDT)]
		[System.ComponentModel.DefaultValue("1")]
		public string readAccessSerialize
		{
			get 
			{
				string _readAccess = null;
				if(readAccessVisible)
				{
					_readAccess = readAccess ? "1" : "0";
				}
				return _readAccess;
			}
			// Reading the attribute from XML makes it visible, so a parsed "0" is written back
			// out. XmlConvert.ToBoolean throws on values other than 1, 0, true or false.
			set 
			{
				readAccessVisible = true;
				readAccess = XmlConvert.ToBoolean(value);
			}
		}
		/// <summary>
		/// Always produces "0" or "1"; "0" is the default, so a false flag leaves the attribute
		/// out.
		/// </summary>
		[XmlAttribute("writeAccess", Namespace = FdtDataTypesSchemaFilter.FDT)]
		[System.ComponentModel.DefaultValue("0")]
		public string writeAccessSerialize
		{
			get {return writeAccess ? "1" : "0";}
			set {writeAccess = XmlConvert.ToBoolean(value);}
		}
	}
	#endregion FdtRWBase

	#region SubstituteType
	public class SubstituteType : FdtElementBase
	{
		[XmlAttribute]
		public substituteType substituteType;
		public SubstituteType(){}
		public SubstituteType(substituteType substituteType)
		{
			this.substituteType = substituteType;
		}
	}
	#endregion
	#region NumberData
	public class NumberData : FdtElementBase
	{
		[XmlAttribute]
		public string number;
		public NumberData(){}
		public NumberData(string number)
		{
			this.number = number;
		}
	}
	#endregion
	#region StringData
	public class StringData : FdtElementBase
	{
		[XmlAttribute]
		public string @string;
		public StringData(){}
		public StringData(string @string)
		{
			this.@string = @string;
		}
	}
	#endregion
	#region TimeData
	/// <summary>
	/// time has no XML attribute, so it is written as a child element, unlike the number and string
	/// attributes of the classes above.
	/// </summary>
	public class TimeData : FdtElementBase
	{
		public string time;
		public TimeData(){}
		public TimeData(string time)
		{
			this.time = time;
		}
	}
	#endregion
	#region BinaryVariable
	public class BinaryVariable : FdtElementBase
	{
		/// <summary>
		/// The bytes go out as hex digit pairs, for example {0x0A, 0xFF} becomes "0AFF". A null
		/// array omits the attribute.
		/// </summary>
		[XmlAttribute(DataType="hexBinary")]
		public byte[] binData;
		public BinaryVariable(){}
		public BinaryVariable(byte[] binData)
		{
			this.binData = binData;
		}
	}
	#endregion
	#region EnumeratorEntry
	public class EnumeratorEntry : FdtElementBase
	{
		[XmlAttribute]
		public uint index;
		[XmlAttribute]
		public string name;
		[XmlAttribute]
		public string descriptor;
		public EnumeratorEntry(){}
		public EnumeratorEntry(uint index, string name)
		{
			this.index = index;
			this.name = name;
		}
	}
	#endregion
	#region Variable
	public class Variable : FdtElementBase
	{
		[XmlElement]
		public EnumeratorEntry EnumeratorEntry;
		public Variable(){}
		public Variable(EnumeratorEntry enumeratorEntry)
		{
			this.EnumeratorEntry = enumeratorEntry;
		}
	}
	#endregion
	#region EnumeratorEntries
	public class EnumeratorEntries : FdtElementBase
	{
		/// <summary>
		/// A new instance carries one default entry; the array constructor replaces it with the
		/// caller's array.
		/// </summary>
		[XmlElement]
		public EnumeratorEntry[] EnumeratorEntry = new EnumeratorEntry[1]{new EnumeratorEntry()};
		public EnumeratorEntries(){}
		public EnumeratorEntries(EnumeratorEntry[] enumeratorEntry)
		{
			this.EnumeratorEntry = enumeratorEntry;
		}
	}
	#endregion
	#region BitEnumeratorEntries
	public class BitEnumeratorEntries : FdtElementBase
	{
		[XmlElement]
		public EnumeratorEntry[] EnumeratorEntry = new EnumeratorEntry[1]{new EnumeratorEntry()};
		public BitEnumeratorEntries(){}
		public BitEnumeratorEntries(EnumeratorEntry[] enumeratorEntry)
		{
			this.EnumeratorEntry = enumeratorEntry;
		}
	}
	#endregion
	#region EnumeratorVariable
	public class EnumeratorVariable : FdtElementBase
	{
		[XmlElement]
		public Variable Variable;
		/// <summary>
		/// Starts empty rather than with a default entry, so nothing is written until entries are
		/// added. BitVariable below follows the same rule.
		/// </summary>
		[XmlElement]
		public EnumeratorEntries[] EnumeratorEntries = new EnumeratorEntries[0];
		public EnumeratorVariable(){}
		public EnumeratorVariable(Variable Variable)
		{
			this.Variable = Variable;
		}
	}
	#endregion
	#region BitVariable
	public class BitVariable : FdtElementBase
	{
		[XmlElement]
		public EnumeratorEntry[] EnumeratorEntry = new EnumeratorEntry[0];
		public BitVariable(){}
	}
	#endregion
	#region BitEnumeratorVariable
	public class BitEnumeratorVariable : FdtElementBase
	{
		[XmlElement]
		public BitVariable BitVariable;
		[XmlElement]
		public BitEnumeratorEntries BitEnumeratorEntries;
		public BitEnumeratorVariable(){}
		public BitEnumeratorVariable(BitVariable BitVariable)
		{
			this.BitVariable = BitVariable;
		}
	}
	#endregion
	#region Unit
	/// <summary>
	/// Holds one of two alternative child elements plus the inherited access flags.
	/// </summary>
	public class Unit : FdtRWBase
	{
		[XmlIgnore]
		public FieldKindSelector Selector;
		/// <summary>
		/// The serializer chooses the element name from the runtime type of OneField: an
		/// EnumeratorVariable is written as &lt;EnumeratorVariable&gt;, a ChannelReference as
		/// &lt;ChannelReference&gt;.
		/// </summary>
		[XmlElement("EnumeratorVariable", typeof(EnumeratorVariable))]
		[XmlElement("ChannelReference", typeof(ChannelReference))]
		public object OneField
		{
			get { return _OneField; }
			// The value must not be null, because GetType would throw, and its exact type name
			// must match an enum member, because Enum.Parse throws otherwise. For example, storing
			// a ChannelReference sets Selector to ChannelReference.
			set
			{
				_OneField = value;
				string sub = value.GetType().Name;
				Selector = (FieldKindSelector)Enum.Parse(typeof(FieldKindSelector), sub);
			}
		}
		[XmlIgnore]
		private object _OneField;
		public enum FieldKindSelector
		{
			EnumeratorVariable,
			ChannelReference 
		};
		public Unit(){}
		public Unit(EnumeratorVariable EnumeratorVariable)
		{
			this.OneField = EnumeratorVariable;
		}
		public Unit(ChannelReference ChannelReference)
		{
			this.OneField = ChannelReference;
		}
	}
	#endregion
	#region UpperRange
	public class UpperRange : FdtElementBase
	{
		[XmlIgnore]
		public FieldKindSelector Selector;
		[XmlElement("ChannelReference", typeof(ChannelReference))]
		[XmlElement("NumberData", typeof(NumberData))]
		public object OneField
		{
			get { return _OneField; }
			set
			{
				_OneField = value;
				string sub = value.GetType().Name;
				Selector = (FieldKindSelector)Enum.Parse(typeof(FieldKindSelector), sub);
			}
		}
		[XmlIgnore]
		private object _OneField;
		public enum FieldKindSelector
		{
			NumberData,
			ChannelReference 
		};
		public UpperRange(){}
		public UpperRange(NumberData NumberData)
		{
			this.OneField = NumberData;
		}
		public UpperRange(ChannelReference ChannelReference)
		{
			this.OneField = ChannelReference;
		}
	}
	#endregion
	#region LowerRange
	/// <summary>
	/// Inherits the OneField choice and Selector from UpperRange; the element name comes from the
	/// Range field that holds it.
	/// </summary>
	public class LowerRange : UpperRange
	{
		public LowerRange(){}
		public LowerRange(NumberData NumberData)
		{
			this.OneField = NumberData;
		}
		public LowerRange(ChannelReference ChannelReference)
		{
			this.OneField = ChannelReference;
		}
	}
	#endregion
	#region Range
	/// <summary>
	/// These fields have no attributes, so the serializer writes them as child elements named after
	/// the fields. Any that is null is omitted.
	/// </summary>
	public class Range : FdtElementBase
	{
		public LowerRange LowerRange;
		public UpperRange UpperRange;
		public Unit Unit;
		public Range(){}
		public Range(LowerRange LowerRange, UpperRange UpperRange)
		{
			this.LowerRange = LowerRange;
			this.UpperRange = UpperRange;
		}
	}
	#endregion
	#region Ranges
	/// <summary>
	/// Carries the read and write flags for the whole set of ranges; a new instance holds one empty
	/// Range.
	/// </summary>
	public class Ranges : FdtRWBase
	{
		[XmlElement]
		public Range[] Range = new Range[1]{new Range()};
		public Ranges(){}
		public Ranges(Range[] Range)
		{
			this.Range = Range;
		}
	}
	#endregion
	#region ChannelReferences
	public class ChannelReferences : FdtElementBase
	{
		[XmlElement]
		public ChannelReference[] ChannelReference = new ChannelReference[1]{new ChannelReference()};
		public ChannelReferences(){}
		public ChannelReferences(ChannelReference[] ChannelReference)
		{
			this.ChannelReference = ChannelReference;
		}
	}
	#endregion
	#region StaticValue
	public class StaticValue : FdtElementBase
	{
		[XmlAttribute]
		public string staticValue;
		public StaticValue(){}
	}
	#endregion
	#region Alarm
	/// <summary>
	/// alarmType is an attribute. OneField holds either a StaticValue or a ChannelReferences, and
	/// its setter updates Selector as in Unit.
	/// </summary>
	public class Alarm : FdtElementBase
	{
		[XmlAttribute]
		public alarmType alarmType;
		[XmlElement]
		public Unit Unit;
		[XmlIgnore]
		public FieldKindSelector Selector;
		[XmlElement("StaticValue", typeof(StaticValue))]
		[XmlElement("ChannelReferences", typeof(ChannelReferences))]
		public object OneField
		{
			get { return _OneField; }
			set
			{
				_OneField = value;
				string sub = value.GetType().Name;
				Selector = (FieldKindSelector)Enum.Parse(typeof(FieldKindSelector), sub);
			}
		}
		[XmlIgnore]
		private object _OneField;
		public enum FieldKindSelector
		{
			StaticValue,
			ChannelReferences 
		};
		public Alarm(){}
		public Alarm(alarmType alarmType)
		{
			this.alarmType = alarmType;
		}
	}
	#endregion
	#region Alarms
	public class Alarms : FdtElementBase
	{
		[XmlElement]
		public Alarm[] Alarm = new Alarm[1]{new Alarm()};
		public Alarms(){}
		public Alarms(Alarm[] Alarm)
		{
			this.Alarm = Alarm;
		}
	}
	#endregion
	#region Display
	/// <summary>
	/// The text is written as a child element named "string", not as an attribute.
	/// </summary>
	public class Display : FdtElementBase
	{
		public string @string;
		public Display(){}
		public Display(string @string)
		{
			this.@string = @string;
		}
	}
	#endregion
	#region DtmVariableReference
	public class DtmVariableReference : FdtElementBase
	{
		[XmlAttribute]
		public string reference;
		public DtmVariableReference(){}
		public DtmVariableReference(string reference)
		{
			this.reference = reference;
		}
	}
	#endregion
	#region StructuredElement
	/// <summary>
	/// bitLength is always written. OneField is either a Display or a DtmVariableReference, and
	/// Selector follows it as in Unit.
	/// </summary>
	public class StructuredElement : FdtElementBase
	{
		[XmlAttribute]
		public uint bitLength;
		[XmlIgnore]
		public FieldKindSelector Selector;
		[XmlElement("Display", typeof(Display))]
		[XmlElement("DtmVariableReference", typeof(DtmVariableReference))]
		public object OneField
		{
			get { return _OneField; }
			set
			{
				_OneField = value;
				string sub = value.GetType().Name;
				Selector = (FieldKindSelector)Enum.Parse(typeof(FieldKindSelector), sub);
			}
		}
		[XmlIgnore]
		private object _OneField;
		public enum FieldKindSelector
		{
			Display,
			DtmVariableReference 
		};
		public StructuredElement(){}
		public StructuredElement(uint bitLength)
		{
			this.bitLength = bitLength;
		}
	}
	#endregion
	#region StructuredElements
	public class StructuredElements : FdtElementBase
	{
		[XmlElement]
		public StructuredElement[] StructuredElement = new StructuredElement[1]{new StructuredElement()};
		public StructuredElements(){}
		public StructuredElements(StructuredElement[] StructuredElement)
		{
			this.StructuredElement = StructuredElement;
		}
	}
	#endregion
}
