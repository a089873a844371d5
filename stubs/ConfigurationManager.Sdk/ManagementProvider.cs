// Stand-in for the Configuration Manager SDK's management provider (Microsoft.ConfigurationManagement.ManagementProvider):
// the result object, connection and exception types the project calls. Works on an in-memory site (SiteStore).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    public class SmsException : Exception
    {
        public SmsException() { }
        public SmsException(string message) : base(message) { }
    }

    public class SmsNamedValuesDictionary : Dictionary<string, object>
    {
        public SmsNamedValuesDictionary() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    public interface IResultObject : IEnumerable
    {
        IResultObjectProperty this[string propertyName] { get; }
        Dictionary<string, string> PropertyList { get; }
        Dictionary<string, IResultObject> EmbeddedProperties { get; set; }
        string ObjectClass { get; }
        ConnectionManagerBase ConnectionManager { get; }
        void Put();
        void Get();
        void Delete();
        List<IResultObject> GetArrayItems(string propertyName);
        void SetArrayItems(string propertyName, List<IResultObject> items);
        IResultObject GetSingleItem(string propertyName);
    }

    /// <summary>What resultObject["X"] returns: typed access to one property.</summary>
    public interface IResultObjectProperty
    {
        string StringValue { get; set; }
        int IntegerValue { get; set; }
        long LongValue { get; set; }
        bool BooleanValue { get; set; }
        DateTime DateTimeValue { get; set; }
        int[] IntegerArrayValue { get; set; }
        string[] StringArrayValue { get; set; }
        byte[] ByteArrayValue { get; set; }
        object[] ObjectArrayValue { get; set; }
        object ObjectValue { get; set; }
    }

    public abstract class ResultObjectBase { }

    public interface IQueryProcessor
    {
        IResultObject ExecuteQuery(string query);
    }

    public abstract class ConnectionManagerBase
    {
        public abstract IQueryProcessor QueryProcessor { get; }
        public abstract SmsNamedValuesDictionary NamedValueDictionary { get; }
        public abstract IResultObject CreateInstance(string className);
        public abstract IResultObject CreateEmbeddedObjectInstance(string className);
        public abstract IResultObject GetInstance(string objectPath);
        public abstract IResultObject ExecuteMethod(string className, string methodName, Dictionary<string, object> inParams);
        public abstract void Close();
    }
}
