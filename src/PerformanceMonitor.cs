/*
 * Reads a remote Windows server's hardware through performance counters and WMI, samples a fixed
 * set of counters (LDAP, Kerberos and NTLM, network packets, processor, process working set,
 * memory) over time, and judges whether the machine meets the RAM, CPU and disk limits tracked by
 * the dcAgent* flags. The constructor reads the static hardware figures first and then registers
 * the counter wrappers. Callers then call sample() repeatedly, then checkCompatability(threshold),
 * and finally fillResultsDictionary(). That order matters because the CPU check reads per-sample
 * moving averages and the results dictionary reads the flags and peaks the check computed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;

namespace WeakPasswords
{
    /// <summary>
    /// Serializable so that SerializerUtils can write whole monitor instances to its state file
    /// with BinaryFormatter.
    /// </summary>
    [Serializable]
    class PerformanceMonitor
    {
        /// <summary>
        /// Host name or dotted full name, passed to every counter and WMI scope;
        /// fillResultsDictionary cuts it at the first dot for display.
        /// </summary>
        public string DomainController { get; set; }

        /// <summary>
        /// Filled once in the constructor; every lookup by counterName uses First(), so each name
        /// looked up must have been registered or an InvalidOperationException is thrown.
        /// </summary>
        public List<PerformanceCounterWrapper> PerformanceCounters { get; }

        public int NumberOfCores { get; set; }

        /// <summary>
        /// Derived from free megabytes and percent free over the _Total disk instance, not read
        /// directly.
        /// </summary>
        public float TotalHDDInGB { get; set; }

        public int TotalMemoryInMB { get; set; }

        /// <summary>
        /// TotalMemoryInMB / 1024 rounded half away from zero, e.g. 1536 MB gives 1.5 and becomes
        /// 2.
        /// </summary>
        public int TotalMemoryInGB { get; set; }

        public int NumberOfNetworkInterfaceCards { get; set; }

        public float AverageCPU_Usage { get; set; }

        public Dictionary<string, string> MonitorResults { get; private set; }

        public bool dcAgentRamCompliant { get; set; }

        public bool dcAgentDiskCompliant { get; set; }

        public bool dcAgentCpuCompliant { get; set; }

        /// <summary>
        /// Set only when the CPU load test fails; otherwise keeps its default of 0.
        /// </summary>
        public int additionalCoresRequired { get; set; }

        /// <summary>
        /// In GB; set only when the RAM test fails, otherwise 0.
        /// </summary>
        public int additionalRamRequired { get; set; }

        /// <summary>
        /// Sum of the peak averages of packets sent and received per second.
        /// </summary>
        public float PPS { get; set; }

        /// <summary>
        /// Free space summed over every volume WMI reports, in GB.
        /// </summary>
        public double FreeHDDInGB { get; private set; }

        /// <summary>
        /// Request rates that count as one full core of work: checkCpuCompatability divides each
        /// rate by its constant, so 500 Kerberos requests/sec add 1.0 core of load.
        /// </summary>
        private const int Kerberos_Load = 500;
        private const int NTLM_Load = 300;
        private const int LDAP_Load = 1000;

        public int numberOfTriesToReachDC;
        /// <summary>
        /// Incremented once per sample() call and used by the CPU check as the number of usable
        /// sample slots.
        /// </summary>
        public int sampleCounter;

        /// <summary>
        /// Any failure reaching the remote counters or WMI during the two init steps propagates out
        /// of the constructor.
        /// </summary>
        public PerformanceMonitor(String domainController)
        {
            Logger.WriteLine("[PerformanceMonitor](Ctor) Trying to initialize PerformanceMonitor for DC {0}", domainController);
            DomainController = domainController;
            PerformanceCounters = new List<PerformanceCounterWrapper>();
            calculateDCData();
            initCounters();
            Logger.WriteLine("[PerformanceMonitor](Ctor) Initialized PerformanceMonitor for DC {0} SUCCESSFULLY", domainController);
        }

        private void calculateDCData()
        {
            Logger.WriteLine("{0} - Calculating DC data (freeMB, totalHDD, numberOfCores, TotalRAM, freeHDD", DomainController);
            // Free megabytes are multiplied by 100 so that dividing by the percent free gives the
            // total size: 50,000 MB free at 25% gives 5,000,000 / 25 = 200,000 MB, about 195 GB. A
            // 0% reading makes the float division give Infinity, or NaN when both readings are 0.
            var freeMB = new PerformanceCounter("LogicalDisk", "Free Megabytes", "_Total", DomainController).NextValue() * 100.0f;
            var diskPercentFree = new PerformanceCounter("LogicalDisk", "% Free Space", "_Total", DomainController).NextValue();
            TotalHDDInGB = (freeMB / diskPercentFree) / 1024f;
            NumberOfCores = (new PerformanceCounterCategory("Processor", DomainController)).GetInstanceNames().Length - 1; //-1 for _Total
            TotalMemoryInMB = getTotalMemoryInMB();
            TotalMemoryInGB = (int)Math.Round((TotalMemoryInMB / 1024.0), 0, MidpointRounding.AwayFromZero);
            FreeHDDInGB = getTotalFreeSpaceInHardDisk();
            Logger.WriteLine("{0} - DONE Calculating DC data (freeMB, totalHDD, numberOfCores, TotalRAM, freeHDD", DomainController);
        }

        private double getTotalFreeSpaceInHardDisk()
        {
            var connectionOptions = new ConnectionOptions();
            var managementScope = new ManagementScope("\\\\" + DomainController + "\\root\\CIMV2", connectionOptions);
            var objectQuery = new ObjectQuery("select FreeSpace from Win32_Volume");
            var managementObjectSearcher = new ManagementObjectSearcher(managementScope, objectQuery);
            var managementObjectCollection = managementObjectSearcher.Get();
            Object value = null;
            double totalFreeSpaceInHardDisk = 0;
            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                value = managementObject["FreeSpace"];
                if (value != null)
                {
                    totalFreeSpaceInHardDisk += (ulong)value / 1024.0 / 1024.0 / 1024.0;
                }
            }
            return totalFreeSpaceInHardDisk;
        }

        /// <summary>
        /// Reads TotalPhysicalMemory in bytes over WMI and converts it to MB, retrying when the
        /// query returns nothing.
        /// </summary>
        private int getTotalMemoryInMB()
        {
            var connectionOptions = new ConnectionOptions();
            var managementScope = new ManagementScope("\\\\" + DomainController + "\\root\\CIMV2", connectionOptions);
            var objectQuery = new ObjectQuery("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
            var managementObjectSearcher = new ManagementObjectSearcher(managementScope, objectQuery);
            var managementObjectCollection = managementObjectSearcher.Get();

            // Up to three extra queries 5 seconds apart, so at most four queries and 15 seconds of
            // sleep before giving up.
            for (int retry = 3; managementObjectCollection.Count == 0 && retry > 0; retry--)
            {
                Logger.WriteLine("WMI Query to get RAM size from {0} returned empty result", DomainController);
                Thread.Sleep(5000);
                managementObjectCollection = managementObjectSearcher.Get();
            }

            if (managementObjectCollection.Count == 0)
            {
                Logger.WriteLine("WMI Query to get RAM size from {0} returned empty result too many times, throwing exception", DomainController);
                throw new Exception("Couldn't get RAM size from " + DomainController);
            }

            UInt64 totalPhysicalMemoryInBytes = 0;

            // Values from every returned object are added together; each value is unboxed as
            // UInt64.
            foreach (ManagementObject obj in managementObjectCollection)
            {
                totalPhysicalMemoryInBytes += (UInt64)obj["TotalPhysicalMemory"];
            }

            // Convert.ToInt32 rounds the double to the nearest integer, e.g. 17,179,869,184 bytes
            // gives exactly 16384 MB.
            int totalMemoryInMB = Convert.ToInt32(totalPhysicalMemoryInBytes / 1024.0 / 1024.0);

            Logger.WriteLine("{0} Total RAM in MB: {1}", DomainController, totalMemoryInMB);
            return totalMemoryInMB;
        }

        /// <summary>
        /// Builds a fresh dictionary on each call, replacing the previous one, then fillCounters
        /// appends the rest. It must run after checkCompatability, whose flags and required counts
        /// it reports.
        /// </summary>
        public void fillResultsDictionary()
        {
            Logger.WriteLine("[PerformanceMonitor] Filling results dictionary for {0}", DomainController);
            // A dotted name such as dc01.x.y becomes DC01; a name without a dot is kept as given,
            // case unchanged.
            string domainControllerNameToShow = DomainController.Contains(".") ? DomainController.Substring(0, DomainController.IndexOf('.')).ToUpper() : DomainController; //Show short DC name if full path is given.
            MonitorResults = new Dictionary<string, string>()
            {
                { "dcName", domainControllerNameToShow },
                { "cpu_Usage", string.Format("{0:0}", AverageCPU_Usage) },
                { "totalRAM", TotalMemoryInGB.ToString() },
                { "totalHDD", string.Format("{0:0}", TotalHDDInGB) },
                { "freeHDD", string.Format("{0:0}", FreeHDDInGB) },
                { "dcAgentCompatible", string.Format("{0}", (dcAgentRamCompliant && dcAgentCpuCompliant && dcAgentDiskCompliant)) }
            };
            fillCounters();
        }

        /// <summary>
        /// threshold is a fraction compared against usage ratios. calcAvg must run on every wrapper
        /// first, because Average and maximumAverage are read right after.
        /// </summary>
        internal void checkCompatability(float threshold)
        {
            Logger.WriteLine("[PerformanceMonitor] Checking compatability of {0}", DomainController);
            Logger.WriteLine("[PerformanceMonitor] Threshold: {0}", threshold);
            Utils.forEach(PerformanceCounters, perfCounter => perfCounter.calcAvg());

            AverageCPU_Usage = getCounterAverageByName("% Processor Time");
            // Peak working set converted from bytes to MB.
            float maxWorkingSetSize = getCounterMaximumAverageByName("Working Set") / 1024 / 1024 + 200; //Adding a few MB for buffers
            Logger.WriteLine("[PerformanceMonitor] Maximum Working Set in MB: {0}", maxWorkingSetSize);
            // RAM rule: (peak MB + 200 + 1024) / total MB < threshold. For example, a 2800 MB peak
            // gives 4024 MB; against 8192 MB that is 0.49, which passes at threshold 0.8.
            dcAgentRamCompliant = ((maxWorkingSetSize + 1024) / TotalMemoryInMB) < threshold;
            if (!dcAgentRamCompliant)
            {
                // GB needed so that the same load falls under threshold, minus installed GB: 4024
                // / 0.4 / 1024 = 9.8, ceiling 10, minus 8 installed gives 2.
                additionalRamRequired = (int)Math.Ceiling((maxWorkingSetSize + 1024) / threshold / 1024) - TotalMemoryInGB;
            }

            // The load test always runs because it is the left operand; CPU compliance also needs
            // more than one core.
            dcAgentCpuCompliant = checkCpuCompatability(threshold) && (NumberOfCores > 1);
            // Disk rule: at least 25 GB free summed over all volumes.
            dcAgentDiskCompliant = FreeHDDInGB >= 25;
            PPS = getCounterMaximumAverageByName("Packets Sent/sec") + getCounterMaximumAverageByName("Packets Received/sec");

            Logger.WriteLine("[PerformanceMonitor] {0} is {1}RAM Compliant", DomainController, dcAgentRamCompliant ? "" : "not ");
            Logger.WriteLine("[PerformanceMonitor] {0} is {1}CPU Compliant", DomainController, dcAgentCpuCompliant ? "" : "not ");
            Logger.WriteLine("[PerformanceMonitor] {0} is {1}DISK Compliant", DomainController, dcAgentDiskCompliant ? "" : "not ");
        }

        /// <summary>
        /// Finds the sample with the heaviest weighted LDAP, Kerberos and NTLM traffic and adds
        /// that traffic, spread over the cores, to the CPU fraction measured at the same sample. It
        /// needs at least five samples, because with four or fewer the loop never runs and
        /// busiestIndex stays -1.
        /// </summary>
        private bool checkCpuCompatability(float threshold)
        {
            int busiestIndex = -1;
            double maxLoad, ldapSearchLoad, kerberosLoad, ntlmLoad;
            double busiestLoad = -1.0;
            var ldapSearchCounter = (PerformanceCounters.Where(counter => counter.counterName.Equals("LDAP Searches/sec"))).First();
            var kdcASCounter = (PerformanceCounters.Where(counter => counter.counterName.Equals("KDC AS Requests"))).First();
            var kdcTGSCounter = (PerformanceCounters.Where(counter => counter.counterName.Equals("KDC TGS Requests"))).First();
            var ntlmCounter = (PerformanceCounters.Where(counter => counter.counterName.Equals("NTLM Authentications"))).First();

            for (int i = 0; i < this.sampleCounter - 4; i++) //-4 for deleting last samples because of the CPU drop when stopping the monitor
            {
                ldapSearchLoad = ldapSearchCounter.movingAverageValues[i];
                kerberosLoad = (kdcASCounter.movingAverageValues[i] + kdcTGSCounter.movingAverageValues[i]);
                ntlmLoad = ntlmCounter.movingAverageValues[i];
                // Load in cores: LDAP 2000/s, NTLM 150/s and AS+TGS 250/s give 2.0 + 0.5 + 0.5 =
                // 3.0.
                maxLoad = (ldapSearchLoad / LDAP_Load) +
                                (ntlmLoad / NTLM_Load) +
                                (kerberosLoad / Kerberos_Load); //Artificial load
                // Strict comparison keeps the earliest index when two samples tie.
                if (maxLoad > busiestLoad)
                {
                    busiestLoad = maxLoad;
                    busiestIndex = i;
                }
            }

            // CPU percent at the busiest sample converted to a fraction, e.g. 30 becomes 0.3.
            float maxCpuLoadInBusiestIndex = (PerformanceCounters.Where(counter => counter.counterName.Equals("% Processor Time"))).First().movingAverageValues[busiestIndex] / 100;
            Logger.WriteLine("[PerformanceMonitor] {0} Threshold: {1}", DomainController, threshold);
            Logger.WriteLine("[PerformanceMonitor] {0} Busiest Index Value (Traffic): {1}", DomainController, busiestLoad);
            Logger.WriteLine("[PerformanceMonitor] {0} CPU Load at busiest index {1}", DomainController, maxCpuLoadInBusiestIndex);

            // With 0.3 CPU, 3.0 load and 4 cores: 0.3 + 0.75 = 1.05, which fails at threshold 0.8.
            bool cpuCompliant = (maxCpuLoadInBusiestIndex + (busiestLoad / NumberOfCores)) < threshold;
            if (!cpuCompliant)
            {
                // Cores needed so that the total work fits under threshold: ceiling((0.3 * 4 +
                // 3.0) / 0.8) = ceiling(5.25) = 6, so additionalCoresRequired becomes 2.
                int totalCoresRequired = (int)Math.Ceiling((maxCpuLoadInBusiestIndex * NumberOfCores + busiestLoad) / threshold);
                Logger.WriteLine("[PerformanceMonitor] {0} Total cores required: {1}", DomainController, totalCoresRequired);
                additionalCoresRequired = totalCoresRequired - NumberOfCores;
            }

            return cpuCompliant;
        }

        /// <summary>
        /// Appends the remaining result keys; Add throws on a duplicate key, so this relies on
        /// fillResultsDictionary having just created a new dictionary.
        /// </summary>
        private void fillCounters()
        {
            Logger.WriteLine("[PerformanceMonitor] Filling results dictionary (counters data) for {0}", DomainController);

            MonitorResults.Add("cpuCompatible", string.Format("{0}", dcAgentCpuCompliant ? "Yes" : "No"));
            MonitorResults.Add("numberOfCores", NumberOfCores.ToString());
            MonitorResults.Add("coresRequired", additionalCoresRequired.ToString());
            MonitorResults.Add("ramCompatible", string.Format("{0}", dcAgentRamCompliant ? "Yes" : "No"));
            MonitorResults.Add("ramRequired", additionalRamRequired.ToString());
            MonitorResults.Add("diskCompatible", string.Format("{0}", dcAgentDiskCompliant ? "Yes" : "No"));

            MonitorResults.Add("samplesTaken", string.Format("{0}", sampleCounter));
            // Peak working set in bytes shown as whole MB.
            MonitorResults.Add("ramPeak", string.Format("{0:0}", (getCounterMaximumAverageByName("Working Set") / 1024 / 1024)));
            MonitorResults.Add("cpuPeak", string.Format("{0}", getCounterMaximumAverageByNameAsString("% Processor Time")));
            MonitorResults.Add("ldapSearch", getCounterMaximumAverageByNameAsString("LDAP Searches/sec"));
            MonitorResults.Add("ldapSuccessfulBinds", getCounterMaximumAverageByNameAsString("LDAP Successful Binds/sec"));
            MonitorResults.Add("packetsSent", getCounterMaximumAverageByNameAsString("Packets Sent/sec"));
            MonitorResults.Add("packetsReceived", getCounterMaximumAverageByNameAsString("Packets Received/sec"));
            MonitorResults.Add("kdcASRequests", getCounterMaximumAverageByNameAsString("KDC AS Requests"));
            MonitorResults.Add("kdcTGSRequests", getCounterMaximumAverageByNameAsString("KDC TGS Requests"));
            MonitorResults.Add("ntlmAuthentications", getCounterMaximumAverageByNameAsString("NTLM Authentications"));
            MonitorResults.Add("nicNumber", NumberOfNetworkInterfaceCards.ToString());
            // Present with an empty value on every successful fill.
            MonitorResults.Add("error", String.Empty);
        }

        /// <summary>
        /// "{0:0}" rounds the peak average to a whole number.
        /// </summary>
        private string getCounterMaximumAverageByNameAsString(string counterName)
        {
            return string.Format("{0:0}", (PerformanceCounters.Where(counter => counter.counterName.Equals(counterName))).First().maximumAverage);
        }

        private float getCounterMaximumAverageByName(string counterName)
        {
            return (PerformanceCounters.Where(counter => counter.counterName.Equals(counterName))).First().maximumAverage;
        }

        private float getCounterAverageByName(string counterName)
        {
            return (PerformanceCounters.Where(counter => counter.counterName.Equals(counterName))).First().Average;
        }

        /// <summary>
        /// Takes one sample on each wrapper in registration order, then counts the round.
        /// </summary>
        public void sample()
        {
            Logger.WriteLine("Monitor for {0} - sampling", DomainController);
            foreach (PerformanceCounterWrapper perfCounter in PerformanceCounters)
            {
                perfCounter.TakeSample();
            }
            Logger.WriteLine("Monitor for {0} - sampling done", DomainController);
            sampleCounter++;
        }

        /// <summary>
        /// Registers LDAP, then Kerberos and NTLM, then network, then the processor, process and
        /// memory counters; all later lookups go by the counter names registered here.
        /// </summary>
        private void initCounters()
        {
            initLDAPCounters();
            initKerberosAndNTLMCounters();
            initNetworkTraffic();

            Logger.WriteLine("{0} - Trying to initialize PROCESSOR counter", DomainController);
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter("Processor", "% Processor Time", "_Total", DomainController)));
            Logger.WriteLine("{0} - DONE initializing Processor couner", DomainController);

            Logger.WriteLine("{0} - Trying to initialize PROCESS counter", DomainController);
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter("Process", "Working Set", "_Total", DomainController)));
            Logger.WriteLine("{0} - DONE initializing PROCESS counter", DomainController);

            Logger.WriteLine("{0} - Trying to initialize MEMORY counter", DomainController);
            // Memory is a single-instance category, hence the empty instance name.
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter("Memory", "Available MBytes", "", DomainController)));
            Logger.WriteLine("{0} - DONE initializing MEMORY counter", DomainController);
        }

        /// <summary>
        /// Creates one sent and one received counter for each network interface instance and groups
        /// each direction into a single NetworkPerformanceCounterWrapper; the interface count is
        /// the number of instances.
        /// </summary>
        private void initNetworkTraffic()
        {
            Logger.WriteLine("{0} - Trying to initialize Network Traffic counters", DomainController);
            List<PerformanceCounter> packetsSentPerformanceCounter = new List<PerformanceCounter>();
            List<PerformanceCounter> packetsReceivedPerformanceCounter = new List<PerformanceCounter>();
            var categorySample = new PerformanceCounterCategory("Network Interface", DomainController);
            var instanceNamesOfTheCounters = categorySample.GetInstanceNames();
            foreach (var instanceName in instanceNamesOfTheCounters)
            {
                packetsSentPerformanceCounter.Add(new PerformanceCounter("Network Interface", "Packets Sent/sec", instanceName, DomainController));
                packetsReceivedPerformanceCounter.Add(new PerformanceCounter("Network Interface", "Packets Received/sec", instanceName, DomainController));
            }
            NumberOfNetworkInterfaceCards = packetsReceivedPerformanceCounter.Count();

            PerformanceCounters.Add(new NetworkPerformanceCounterWrapper(packetsSentPerformanceCounter));
            PerformanceCounters.Add(new NetworkPerformanceCounterWrapper(packetsReceivedPerformanceCounter));
            Logger.WriteLine("{0} - DONE initalizing Network Traffic counters", DomainController);
        }

        private void initKerberosAndNTLMCounters()
        {
            Logger.WriteLine("{0} - Trying to initialize Kerberos and NTLM Counters", DomainController);
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter("Security System-Wide Statistics", "KDC AS Requests", "", DomainController)));
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter("Security System-Wide Statistics", "KDC TGS Requests", "", DomainController)));
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter("Security System-Wide Statistics", "Kerberos Authentications", "", DomainController)));
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter("Security System-Wide Statistics", "NTLM Authentications", "", DomainController)));
            Logger.WriteLine("{0} - DONE initializing Kerberos and NTLM Counters", DomainController);
        }

        private void initLDAPCounters()
        {
            Logger.WriteLine("Trying to initialize LDAP Counters");
            // Lists the remote machine's categories and uses NTDS with no instance when that
            // category exists, otherwise DirectoryServices with instance NTDS.
            string counterCategory = PerformanceCounterCategory.GetCategories(DomainController).Select(category => category.CategoryName).Contains("NTDS") ? "NTDS" : "DirectoryServices";
            string instanceName = counterCategory.Equals("NTDS") ? "" : "NTDS";
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter(counterCategory, "LDAP Searches/sec", instanceName, DomainController)));
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter(counterCategory, "LDAP Successful Binds/sec", instanceName, DomainController)));
            PerformanceCounters.Add(new PerformanceCounterWrapper(new PerformanceCounter(counterCategory, "LDAP UDP operations/sec", instanceName, DomainController)));
            Logger.WriteLine("{0} - DONE initializing LDAP Counters", DomainController);
        }
    }
}
