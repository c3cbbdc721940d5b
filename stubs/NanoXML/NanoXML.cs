// Stand-in for NanoXML (namespace TObject.Shared: NanoXMLDocument, NanoXMLNode, NanoXMLAttribute), the
// small XML reader: the text is parsed with System.Xml and turned into the same read-only tree of element
// nodes (name, text value, attributes, sub-nodes). Comments and processing instructions are skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace TObject.Shared
{
    public class NanoXMLDocument
    {
        public NanoXMLNode RootNode { get; }

        public NanoXMLDocument(string xmlString)
        {
            if (xmlString == null) throw new ArgumentNullException(nameof(xmlString));
            var doc = new XmlDocument();
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreComments = true, IgnoreProcessingInstructions = true };
            using (var reader = XmlReader.Create(new StringReader(xmlString.TrimStart('\uFEFF')), settings))
                doc.Load(reader);
            if (doc.DocumentElement == null) throw new XmlException("Unable to parse XML: no root element");
            RootNode = new NanoXMLNode(doc.DocumentElement);
        }
    }

    public class NanoXMLNode
    {
        readonly List<NanoXMLNode> _subNodes = new List<NanoXMLNode>();
        readonly List<NanoXMLAttribute> _attributes = new List<NanoXMLAttribute>();

        internal NanoXMLNode(XmlElement element)
        {
            Name = element.Name;
            StringBuilder text = null;
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement e) _subNodes.Add(new NanoXMLNode(e));
                else if (child is XmlText || child is XmlCDataSection || child is XmlSignificantWhitespace)
                    (text ??= new StringBuilder()).Append(child.Value);
            }
            Value = text?.ToString().Trim();
            foreach (XmlAttribute a in element.Attributes) _attributes.Add(new NanoXMLAttribute(a.Name, a.Value));
        }

        public string Name { get; }
        /// <summary>The element's own text (trimmed), null when it has none.</summary>
        public string Value { get; }
        public IEnumerable<NanoXMLNode> SubNodes => _subNodes;

        /// <summary>The attribute with this name, or null.</summary>
        public NanoXMLAttribute GetAttribute(string attributeName)
        {
            foreach (var a in _attributes) if (a.Name == attributeName) return a;
            return null;
        }
    }

    public class NanoXMLAttribute
    {
        public NanoXMLAttribute(string name, string value) { Name = name; Value = value; }

        public string Name { get; }
        public string Value { get; set; }
    }
}
