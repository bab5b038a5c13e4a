// Stand-in helper used off Windows: decides whether a machine name means this machine, and
// reads this machine's live figures from /proc and the file systems for the stand-in
// PerformanceCounter, PerformanceCounterCategory and ManagementObjectSearcher.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace System.Diagnostics
{
    internal static class LocalMachineInfo
    {
        // True when the name is ".", this host's name, or resolves to a loopback address or one of
        // this machine's own addresses. error holds the lookup failure, if there was one.
        public static bool IsThisMachine(string machineName, out Exception error)
        {
            error = null;
            if (machineName == "." || string.Equals(machineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(machineName, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(machineName);
                List<IPAddress> ownAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                    .Select(unicast => unicast.Address)
                    .ToList();
                return addresses.Any(address => IPAddress.IsLoopback(address) || ownAddresses.Contains(address));
            }
            catch (Exception e)
            {
                error = e;
                return false;
            }
        }

        // /proc/stat line name ("cpu" for all CPUs, "cpu0", "cpu1", ...) -> { busy, total } jiffies.
        public static Dictionary<string, long[]> ReadCpuTimes()
        {
            var cpuTimes = new Dictionary<string, long[]>();
            foreach (string[] fields in File.ReadLines("/proc/stat").Select(Fields).Where(f => f[0].StartsWith("cpu")))
            {
                long[] times = fields.Skip(1).Take(8).Select(long.Parse).ToArray(); // user ... steal
                long idle = times[3] + times[4]; // idle + iowait
                cpuTimes[fields[0]] = new[] { times.Sum() - idle, times.Sum() };
            }
            return cpuTimes;
        }

        public static long ReadMemInfoKB(string key)
        {
            return long.Parse(Fields(File.ReadLines("/proc/meminfo").First(line => line.StartsWith(key + ":")))[1]);
        }

        // Interface name -> { packets received, packets sent }, from /proc/net/dev.
        public static Dictionary<string, long[]> ReadNetworkPackets()
        {
            var packets = new Dictionary<string, long[]>();
            foreach (string line in File.ReadLines("/proc/net/dev").Skip(2))
            {
                int colon = line.IndexOf(':');
                string[] fields = Fields(line.Substring(colon + 1));
                packets[line.Substring(0, colon).Trim()] = new[] { long.Parse(fields[1]), long.Parse(fields[9]) };
            }
            return packets;
        }

        // { process id, parent process id, resident pages } of every process, from /proc/<pid>/stat.
        public static List<long[]> ReadProcesses()
        {
            var processes = new List<long[]>();
            foreach (string directory in Directory.GetDirectories("/proc").Where(d => Path.GetFileName(d).All(char.IsDigit)))
            {
                try
                {
                    string stat = File.ReadAllText(directory + "/stat");
                    string[] fields = Fields(stat.Substring(stat.LastIndexOf(')') + 1)); // from field 3 (state) on
                    processes.Add(new[] { long.Parse(Path.GetFileName(directory)), long.Parse(fields[1]), long.Parse(fields[21]) }); // ppid, rss
                }
                catch (IOException)
                {
                    // The process ended while it was read.
                }
            }
            return processes;
        }

        // The ready fixed drives, one per mounted device (bind mounts of one device count once).
        public static List<DriveInfo> ReadFileSystems()
        {
            var devices = new Dictionary<string, string>();
            foreach (string[] fields in File.ReadLines("/proc/self/mounts").Select(Fields))
            {
                devices[fields[1].Replace("\\040", " ")] = fields[0];
            }
            return DriveInfo.GetDrives()
                .Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady)
                .GroupBy(drive => devices.ContainsKey(drive.Name) ? devices[drive.Name] : drive.Name)
                .Select(group => group.First())
                .ToList();
        }

        private static string[] Fields(string line)
        {
            return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
