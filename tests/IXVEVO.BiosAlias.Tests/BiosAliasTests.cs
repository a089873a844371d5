/*
 * Checks how Builder reads alias XML into AliasSetting collections and how AliasUtils turns an
 * alias value into the values a BIOS setting may hold. The loading tests compare the file beside
 * the test binary with the embedded copy. They also check that every cascade points at a real
 * alias and value, and that missing or malformed files give null instead of throwing. WriteTemp
 * gives each malformed case its own uniquely named file in the temp directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IXVEVO.Manageability.BiosAlias;
using Xunit;

namespace IXVEVO.BiosAlias.Tests
{
    public class BiosAliasTests
    {
        private static string WriteTemp(string xml)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, xml);
            return path;
        }

        // The way 004 and 021 load the aliases: the file beside the program, else the embedded one. (The test host's
        // BaseDirectory lacks the trailing separator a program's has, hence Path.Combine.)
        [Fact]
        public void AliasFileBesideProgramAndEmbeddedReadIntoCategoriesAndSettings()
        {
            var builder = new Builder(string.Empty);
            CollectionOf<AliasSetting> file = builder.FromAliasFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aliases.xml"), caseInsensitive: true);
            CollectionOf<AliasSetting> embedded = builder.FromEmbeddedAliasFile(true);

            Assert.NotNull(file);
            // Assert.Equal compares the two name sequences element by element, so both sources
            // must list the same aliases in the same order.
            Assert.Equal(embedded.Select(a => a.Name), file.Select(a => a.Name));
            Assert.Contains(embedded.Categories, c => c.Name == "SurePlatform" && c.Titles["en"] == "Sure Platform");

            AliasSetting vtx = embedded.Single(a => a.Name == "_VirtualizationTechnology");
            Assert.Equal("Security", vtx.Category);
            Assert.Equal("Virtualization Technology", vtx.Labels["EN"]);
            SettingDefinition setting = vtx.Settings[0];
            Assert.Equal("Virtualization Technology (VTx)", setting.Name);
            Assert.Equal(DatatypeEnumeration.ENUM, setting.Type);
            Assert.Equal(Tuple.Create("Enable", "Enable"), setting.Default);
            Assert.Equal(new[] { "ENABLE", "DISABLE" }, setting.Values.Select(v => v.Name));
            // Right after loading no value has been chosen, so SelectedValue is an empty string,
            // not null.
            Assert.Equal("", setting.SelectedValue);

            AliasSetting password = embedded.Single(a => a.Name == "_SetupPassword");
            Assert.Equal(AccessEnumeration.WriteOnly, password.AccessPermissions);
            Assert.True(password.BiosAuthenticationRequired);
            Assert.False(embedded.Single(a => a.Name == "_PowerOffUpOnCoverRemoval").Visible);
            Assert.Equal(DatatypeEnumeration.String, embedded.Single(a => a.Name == "_AssetTag").Settings[0].Type);
        }

        // Every cascade of the shipped file leads to an alias that exists and to a value that alias has.
        [Fact]
        public void CascadesLeadToExistingTargetsAndValues()
        {
            CollectionOf<AliasSetting> aliases = new Builder(string.Empty).FromEmbeddedAliasFile(true);
            // Pairs every value of each alias's first setting with each of its cascade rules. In a
            // rule, Item1 names the target alias, Item2 a value name and Item3, when present, a
            // regular expression.
            var cascades = aliases.SelectMany(a => a.Settings[0].Values).SelectMany(v => v.Cascade.Select(c => new { Source = v, Rule = c })).ToList();
            Assert.NotEmpty(cascades);
            foreach (var cascade in cascades)
            {
                AliasSetting target = aliases.Single(a => a.Name == cascade.Rule.Item1);
                // With a regex, the target value name is whatever the pattern matches in the
                // source value's label; without one, it is Item2 as written.
                string valueName = cascade.Rule.Item3 == null ? cascade.Rule.Item2 : Regex.Match(cascade.Source.Label, cascade.Rule.Item3).Value;
                Assert.Contains(target.Settings[0].Values, v => v.Name == valueName);
            }
            // Index 1 is DISABLE because the first test fixes the value order as ENABLE, DISABLE.
            SettingValue disable = aliases.Single(a => a.Name == "_VirtualizationTechnology").Settings[0].Values[1];
            Assert.Equal(Tuple.Create("_VirtualizationTechnologyDirectedIO", "DISABLE", (string)null), disable.Cascade.Single());
        }

        [Fact]
        public void MissingOrInvalidAliasFileGivesNull()
        {
            var builder = new Builder(string.Empty);
            // A path in a directory that does not exist, XML cut off before its closing tags, and
            // a Settings root with no aliases all give null rather than an exception.
            Assert.Null(builder.FromAliasFile(Path.Combine(Path.GetTempPath(), "no-such-dir", "aliases.xml")));
            Assert.Null(builder.FromAliasFile(WriteTemp("<Aliases><Alias Name='_X'>")));
            Assert.Null(builder.FromAliasFile(WriteTemp("<Settings />")));
            // an alias that maps to no BIOS setting, and a setting of an unknown type
            Assert.Null(builder.FromAliasFile(WriteTemp("<Aliases><Alias Name='_X' /></Aliases>")));
            Assert.Null(builder.FromAliasFile(WriteTemp("<Aliases><Alias Name='_X'><Setting Name='X' Type='Colour' /></Alias></Aliases>")));
        }

        [Fact]
        public void NamesMatchRegardlessOfCaseOnlyWhenAsked()
        {
            string path = WriteTemp("<aliases><alias name='_X' visible='false'><label language='en'>X</label><setting name='X' type='integer' /></alias></aliases>");
            var builder = new Builder(string.Empty);
            // All element and attribute names here are lower case, so the default case-sensitive
            // read gives null. Only caseInsensitive: true parses the file; the type 'integer' then
            // maps to Integer and the 'en' label is found under "EN".
            Assert.Null(builder.FromAliasFile(path));
            AliasSetting alias = builder.FromAliasFile(path, caseInsensitive: true).Single();
            Assert.False(alias.Visible);
            Assert.Equal(DatatypeEnumeration.Integer, alias.Settings[0].Type);
            Assert.Equal("X", alias.Labels["EN"]);
        }

        [Theory]
        [InlineData("_TPMState", "Enable", new[] { "Enable", "Enabled" })]         // by label (what the UI stores)
        [InlineData("_tpmstate", "enabled", new[] { "Enable", "Enabled" })]        // by actual value, any case
        [InlineData("_AssetTag", "PC-0042", new[] { "PC-0042" })]                  // free text: the value itself
        [InlineData("_BootOrder", "USB,HDD", new[] { "USB,HDD" })]                 // ordered list: the list itself
        [InlineData("_TPMState", "Sometimes", new string[0])]                      // not a value of the alias
        [InlineData("_NoSuchSetting", "Enable", new string[0])]                    // unknown alias
        public void ActualSettingValues(string alias, string value, string[] expected)
        {
            // An enumeration value matched by label, or by actual value in any case, gives both
            // forms with the label first. Free text and ordered lists come back unchanged.
            // Anything unmatched gives an empty list, not null.
            Assert.Equal(expected, AliasUtils.GetActualSettingValueList(alias, value));
        }
    }
}
