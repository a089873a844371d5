/*
 * Loads, upgrades and saves manifest XML wrapped in ManifestObject. LoadObjectFromXML compares the
 * "ver" attribute of the given XML with that of HEPManifest.xml in the application folder. When
 * the local file is newer, GenerateDifferences builds an XmlDiff diffgram from the given XML to
 * the local file, and PatchXML applies it to the given XML. The given XML's Custom group items are
 * then copied into the patched result.
 */
using Microsoft.XmlDiffPatch;
using System;
using System.IO;
using System.Xml;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public static class XMLHelper
    {
        /// <summary>
        /// Wraps a DynamicXml read from filepath. No version check happens here, unlike
        /// LoadObjectFromXML.
        /// </summary>
        public static ManifestObject LoadObjectFromFile(string filepath)
        {
            DynamicXml xDoc = DynamicXml.FromFile(new FileInfo(filepath));

            ManifestObject manObj = new ManifestObject(xDoc);

            return manObj;
        }
        public static ManifestObject LoadObjectFromXML(string xml)
        {
            XmlDocument manifestDoc = new XmlDocument();
            // HEPManifest.xml must exist in the application base directory. It is read outside the
            // try block below, so a missing file or an unparsable version throws to the caller.
            manifestDoc.LoadXml(File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml")));
            XmlElement inMemoryRoot = manifestDoc.DocumentElement;
            // The "M" is stripped so that Version can parse the attribute; for example, "M2.1"
            // becomes "2.1". Version needs at least a major and a minor part, so a value such as
            // "M2" throws.
            string inMemoryData = inMemoryRoot.Attributes["ver"].Value.Replace("M", "");
            Version memVersion = new Version(inMemoryData);

            // The same XmlDocument is reused. Loading the given xml replaces the local manifest,
            // so the Custom group lookup below reads the given xml.
            manifestDoc.LoadXml(xml);

            XmlElement configManagerRoot = manifestDoc.DocumentElement;

            string latestFileData = configManagerRoot.Attributes["ver"].Value.Replace("M", "");
            string createxml = string.Empty;

            // The given xml is patched only when the local file is strictly newer. Equal or newer
            // input is loaded as it is.
            if (memVersion.CompareTo(new Version(latestFileData)) > 0)
            {
                //comapre the version(Using Version numbers)
                //if the local manifest version is higher than the given one,
                //bring the given xml to the newer layout
                /*Diff and patch to give backward compat*/
                try
                {
                    string dataFromLatestManifestFile = File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml"));
                    string generatedDiff;
                    GenerateDifferences(xml, dataFromLatestManifestFile, out generatedDiff);
                    if (!string.IsNullOrEmpty(generatedDiff))
                    {
                        // Removes this one change from the diffgram, so the patch does not set
                        // watchStatus attributes to 1.
                        generatedDiff = generatedDiff.Replace("<xd:change match=\"@watchStatus\">1</xd:change>", "");
                        createxml = PatchXML(xml, generatedDiff);
                        XmlDocument tempManifest = new XmlDocument();
                        tempManifest.LoadXml(createxml);
                        XmlNodeList xmcustomItemList = manifestDoc.SelectNodes("/HEP_Manifest/watchedItems/group[@name='Custom']");
                        XmlNodeList PatchedxmcustomItemList = tempManifest.SelectNodes("/HEP_Manifest/watchedItems/group[@name='Custom']");

                        // The given xml's Custom children are appended after those already in the
                        // patched Custom group, so the entries from both files end up in it.
                        if (xmcustomItemList != null && PatchedxmcustomItemList != null && xmcustomItemList.Count > 0 && PatchedxmcustomItemList.Count > 0)
                            foreach (XmlNode cFile in xmcustomItemList[0].ChildNodes)
                            {
                                XmlNode importNode = tempManifest.ImportNode(cFile, true);
                                PatchedxmcustomItemList[0].AppendChild(importNode);
                            }
                        createxml = tempManifest.InnerXml;
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged, not thrown. Whatever createxml holds at that point,
                    // possibly still empty, decides what is loaded below.
                    Logger.LogService.GetInstance().Error("Error while generating xml diff for manifest xml", e.Message);
                    Logger.LogService.GetInstance().Error("Error while generating xml diff for manifest xml", e.InnerException);
                }
            }

            // An empty createxml, meaning no upgrade, an empty diff or an early failure, causes
            // the given xml to be loaded unchanged.
            var xDoc = DynamicXml.FromString(!string.IsNullOrEmpty(createxml) ? createxml : xml);

            ManifestObject manObj = new ManifestObject(xDoc);
            return manObj;
        }

        public static void WriteXMLToFile(ManifestObject obj, string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            File.WriteAllText(fileName, obj.ToString());
        }

        public static bool GenerateDifferences(string inMemoryData, string dataFromLatestManifestFile, out string diffDoc)
        {
            // Comments, processing instructions and whitespace are ignored, and the precise
            // algorithm is used, so only content differences reach the diffgram.
            var xmlDiff = new XmlDiff { IgnoreComments = true, IgnorePI = true, IgnoreWhitespace = true, Algorithm = XmlDiffAlgorithm.Precise };

            var sw = new StringWriter();
            var xtw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
            // XmlResolver is null, so external resources referenced by either text are not
            // fetched.
            var xmlReader = new XmlTextReader(new StringReader(inMemoryData)) { XmlResolver = null };
            var xmlReaderManifest = new XmlTextReader(new StringReader(dataFromLatestManifestFile)) { XmlResolver = null };
            // Compare returns true when the two documents match. It writes a diffgram that
            // describes how to turn the first input into the second.
            var retVal = xmlDiff.Compare(xmlReader, xmlReaderManifest, xtw);
            // Closing the writer flushes it, which must happen before the StringWriter is read.
            xtw.Close();
            xmlReader.Close();
            xmlReaderManifest.Close();
            diffDoc = sw.ToString();
            return retVal;
        }
        public static string PatchXML(string original, string patchXml)
        {
            var sw = new StringWriter();
            var xtw = new XmlTextWriter(sw);
            xtw.Formatting = Formatting.Indented;

            XmlDocument patchedDoc = new XmlDocument();
            patchedDoc.LoadXml(original);

            XmlPatch xmlPatch = new XmlPatch();
            var xmlReader = new XmlTextReader(new StringReader(patchXml)) { XmlResolver = null };
            // Applies the diffgram to the loaded original in memory. The result is then written
            // out as indented text.
            xmlPatch.Patch(patchedDoc, xmlReader);
            patchedDoc.Save(xtw);
            xmlReader.Close();
            return sw.ToString();
        }
    }
}
