// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Text.xml.TemplateBasedXmlBuilder (members the parts call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace CoDIA.Infrastructure.Text.xml.TemplateBasedXmlBuilder
{
    /// <summary>
    /// The attributes of an <see cref="XmlFragment"/>, in insertion order.
    /// </summary>
    public class XmlFragmentAttributes : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _items = new List<KeyValuePair<string, object>>();

        public void Add(string name, object value)
        {
            _items.Add(new KeyValuePair<string, object>(name, value));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    /// <summary>
    /// One XML element with attributes and child elements; ToString gives its XML text. Values
    /// are written with the invariant culture and escaped; null children are skipped.
    /// </summary>
    public class XmlFragment
    {
        private readonly string _name;
        private readonly XmlFragmentAttributes _attributes = new XmlFragmentAttributes();
        private readonly List<XmlFragment> _elements = new List<XmlFragment>();

        /// <summary>
        /// qualifiedName may carry a prefix, e.g. "cip:CIPNodeID".
        /// </summary>
        public XmlFragment(string qualifiedName)
        {
            _name = qualifiedName;
        }

        public XmlFragmentAttributes Attributes
        {
            get { return _attributes; }
        }

        public void AddElement(XmlFragment element)
        {
            if (element != null)
            {
                _elements.Add(element);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            sb.Append('<').Append(_name);
            foreach (KeyValuePair<string, object> attribute in _attributes)
            {
                sb.Append(' ').Append(attribute.Key).Append("=\"").Append(Escape(ToInvariant(attribute.Value))).Append('"');
            }
            if (_elements.Count == 0)
            {
                sb.Append("/>");
                return;
            }
            sb.Append('>');
            foreach (XmlFragment element in _elements)
            {
                element.Write(sb);
            }
            sb.Append("</").Append(_name).Append('>');
        }

        internal static string ToInvariant(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        internal static string Escape(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }

    /// <summary>
    /// A finished XML document (text).
    /// </summary>
    public class XMLDocument
    {
        private readonly string _xml;

        public XMLDocument(string xml)
        {
            _xml = xml ?? string.Empty;
        }

        public override string ToString()
        {
            return _xml;
        }
    }

    /// <summary>
    /// Builds documents from templates stored as embedded resources of an assembly. The resource
    /// name is resourcePrefix + templateName. In the template, "$Name$" is replaced with the
    /// value of the public property or field "Name" of the parameter object (inserted as it is,
    /// not escaped, invariant culture); "$$" gives "$".
    /// </summary>
    public class XMLDocumentBuilder
    {
        private static readonly Regex Placeholder = new Regex(@"\$(?<name>[A-Za-z_][A-Za-z0-9_]*)?\$");

        private readonly Assembly _assembly;
        private readonly string _resourcePrefix;

        public XMLDocumentBuilder(Assembly assembly, string resourcePrefix)
        {
            _assembly = assembly;
            _resourcePrefix = resourcePrefix ?? string.Empty;
        }

        public XMLDocument GetDocument(string templateName, object parameters)
        {
            string resourceName = _resourcePrefix + templateName;
            string template;
            using (Stream stream = _assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("XML template resource not found: " + resourceName + " in " + _assembly.GetName().Name);
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    template = reader.ReadToEnd();
                }
            }
            return new XMLDocument(Fill(template, parameters));
        }

        /// <summary>
        /// Replaces the placeholders of template with the values of parameters.
        /// </summary>
        public static string Fill(string template, object parameters)
        {
            return Placeholder.Replace(template, delegate (Match m)
            {
                Group name = m.Groups["name"];
                if (!name.Success)
                {
                    return "$";
                }
                return XmlFragment.ToInvariant(GetValue(parameters, name.Value));
            });
        }

        private static object GetValue(object parameters, string name)
        {
            if (parameters == null)
            {
                throw new ArgumentException("No value for template placeholder $" + name + "$");
            }
            IDictionary dictionary = parameters as IDictionary;
            if (dictionary != null)
            {
                return dictionary[name];
            }
            Type type = parameters.GetType();
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
            {
                return property.GetValue(parameters, null);
            }
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                return field.GetValue(parameters);
            }
            throw new ArgumentException("No value for template placeholder $" + name + "$ in " + type.Name);
        }
    }
}
