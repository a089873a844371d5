using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;

namespace IXVEVO.Client.Common
{
    /// <summary>
    /// XPath queries on catalog XML files. Failures are reported through the error text.
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>
        /// Each node at the XPath gives one entry: key = its "Name" child's text, value = its "Id" child's text
        /// (a node without those children gives its own text for both). With distinct, the first of equal keys stays.
        /// </summary>
        public static Dictionary<string, string> GetDictionaryOfInnerText(string fileSpec, string xPath, out string error, bool distinct = true)
        {
            error = string.Empty;
            var dictionary = new Dictionary<string, string>();
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fileSpec);
                XmlNodeList nodeList = xDoc.SelectNodes(xPath);
                if (nodeList == null || nodeList.Count == 0)
                {
                    error = $"Cannot find the specified node {xPath}";
                    return dictionary;
                }

                foreach (XmlNode node in nodeList)
                {
                    string key = (node["Name"] ?? node).InnerText.Trim();
                    string value = (node["Id"] ?? node).InnerText.Trim();
                    if (!distinct || !dictionary.ContainsKey(key))
                    {
                        dictionary[key] = value;
                    }
                }
                return dictionary;
            }
            catch (Exception e)
            {
                error = e.Message;
                return dictionary;
            }
        }

        /// <summary>
        /// Reads the content of the first node at the XPath into a DataSet: each kind of child element becomes a table,
        /// its child elements the columns. Null on failure.
        /// </summary>
        public static DataSet GetNodeContentToDataSet(string fileSpec, string xPath, out string error)
        {
            error = string.Empty;
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fileSpec);
                XmlNode node = xDoc.SelectSingleNode(xPath);
                if (node == null)
                {
                    error = $"Cannot find the specified node {xPath}";
                    return null;
                }

                DataSet dataSet = new DataSet();
                using (var reader = new StringReader(node.OuterXml))
                {
                    dataSet.ReadXml(reader, XmlReadMode.InferSchema);
                }
                if (dataSet.Tables.Count == 0)
                {
                    error = $"The node {xPath} has no content";
                    return null;
                }
                return dataSet;
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Child elements of the first node at the XPath: row 0 holds their names, row 1 their texts. Null on failure.
        /// </summary>
        public static string[,] GetChildNodeNameValues(string fileSpec, string xPath, out string error)
        {
            error = string.Empty;
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fileSpec);
                XmlNode node = xDoc.SelectSingleNode(xPath);
                if (node == null)
                {
                    error = $"Cannot find the specified node {xPath}";
                    return null;
                }

                var children = new List<XmlNode>();
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.NodeType == XmlNodeType.Element)
                    {
                        children.Add(child);
                    }
                }

                string[,] nameValues = new string[2, children.Count];
                for (int i = 0; i < children.Count; i++)
                {
                    nameValues[0, i] = children[i].Name;
                    nameValues[1, i] = children[i].InnerText;
                }
                return nameValues;
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }
    }
}
