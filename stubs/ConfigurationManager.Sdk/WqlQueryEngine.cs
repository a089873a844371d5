// Stand-in for the Configuration Manager SDK's WQL query engine (Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine):
// the connection manager, result objects and query results, working on this machine's in-memory site (SiteStore).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    public class WqlConnectionManager : ConnectionManagerBase
    {
        private readonly SmsNamedValuesDictionary namedValues;
        private WqlQueryProcessor queryProcessor;
        internal SiteStore Store { get; private set; }

        public WqlConnectionManager() : this(new SmsNamedValuesDictionary()) { }

        public WqlConnectionManager(SmsNamedValuesDictionary namedValues)
        {
            this.namedValues = namedValues ?? new SmsNamedValuesDictionary();
        }

        public bool Connect(string server)
        {
            return Connect(server, null, null);
        }

        /// <summary>Connects to the site of a server on this machine; any other server is out of reach.</summary>
        public bool Connect(string server, string user, string password)
        {
            // Here any server not on this machine throws, and user and password are ignored. The
            // SDK instead connects to the named SMS Provider over WMI and passes those arguments
            // on as the connection's credentials.
            if (!SiteStore.IsThisMachine(server))
            {
                throw new SmsException(string.Format("The SMS Provider on server '{0}' cannot be reached.", server));
            }
            Store = SiteStore.ForServer(server);
            queryProcessor = new WqlQueryProcessor(this);
            namedValues["ServerName"] = server;
            namedValues["ConnectedSiteCode"] = Store.SiteCode;
            return true;
        }

        public override IQueryProcessor QueryProcessor => queryProcessor;

        public override SmsNamedValuesDictionary NamedValueDictionary => namedValues;

        internal SiteStore ConnectedStore => Opened().Store;

        private WqlConnectionManager Opened()
        {
            if (Store == null)
            {
                throw new SmsException("The connection is not open.");
            }
            return this;
        }

        public override IResultObject CreateInstance(string className)
        {
            return new WqlResultObject(Opened(), className, false);
        }

        public override IResultObject CreateEmbeddedObjectInstance(string className)
        {
            return new WqlResultObject(Opened(), className, true);
        }

        public override IResultObject GetInstance(string objectPath)
        {
            return ConnectedStore.GetInstance(this, objectPath);
        }

        public override IResultObject ExecuteMethod(string className, string methodName, Dictionary<string, object> inParams)
        {
            return ConnectedStore.ExecuteMethod(this, className, methodName, inParams ?? new Dictionary<string, object>());
        }

        public override void Close()
        {
            Store = null;
            queryProcessor = null;
        }
    }

    internal class WqlQueryProcessor : IQueryProcessor
    {
        private readonly WqlConnectionManager connection;

        internal WqlQueryProcessor(WqlConnectionManager connection)
        {
            this.connection = connection;
        }

        public IResultObject ExecuteQuery(string query)
        {
            WqlQuery parsed = WqlQuery.Parse(query);
            return new WqlQueryResultsObject(connection, connection.ConnectedStore.Query(connection, parsed));
        }
    }

    /// <summary>One WMI object: a stored instance, a new instance, or an embedded object.</summary>
    public class WqlResultObject : IResultObject
    {
        private readonly WqlConnectionManager connection;
        private readonly string className;
        internal Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, IResultObject> embedded = new Dictionary<string, IResultObject>(StringComparer.OrdinalIgnoreCase);
        private readonly SiteStore site;
        internal bool IsEmbedded;
        internal bool IsReadOnly;
        internal int RowId;

        internal WqlResultObject(WqlConnectionManager connection, string className, bool isEmbedded)
        {
            this.connection = connection;
            this.className = className;
            IsEmbedded = isEmbedded;
            site = connection?.Store;
        }

        /// <summary>The site the object was read from or created on (it stays usable after its connection closes).</summary>
        private SiteStore Site => site ?? connection.ConnectedStore;

        public IResultObjectProperty this[string propertyName] => new ResultObjectProperty(this, propertyName);

        public Dictionary<string, string> PropertyList
        {
            get
            {
                var list = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var pair in Values)
                {
                    if (pair.Value != null)
                    {
                        list[pair.Key] = ResultObjectProperty.ToText(pair.Value);
                    }
                }
                return list;
            }
        }

        public Dictionary<string, IResultObject> EmbeddedProperties
        {
            get => embedded;
            set => embedded = value ?? new Dictionary<string, IResultObject>(StringComparer.OrdinalIgnoreCase);
        }

        public string ObjectClass => className;

        public ConnectionManagerBase ConnectionManager => connection;

        public void Put()
        {
            if (IsEmbedded)
            {
                throw new SmsException("An embedded object of class " + className + " is saved with the object that holds it.");
            }
            if (IsReadOnly)
            {
                throw new SmsException("An object read with a column list cannot be saved.");
            }
            Site.Put(this);
        }

        public void Get()
        {
            if (RowId != 0)
            {
                Site.Reload(this);
            }
        }

        public void Delete()
        {
            if (RowId == 0)
            {
                throw new SmsException("The object of class " + className + " is not stored on the site.");
            }
            Site.Delete(this);
            RowId = 0;
        }

        public List<IResultObject> GetArrayItems(string propertyName)
        {
            Values.TryGetValue(propertyName, out object value);
            if (value is List<IResultObject> list)
            {
                return new List<IResultObject>(list);
            }
            if (value is object[] array)
            {
                return array.OfType<IResultObject>().ToList();
            }
            return new List<IResultObject>();
        }

        public void SetArrayItems(string propertyName, List<IResultObject> items)
        {
            Values[propertyName] = items == null ? null : new List<IResultObject>(items);
        }

        public IResultObject GetSingleItem(string propertyName)
        {
            Values.TryGetValue(propertyName, out object value);
            if (value is IResultObject item)
            {
                return item;
            }
            throw new SmsException("Property " + propertyName + " of " + className + " holds no object.");
        }

        public IEnumerator GetEnumerator()
        {
            yield break;
        }

        /// <summary>A deep copy: embedded objects and arrays are copied too.</summary>
        internal WqlResultObject Clone(WqlConnectionManager owner)
        {
            var copy = new WqlResultObject(owner ?? connection, className, IsEmbedded) { RowId = RowId };
            CopyValuesTo(copy);
            return copy;
        }

        internal void CopyValuesTo(WqlResultObject target)
        {
            target.Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in Values)
            {
                target.Values[pair.Key] = CloneValue(pair.Value, target.connection);
            }
            target.embedded = new Dictionary<string, IResultObject>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in embedded)
            {
                target.embedded[pair.Key] = (IResultObject)CloneValue(pair.Value, target.connection);
            }
        }

        internal static object CloneValue(object value, WqlConnectionManager owner)
        {
            switch (value)
            {
                case WqlResultObject obj:
                    return obj.Clone(owner);
                case List<IResultObject> list:
                    return list.Select(item => (IResultObject)CloneValue(item, owner)).ToList();
                case object[] array:
                    return array.Select(item => CloneValue(item, owner)).ToArray();
                case Array array:
                    return array.Clone();
                default:
                    return value;
            }
        }
    }

    /// <summary>The rows a query returns, in the order they were stored.</summary>
    public class WqlQueryResultsObject : IResultObject
    {
        private readonly WqlConnectionManager connection;
        private readonly List<WqlResultObject> rows;

        internal WqlQueryResultsObject(WqlConnectionManager connection, List<WqlResultObject> rows)
        {
            this.connection = connection;
            this.rows = rows;
        }

        private static SmsException NotAnObject()
        {
            return new SmsException("A query result is a set of objects; read each object from it.");
        }

        public IResultObjectProperty this[string propertyName] => throw NotAnObject();
        public Dictionary<string, string> PropertyList => throw NotAnObject();
        public Dictionary<string, IResultObject> EmbeddedProperties { get => throw NotAnObject(); set => throw NotAnObject(); }
        public string ObjectClass => throw NotAnObject();
        public ConnectionManagerBase ConnectionManager => connection;
        public void Put() { throw NotAnObject(); }
        public void Get() { rows.ForEach(row => row.Get()); }
        public void Delete() { throw NotAnObject(); }
        public List<IResultObject> GetArrayItems(string propertyName) { throw NotAnObject(); }
        public void SetArrayItems(string propertyName, List<IResultObject> items) { throw NotAnObject(); }
        public IResultObject GetSingleItem(string propertyName) { throw NotAnObject(); }
        public IEnumerator GetEnumerator() => rows.GetEnumerator();
    }

    /// <summary>Typed access to one property of a result object; converts between the stored form and the one asked for.</summary>
    internal class ResultObjectProperty : IResultObjectProperty
    {
        private readonly WqlResultObject owner;
        private readonly string name;

        internal ResultObjectProperty(WqlResultObject owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        private object Raw
        {
            get
            {
                owner.Values.TryGetValue(name, out object value);
                return value;
            }
        }

        private void Set(object value)
        {
            if (value == null)
            {
                owner.Values.Remove(name);
            }
            else
            {
                owner.Values[name] = value;
            }
        }

        internal static string ToText(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case DateTime d: return d.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + "+000";
                case byte[] bytes: return Convert.ToBase64String(bytes);
                case List<IResultObject> list: return list.Count == 0 ? string.Empty : "[" + list.Count + "]";
                case IResultObject obj: return "instance of " + obj.ObjectClass;
                case IEnumerable items: return string.Join(",", items.Cast<object>().Select(ToText));
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        internal static long ToLong(object value)
        {
            switch (value)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case string s: return string.IsNullOrWhiteSpace(s) ? 0 : long.Parse(s.Trim(), CultureInfo.InvariantCulture);
                case IConvertible c: return c.ToInt64(CultureInfo.InvariantCulture);
                default: throw new SmsException("The value is not a number.");
            }
        }

        internal static bool ToBool(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s: return s.Trim() == "1" || string.Equals(s.Trim(), "true", StringComparison.OrdinalIgnoreCase);
                default: return ToLong(value) != 0;
            }
        }

        public string StringValue { get => ToText(Raw); set => Set(value); }

        public int IntegerValue { get => (int)ToLong(Raw); set => Set(value); }

        public long LongValue { get => ToLong(Raw); set => Set(value); }

        public bool BooleanValue { get => ToBool(Raw); set => Set(value); }

        public DateTime DateTimeValue
        {
            get
            {
                object raw = Raw;
                if (raw is DateTime d) return d;
                if (raw is string s && s.Length >= 14 &&
                    DateTime.TryParseExact(s.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
                {
                    return parsed;
                }
                return raw == null ? DateTime.MinValue : DateTime.Parse(ToText(raw), CultureInfo.InvariantCulture);
            }
            set => Set(value);
        }

        public int[] IntegerArrayValue
        {
            get => Raw is int[] ints ? ints : (Raw as IEnumerable)?.Cast<object>().Select(v => (int)ToLong(v)).ToArray();
            set => Set(value);
        }

        public string[] StringArrayValue
        {
            get => Raw is string[] strings ? strings : (Raw is string ? new[] { (string)Raw } : (Raw as IEnumerable)?.Cast<object>().Select(ToText).ToArray());
            set => Set(value);
        }

        public byte[] ByteArrayValue
        {
            get => Raw is string s ? Convert.FromBase64String(s) : Raw as byte[];
            set => Set(value);
        }

        public object[] ObjectArrayValue
        {
            get => Raw is object[] objects ? objects : (Raw is string || Raw is IResultObject ? new[] { Raw } : (Raw as IEnumerable)?.Cast<object>().ToArray());
            set => Set(value);
        }

        public object ObjectValue { get => Raw; set => Set(value); }
    }
}
