// Stand-in for Microsoft.XmlDiffPatch's XmlDiff (the library is not served): compares two XML documents and
// writes the changes that turn the first into the second as a diffgram, which XmlPatch applies.
//
// Diffgram written here (own format):
//   <xd:xmldiff xmlns:xd="urn:ixvevo:xmldiffpatch">
//     <xd:node match="i"> ... </xd:node>             child i (1-based, of the source) holds changes
//     <xd:change match="@a">value</xd:change>        set attribute a
//     <xd:remove match="@a" />                       remove attribute a
//     <xd:change match="i">text</xd:change>          replace the text of text child i
//     <xd:add match="i"> nodes </xd:add>             insert nodes before source child i (count+1: at the end)
//     <xd:remove match="i" />                        remove source child i
//   </xd:xmldiff>
// Children are paired by a longest common subsequence of their keys (element name plus its guid or name
// attribute; text by its value), so inserted or removed items don't shift the pairing of the others.
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
    /// <summary>The caller asks for Precise; this stand-in has one algorithm (the pairing above).</summary>
    public enum XmlDiffAlgorithm
    {
        Precise
    }

    public class XmlDiff
    {
        internal const string Prefix = "xd";
        internal const string NamespaceUri = "urn:ixvevo:xmldiffpatch";

        public bool IgnoreComments { get; set; }

        public bool IgnorePI { get; set; }

        public bool IgnoreWhitespace { get; set; }

        public XmlDiffAlgorithm Algorithm { get; set; }

        /// <summary>Writes the diffgram from source to changed; returns true when they are equal.</summary>
        public bool Compare(XmlReader sourceReader, XmlReader changedReader, XmlWriter diffgramWriter)
        {
            XmlDocument source = Load(sourceReader);
            XmlDocument changed = Load(changedReader);

            diffgramWriter.WriteStartElement(Prefix, "xmldiff", NamespaceUri);
            bool equal = WriteChildren(Children(source), Children(changed), diffgramWriter);
            diffgramWriter.WriteEndElement();
            diffgramWriter.Flush();
            return equal;
        }

        private XmlDocument Load(XmlReader reader)
        {
            var document = new XmlDocument { PreserveWhitespace = !IgnoreWhitespace, XmlResolver = null };
            document.Load(reader);
            return document;
        }

        internal List<XmlNode> Children(XmlNode parent)
        {
            var list = new List<XmlNode>();
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.XmlDeclaration || child.NodeType == XmlNodeType.DocumentType
                    || (IgnoreComments && child.NodeType == XmlNodeType.Comment)
                    || (IgnorePI && child.NodeType == XmlNodeType.ProcessingInstruction)
                    || (IgnoreWhitespace && (child.NodeType == XmlNodeType.Whitespace || child.NodeType == XmlNodeType.SignificantWhitespace)))
                {
                    continue;
                }
                list.Add(child);
            }
            return list;
        }

        private static string Key(XmlNode node)
        {
            if (node is XmlElement element)
            {
                string id = element.HasAttribute("guid") ? element.GetAttribute("guid") : element.GetAttribute("name");
                return "<" + element.Name + "|" + id;
            }
            return node.NodeType + ":" + (node.NodeType == XmlNodeType.Text ? "" : node.Value);
        }

        // Pairs the children, writes their differences; returns true when there are none.
        private bool WriteChildren(List<XmlNode> source, List<XmlNode> changed, XmlWriter writer)
        {
            int[,] lcs = new int[source.Count + 1, changed.Count + 1];
            for (int i = source.Count - 1; i >= 0; i--)
            {
                for (int j = changed.Count - 1; j >= 0; j--)
                {
                    lcs[i, j] = Key(source[i]) == Key(changed[j]) ? lcs[i + 1, j + 1] + 1 : System.Math.Max(lcs[i + 1, j], lcs[i, j + 1]);
                }
            }

            bool equal = true;
            int s = 0, c = 0;
            var added = new List<XmlNode>();
            while (s < source.Count || c < changed.Count)
            {
                if (s < source.Count && c < changed.Count && Key(source[s]) == Key(changed[c]))
                {
                    equal &= WriteAdded(added, s, writer);
                    equal &= WritePair(source[s], changed[c], s + 1, writer);
                    s++;
                    c++;
                }
                else if (c < changed.Count && (s == source.Count || lcs[s, c + 1] >= lcs[s + 1, c]))
                {
                    added.Add(changed[c++]);
                }
                else
                {
                    writer.WriteStartElement(Prefix, "remove", NamespaceUri);
                    writer.WriteAttributeString("match", (s + 1).ToString());
                    writer.WriteEndElement();
                    equal = false;
                    s++;
                }
            }
            equal &= WriteAdded(added, source.Count, writer);
            return equal;
        }

        private static bool WriteAdded(List<XmlNode> added, int beforeIndex, XmlWriter writer)
        {
            if (added.Count == 0)
            {
                return true;
            }
            writer.WriteStartElement(Prefix, "add", NamespaceUri);
            writer.WriteAttributeString("match", (beforeIndex + 1).ToString());
            foreach (XmlNode node in added)
            {
                node.WriteTo(writer);
            }
            writer.WriteEndElement();
            added.Clear();
            return false;
        }

        private bool WritePair(XmlNode source, XmlNode changed, int index, XmlWriter writer)
        {
            if (!(source is XmlElement sourceElement))
            {
                if (source.Value == changed.Value)
                {
                    return true;
                }
                writer.WriteStartElement(Prefix, "change", NamespaceUri);
                writer.WriteAttributeString("match", index.ToString());
                writer.WriteString(changed.Value);
                writer.WriteEndElement();
                return false;
            }

            var changedElement = (XmlElement)changed;
            var attributeChanges = new List<KeyValuePair<string, string>>();
            foreach (XmlAttribute attribute in changedElement.Attributes)
            {
                if (!sourceElement.HasAttribute(attribute.Name) || sourceElement.GetAttribute(attribute.Name) != attribute.Value)
                {
                    attributeChanges.Add(new KeyValuePair<string, string>(attribute.Name, attribute.Value));
                }
            }
            List<string> removedAttributes = sourceElement.Attributes.Cast<XmlAttribute>()
                .Where(attribute => !changedElement.HasAttribute(attribute.Name)).Select(attribute => attribute.Name).ToList();

            // The children's differences are gathered first, so an unchanged element writes nothing.
            var inner = new System.IO.StringWriter();
            bool childrenEqual;
            using (XmlWriter innerWriter = XmlWriter.Create(inner, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment, OmitXmlDeclaration = true }))
            {
                innerWriter.WriteStartElement(Prefix, "node", NamespaceUri);
                childrenEqual = WriteChildren(Children(sourceElement), Children(changedElement), innerWriter);
                innerWriter.WriteEndElement();
            }
            if (childrenEqual && attributeChanges.Count == 0 && removedAttributes.Count == 0)
            {
                return true;
            }

            writer.WriteStartElement(Prefix, "node", NamespaceUri);
            writer.WriteAttributeString("match", index.ToString());
            foreach (var change in attributeChanges)
            {
                writer.WriteStartElement(Prefix, "change", NamespaceUri);
                writer.WriteAttributeString("match", "@" + change.Key);
                writer.WriteString(change.Value);
                writer.WriteEndElement();
            }
            foreach (string name in removedAttributes)
            {
                writer.WriteStartElement(Prefix, "remove", NamespaceUri);
                writer.WriteAttributeString("match", "@" + name);
                writer.WriteEndElement();
            }
            if (!childrenEqual)
            {
                var fragment = new XmlDocument();
                fragment.LoadXml(inner.ToString());
                foreach (XmlNode node in fragment.DocumentElement.ChildNodes)
                {
                    node.WriteTo(writer);
                }
            }
            writer.WriteEndElement();
            return false;
        }
    }
}
