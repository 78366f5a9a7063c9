// Stands in for Windows Management Instrumentation (System.Management), which these machines lack:
// queries are answered from wmi.json, the rows of one sample Windows machine that ships beside
// the program.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly JObject properties;

        internal ManagementBaseObject(JObject properties) => this.properties = properties;

        /// <summary>
        /// A missing property gives null here, while System.Management throws ManagementException.
        /// </summary>
        public object this[string propertyName] => (properties[propertyName] as JValue)?.Value;
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(JObject properties) : base(properties) { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> rows;

        internal ManagementObjectCollection(IEnumerable<ManagementBaseObject> rows) => this.rows = rows.ToList();

        public IEnumerator GetEnumerator() => rows.GetEnumerator();

        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        /// <summary>
        /// Only these two query forms are read. Other WQL, such as a WHERE clause, throws here,
        /// though Windows answers it.
        /// </summary>
        private static readonly Regex SelectQuery = new Regex(@"^\s*select \* from (\w+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex AssociatorsQuery = new Regex(@"^\s*ASSOCIATORS OF \{(\w+)\.DeviceID='([^']*)'\} WHERE AssocClass\s*=\s*(\w+)\s*$", RegexOptions.IgnoreCase);

        private readonly string query;

        public ManagementObjectSearcher(string queryString) => query = queryString;

        public ManagementObjectCollection Get()
        {
            JObject machine = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi.json")));
            JObject classes = (JObject)machine["classes"];

            Match select = SelectQuery.Match(query);
            if (select.Success)
            {
                return Rows(classes, select.Groups[1].Value, id => true);
            }

            // A link reads {"assoc": "...", "from": "Class:DeviceID", "to": "Class:DeviceID"}.
            Match associators = AssociatorsQuery.Match(query);
            if (associators.Success)
            {
                string from = associators.Groups[1].Value + ":" + associators.Groups[2].Value;
                var targets = machine["associations"]
                    .Where(link => (string)link["assoc"] == associators.Groups[3].Value && (string)link["from"] == from)
                    .Select(link => ((string)link["to"]).Split(new[] { ':' }, 2))
                    .ToList();
                return new ManagementObjectCollection(targets.SelectMany(t => Rows(classes, t[0], id => id == t[1]).Cast<ManagementBaseObject>()));
            }

            throw new ManagementException("Invalid query: " + query);
        }

        private static ManagementObjectCollection Rows(JObject classes, string className, Func<string, bool> deviceId)
        {
            var rows = (classes.Properties().FirstOrDefault(p => string.Equals(p.Name, className, StringComparison.OrdinalIgnoreCase))?.Value as JArray) ?? new JArray();
            return new ManagementObjectCollection(rows.OfType<JObject>().Where(row => deviceId((string)row["DeviceID"])).Select(row => new ManagementObject(row)));
        }

        public void Dispose() { }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }
}
