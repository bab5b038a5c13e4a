/*
 * Wraps a PerformanceMonitor and copies its DC name, core count, RAM in GB and processor peak
 * average into string properties for display.
 */
using System.Linq;

namespace WeakPasswords
{
    class PerformanceMonitorResult
    {
        public PerformanceMonitor Result { get; set; }
        public string dcName { get; set; }
        public string numCores { get; set; }
        public string totalRAM { get; set; }
        public string totalHDD { get; set; }
        public string cpu_usage { get; set; }

        public PerformanceMonitorResult(PerformanceMonitor result)
        {
            Result = result;
            dcName = result.DomainController;
            numCores = result.NumberOfCores.ToString();
            totalRAM = string.Format("{0}", result.TotalMemoryInGB);
            // Throws InvalidOperationException if no "% Processor Time" counter was registered.
            cpu_usage = result.PerformanceCounters.Where(perfCounter => perfCounter.counterName.Equals("% Processor Time")).First().maximumAverage.ToString();
        }
    }
}
