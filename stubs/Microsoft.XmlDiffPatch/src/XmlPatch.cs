// Stand-in for Microsoft.XmlDiffPatch's XmlPatch (the library is not served): applies a diffgram written by
// the XmlDiff stand-in (format described in XmlDiff.cs) to a document.
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
    public class XmlPatch
    {
        public void Patch(XmlDocument sourceDoc, XmlReader diffgram)
        {
            var patch = new XmlDocument { XmlResolver = null };
            patch.Load(diffgram);
            // The diffgram's srcDocHash is not compared with sourceDoc here, whereas the library's
            // Patch throws when that hash does not match the document.
            Apply(sourceDoc, patch.DocumentElement);
        }

        private static List<XmlNode> Children(XmlNode parent)
        {
            // The same children the diff counted: whitespace, declarations, comments and PIs are not addressed
            // unless they carry a change, so the index runs over what remains after the diff's own filter.
            return parent.ChildNodes.Cast<XmlNode>()
                .Where(child => child.NodeType != XmlNodeType.XmlDeclaration && child.NodeType != XmlNodeType.DocumentType
                    && child.NodeType != XmlNodeType.Whitespace && child.NodeType != XmlNodeType.SignificantWhitespace
                    && child.NodeType != XmlNodeType.Comment && child.NodeType != XmlNodeType.ProcessingInstruction)
                .ToList();
        }

        private static void Apply(XmlNode target, XmlElement operations)
        {
            XmlDocument document = target as XmlDocument ?? target.OwnerDocument;
            List<XmlNode> children = Children(target);
            var removals = new List<XmlNode>();

            foreach (XmlElement operation in operations.ChildNodes.OfType<XmlElement>())
            {
                string match = operation.GetAttribute("match");
                bool isAttribute = match.StartsWith("@");
                // A match is parsed as one position, so a range such as "1-3", which the library's
                // diffgrams can carry, makes int.Parse throw here.
                int index = isAttribute ? 0 : int.Parse(match);
                switch (operation.LocalName)
                {
                    case "node":
                        Apply(children[index - 1], operation);
                        break;
                    case "change":
                        if (isAttribute)
                        {
                            ((XmlElement)target).SetAttribute(match.Substring(1), operation.InnerText);
                        }
                        else
                        {
                            children[index - 1].Value = operation.InnerText;
                        }
                        break;
                    case "remove":
                        if (isAttribute)
                        {
                            ((XmlElement)target).RemoveAttribute(match.Substring(1));
                        }
                        else
                        {
                            removals.Add(children[index - 1]);
                        }
                        break;
                    case "add":
                        XmlNode before = index <= children.Count ? children[index - 1] : null;
                        foreach (XmlNode node in operation.ChildNodes)
                        {
                            if (node.NodeType == XmlNodeType.Whitespace)
                            {
                                continue;
                            }
                            XmlNode imported = document.ImportNode(node, true);
                            if (before == null)
                            {
                                target.AppendChild(imported);
                            }
                            else
                            {
                                target.InsertBefore(imported, before);
                            }
                        }
                        break;
                }
            }
            foreach (XmlNode node in removals)
            {
                target.RemoveChild(node);
            }
        }
    }
}
