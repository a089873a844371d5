/*
 * Queries a product model catalog XML through XMLParser for its schema version, operating system
 * entries, compliant platform models for an OS, and matching Softpaq entries. Table results use
 * each node's Id attribute as the key column.
 */
using IXVEVO.Client.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace IXVEVO.Client.Catalog.SDM
{
    class ModelCatalog : InlineSchemaXml
    {
        const string IdColumnName = "Id";
        public ModelCatalog(string xmlFileSpec):base(xmlFileSpec)
        {
        }
        public string GetSchemaVersion(out string error)
        {
            // Returns the SchemaVersion attribute of the ProductCatalog node, or an empty string
            // with error set.
            return XMLParser.GetNodeAttributeValue(GetFileSpecification(), "/NewDataSet/ProductCatalog", "SchemaVersion", out error);
        }
        public DataTable GetOSList(string osFilter, out string error,bool distinct=true)
        {
            var platforms = new DataTable();
            // osFilter is placed inside [...] as an XPath predicate, so it must be a valid XPath
            // expression. With distinct set, a repeated Id is kept only once.
            XMLParser.GetParentIdAttributeAndChildNodeNameValues(GetFileSpecification(), $"/NewDataSet/ProductCatalog/OperatingSystem[{osFilter}]", ref platforms, out error, IdColumnName,distinct);
            return platforms;
        }
        public DataTable GetDPBPlatformList(string osCode, out string error, bool distinct=true)
        {
            var platforms = new DataTable();
            // Matches models whose DPBCompliant child is 'true' and whose SupportedOSID text
            // contains osCode as a substring.
            XMLParser.GetParentIdAttributeAndChildNodeNameValues(GetFileSpecification(), $"/NewDataSet/ProductCatalog/ProductLine/ProductFamily/ProductModel[./DPBCompliant='true' and contains(./SupportedOSID, '{osCode}')]", ref platforms, out error, IdColumnName, distinct);
            return platforms;
        }
        public List<string[]> GetDPBCompliantSoftpaqs(string[] nodeNameList, string filter, out string error, bool distinct = true)
        {
            // Returns one array per matching Softpaq, with the child values in nodeNameList order,
            // or null with error set.
            return XMLParser.GetAllChildNodeValues(GetFileSpecification(), $"/NewDataSet/ProductCatalog/Softpaq[{filter}]", nodeNameList, out error);
        }
    }
}
