// Stand-in for a Configuration Manager site server (part of the Configuration Manager SDK stand-in): the in-memory
// store of WMI instances that the connection manager reads and writes, seeded from SiteData.xml, one per process for
// this machine. It also does the server-side work of Put (generated keys) and of the methods the code executes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    internal partial class SiteStore
    {
        private static readonly Dictionary<string, SiteStore> Sites = new Dictionary<string, SiteStore>(StringComparer.OrdinalIgnoreCase);

        // Properties that identify an instance of a class: a Put of a new object with the same values replaces it.
        private static readonly Dictionary<string, string[]> Keys = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "SMS_Collection", new[] { "CollectionID" } },
            { "SMS_TaskSequencePackage", new[] { "PackageID" } },
            { "SMS_ClientSettings", new[] { "SettingsID" } },
            { "SMS_ClientSettingsAssignment", new[] { "ClientSettingsID", "CollectionID" } },
            { "SMS_DistributionPoint", new[] { "PackageID", "ServerNALPath", "SiteCode" } },
            { "SMS_SCI_ClientComp", new[] { "FileType", "ItemType", "SiteCode", "ItemName" } },
            { "SMS_InventoryReport", new[] { "InventoryReportID" } },
        };

        private readonly List<WqlResultObject> rows = new List<WqlResultObject>();
        private int lastId;

        internal string SiteCode { get; private set; }

        internal static bool IsThisMachine(string server)
        {
            if (string.IsNullOrWhiteSpace(server))
            {
                return false;
            }
            string name = server.Trim().TrimStart('\\');
            return new[] { "localhost", ".", "127.0.0.1", "::1", Environment.MachineName, Dns.GetHostName() }
                .Any(local => string.Equals(local, name, StringComparison.OrdinalIgnoreCase))
                || name.StartsWith(Dns.GetHostName() + ".", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Every name of this machine reaches the same site, so all connections see what the others wrote.</summary>
        internal static SiteStore ForServer(string server)
        {
            lock (Sites)
            {
                // The server name is never used here: every connection gets the same in-process
                // store, seeded once. A real connection reaches the site server it names.
                if (!Sites.TryGetValue("this-machine", out SiteStore store))
                {
                    store = new SiteStore();
                    store.Seed();
                    Sites["this-machine"] = store;
                }
                return store;
            }
        }

        private void Seed()
        {
            var assembly = typeof(SiteStore).Assembly;
            using (var stream = assembly.GetManifestResourceStream("ConfigurationManager.Sdk.SiteData.xml"))
            {
                XElement site = XDocument.Load(stream).Root;
                SiteCode = (string)site.Attribute("Code");
                foreach (XElement instance in site.Elements("Instance"))
                {
                    var row = ReadInstance(null, instance, false);
                    row.RowId = ++lastId;
                    rows.Add(row);
                }
            }
        }

        private WqlResultObject ReadInstance(WqlConnectionManager connection, XElement element, bool embedded)
        {
            var row = new WqlResultObject(connection, (string)element.Attribute("Class"), embedded);
            foreach (XElement property in element.Elements("Property"))
            {
                string text = property.Value.Replace("{SiteCode}", SiteCode);
                object value;
                switch ((string)property.Attribute("Type") ?? "String")
                {
                    case "Integer": value = int.Parse(text, CultureInfo.InvariantCulture); break;
                    case "Boolean": value = bool.Parse(text); break;
                    case "DateTime": value = DateTime.Parse(text, CultureInfo.InvariantCulture); break;
                    default: value = text; break;
                }
                row.Values[(string)property.Attribute("Name")] = value;
            }
            foreach (XElement embeddedProperty in element.Elements("Embedded"))
            {
                row.EmbeddedProperties[(string)embeddedProperty.Attribute("Name")] = ReadInstance(connection, embeddedProperty, true);
            }
            return row;
        }

        internal List<WqlResultObject> Query(WqlConnectionManager connection, WqlQuery query)
        {
            lock (rows)
            {
                if (query.Joins.Count > 0)
                {
                    return JoinedQuery(connection, query);
                }
                var result = new List<WqlResultObject>();
                foreach (var row in rows.Where(r => string.Equals(r.ObjectClass, query.ClassName, StringComparison.OrdinalIgnoreCase)))
                {
                    if (!query.Where(row))
                    {
                        continue;
                    }
                    var copy = row.Clone(connection);
                    if (query.Columns != null)
                    {
                        copy.Values = copy.Values.Where(v => query.Columns.Contains(v.Key, StringComparer.OrdinalIgnoreCase))
                            .ToDictionary(v => v.Key, v => v.Value, StringComparer.OrdinalIgnoreCase);
                        copy.EmbeddedProperties = null;
                        copy.IsReadOnly = true;
                    }
                    result.Add(copy);
                }
                return result;
            }
        }

        /// <summary>
        /// A query over joined classes: each result row holds the values of its rows as "alias.Property"
        /// (all of them for *, else the columns as written), read-only.
        /// </summary>
        private List<WqlResultObject> JoinedQuery(WqlConnectionManager connection, WqlQuery query)
        {
            List<Dictionary<string, object>> Qualified(string className, string alias) =>
                rows.Where(r => string.Equals(r.ObjectClass, className, StringComparison.OrdinalIgnoreCase))
                    .Select(r => r.Values.ToDictionary(v => alias + "." + v.Key, v => v.Value, StringComparer.OrdinalIgnoreCase)).ToList();
            object Get(Dictionary<string, object> tuple, string name) => tuple.TryGetValue(name, out object value) ? value : null;

            var tuples = Qualified(query.ClassName, query.Alias);
            foreach (var join in query.Joins)
            {
                var joined = Qualified(join.ClassName, join.Alias);
                var matched = new HashSet<Dictionary<string, object>>();
                var next = new List<Dictionary<string, object>>();
                foreach (var tuple in tuples)
                {
                    var other = Get(tuple, join.OnOther);
                    var matches = joined.Where(j => other != null && Get(j, join.OnThis) != null
                        && WqlQuery.Compare(Get(j, join.OnThis), ResultObjectProperty.ToText(other)) == 0).ToList();
                    foreach (var match in matches)
                    {
                        matched.Add(match);
                        next.Add(tuple.Concat(match).ToDictionary(v => v.Key, v => v.Value, StringComparer.OrdinalIgnoreCase));
                    }
                    if (matches.Count == 0 && join.Kind == "LEFT")
                    {
                        next.Add(tuple);
                    }
                }
                if (join.Kind == "RIGHT")
                {
                    next.AddRange(joined.Where(j => !matched.Contains(j)));
                }
                tuples = next;
            }

            var result = new List<WqlResultObject>();
            var seen = new HashSet<string>();
            foreach (var tuple in tuples)
            {
                var row = new WqlResultObject(connection, query.ClassName, false) { IsReadOnly = true };
                row.Values = tuple;
                if (!query.Where(row))
                {
                    continue;
                }
                if (query.Columns != null)
                {
                    row.Values = query.Columns.Distinct(StringComparer.OrdinalIgnoreCase)
                        .ToDictionary(c => c, c => Get(tuple, c), StringComparer.OrdinalIgnoreCase);
                }
                if (query.Distinct && !seen.Add(string.Join("\u0001", row.Values.Select(v => v.Key + "=" + ResultObjectProperty.ToText(v.Value)))))
                {
                    continue;
                }
                result.Add(row);
            }
            return result;
        }

        internal List<WqlResultObject> Rows(string className, Func<WqlResultObject, bool> match)
        {
            lock (rows)
            {
                return rows.Where(r => string.Equals(r.ObjectClass, className, StringComparison.OrdinalIgnoreCase) && match(r)).ToList();
            }
        }

        /// <summary>Path form: Class.Prop='value',Prop=number (any properties, all must match).</summary>
        internal IResultObject GetInstance(WqlConnectionManager connection, string objectPath)
        {
            if (string.IsNullOrWhiteSpace(objectPath) || objectPath.IndexOf('.') <= 0)
            {
                throw new SmsException("Not an object path: " + objectPath);
            }
            int dot = objectPath.IndexOf('.');
            string className = objectPath.Substring(0, dot);
            // WMI resolves an object path only through the key properties of its class. This stub
            // turns any Prop=value pairs into a WHERE filter and returns the first match, so a
            // path naming non-key properties still finds an object.
            WqlQuery query = WqlQuery.Parse("SELECT * FROM " + className + " WHERE " + SplitPath(objectPath.Substring(dot + 1)));
            var found = Query(connection, query);
            if (found.Count == 0)
            {
                throw new SmsException("The object " + objectPath + " was not found.");
            }
            return found[0];
        }

        private static string SplitPath(string keys)
        {
            var parts = new List<string>();
            int start = 0;
            bool inString = false;
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == '\\') { i++; continue; }
                if (keys[i] == '\'' || keys[i] == '"') inString = !inString;
                if (keys[i] == ',' && !inString)
                {
                    parts.Add(keys.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(keys.Substring(start));
            return string.Join(" AND ", parts);
        }

        internal void Reload(WqlResultObject target)
        {
            lock (rows)
            {
                var stored = rows.FirstOrDefault(r => r.RowId == target.RowId);
                if (stored == null)
                {
                    throw new SmsException("The object of class " + target.ObjectClass + " is no longer on the site.");
                }
                stored.CopyValuesTo(target);
            }
        }

        internal void Delete(WqlResultObject target)
        {
            lock (rows)
            {
                if (rows.RemoveAll(r => r.RowId == target.RowId) == 0)
                {
                    throw new SmsException("The object of class " + target.ObjectClass + " is no longer on the site.");
                }
                if (string.Equals(target.ObjectClass, "SMS_TaskSequencePackage", StringComparison.OrdinalIgnoreCase))
                {
                    string packageId = target["PackageID"].StringValue;
                    rows.RemoveAll(r => r.ObjectClass == "SMS_TaskSequencePackageReference" && r["PackageID"].StringValue == packageId);
                }
            }
        }

        /// <summary>Saves the object: a new row, or the stored row it was read from (or that has the same keys).</summary>
        internal void Put(WqlResultObject source)
        {
            lock (rows)
            {
                WqlResultObject stored = rows.FirstOrDefault(r => source.RowId != 0 && r.RowId == source.RowId);
                if (stored == null && source.RowId != 0)
                {
                    throw new SmsException("The object of class " + source.ObjectClass + " is no longer on the site.");
                }
                // Only the classes listed in Keys are matched by their key values. A new object of
                // any other class always becomes a new row, whereas WMI by default updates an
                // existing instance with the same key.
                if (stored == null && Keys.TryGetValue(source.ObjectClass, out string[] keys) && keys.All(k => source.Values.ContainsKey(k)))
                {
                    stored = rows.FirstOrDefault(r => string.Equals(r.ObjectClass, source.ObjectClass, StringComparison.OrdinalIgnoreCase)
                        && keys.All(k => WqlQuery.Compare(r.Values.TryGetValue(k, out object v) ? v : null, ResultObjectProperty.ToText(source.Values[k])) == 0));
                }
                if (stored == null)
                {
                    source.RowId = ++lastId;
                    FillServerValues(source);
                    stored = source.Clone(null);
                    rows.Add(stored);
                }
                else
                {
                    source.RowId = stored.RowId;
                    FillServerValues(source);
                    source.CopyValuesTo(stored);
                }
            }
        }

        /// <summary>Values the site sets itself when an object is saved.</summary>
        private void FillServerValues(WqlResultObject row)
        {
            switch (row.ObjectClass.ToUpperInvariant())
            {
                case "SMS_TASKSEQUENCEPACKAGE":
                case "SMS_COLLECTION":
                    string key = row.ObjectClass.ToUpperInvariant() == "SMS_COLLECTION" ? "CollectionID" : "PackageID";
                    if (string.IsNullOrEmpty(row[key].StringValue))
                    {
                        row[key].StringValue = SiteCode + row.RowId.ToString("X5", CultureInfo.InvariantCulture);
                    }
                    // The site evaluates collection membership on its own schedule and also
                    // applies query rules. This stub rebuilds SMS_FullCollectionMembership at once
                    // on Put, from direct rules only, and sets IsClient to true for every member
                    // whatever the resource is.
                    if (key == "CollectionID" && row.Values.TryGetValue("CollectionRules", out object rules) && rules is List<IResultObject> ruleList)
                    {
                        // direct membership rules: the site evaluates them into the collection's members
                        string collectionId = row[key].StringValue;
                        rows.RemoveAll(r => r.ObjectClass == "SMS_FullCollectionMembership" && r["CollectionID"].StringValue == collectionId);
                        foreach (IResultObject rule in ruleList.Where(r => string.Equals(r.ObjectClass, "SMS_CollectionRuleDirect", StringComparison.OrdinalIgnoreCase)))
                        {
                            var member = new WqlResultObject(null, "SMS_FullCollectionMembership", false) { RowId = ++lastId };
                            member["CollectionID"].StringValue = collectionId;
                            member["ResourceID"].StringValue = rule["ResourceID"].StringValue;
                            member["IsClient"].BooleanValue = true;
                            rows.Add(member);
                        }
                    }
                    break;
                case "SMS_CLIENTSETTINGS":
                    if (row["SettingsID"].IntegerValue == 0)
                    {
                        row["SettingsID"].IntegerValue = row.RowId;
                    }
                    break;
                case "SMS_DISTRIBUTIONPOINT":
                    // distribution state: a new distribution starts as 0 (waiting for the content to be copied)
                    if (!row.Values.ContainsKey("Status"))
                    {
                        row["Status"].IntegerValue = 0;
                    }
                    break;
                case "SMS_BASELINEASSIGNMENT":
                    if (row["AssignmentID"].IntegerValue == 0)
                    {
                        row["AssignmentID"].IntegerValue = row.RowId;
                    }
                    int[] assigned = row["AssignedCIs"].IntegerArrayValue ?? new int[0];
                    var uniqueIds = assigned.Select(id => Rows("SMS_ConfigurationItem", r => r["CI_ID"].IntegerValue == id)
                        .Select(r => r["CI_UniqueID"].StringValue).FirstOrDefault()).Where(id => id != null);
                    row["AssignedCI_UniqueID"].StringValue = string.Join(",", uniqueIds);
                    break;
            }
        }

        internal IResultObject ExecuteMethod(WqlConnectionManager connection, string className, string methodName, Dictionary<string, object> inParams)
        {
            var result = new WqlResultObject(connection, "__PARAMETERS", true);
            switch ((className + "." + methodName).ToUpperInvariant())
            {
                case "SMS_TASKSEQUENCEPACKAGE.SETSEQUENCE":
                    {
                        var package = Parameter(inParams, "TaskSequencePackage");
                        var sequence = Parameter(inParams, "TaskSequence");
                        package["Sequence"].ObjectValue = sequence.Clone(null);
                        package.Put();
                        string packageId = package["PackageID"].StringValue;
                        SaveReferences(packageId, sequence);
                        result["SavedTaskSequencePackagePath"].StringValue = "SMS_TaskSequencePackage.PackageID='" + packageId + "'";
                        result["ReturnValue"].IntegerValue = 0;
                        return result;
                    }
                case "SMS_TASKSEQUENCEPACKAGE.GETSEQUENCE":
                    {
                        var package = Parameter(inParams, "TaskSequencePackage");
                        string packageId = package["PackageID"].StringValue;
                        var stored = Rows("SMS_TaskSequencePackage", r => r["PackageID"].StringValue == packageId).FirstOrDefault();
                        if (stored == null || !(stored.Values.TryGetValue("Sequence", out object sequence) && sequence is WqlResultObject saved))
                        {
                            throw new SmsException("The task sequence package '" + packageId + "' holds no saved task sequence.");
                        }
                        result["TaskSequence"].ObjectValue = saved.Clone(connection);
                        result["ReturnValue"].IntegerValue = 0;
                        return result;
                    }
                case "SMS_INVENTORYREPORT.IMPORTINVENTORYREPORT":
                    {
                        inParams.TryGetValue("MofBuffer", out object mof);
                        inParams.TryGetValue("InventoryReportID", out object reportId);
                        if (string.IsNullOrWhiteSpace(mof as string) || reportId == null)
                        {
                            result["StatusCode"].IntegerValue = 1;
                            return result;
                        }
                        var report = new WqlResultObject(connection, "SMS_InventoryReport", false);
                        report["InventoryReportID"].StringValue = reportId.ToString();
                        report["MofBuffer"].StringValue = (string)mof;
                        if (inParams.TryGetValue("ImportType", out object importType) && importType != null)
                        {
                            report["ImportType"].LongValue = Convert.ToInt64(importType, CultureInfo.InvariantCulture);
                        }
                        Put(report);
                        result["StatusCode"].IntegerValue = 0;
                        return result;
                    }
                default:
                    throw new SmsException("The method " + className + "." + methodName + " is not known to the site.");
            }
        }

        private static WqlResultObject Parameter(Dictionary<string, object> inParams, string name)
        {
            if (!inParams.TryGetValue(name, out object value) || !(value is WqlResultObject obj))
            {
                throw new SmsException("The parameter " + name + " is missing.");
            }
            return obj;
        }

        /// <summary>Records each package a task sequence step names (properties ending in PackageID) as a reference.</summary>
        private void SaveReferences(string packageId, WqlResultObject sequence)
        {
            var referenced = new List<string>();
            CollectPackageIds(sequence, referenced);
            lock (rows)
            {
                rows.RemoveAll(r => r.ObjectClass == "SMS_TaskSequencePackageReference" && r["PackageID"].StringValue == packageId);
                foreach (string refId in referenced.Where(id => id != packageId).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    var reference = new WqlResultObject(null, "SMS_TaskSequencePackageReference", false) { RowId = ++lastId };
                    reference["PackageID"].StringValue = packageId;
                    reference["RefPackageID"].StringValue = refId;
                    rows.Add(reference);
                }
            }
        }

        private static void CollectPackageIds(object value, List<string> found)
        {
            switch (value)
            {
                case WqlResultObject obj:
                    foreach (var pair in obj.Values)
                    {
                        if (pair.Key.EndsWith("PackageID", StringComparison.OrdinalIgnoreCase) && pair.Value is string id && id.Length > 0)
                        {
                            found.Add(id);
                        }
                        else
                        {
                            CollectPackageIds(pair.Value, found);
                        }
                    }
                    break;
                case System.Collections.IEnumerable items when !(value is string):
                    foreach (object item in items)
                    {
                        CollectPackageIds(item, found);
                    }
                    break;
            }
        }
    }
}
