// Stand-ins for the framework's ManagementObjectSearcher, ManagementObjectCollection and
// ManagementObject, used off Windows. They answer the program's WMI queries for this machine
// only: Win32_Volume (file systems), Win32_ComputerSystem (/proc/meminfo) and Win32_Process
// (/proc/<pid>/stat), read through System.Diagnostics.LocalMachineInfo.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Any machine but this one gets a COMException with the RPC-unavailable code here, whereas the
    /// framework class connects to the remote machine over DCOM.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly ManagementScope scope;
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope;
            this.query = query;
        }

        public ManagementObjectSearcher(string query)
            : this(new ManagementScope("root\\CIMV2", new ConnectionOptions()), new ObjectQuery(query))
        {
        }

        public ManagementObjectCollection Get()
        {
            Exception error;
            if (!LocalMachineInfo.IsThisMachine(scope.MachineName, out error))
            {
                throw new COMException("The RPC server is unavailable.", unchecked((int)0x800706BA));
            }
            // SELECT <properties> FROM <class> [WHERE <property> = <value>]
            Match match = Regex.Match(query.QueryString, @"^\s*select\s+.+?\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*=\s*'?([^']*?)'?)?\s*$", RegexOptions.IgnoreCase);
            // The pattern takes at most one equality test after WHERE, unlike WQL in the
            // framework, which also accepts AND, OR, LIKE and other operators.
            if (!match.Success)
            {
                throw new ManagementException("Invalid query ");
            }
            IEnumerable<ManagementObject> objects = GetInstances(match.Groups[1].Value);
            if (match.Groups[2].Success)
            {
                objects = objects.Where(o => string.Equals(Convert.ToString(o[match.Groups[2].Value]), match.Groups[3].Value, StringComparison.OrdinalIgnoreCase));
            }
            return new ManagementObjectCollection(objects.ToList());
        }

        /// <summary>
        /// Each instance holds only the one or two properties built here, whereas framework
        /// instances carry every property of their WMI class.
        /// </summary>
        private static IEnumerable<ManagementObject> GetInstances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_volume":
                    return LocalMachineInfo.ReadFileSystems().Select(drive => new ManagementObject("FreeSpace", (ulong)drive.AvailableFreeSpace));
                case "win32_computersystem":
                    return new[] { new ManagementObject("TotalPhysicalMemory", (ulong)LocalMachineInfo.ReadMemInfoKB("MemTotal") * 1024) };
                case "win32_process":
                    return LocalMachineInfo.ReadProcesses().Select(process => new ManagementObject("ProcessID", (uint)process[0], "ParentProcessID", (uint)process[1]));
                default:
                    throw new ManagementException("Invalid class ");
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // Takes property names and values in turn: name, value, name, value, ...
        internal ManagementObject(params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                properties[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
        }

        public object this[string propertyName]
        {
            get
            {
                if (!properties.ContainsKey(propertyName))
                {
                    throw new ManagementException("Not found ");
                }
                return properties[propertyName];
            }
        }
    }
}
