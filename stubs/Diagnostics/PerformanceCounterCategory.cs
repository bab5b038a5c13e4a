// Stand-in for the framework's PerformanceCounterCategory, used off Windows. It serves only the
// categories the program reads, and only for this machine (see LocalMachineInfo); instance
// names come from /proc/stat (Processor) and /proc/net/dev (Network Interface).
using System.Collections.Generic;
using System.Linq;

namespace System.Diagnostics
{
    public sealed class PerformanceCounterCategory
    {
        // Category name -> its counter names. Categories with instances are listed in Instances.
        internal static readonly Dictionary<string, string[]> Counters = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "LogicalDisk", new[] { "Free Megabytes", "% Free Space" } },
            { "Processor", new[] { "% Processor Time" } },
            { "Process", new[] { "Working Set" } },
            { "Memory", new[] { "Available MBytes" } },
            { "Network Interface", new[] { "Packets Sent/sec", "Packets Received/sec" } },
            { "Security System-Wide Statistics", new[] { "KDC AS Requests", "KDC TGS Requests", "Kerberos Authentications", "NTLM Authentications" } },
            { "NTDS", new[] { "LDAP Searches/sec", "LDAP Successful Binds/sec", "LDAP UDP operations/sec" } },
        };

        public string CategoryName { get; }

        public PerformanceCounterCategory(string categoryName, string machineName)
        {
            CheckMachine(machineName);
            CategoryName = Counters.Keys.FirstOrDefault(name => name.Equals(categoryName, StringComparison.OrdinalIgnoreCase));
            if (CategoryName == null)
            {
                throw new InvalidOperationException("Category does not exist.");
            }
        }

        public string[] GetInstanceNames()
        {
            return Instances(CategoryName);
        }

        public static PerformanceCounterCategory[] GetCategories(string machineName)
        {
            CheckMachine(machineName);
            return Counters.Keys.Select(name => new PerformanceCounterCategory(name, ".")).ToArray();
        }

        // The instances of a category; empty for a single-instance category.
        internal static string[] Instances(string categoryName)
        {
            switch (categoryName)
            {
                case "LogicalDisk":
                case "Process":
                    // This stub gives only _Total for LogicalDisk and Process, unlike Windows,
                    // which also lists each drive or process as an instance.
                    return new[] { "_Total" };
                case "Processor":
                    return LocalMachineInfo.ReadCpuTimes().Keys.Select(name => name == "cpu" ? "_Total" : name.Substring(3)).ToArray();
                case "Network Interface":
                    return LocalMachineInfo.ReadNetworkPackets().Keys.ToArray();
                default:
                    return new string[0];
            }
        }

        internal static void CheckMachine(string machineName)
        {
            Exception error;
            if (!LocalMachineInfo.IsThisMachine(machineName, out error))
            {
                // This stub throws for any machine that is not this one, where Windows would read
                // the remote machine's counters.
                throw new InvalidOperationException("Couldn't connect to remote machine.", error);
            }
        }
    }
}
