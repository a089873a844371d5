/*
 * Wraps the extracted driver pack catalog XML, whose path comes from the base class. Each method
 * runs one XPath query on a fixed section under the catalog root.
 */
using System;
using System.Collections.Generic;
using System.Data;
using IXVEVO.Client.Common;
using Serilog;

namespace IXVEVO.Client.Catalog.SDM
{
    class DriverPackCatalog : InlineSchemaXml
    {
        public DriverPackCatalog(string fileSpec):base(fileSpec)
        {

        }
        public Dictionary<string, string> GetOSDictionary(out string error,bool distinct=true)
        {
            // Reads the inner text of each OS node into a dictionary. With distinct set, repeated
            // entries are collapsed by the helper.
            return XMLHelper.GetDictionaryOfInnerText(GetFileSpecification(), "/NewDataSet/HPClientDriverPackCatalog/OSList/OS", out error, distinct);
        }

        public DataSet GetOSPlatformDriverPackList(out string error)
        {
            var xpath = $"/NewDataSet/HPClientDriverPackCatalog/ProductOSDriverPackList";
            return XMLHelper.GetNodeContentToDataSet(GetFileSpecification(), xpath, out error);
        }
        public string[,] GetDriverPackDetails(string id,out string error)
        {
            // Selects the SoftPaq node whose Id child equals id. An error or a null array yields
            // null.
            var dpxmlStringArray = XMLHelper.GetChildNodeNameValues(GetFileSpecification(), $"/NewDataSet/HPClientDriverPackCatalog/SoftPaqList/SoftPaq[./Id='{id}']", out error);
            if (error.Length>0 || dpxmlStringArray==null)
            {
                return null;
            }
            return dpxmlStringArray;
        }

        public string GetDriverPackCIKVersionString(string versionInCatalog)
        {
            // Converts a space-separated version to dotted form, so "1 2 3" becomes "1.2.3".
            return versionInCatalog.Replace(" ",".");
        }
    }
}
