/*
 * An XmlTextReader that reports every node as having no namespace, so XML can be matched by local
 * names alone.
 */
using System.Xml;
using System.IO;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Utils
{
    /// <summary>
    /// see XmlValidatingReader
    /// </summary>
    public class NamespaceIgnorantXmlTextReader : XmlTextReader
    {
        public NamespaceIgnorantXmlTextReader(TextReader reader) : base(reader)
        {
            // No external resources are resolved.
            XmlResolver = null;
        }

        public override string NamespaceURI
        {
            get { return ""; }
        }
    }
}
