using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace WeakPasswords
{
    /// <summary>
    /// Keeps the samples of one counter. Serialized with its PerformanceMonitor for the state
    /// file; the counter itself is not.
    /// </summary>
    [Serializable]
    class PerformanceCounterWrapper
    {
        // A DC needs at least this many samples, see PerformanceMonitor.checkCpuCompatability.
        private const int MovingAverageWindow = 5;

        [NonSerialized]
        private readonly PerformanceCounter performanceCounter;

        private readonly List<float> samples = new List<float>();

        public string counterName;

        public float Average;

        /// <summary>
        /// Entry i is the average of samples i to i + 4, so there are four fewer entries than
        /// samples.
        /// </summary>
        public float[] movingAverageValues = new float[0];

        public float maximumAverage;

        public PerformanceCounterWrapper(PerformanceCounter performanceCounter) : this(performanceCounter.CounterName)
        {
            this.performanceCounter = performanceCounter;
        }

        protected PerformanceCounterWrapper(string counterName)
        {
            this.counterName = counterName;
        }

        public void TakeSample()
        {
            samples.Add(nextValue());
        }

        protected virtual float nextValue()
        {
            return performanceCounter.NextValue();
        }

        public void calcAvg()
        {
            Average = samples.Count > 0 ? samples.Average() : 0;
            movingAverageValues = Enumerable.Range(0, Math.Max(0, samples.Count - MovingAverageWindow + 1))
                .Select(i => samples.Skip(i).Take(MovingAverageWindow).Average())
                .ToArray();
            maximumAverage = movingAverageValues.Length > 0 ? movingAverageValues.Max() : 0;
        }
    }

    /// <summary>
    /// One counter summed over all the network interfaces of a DC.
    /// </summary>
    [Serializable]
    class NetworkPerformanceCounterWrapper : PerformanceCounterWrapper
    {
        [NonSerialized]
        private readonly List<PerformanceCounter> performanceCounters;

        public NetworkPerformanceCounterWrapper(List<PerformanceCounter> performanceCounters) : base(performanceCounters.First().CounterName)
        {
            this.performanceCounters = performanceCounters;
        }

        protected override float nextValue()
        {
            return performanceCounters.Sum(performanceCounter => performanceCounter.NextValue());
        }
    }
}
