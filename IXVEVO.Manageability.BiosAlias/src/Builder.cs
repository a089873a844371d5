/*
 * Parses the XML alias file, from disk or from this assembly's resources, into a
 * CollectionOf<AliasSetting> that also holds the file's categories. Both public readers hand an
 * open stream to Read. Read stores the case choice in _comparison before walking the tree, and the
 * helpers Is, Children, Attr and Enum compare names through that field, so it must be set first.
 * Malformed input throws InvalidDataException or a parse error inside Read, and both public
 * readers turn such a failure into a logged null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Manageability.BiosAlias
{
    /// <summary>
    /// Reads the alias file (aliases.xml) into alias settings and their categories.
    /// </summary>
    public class Builder
    {
        /// <summary>Manifest name of the alias file embedded in this assembly.</summary>
        private const string EmbeddedAliasFileName = "IXVEVO.Manageability.BiosAlias.aliases.xml";

        /// <summary>
        /// Each Read call sets this field, and every name comparison during that read uses it; the
        /// initial Ordinal only holds until the first read.
        /// </summary>
        private StringComparison _comparison = StringComparison.Ordinal;

        /// <param name="language">Every caller passes an empty string; the texts of all languages are read.</param>
        public Builder(string language)
        {
        }

        /// <summary>Reads an alias file from disk; null when it is missing or not a valid alias file.</summary>
        /// <param name="caseInsensitive">Match element, attribute and enumeration names and language keys
        /// regardless of case.</param>
        public CollectionOf<AliasSetting> FromAliasFile(string path, bool caseInsensitive = false)
        {
            try
            {
                // A missing file is logged as information rather than as an error, and gives null
                // without opening anything.
                if (!File.Exists(path))
                {
                    LogService.GetInstance().Info("Alias file \"" + path + "\" not found");
                    return null;
                }
                using (Stream stream = File.OpenRead(path))
                {
                    return Read(stream, caseInsensitive);
                }
            }
            catch (Exception ex)
            {
                // Catches the InvalidDataException thrown by Read and the helpers, as well as XML,
                // format and I/O errors, so one bad attribute anywhere makes the whole file
                // unreadable.
                LogService.GetInstance().Error("Unable to read alias file \"" + path + "\"", ex);
                return null;
            }
        }

        /// <summary>Reads the alias file embedded in this assembly; null when it can't be read.</summary>
        public CollectionOf<AliasSetting> FromEmbeddedAliasFile(bool caseInsensitive = false)
        {
            try
            {
                using (Stream stream = typeof(Builder).Assembly.GetManifestResourceStream(EmbeddedAliasFileName))
                {
                    // GetManifestResourceStream gives null when no resource has this name; that
                    // case returns null without a log entry, unlike a read failure.
                    return stream == null ? null : Read(stream, caseInsensitive);
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Unable to read the embedded alias file", ex);
                return null;
            }
        }

        private CollectionOf<AliasSetting> Read(Stream stream, bool caseInsensitive)
        {
            _comparison = caseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            XElement root = XDocument.Load(stream).Root;
            if (!Is(root, "Aliases"))
            {
                throw new InvalidDataException("The root element is not Aliases");
            }

            var result = new CollectionOf<AliasSetting>();
            // Categories are collected from every Category child of the root before any alias,
            // whatever their order in the file; an alias' Category attribute is not checked
            // against them.
            foreach (XElement category in Children(root, "Category"))
            {
                result.Categories.Add(new CategorySetting
                {
                    Name = Attr(category, "Name"),
                    Titles = Texts(category, "Title", caseInsensitive)
                });
            }

            foreach (XElement alias in Children(root, "Alias"))
            {
                // Omitted attributes take defaults: Visible and IsEnforceable true,
                // InCategoryOrdering 0, AccessPermissions ReadWrite, BiosAuthenticationRequired
                // false. A non-numeric InCategoryOrdering makes int.Parse throw, which fails the
                // whole read.
                var setting = new AliasSetting
                {
                    Name = Required(alias, "Name"),
                    Category = Attr(alias, "Category"),
                    Template = Attr(alias, "Template"),
                    DisplayMask = Attr(alias, "DisplayMask"),
                    Visible = Bool(alias, "Visible", true),
                    InCategoryOrdering = int.Parse(Attr(alias, "InCategoryOrdering") ?? "0"),
                    IsEnforceable = Bool(alias, "IsEnforceable", true),
                    AccessPermissions = Enum<AccessEnumeration>(Attr(alias, "AccessPermissions") ?? "ReadWrite"),
                    BiosAuthenticationRequired = Bool(alias, "BiosAuthenticationRequired", false),
                    Labels = Texts(alias, "Label", caseInsensitive),
                    Descriptions = Texts(alias, "Description", caseInsensitive),
                    Settings = Children(alias, "Setting").Select(ReadSetting).ToList()
                };
                // GetActualSettingValueList reads Settings[0] without a check, so every alias kept
                // here must have at least one setting.
                if (setting.Settings.Count == 0)
                {
                    throw new InvalidDataException("Alias \"" + setting.Name + "\" maps to no BIOS setting");
                }
                result.Add(setting);
            }
            return result;
        }

        private SettingDefinition ReadSetting(XElement element)
        {
            // Only the first Default child counts; its text becomes the value and its Label
            // attribute the label.
            XElement defaultValue = Children(element, "Default").FirstOrDefault();
            // Each Value keeps the texts of its Actual children in document order; a Cascade needs
            // Target, while Value and Regex may each be null.
            return new SettingDefinition
            {
                Name = Required(element, "Name"),
                Type = Enum<DatatypeEnumeration>(Required(element, "Type")),
                Default = defaultValue == null ? null : Tuple.Create(defaultValue.Value, Attr(defaultValue, "Label")),
                Values = Children(element, "Value").Select(value => new SettingValue
                {
                    Name = Required(value, "Name"),
                    Label = Attr(value, "Label"),
                    Values = Children(value, "Actual").Select(actual => actual.Value).ToList(),
                    Cascade = Children(value, "Cascade").Select(cascade => Tuple.Create(
                        Required(cascade, "Target"), Attr(cascade, "Value"), Attr(cascade, "Regex"))).ToList()
                }).ToList()
            };
        }

        private bool Is(XElement element, string name)
        {
            return string.Equals(element.Name.LocalName, name, _comparison);
        }

        private IEnumerable<XElement> Children(XElement parent, string name)
        {
            return parent.Elements().Where(child => Is(child, name));
        }

        private string Attr(XElement element, string name)
        {
            // Matches the local name only, so a namespace prefix is ignored; under
            // case-insensitive matching, whichever of Name and name comes first in document order
            // wins.
            return element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, _comparison))?.Value;
        }

        private string Required(XElement element, string name)
        {
            string value = Attr(element, name);
            // An attribute that is present but empty is treated as missing.
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidDataException("Element " + element.Name.LocalName + " lacks attribute " + name);
            }
            return value;
        }

        private bool Bool(XElement element, string name, bool defaultValue)
        {
            string value = Attr(element, name);
            // bool.Parse accepts true or false in any case and throws on anything else, such as
            // yes or 1.
            return value == null ? defaultValue : bool.Parse(value);
        }

        private T Enum<T>(string value) where T : struct
        {
            T result;
            // TryParse also accepts numbers, so the IsDefined check is needed: for
            // DatatypeEnumeration, 6 gives ENUM, but 7 parses and is then rejected. The alias
            // names TEXT and INTEGER read as String and Integer.
            if (!System.Enum.TryParse(value, _comparison == StringComparison.OrdinalIgnoreCase, out result)
                || !System.Enum.IsDefined(typeof(T), result))
            {
                throw new InvalidDataException("\"" + value + "\" is not a " + typeof(T).Name);
            }
            return result;
        }

        // Per-language texts: <Name Language="xx">text</Name>, keyed by language.
        private Dictionary<string, string> Texts(XElement parent, string name, bool caseInsensitive)
        {
            var texts = new Dictionary<string, string>(caseInsensitive ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
            foreach (XElement text in Children(parent, name))
            {
                // A repeated language replaces the earlier text, so the last one wins; the
                // dictionary's comparer makes later lookups by language follow the same case rule.
                texts[Required(text, "Language")] = text.Value;
            }
            return texts;
        }
    }
}
