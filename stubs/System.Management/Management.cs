// Stand-in for WMI (System.Management), which Mono doesn't implement. Answers the classes the programs
// query about this machine from Linux's own sources (/proc, the host name): Win32_ComputerSystem,
// Win32_OperatingSystem and Win32_Processor. This machine runs no Windows service, so a Win32_Service
// query finds nothing and a Win32_Service object is "Not found", as on a machine without that service.
// Another machine's WMI can't be reached: connecting to it fails as an unreachable RPC server does.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ObjectGetOptions
    {
    }

    public class ManagementPath
    {
        public ManagementPath(string path) { Path = path; }
        public string Path { get; set; }
        public override string ToString() { return Path; }
    }

    public class ManagementScope
    {
        public ManagementScope() : this(@"root\cimv2") { }
        public ManagementScope(string path) { Path = new ManagementPath(path); }
        public ManagementPath Path { get; set; }
        public bool IsConnected { get; private set; }

        public void Connect()
        {
            // "\\machine\root\cimv2" names a machine; only this one answers.
            Match m = Regex.Match(Path.Path ?? "", @"^\\\\([^\\]+)\\");
            if (m.Success && !IsThisMachine(m.Groups[1].Value))
                throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
            IsConnected = true;
        }

        static bool IsThisMachine(string name)
        {
            return name == "." || string.Equals(name, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
        public string QueryString { get; set; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string query) : base(query) { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(ObjectQuery query) : this(new ManagementScope(), query) { }
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query) { Scope = scope; Query = query; }
        public ManagementScope Scope { get; set; }
        public ObjectQuery Query { get; set; }

        /// <summary>Runs a "select ... from Class [where Prop='value']" query against this machine.</summary>
        public ManagementObjectCollection Get()
        {
            if (!Scope.IsConnected)
                Scope.Connect();
            // Only the class name and at most one Prop='value' equality are read from the query;
            // anything else in the WQL text, such as a property list, AND or OR, is ignored,
            // unlike WMI, which applies the whole query or rejects it as invalid.
            Match m = Regex.Match(Query.QueryString, @"\bfrom\s+(\w+)(?:\s+where\s+(\w+)\s*=\s*'([^']*)')?", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ManagementException("Invalid query");
            var result = new List<ManagementObject>();
            foreach (var props in ManagementObject.Instances(m.Groups[1].Value))
            {
                object v;
                if (m.Groups[2].Success && !(props.TryGetValue(m.Groups[2].Value, out v)
                    && string.Equals(Convert.ToString(v), m.Groups[3].Value, StringComparison.OrdinalIgnoreCase)))
                    continue;
                result.Add(new ManagementObject(props));
            }
            return new ManagementObjectCollection(result);
        }

        public void Dispose() { }
    }

    public class ManagementObject : IDisposable
    {
        Dictionary<string, object> properties;
        readonly ManagementScope scope;

        internal ManagementObject(Dictionary<string, object> properties) { this.properties = properties; }
        public ManagementObject(ManagementPath path) : this(new ManagementScope(), path, null) { }
        public ManagementObject(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
        {
            this.scope = scope;
            Path = path;
        }

        public ManagementPath Path { get; set; }

        public object this[string propertyName]
        {
            get
            {
                Get();
                object v;
                if (!properties.TryGetValue(propertyName, out v))
                    throw new ManagementException("Not found");
                return v;
            }
        }

        /// <summary>Binds the object named by its path ("Class.Key='value'") to the instance of this machine.</summary>
        public void Get()
        {
            if (properties != null)
                return;
            if (!scope.IsConnected)
                scope.Connect();
            Match m = Regex.Match(Path.Path ?? "", @"(\w+)\.(\w+)\s*=\s*'([^']*)'");
            foreach (var props in m.Success ? Instances(m.Groups[1].Value) : new List<Dictionary<string, object>>())
            {
                object v;
                if (props.TryGetValue(m.Groups[2].Value, out v) && string.Equals(Convert.ToString(v), m.Groups[3].Value, StringComparison.OrdinalIgnoreCase))
                {
                    properties = props;
                    return;
                }
            }
            throw new ManagementException("Not found");
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            Get();
            // In this stub every method call ends in ManagementException once the object is bound,
            // unlike WMI, which runs the class's method and returns its result.
            throw new ManagementException("Method not supported: " + methodName);
        }

        public void Dispose() { }

        /// <summary>The instances of a WMI class on this machine.</summary>
        internal static List<Dictionary<string, object>> Instances(string className)
        {
            var list = new List<Dictionary<string, object>>();
            // A class name not listed below gives no instances, so a query on it finds nothing,
            // whereas WMI reports an unknown class as a ManagementException for an invalid class.
            switch (className.ToLowerInvariant())
            {
                case "win32_computersystem":
                    // Each instance carries only the properties set here; reading any other
                    // property that the WMI class has throws Not found through the indexer.
                    var cs = New();
                    cs["Name"] = Environment.MachineName.ToUpperInvariant();
                    list.Add(cs);
                    break;
                case "win32_operatingsystem":
                    var os = New();
                    os["TotalVisibleMemorySize"] = MemInfo("MemTotal");
                    list.Add(os);
                    break;
                case "win32_processor":
                    // One instance per physical package; Architecture 0 = x86, 9 = x64, 12 = ARM64.
                    ushort arch = RuntimeInformation.OSArchitecture == Architecture.X64 ? (ushort)9
                        : RuntimeInformation.OSArchitecture == Architecture.Arm64 ? (ushort)12
                        : RuntimeInformation.OSArchitecture == Architecture.Arm ? (ushort)5 : (ushort)0;
                    var ids = new HashSet<string>();
                    foreach (string line in ReadLines("/proc/cpuinfo"))
                        if (line.StartsWith("physical id")) ids.Add(line);
                    for (int i = 0; i < Math.Max(1, ids.Count); i++)
                    {
                        var p = New();
                        p["Architecture"] = arch;
                        list.Add(p);
                    }
                    break;
            }
            return list;
        }

        static Dictionary<string, object> New() { return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase); }

        static IEnumerable<string> ReadLines(string path)
        {
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        /// <summary>A /proc/meminfo value in kilobytes.</summary>
        static ulong MemInfo(string key)
        {
            foreach (string line in ReadLines("/proc/meminfo"))
                if (line.StartsWith(key + ":"))
                    return ulong.Parse(Regex.Match(line, @"\d+").Value);
            return 0;
        }
    }
}
