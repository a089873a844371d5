/*
 * Checks three UI helpers that need no site: parsing an authentication policy string into
 * credential pairs, building a policy XML with AND and OR factors, and checking and filling a
 * stored plugin dictionary against its defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IXVEVO.Server.MIK.UI;
using Xunit;

namespace IXVEVO.UI.Tests
{
    public class PluginDataTests
    {
        [Fact]
        public void AuthPolicyString_BecomesOrderedCredentialPairs()
        {
            var data = new ClientSecuritySuiteData();

            // The string "3,128 0" must yield exactly the three pairs asserted below, in that
            // order.
            CredentialBox box = data.getAdminLogonAuthPolicyListFromString("3,128 0");

            Assert.Equal(new[] { "Password+Fingerprint", "PIN+No credential at all", "No credential at all+No credential at all" },
                box.Combinations.Select(p => p.First + "+" + p.Second));
            // Swapping the comma and the space gives an equal box, while reordering the codes or
            // dropping the trailing 0 does not, so Equals depends on pair order and count.
            Assert.True(box.Equals(data.getUserLogonAuthPolicyListFromString("3 128,0")));
            Assert.False(box.Equals(data.getUserLogonAuthPolicyListFromString("128,3,0")));
            Assert.False(box.Equals(data.getUserLogonAuthPolicyListFromString("3,128")));
        }

        [Fact]
        public void PolicyXml_AndOr_PutTheParametersInTheFactorInstancesOnlyParameterList()
        {
            var xml = new IAPolicyXML();
            xml.CreateXmlDocument();
            // The specification is built first, then its FactorInstances element; AND adds its
            // factor under the instances element, while OR is given the specification itself.
            XmlElement spec = xml.CreatePolicySpecification("P1", "1", "1", "1", "1");
            XmlElement instances = xml.CreateFactorInstances(spec);
            xml.AND(instances, "Password", true, new Dictionary<string, string> { { "Level", "2" } });
            xml.OR(spec, "PIN", true, new Dictionary<string, string> { { "Length", "6" } });

            var doc = new XmlDocument();
            doc.LoadXml(xml.GetXMLString());
            // Each factor must hold exactly one ParameterInstances list with one
            // ParameterInstance, the single entry of its dictionary, so a duplicated parameter
            // fails Single.
            foreach (XmlElement factor in doc.GetElementsByTagName("FactorInstance"))
            {
                Assert.Single(factor.GetElementsByTagName("ParameterInstances"));
                Assert.Single(factor.GetElementsByTagName("ParameterInstance"));
            }
            // Both the AND and the OR factor end up as FactorInstance elements.
            Assert.Equal(2, doc.GetElementsByTagName("FactorInstance").Count);
        }

        [Fact]
        public void StoredDictionary_MissingDefaultKeyIsReported_AndFilledKeepingStoredValues()
        {
            var defaults = new Dictionary<string, object> { { "A", "1" }, { "B", "2" } };
            var stored = new Dictionary<string, object> { { "A", "5" }, { "Extra", "x" } };

            // B is in the defaults but not in stored, so validation fails.
            Assert.False(PluginHelper.ValidateDictionaryData(defaults, stored));
            // Filling adds B with its default of 2 and leaves the stored A of 5 in place.
            PluginHelper.updateDictionaryData(defaults, stored);

            Assert.True(PluginHelper.ValidateDictionaryData(defaults, stored));
            Assert.Equal("5", stored["A"]);
            Assert.Equal("2", stored["B"]);
            // A null stored dictionary is reported as invalid rather than throwing.
            Assert.False(PluginHelper.ValidateDictionaryData(defaults, null));
        }
    }
}
