// Stand-in for the framework's PerformanceCounter, used off Windows. It reads this machine's
// live figures (see LocalMachineInfo) for the counters PerformanceCounterCategory lists. The
// Active Directory counters (Security System-Wide Statistics, NTDS) have no source here and
// always give 0.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Diagnostics
{
    public sealed class PerformanceCounter
    {
        private readonly string categoryName;
        private readonly string instanceName;
        private CounterSample? previousSample;

        public string CounterName { get; }

        public PerformanceCounter(string categoryName, string counterName, string instanceName, string machineName)
        {
            this.categoryName = new PerformanceCounterCategory(categoryName, machineName).CategoryName;
            CounterName = PerformanceCounterCategory.Counters[this.categoryName].FirstOrDefault(name => name.Equals(counterName, StringComparison.OrdinalIgnoreCase));
            if (CounterName == null)
            {
                throw new InvalidOperationException($"Counter '{counterName}' does not exist in the specified Category.");
            }
            this.instanceName = instanceName ?? "";
        }

        // Rate counters give 0 on the first call and the rate since the previous call after it.
        public float NextValue()
        {
            CounterSample sample = NextSample();
            CounterSample? previous = previousSample;
            previousSample = sample;
            switch (sample.CounterType)
            {
                case PerformanceCounterType.RawFraction:
                    return sample.BaseValue == 0 ? 0 : 100f * sample.RawValue / sample.BaseValue;
                case PerformanceCounterType.SampleFraction:
                    long jiffies = previous == null ? 0 : sample.BaseValue - previous.Value.BaseValue;
                    return jiffies <= 0 ? 0 : 100f * (sample.RawValue - previous.Value.RawValue) / jiffies;
                case PerformanceCounterType.RateOfCountsPerSecond64:
                    double seconds = previous == null ? 0 : (sample.TimeStamp - previous.Value.TimeStamp) / (double)sample.CounterFrequency;
                    return seconds <= 0 ? 0 : (float)((sample.RawValue - previous.Value.RawValue) / seconds);
                default:
                    return sample.RawValue;
            }
        }

        public CounterSample NextSample()
        {
            string[] instances = PerformanceCounterCategory.Instances(categoryName);
            if (instances.Length == 0 ? instanceName != "" : !instances.Contains(instanceName))
            {
                throw new InvalidOperationException($"Instance '{instanceName}' does not exist in the specified Category.");
            }
            switch (CounterName)
            {
                // Both disk counters ignore the instance name and sum all ready fixed drives, so
                // every instance gives the same figure, unlike Windows, where each LogicalDisk
                // instance is one volume and only _Total sums them.
                case "Free Megabytes":
                case "% Free Space":
                    List<DriveInfo> drives = LocalMachineInfo.ReadFileSystems();
                    long freeMB = drives.Sum(drive => drive.AvailableFreeSpace) / 1024 / 1024;
                    long totalMB = drives.Sum(drive => drive.TotalSize) / 1024 / 1024;
                    return CounterName == "Free Megabytes"
                        ? Sample(freeMB, 0, PerformanceCounterType.NumberOfItems64)
                        : Sample(freeMB, totalMB, PerformanceCounterType.RawFraction);
                case "% Processor Time":
                    long[] cpuTimes = LocalMachineInfo.ReadCpuTimes()[instanceName == "_Total" ? "cpu" : "cpu" + instanceName];
                    return Sample(cpuTimes[0], cpuTimes[1], PerformanceCounterType.SampleFraction);
                // Sums the resident pages of every process whatever the instance, unlike Windows,
                // where a Process instance is one process and only _Total is the sum.
                case "Working Set":
                    long workingSet = LocalMachineInfo.ReadProcesses().Sum(process => process[2]) * Environment.SystemPageSize;
                    return Sample(workingSet, 0, PerformanceCounterType.NumberOfItems64);
                case "Available MBytes":
                    return Sample(LocalMachineInfo.ReadMemInfoKB("MemAvailable") / 1024, 0, PerformanceCounterType.NumberOfItems64);
                case "Packets Received/sec":
                    return Sample(LocalMachineInfo.ReadNetworkPackets()[instanceName][0], 0, PerformanceCounterType.RateOfCountsPerSecond64);
                case "Packets Sent/sec":
                    return Sample(LocalMachineInfo.ReadNetworkPackets()[instanceName][1], 0, PerformanceCounterType.RateOfCountsPerSecond64);
                default:
                    return Sample(0, 0, CounterName.EndsWith("/sec") ? PerformanceCounterType.RateOfCountsPerSecond64 : PerformanceCounterType.NumberOfItems64);
            }
        }

        private static CounterSample Sample(long rawValue, long baseValue, PerformanceCounterType counterType)
        {
            return new CounterSample(rawValue, baseValue, Stopwatch.Frequency, Stopwatch.Frequency,
                Stopwatch.GetTimestamp(), DateTime.UtcNow.ToFileTimeUtc(), counterType);
        }
    }
}
