/*
 * Wraps an XElement tree parsed from a file or string and offers lookups that return further
 * wrappers over the same nodes, so attribute edits made through any wrapper change the one shared
 * tree exposed by ManifestXml. The two searches walk descendants depth-first and return the first
 * element whose attribute values match case-insensitively, or null. GetElement tolerates a missing
 * child: a wrapper around null yields empty strings and ignores writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public sealed class DynamicXml
    {
        /// <summary>
        /// Null when GetElement found no matching child; ToString, GetElements and the indexer
        /// check for that.
        /// </summary>
        private readonly XElement m_Element;

        public XElement ManifestXml => m_Element;

        public static DynamicXml FromFile(FileInfo file)
        {
            var contents = File.ReadAllText(file.FullName);
            return new DynamicXml(contents);
        }

        public static DynamicXml FromString(string contents)
        {
            return new DynamicXml(contents);
        }

        private DynamicXml(string contents)
        {
            // Throws XmlException if contents is not well-formed XML or lacks a single root
            // element.
            m_Element = XElement.Parse(contents);
        }

        private DynamicXml(XElement element)
        {
            m_Element = element;
        }

        public DynamicXml GetElementFromAttribute(string attributeName, string attributeValue)
        {
            // Searches only below the root, so the root's own attributes are never compared.
            return GetElementFromAttribute(m_Element.Elements(), attributeName, attributeValue);
        }

        private static DynamicXml GetElementFromAttribute(IEnumerable<XElement> elements, string attributeName,
            string attributeValue)
        {
            // Pre-order: an element is tested before its children, and a match in an earlier
            // subtree wins over one in a later sibling. For <a><b k='X'><c k='x'/></b></a>,
            // searching k='x' returns b.
            foreach (var element in elements)
            {
                var attribute = element.Attribute(attributeName);
                if (attribute != null && attribute.Value.Equals(attributeValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    return new DynamicXml(element);
                }

                var returnValue = GetElementFromAttribute(element.Elements(), attributeName, attributeValue);
                if (returnValue != null) return returnValue;
            }

            return null;
        }

        public DynamicXml GetOptionElement(string groupName, string groupValue, string descName, string descValue)
        {
            return GetOptionElement(m_Element.Elements(), groupName, groupValue, descName, descValue);
        }

        private static DynamicXml GetOptionElement(IEnumerable<XElement> elements, string groupName, string groupValue,
            string descName, string descValue)
        {
            foreach (var element in elements)
            {
                // Both attributes must match on the same element; a group match alone does not
                // stop the descent into its children.
                var attribute = element.Attribute(groupName);
                if (attribute != null && attribute.Value.Equals(groupValue, StringComparison.InvariantCultureIgnoreCase))
                {
                    var descAttribute = element.Attribute(descName);
                    if (descAttribute != null && descAttribute.Value.Equals(descValue,
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        return new DynamicXml(element);
                    }
                }

                var returnValue = GetOptionElement(element.Elements(), groupName, groupValue, descName, descValue);
                if (returnValue != null) return returnValue;
            }

            return null;
        }

        public override string ToString()
        {
            return m_Element?.ToString() ?? string.Empty;
        }

        public DynamicXml GetElement(string elementName)
        {
            var element = m_Element?.Element(elementName);
            // Wraps null rather than returning null when no child matches, so further calls can be
            // chained.
            return new DynamicXml(element);
        }

        public IList<DynamicXml> GetElements(string elementName)
        {
            var elements = m_Element?.Elements(elementName);
            // Returns null only for a wrapper around null; no matching children gives an empty
            // list.
            return elements?.Select(xElement => new DynamicXml(xElement)).ToList();
        }

        public string this[string attr]
        {
            get { return m_Element?.Attribute(attr)?.Value ?? string.Empty; }
            // Writes into the shared tree; assigning null removes the attribute.
            set { m_Element?.SetAttributeValue(attr, value); }
        }
    }
}
