/*
 * Tests the monitoring side of the planner. Full scans of the seeded DCs are driven through the
 * main window's private members. Other tests cover PerformanceMonitor's compliance arithmetic on
 * monitors with fixed samples, GivenCounter's moving averages, the state file, the countdown and
 * the scan-length settings. openWindow creates the window's handle on the UI thread without
 * showing it. monitorWith builds a monitor without its constructor and sets only what
 * checkCompatability and fillResultsDictionary read; ResultsTests reuses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace WeakPasswords.Tests
{
    [Collection("Ui")]
    public class MonitoringTests
    {
        private static MainWindow openWindow()
        {
            return UiThread.Run(() =>
            {
                MainWindow window = new MainWindow(MainWindow.Build.FalconIdentityProtectionDeploymentPlanner);
                // Reading Handle forces the native window to be created, so the controls and
                // invokes work although the window is never shown.
                IntPtr handle = window.Handle;
                return window;
            });
        }

        /// <summary>
        /// A monitor whose figures and five samples of each counter the test gives.
        /// </summary>
        internal static PerformanceMonitor monitorWith(int cores, int memoryInMB, double freeHDDInGB, float cpu, float workingSetInMB, float ldapSearches)
        {
            // GetUninitializedObject runs no constructor, so no field is set except those assigned
            // below, unlike the real monitor built from a DC name in the state-file test.
            PerformanceMonitor monitor = (PerformanceMonitor)FormatterServices.GetUninitializedObject(typeof(PerformanceMonitor));
            // Each counter gets five equal samples, so its single moving average, its maximum and
            // its plain average all equal the given value; for example, five samples of 10 give
            // one window averaging 10.
            Func<string, float, GivenCounter> counter = (name, value) => new GivenCounter(name, value, value, value, value, value);
            // The list goes into the backing field of PerformanceCounters; Working Set is given in
            // bytes, so 1000 MB becomes 1000 * 1024 * 1024 = 1,048,576,000.
            Private.Set(monitor, "<PerformanceCounters>k__BackingField", new List<PerformanceCounterWrapper>
            {
                counter("% Processor Time", cpu),
                counter("Working Set", workingSetInMB * 1024 * 1024),
                counter("LDAP Searches/sec", ldapSearches),
                counter("LDAP Successful Binds/sec", 0),
                counter("KDC AS Requests", 0),
                counter("KDC TGS Requests", 0),
                counter("NTLM Authentications", 0),
                counter("Packets Sent/sec", 0),
                counter("Packets Received/sec", 0)
            });
            monitor.DomainController = "dc9.corp.test";
            monitor.NumberOfCores = cores;
            monitor.TotalMemoryInMB = memoryInMB;
            // Integer division: 2048 MB gives 2 GB and 16384 gives 16, while a value such as 1500
            // would round down to 1.
            monitor.TotalMemoryInGB = memoryInMB / 1024;
            Private.Set(monitor, "FreeHDDInGB", freeHDDInGB);
            // Five matches the five samples each counter was given.
            monitor.sampleCounter = 5;
            return monitor;
        }

        /// <summary>
        /// Runs a scan of the DCs that the window's tree holds, stops it as soon as every DC has
        /// five samples of its own and waits for the results.
        /// </summary>
        private static async Task<List<PerformanceMonitor>> scanUntilStopped(MainWindow window, int howLong)
        {
            // This is the window's live results list, which the sampling threads fill; the
            // snapshot in earlier lets the wait tell this scan's monitors from those of a previous
            // scan.
            List<PerformanceMonitor> monitors = Private.Get<List<PerformanceMonitor>>(window, "PerformanceMonitorsResults");
            List<PerformanceMonitor> earlier = monitors.ToList();
            UiThread.Run(() =>
            {
                // The state and the drop-list index are set on the UI thread as the user's choices
                // would set them; howLong is the index of the scan length.
                Private.Get<StateMachine>(window, "stateMachine").CurrentState = StateMachine.State.SizingToolWorking;
                Private.Get<ComboBox>(window, "chooseHowLongDropList").SelectedIndex = howLong;
            });

            // StartMonitoring runs on a pool thread, so the test can watch the samples and click
            // stop while it runs; awaiting it afterwards waits for it to end.
            Task scan = Task.Run(() => Private.Call(window, "StartMonitoring"));
            // The window is not shown, so the stop button is clicked as soon as five samples are in.
            // ToArray copies the list without the enumerator that the sampling threads' adds would break.
            UiThread.WaitFor(() => monitors.ToArray().Count(monitor => !earlier.Contains(monitor) && monitor.sampleCounter >= 5) == 2, 60);
            UiThread.Run(() => Private.Call(window, "stopScanningButton_Click", Private.Get<Button>(window, "stopScanningButton"), EventArgs.Empty));
            await scan;

            // The results state comes after the scan task ends, so the test waits for it before
            // handing back the list.
            UiThread.WaitFor(() => Private.Get<StateMachine>(window, "stateMachine").CurrentState == StateMachine.State.SizingToolResults);
            return monitors;
        }

        [Fact]
        public async Task AScanSamplesEveryCheckedDCUntilStoppedAndMovesOnToTheResults()
        {
            TreeViewUtils.CurrentDomain = "corp.test";
            MainWindow window = openWindow();
            // A new tree form reads corp.test and starts with both DCs checked, so the scan covers
            // both.
            UiThread.Run(() => Private.Set(window, "adTreeForm", new ADTreeForm()));

            // Index 4 is the five-minute scan, sampled every three seconds as the last test shows,
            // which the stop cuts short.
            List<PerformanceMonitor> monitors = await scanUntilStopped(window, 4);

            Assert.Equal(new[] { "dc1.corp.test", "dc2.corp.test" }, monitors.Select(monitor => monitor.DomainController.ToLower()).OrderBy(dc => dc));
            Assert.All(monitors, monitor =>
            {
                // The wait guarantees at least five samples; the upper bound leaves room for
                // samples taken before the stop click lands.
                Assert.InRange(monitor.sampleCounter, 5, 10);
                Assert.Equal(Environment.ProcessorCount, monitor.NumberOfCores);
                // samplesTaken matches the final counter, so the results are filled after sampling
                // ends.
                Assert.Equal(monitor.sampleCounter.ToString(), monitor.MonitorResults["samplesTaken"]);
            });
            Assert.Equal(2, Private.Get<List<Dictionary<string, string>>>(window, "resultsDictionaryList").Count);
            // The stopped scan lasted under a minute, and scanTime then takes the days, hours and
            // minutes form written by updateScanTime.
            Assert.StartsWith("0 days 0 hours 0 minutes", Private.Get<string>(window, "scanTime"));

            // Back from the results and a second scan, of one hour and sampled faster, start afresh.
            UiThread.Run(() => Private.Call(window, "moveBack", null, EventArgs.Empty));
            UiThread.WaitFor(() => Private.Get<StateMachine>(window, "stateMachine").CurrentState == StateMachine.State.SizingToolChooseDomain);
            Private.Set(window, "Frequency", 1000);
            // The same list object is reused by the window, so the first scan's monitors are
            // copied before it is refilled.
            List<PerformanceMonitor> first = monitors.ToList();

            monitors = await scanUntilStopped(window, 3);

            // No monitor object is carried over: the second scan builds fresh ones.
            Assert.Empty(monitors.Intersect(first));
            Assert.Empty(Private.Get<Dictionary<string, string>>(window, "unAvailableDcs"));
            // The result rows are rebuilt for each scan rather than appended, so there are still
            // two after two scans.
            Assert.Equal(2, Private.Get<List<Dictionary<string, string>>>(window, "resultsDictionaryList").Count);
            UiThread.Run(() => window.Dispose());
        }

        [Fact]
        public void ADCWithRoomToSpareIsCompliant()
        {
            PerformanceMonitor monitor = monitorWith(cores: 4, memoryInMB: 16384, freeHDDInGB: 100, cpu: 10, workingSetInMB: 1000, ldapSearches: 100);

            // The threshold is a fraction of capacity, 0.8 meaning 80%.
            monitor.checkCompatability(0.8f);
            monitor.fillResultsDictionary();

            Assert.Equal("True", monitor.MonitorResults["dcAgentCompatible"]);
            Assert.Equal(new[] { "Yes", "Yes", "Yes" }, new[] { monitor.MonitorResults["cpuCompatible"], monitor.MonitorResults["ramCompatible"], monitor.MonitorResults["diskCompatible"] });
            // A compliant DC needs no extra cores or RAM, so both counts are 0.
            Assert.Equal("0", monitor.MonitorResults["coresRequired"]);
            Assert.Equal("0", monitor.MonitorResults["ramRequired"]);
        }

        [Fact]
        public void RamIsShortWhenTheSensorWouldPassTheThresholdAndTheMissingGigabytesAreCounted()
        {
            // (500 MB working set + 200 + 1024) / 2048 MB = 0.84; 1724 / 0.8 needs 3 GB of the 2.
            PerformanceMonitor monitor = monitorWith(cores: 4, memoryInMB: 2048, freeHDDInGB: 100, cpu: 10, workingSetInMB: 500, ldapSearches: 0);

            // RAM fails while CPU still passes, since each resource is judged on its own.
            monitor.checkCompatability(0.8f);

            Assert.False(monitor.dcAgentRamCompliant);
            Assert.Equal(1, monitor.additionalRamRequired);
            Assert.True(monitor.dcAgentCpuCompliant);
        }

        [Fact]
        public void CpuIsShortWhenTheBusiestSampleWithTheSensorsLoadPassesTheThresholdAndTheMissingCoresAreCounted()
        {
            // 70% busy and 1000 LDAP searches/sec, a whole core for the sensor: 0.7 + 1 / 4 cores = 0.95;
            // (0.7 * 4 + 1) / 0.8 needs 5 cores of the 4.
            PerformanceMonitor monitor = monitorWith(cores: 4, memoryInMB: 16384, freeHDDInGB: 100, cpu: 70, workingSetInMB: 1000, ldapSearches: 1000);

            // Only the cores are counted as missing here, one beyond the four present.
            monitor.checkCompatability(0.8f);

            Assert.False(monitor.dcAgentCpuCompliant);
            Assert.Equal(1, monitor.additionalCoresRequired);
        }

        [Fact]
        public void ASingleCoreIsNeverEnough()
        {
            // The core is only 1% busy and there are no LDAP searches.
            PerformanceMonitor monitor = monitorWith(cores: 1, memoryInMB: 16384, freeHDDInGB: 100, cpu: 1, workingSetInMB: 1000, ldapSearches: 0);

            monitor.checkCompatability(0.8f);

            Assert.False(monitor.dcAgentCpuCompliant);
            // The lone core fails, yet no missing core is counted, so the rejection is a rule of
            // its own and not the sum that sizes extra cores.
            Assert.Equal(0, monitor.additionalCoresRequired);
        }

        /// <summary>
        /// Rows 24.9 and 25 show the 25 GB limit is inclusive.
        /// </summary>
        [Theory]
        [InlineData(24.9, false)]
        [InlineData(25, true)]
        public void TheDiskNeeds25GigabytesFree(double freeHDDInGB, bool compliant)
        {
            PerformanceMonitor monitor = monitorWith(cores: 4, memoryInMB: 16384, freeHDDInGB: freeHDDInGB, cpu: 10, workingSetInMB: 1000, ldapSearches: 0);

            monitor.checkCompatability(0.8f);

            Assert.Equal(compliant, monitor.dcAgentDiskCompliant);
        }

        [Fact]
        public void MovingAveragesSpanFiveSamplesAndTheirMaximumIsKept()
        {
            // Seven samples give three five-sample windows, 1–5, 2–6 and 3–7, averaging 3, 4 and
            // 5, so the maximum is 5 and the plain average is 28 / 7 = 4.
            GivenCounter counter = new GivenCounter("x", 1, 2, 3, 4, 5, 6, 7);
            // Four samples fill no window, so the moving averages are empty and the maximum is 0,
            // while Average is still 10 / 4 = 2.5.
            GivenCounter tooFew = new GivenCounter("y", 1, 2, 3, 4);

            Assert.Equal(new float[] { 3, 4, 5 }, counter.movingAverageValues);
            Assert.Equal(5, counter.maximumAverage);
            Assert.Equal(4, counter.Average);
            Assert.Empty(tooFew.movingAverageValues);
            Assert.Equal(0, tooFew.maximumAverage);
            Assert.Equal(2.5f, tooFew.Average);
        }

        [Fact]
        public void ADCWhoseNameDoesNotResolveIsUnavailableWithItsReason()
        {
            MainWindow window = openWindow();
            Private.Set(window, "Frequency", 1);

            // The unresolvable name yields null instead of a monitor, and its reason is recorded
            // under that name.
            Assert.Null(Private.Call(window, "createPerformanceMonitorForDC", "nosuch.invalid"));

            Assert.Equal("Failed to initialize monitor for this DC", Private.Get<Dictionary<string, string>>(window, "unAvailableDcs")["nosuch.invalid"]);
            UiThread.Run(() => window.Dispose());
        }

        [Fact]
        public void WhenTheFirstCheckedDCCannotBeReadTheRequirementsCheckSaysSo()
        {
            MainWindow window = openWindow();
            ADTreeForm tree = UiThread.Run(() => new ADTreeForm());
            // CheckedDCs is set by reflection so that the unreadable name comes first, ahead of
            // the readable dc1.
            Private.Set(tree, "CheckedDCs", new List<string> { "nosuch.invalid", "dc1.corp.test" });
            Private.Set(window, "adTreeForm", tree);

            Assert.False((bool)Private.Call(window, "userCanReadPerformanceCounters"));

            // The check returns false and writes its error into the label, which is read through
            // the UI thread.
            Assert.StartsWith("An error has occurred", UiThread.Run(() => Private.Get<Label>(window, "label_CheckingRequirements").Text));
            UiThread.Run(() => window.Dispose());
        }

        [Fact]
        public void TheStateFileKeepsTheMonitorsAndTheirSamples()
        {
            PerformanceMonitor monitor = new PerformanceMonitor("dc1.corp.test");
            // One sample is taken, so the round trip must keep a sample count of 1 as well as the
            // counter names; dc2 goes in unsampled.
            monitor.sample();

            SerializerUtils.WriteStateToFile(new List<PerformanceMonitor> { monitor, new PerformanceMonitor("dc2.corp.test") });
            List<PerformanceMonitor> read = SerializerUtils.ReadPerformanceMonitorsFromFile();

            Assert.Equal(new[] { "dc1.corp.test", "dc2.corp.test" }, read.Select(m => m.DomainController));
            Assert.Equal(monitor.PerformanceCounters.Select(counter => counter.counterName), read[0].PerformanceCounters.Select(counter => counter.counterName));
            Assert.Equal(1, read[0].sampleCounter);
        }

        [Fact]
        public void ADCWithFewerThanFiveSamplesIsUnavailableAndLeavesTheResults()
        {
            MainWindow window = openWindow();
            // With the countdown already marked done, monitoring dc1 ends before five samples, so
            // dc1 is listed as unavailable and never reaches the results.
            Private.Set(window, "timerIsDown", true);

            Private.Call(window, "startMonitoringDomainController", "dc1.corp.test");

            Assert.Equal("Not enough samples taken", Private.Get<Dictionary<string, string>>(window, "unAvailableDcs")["dc1.corp.test"]);
            Assert.Empty(Private.Get<List<PerformanceMonitor>>(window, "PerformanceMonitorsResults"));
            UiThread.Run(() => window.Dispose());
        }

        [Fact]
        public void TheCountdownShowsDaysHoursMinutesAndSecondsAndEndsTheScanAtZero()
        {
            MainWindow window = openWindow();
            UiThread.Run(() =>
            {
                // 90062 s is 86400 + 3600 + 60 + 2, one second more than 1 day, 1 hour, 1 minute,
                // 1 second; the tick subtracts that second before formatting, giving 01 in every
                // field.
                Private.Set(window, "secondsLeftToRun", 90062);
                Private.Call(window, "sizingToolCountDownTimer_Tick", null, EventArgs.Empty);
                Assert.Equal("01    :    01    :    01    :    01", Private.Get<Label>(window, "downCounterLabel").Text);
                Assert.False(Private.Get<bool>(window, "timerIsDown"));

                // From 1 the tick reaches zero, which marks the timer done and swaps the countdown
                // for the processing message.
                Private.Set(window, "secondsLeftToRun", 1);
                Private.Call(window, "sizingToolCountDownTimer_Tick", null, EventArgs.Empty);
                Assert.True(Private.Get<bool>(window, "timerIsDown"));
                Assert.StartsWith("Falcon Identity Protection Deployment Planner is processing data", Private.Get<Label>(window, "downCounterLabel").Text);
                window.Dispose();
            });
        }

        [Fact]
        public void TheFiveMinuteScanSamplesEveryThreeSeconds()
        {
            MainWindow window = openWindow();
            UiThread.Run(() =>
            {
                // Index 4 gives 300 seconds at 3000 ms per sample, so 300000 / 3000 = 100 samples.
                Private.Get<ComboBox>(window, "chooseHowLongDropList").SelectedIndex = 4;
                Private.Call(window, "updateTimeToRun");
                Assert.Equal(300, Private.Get<int>(window, "secondsLeftToRun"));
                Assert.Equal(3000, Private.Get<int>(window, "Frequency"));
                Assert.Equal(100, Private.Get<int>(window, "numberOfSamplesToTake"));
                Assert.Equal("5 minutes", Private.Get<string>(window, "scanTime"));

                // 3661 s is 1 hour, 1 minute and 1 second, and a count of one takes the singular
                // unit name.
                Private.Call(window, "updateScanTime", 3661);
                Assert.Equal("0 days 1 hour 1 minute 1 second", Private.Get<string>(window, "scanTime"));
                window.Dispose();
            });
        }
    }
}
