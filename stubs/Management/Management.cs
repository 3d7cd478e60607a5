// Stand-in for System.Management (WMI), which Mono does not implement: the members
// 002_PortalPluginsManager and 006_PrintJobs call. A WQL query "SELECT ... FROM <class> [WHERE
// <condition>]" is answered from this machine's state by the class's provider in WmiClasses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public enum ImpersonationLevel { Impersonate }

    public enum AuthenticationLevel { Default }

    public class ConnectionOptions
    {
        public ImpersonationLevel Impersonation { get; set; }
        public AuthenticationLevel Authentication { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementPath
    {
        public ManagementPath(string path) { Path = path; }

        public string Path { get; set; }
    }

    /// <summary>
    /// Only this machine's namespace exists here, so connecting always succeeds.
    /// </summary>
    public class ManagementScope
    {
        public ManagementScope() { }

        public ManagementScope(string path) { Path = new ManagementPath(path); }

        public ManagementPath Path { get; set; }
        public ConnectionOptions Options { get; set; }
        public bool IsConnected { get; private set; }

        public void Connect() { IsConnected = true; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString) { QueryString = queryString; }

        public string QueryString { get; set; }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value) { Name = name; Value = value; }

        public string Name { get; private set; }
        public object Value { get; set; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly IDictionary<string, object> values;

        internal PropertyDataCollection(IDictionary<string, object> values) { this.values = values; }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!values.ContainsKey(propertyName))
                    throw new ManagementException("Not found");
                return new PropertyData(propertyName, values[propertyName]);
            }
        }

        public IEnumerator GetEnumerator() { return values.Select(v => new PropertyData(v.Key, v.Value)).GetEnumerator(); }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal ManagementBaseObject(IDictionary<string, object> values) { Properties = new PropertyDataCollection(values); }

        public PropertyDataCollection Properties { get; private set; }

        public object this[string propertyName] { get { return Properties[propertyName].Value; } }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(IDictionary<string, object> values) : base(values) { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects) { this.objects = objects.ToList(); }

        public int Count { get { return objects.Count; } }

        public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }

        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(string queryString) : this(new ManagementScope(), new ObjectQuery(queryString)) { }

        public ManagementObjectSearcher(ObjectQuery query) : this(new ManagementScope(), query) { }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { Scope = scope; Query = query; }

        public ManagementScope Scope { get; set; }
        public ObjectQuery Query { get; set; }

        /// <summary>
        /// Runs the query: the class's objects that meet the WHERE condition.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            // The column list after SELECT and the scope's path are both ignored here, so every
            // property the provider gives is returned, always from this machine, whereas WMI
            // returns only the selected properties from the scope's namespace.
            Match m = Regex.Match(Query.QueryString, @"^\s*SELECT\s+.+?\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
                throw new ManagementException("Invalid query");
            Func<IEnumerable<IDictionary<string, object>>> provider;
            if (!WmiClasses.Providers.TryGetValue(m.Groups[1].Value, out provider))
                throw new ManagementException("Invalid class");
            string where = m.Groups[2].Success ? m.Groups[2].Value : null;
            return new ManagementObjectCollection(provider().Where(o => where == null || Condition.Holds(where, o)).Select(o => new ManagementObject(o)));
        }

        public void Dispose() { }
    }

    /// <summary>
    /// WQL conditions: comparisons "Prop = value", "Prop LIKE 'pattern'" (% and _ wildcards) joined
    /// by AND; string literals in single quotes with backslash escapes.
    /// </summary>
    internal static class Condition
    {
        public static bool Holds(string where, IDictionary<string, object> o)
        {
            // Only AND joins comparisons here, and a condition using OR, NOT or <> fails as an
            // invalid query, although WMI accepts them.
            return Regex.Split(where, @"\s+AND\s+(?=(?:[^']*'[^']*')*[^']*$)", RegexOptions.IgnoreCase).All(c => Compare(c, o));
        }

        private static bool Compare(string comparison, IDictionary<string, object> o)
        {
            Match m = Regex.Match(comparison.Trim(), @"^(\w+)\s*(=|LIKE)\s*(?:'((?:[^'\\]|\\.)*)'|(\S+))$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ManagementException("Invalid query");
            object value;
            // A property the provider does not give makes the comparison false here, where WMI
            // rejects a query on an unknown property as invalid.
            string actual = o.TryGetValue(m.Groups[1].Value, out value) && value != null ? value.ToString() : null;
            string wanted = m.Groups[3].Success ? Regex.Unescape(m.Groups[3].Value) : m.Groups[4].Value;
            if (actual == null)
                return false;
            if (m.Groups[2].Value.ToUpperInvariant() == "LIKE")
                return Regex.IsMatch(actual, "^" + Regex.Escape(wanted).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return string.Equals(actual, wanted, StringComparison.OrdinalIgnoreCase);
        }
    }
}
