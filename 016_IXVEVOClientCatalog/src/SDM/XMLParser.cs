/*
 * Static XPath helpers that load an XML file on every call and return node, attribute or child
 * values, reporting problems through an out error string instead of throwing. Queries run from the
 * document element, and an absolute path starting with '/' still resolves from the document root.
 * Results come back as one string, as lists of string arrays in the requested name order, or as
 * rows added to a caller-supplied DataTable. Any exception is caught, its message is placed in
 * error, and an empty string, null or false is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace IXVEVO.Client.Catalog.SDM
{
    public class XMLParser
    {
        /// <summary>
        /// A missing node gives a message and an empty string. A missing attribute makes the Value
        /// access throw, so the catch returns an empty string with the exception message.
        /// </summary>
        public static string GetNodeAttributeValue(string fileSpec, string xPath, string attribName, out string error)
        {
            error = string.Empty;
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fileSpec);
                XmlNode xNode;
                xNode = xDoc.DocumentElement.SelectSingleNode(xPath);
                if (xNode == null)
                {
                    error = $"Cannot find the specified node {xPath}";
                    return string.Empty;
                }
                return xNode.Attributes[attribName].Value;
            }
            catch (Exception e)
            {
                error = e.Message;
                return string.Empty;
            }
        }

        public static List<string[]> GetAllChildNodeValues(string fileSpec, string xPath, string[] childNodeNameList, out string error)
        {
            error = string.Empty;
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fileSpec);
                XmlNodeList nodeList = xDoc.DocumentElement.SelectNodes(xPath);
                // No matching node is treated as an error and returns null.
                if (nodeList.Count == 0)
                {
                    error = $"Invalid input (no node satisfying the XPath)";
                    return null;
                }

                // An empty name list cannot produce values, so it is rejected with null.
                if (childNodeNameList.GetLength(0) == 0)
                {
                    error = $"Invalid input (no names of child nodes are specified to get values)";
                    return null;
                }

                var valueList = new List<string[]>(nodeList.Count);
                foreach (XmlNode node in nodeList)
                {
                    string[] values = new string[childNodeNameList.Length];
                    int index = 0;
                    foreach (string childNodeName in childNodeNameList)
                    {
                        // node[name] picks the first child element with that name. A missing child
                        // throws, so one incomplete node makes the whole call return null.
                        values[index] = node[childNodeName].InnerText;
                        index++;
                    }
                    valueList.Add(values);
                }
                return valueList;
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Adds one row per matched node to table, holding the id attribute value and each child's
        /// inner text, all as string columns. It returns false with an empty error when nothing
        /// matches, and true otherwise.
        /// </summary>
        public static bool GetParentIdAttributeAndChildNodeNameValues(string fileSpec, string xPath, ref DataTable table, out string error, string idAttributeName = "", bool distinct = true)
        {
            error = string.Empty;
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fileSpec);
                XmlNodeList nodeList = xDoc.DocumentElement.SelectNodes(xPath);

                if (nodeList == null)
                {
                    return false;
                }
                if (nodeList.Count == 0)
                {
                    return false;
                }

                bool firstTime = true;
                foreach (XmlNode node in nodeList)
                {
                    // Columns are taken from the first node only when the table starts empty. A
                    // table that already has columns from an earlier call is reused and extended.
                    if (firstTime && table.Columns.Count == 0)
                    {
                        AddTableColumns(ref table, node, idAttributeName);
                        firstTime = false;
                    }

                    // Every matched node must carry the id attribute. Otherwise the Value access
                    // throws and the call returns false with the message.
                    string idValue = node.Attributes[idAttributeName].Value;

                    if (distinct)
                    {
                        // Skips a node whose id already has a row, including rows from earlier
                        // calls. Quotes are doubled, so id A'1 becomes the filter Id = 'A''1'.
                        DataRow[] foundRows = table.Select($"{idAttributeName} = '{idValue?.Replace("'", "''")}'");
                        if (foundRows.Length > 0)
                        {
                            continue;
                        }
                    }

                    // A later node can bring children the first node lacked. Those become new
                    // columns, and the earlier rows hold DBNull in them.
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (!table.Columns.Contains(childNode.Name))
                        {
                            table.Columns.Add(childNode.Name, System.Type.GetType("System.String"));
                        }
                    }
                    DataRow row = table.NewRow();
                    row[idAttributeName] = idValue;
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        // When a node has two children with the same name, the later child's text
                        // overwrites the earlier one in the row.
                        row[childNode.Name] = childNode.InnerText;
                    }
                    table.Rows.Add(row);
                }
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }

        }

        /// <summary>
        /// Works like GetAllChildNodeValues but reads attributes. A missing attribute throws, so
        /// the call returns null with the message.
        /// </summary>
        public static List<string[]> GetAllNodeAttributes(string fileSpec, string xPath, string[] attributeList, out string error)
        {
            error = string.Empty;
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(fileSpec);
                XmlNodeList nodeList = xDoc.DocumentElement.SelectNodes(xPath);
                if (nodeList.Count == 0)
                {
                    error = $"Invalid input (no node satisfying the XPath='{xPath}')";
                    return null;
                }

                if (attributeList.GetLength(0) == 0)
                {
                    error = $"Invalid input (no attribute names are specified to get values)";
                    return null;
                }

                var valueList = new List<string[]>(nodeList.Count);
                foreach (XmlNode node in nodeList)
                {
                    string[] values = new string[attributeList.Length];
                    int index = 0;
                    foreach (string attributeName in attributeList)
                    {
                        values[index] = node.Attributes[attributeName].Value;
                        index++;
                    }
                    valueList.Add(values);
                }
                return valueList;
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Adds the id column first, only when a name is given, then one string column per child of
        /// the sample node. Columns.Add throws on a repeated name, so a first node with two
        /// same-named children makes the caller return false.
        /// </summary>
        private static void AddTableColumns(ref DataTable table, XmlNode node, string idAttributeName)
        {
            if (idAttributeName.Length > 0)
            {
                table.Columns.Add(idAttributeName, System.Type.GetType("System.String"));
            }
            foreach (XmlNode childNode in node.ChildNodes)
            {
                table.Columns.Add(childNode.Name, System.Type.GetType("System.String"));
            }
        }
    }
}
