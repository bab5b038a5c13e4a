/*
 * Runs a step-by-step window that measures the load on domain controllers and reports whether each
 * one can host a DC sensor. A state machine chooses the visible panel and progress step. The
 * chosen domain is loaded into an AD tree form on a background task. One thread per checked DC
 * then samples performance counters into shared lists guarded by a lock, while a countdown timer
 * decides when sampling stops. When all threads have ended, the per-DC results are filtered,
 * summed across DCs, merged with the unreachable DCs, and rendered as an HTML summary that can
 * also be exported as a ZIP of CSV, summary text and log.
 */
namespace WeakPasswords
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Threading.Tasks;
    using System.Management;
    using System.Linq;
    using System.Diagnostics.Eventing.Reader;
    using System.DirectoryServices.AccountManagement;
    using System.ComponentModel;
    using System.Reflection;
    using System.DirectoryServices;
    using System.Net.Sockets;
    using System.Threading;
    using System.IO;
    using System.IO.Compression;
    using System.Drawing.Drawing2D;
    using System.Web;
    using System.Web.Script.Serialization;
    using System.Runtime.InteropServices;
    using WeakPasswords.Html;

    public partial class MainWindow : Form
    {
        #region Fields

        /// <summary>
        /// Static, so every instance shares it; the constructor overwrites it each time a window is
        /// built.
        /// </summary>
        public static Build CurrentBuild { get; set; }

        /// <summary>
        /// SetProgressPanelState chooses between these two colors and black for each progress step
        /// label.
        /// </summary>
        readonly Color ProgressLabelNotYetExecutedColor = Color.FromArgb(97, 105, 117);
        readonly Color ProgressLabelExecutedColor = Color.FromArgb(130, 133, 138);

        /// <summary>
        /// Maps a counter name such as LDAP Searches/sec to the total over all sampled DCs divided
        /// by the average sample count. calculateAggregatedResults fills it and
        /// prepareSizingToolResultsPanel reads it, treating a missing name as 0.
        /// </summary>
        private Dictionary<string, float> AggregatedResultsDictionary = new Dictionary<string, float>();

        /// <summary>
        /// Holds one string dictionary per CSV row. processResults builds it from the non-empty
        /// monitor results, followed by one NA row for each unavailable DC.
        /// </summary>
        private List<Dictionary<string, string>> resultsDictionaryList = new List<Dictionary<string, string>>();

        /// <summary>
        /// Maps a DC name to the reason it yielded no results. The reason becomes the CSV error
        /// column and the text of the Unavailable row on the results page.
        /// </summary>
        private Dictionary<string, string> unAvailableDcs = new Dictionary<string, string>();

        /// <summary>
        /// Monitors of the current scan. Each sampling thread adds its own monitor and removes it
        /// again if the DC proves unreachable or has too few samples, always under the
        /// synchronization lock.
        /// </summary>
        private List<PerformanceMonitor> PerformanceMonitorsResults = new List<PerformanceMonitor>();

        private List<string> compliantDCs = new List<string>();
        private List<string> incompliantDCs = new List<string>();

        /// <summary>
        /// Resource share passed to checkCompatability. It is reset to 0.8 before each scan, which
        /// matches the 80% the summary text states.
        /// </summary>
        private float sizingToolMaximumResourcesPercentage = 0.8f;
        int Frequency = 60 * 1000;                                                                              // Amount of milliseconds to wait between samples
        public string VERSION = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        StateMachine stateMachine = new StateMachine();

        /// <summary>
        /// WM_NCLBUTTONDOWN is the Win32 message for a left button press in a window's non-client
        /// area, for use with the user32 SendMessage and ReleaseCapture imports below.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        internal const int ScrollHeightPadding = 20;                                                            // Pixels kept under a web page
        /// <summary>
        /// Counts the wake-ups of waitForThreadsAndWriteStateToFile between saves of
        /// PerformanceMonitorsResults to the state file.
        /// </summary>
        private const int SLEEPS_BETWEEN_STATE_FILE_WRITES = 20;
        /// <summary>
        /// A DC with less free disk space than this is only logged, and sampling it still goes on.
        /// </summary>
        private const int FREE_SPACE_REQUIRED_IN_HARD_DISK_IN_GB = 10;
        internal const int COMPUTERS_COUNT_WARNING_THRESHOLD = 1000;

        /// <summary>
        /// Filled once by initCollections; maps each wizard state to its panel, button texts and
        /// progress step.
        /// </summary>
        private Dictionary<StateMachine.State, StateDescription> stateToDescription;
        /// <summary>
        /// Has no entry for None, so when the state is None no label matches the current step.
        /// </summary>
        private Dictionary<ProgressPanelState, Label> progressLabels;

        private ADTreeForm adTreeForm;
        private OrganizationalUnitsTreeViewForm OU_Options;
        private EulaForm eulaForm;

        private List<int> ChildProcesses = new List<int>();
        /// <summary>
        /// Guards PerformanceMonitorsResults, unAvailableDcs and the state-file writes, which are
        /// shared by the sampling threads, the waiting thread and monitor creation.
        /// </summary>
        private readonly object synchronization = new object();

        /// <summary>
        /// The countdown tick sets this when time runs out, and every sampling loop and
        /// monitor-creation loop reads it. It is volatile so those threads see the change without a
        /// lock.
        /// </summary>
        private volatile bool timerIsDown;
        /// <summary>
        /// Total and remaining scan seconds. The stop button sets the remaining count to 0 so that
        /// the next tick ends the scan.
        /// </summary>
        private int secondsToRun;
        private int secondsLeftToRun;
        /// <summary>
        /// Number of sampling failures a DC may have before it is marked unreachable;
        /// updateTimeToRun sets it to 60.
        /// </summary>
        private int maxNumberOfTriesToReachDC;
        private int numberOfSamplesToTake;
        /// <summary>
        /// Text shown as the scan time: the selected drop-down entry, or the elapsed time when the
        /// scan is stopped early.
        /// </summary>
        private string scanTime;

        /// <summary>
        /// Maps each placeholder token to its value; prepareSizingToolResultsPanel fills it and
        /// getSummaryText applies it.
        /// </summary>
        private Dictionary<string, string> sizingToolResultsDict = new Dictionary<string, string>();
        /// <summary>
        /// calculateGeneralCounters sets these on its own thread; they stay 0 if that lookup never
        /// succeeds.
        /// </summary>
        private int sizingToolNumberOfUsers;
        private int sizingToolNumberOfTotalComputers;
        /// <summary>
        /// Cleared at the start of each scan and set once a ZIP export has been written.
        /// </summary>
        private bool resultsZipDownloaded;

        private int numberOfComputersBeingScanned;
        private bool runTests;

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll")]
        private static extern bool ReleaseCapture();

        public enum Build
        {
            ForSales,
            FalconIdentityProtectionDeploymentPlanner
        }

        /// <summary>
        /// The steps of the progress panel, in flow order; None hides the panel.
        /// </summary>
        public enum ProgressPanelState
        {
            None,
            ChooseDomain,
            CheckRequirements,
            ChooseHowLong,
            Scan,
            Results
        }

        #endregion Fields
        #region Constructors

        /// <summary>
        /// InitializeComponent must run first, because the steps below subscribe to and size the
        /// designer's controls, and initCollections stores references to them.
        /// </summary>
        public MainWindow(Build currentBuild)
        {
            CurrentBuild = currentBuild;
            InitializeComponent();

            initNextButton();
            initEulaWebContent();

            initCollections(out stateToDescription, out progressLabels);

            // Mouse presses on either the header panel or its label go to HeaderMouseDown.
            headerPanel.MouseDown += new MouseEventHandler(HeaderMouseDown);
            headerToolLabel.MouseDown += new MouseEventHandler(HeaderMouseDown);
            displayPanel.Width = this.Width;
            displayPanel.Location = new Point(0, displayPanel.Location.Y);

            // These handlers read stateMachine.CurrentState at the moment a panel's visibility
            // changes, so the state must already be updated when a panel is shown or hidden.
            sizingToolStarterPanel.VisibleChanged += new EventHandler(SizingToolStarterPanel_VisibleChanged);
            sizingToolChooseDCPanel.VisibleChanged += new EventHandler(SizingToolChooseDCPanel_VisibleChanged);
            sizingToolChooseHowLongPanel.VisibleChanged += new EventHandler(SizingToolChooseHowLongPanel_VisibleChanged);
            sizingToolResultsPanel.VisibleChanged += new EventHandler(SizingToolResultsPanel_VisibleChanged);
        }

        #endregion Constructors

        /// <summary>
        /// Called from the sampling threads, the countdown tick and the AD tree callbacks; on the
        /// UI thread the action simply runs inline.
        /// </summary>
        private void uiThreadInvoke(Action action)
        {
            // Invoke waits for the UI thread, so a worker sees the outcome of its action.
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }

        private void initNextButton()
        {
            // Both back buttons lead to the same moveBack handler.
            nextButton.Click += new EventHandler(moveNext);
            textedBackButton.Click += new EventHandler(moveBack);
            noTextBackButton.Click += new EventHandler(moveBack);
        }

        private void initEulaWebContent()
        {
            // The page is sized once, here, to the browser height minus ScrollHeightPadding.
            eulaWebBrowser.DocumentText = new EulaHtmlContent(eulaWebBrowser.Height - ScrollHeightPadding).ToString();
        }

        /// <summary>
        /// States that share a panel show different parts of it, see the VisibleChanged handlers.
        /// </summary>
        private void initCollections(out Dictionary<StateMachine.State, StateDescription> stateToDescription, out Dictionary<ProgressPanelState, Label> progressLabels)
        {
            // Eula and SizingToolStarter share the starter panel, ChooseDomain and
            // CheckRequirements share the DC panel, ChooseHowLong and Working share the how-long
            // panel, and Results and ThankYou share the results panel. Along the flow, the
            // progress steps follow the enum order and never move backwards.
            stateToDescription = new Dictionary<StateMachine.State, StateDescription>()
            {
                { StateMachine.State.Eula, new StateDescription { Panel = sizingToolStarterPanel, NextButtonText = "Accept", BackButtonText = "Decline", ProgressPanelState = ProgressPanelState.None } },
                { StateMachine.State.SizingToolStarter, new StateDescription { Panel = sizingToolStarterPanel, NextButtonText = "Get Started", HideBackButton = true, ProgressPanelState = ProgressPanelState.None } },
                { StateMachine.State.SizingToolChooseDomain, new StateDescription { Panel = sizingToolChooseDCPanel, NextButtonText = "Next", ProgressPanelState = ProgressPanelState.ChooseDomain } },
                { StateMachine.State.SizingToolCheckRequirements, new StateDescription { Panel = sizingToolChooseDCPanel, HideBackButton = true, ProgressPanelState = ProgressPanelState.CheckRequirements } },
                { StateMachine.State.SizingToolChooseHowLong, new StateDescription { Panel = sizingToolChooseHowLongPanel, NextButtonText = "Start Scan", ProgressPanelState = ProgressPanelState.ChooseHowLong } },
                { StateMachine.State.SizingToolWorking, new StateDescription { Panel = sizingToolChooseHowLongPanel, ProgressPanelState = ProgressPanelState.Scan } },
                { StateMachine.State.SizingToolResults, new StateDescription { Panel = sizingToolResultsPanel, NextButtonText = "Next", ProgressPanelState = ProgressPanelState.Results } },
                { StateMachine.State.SizingToolThankYouOfferInspector, new StateDescription { Panel = sizingToolResultsPanel, ProgressPanelState = ProgressPanelState.Results } }
            };

            // With None, no key equals or is smaller than the state, so every label takes the not
            // yet executed color while the panel is hidden.
            progressLabels = new Dictionary<ProgressPanelState, Label>()
            {
                { ProgressPanelState.ChooseDomain, progressLabel_ChooseDomain },
                { ProgressPanelState.CheckRequirements, progressLabel_CheckRequirements },
                { ProgressPanelState.ChooseHowLong, progressLabel_ChooseHowLong },
                { ProgressPanelState.Scan, progressLabel_Scan },
                { ProgressPanelState.Results, progressLabel_Results }
            };
        }

        /// <summary>
        /// Steps before the current one take the executed color, the current one black and the
        /// later ones the not yet executed color.
        /// </summary>
        private void SetProgressPanelState(ProgressPanelState progressPanelState)
        {
            // Labels are compared in the enum's declared order. For example, at Scan the steps
            // ChooseDomain through ChooseHowLong get the executed color, Scan is black, and
            // Results gets the not yet executed color.
            progressPanel.Visible = progressPanelState != ProgressPanelState.None;
            foreach (KeyValuePair<ProgressPanelState, Label> progressLabel in progressLabels)
            {
                progressLabel.Value.ForeColor = progressLabel.Key < progressPanelState ? ProgressLabelExecutedColor
                    : progressLabel.Key == progressPanelState ? Color.Black : ProgressLabelNotYetExecutedColor;
            }
        }

        /// <summary>
        /// In every state other than SizingToolChooseDomain the button is enabled, whatever the
        /// text box holds.
        /// </summary>
        private void nextButtonValidate()
        {
            // Choosing the domain needs a domain name to look up.
            nextButton.Enabled = stateMachine.CurrentState != StateMachine.State.SizingToolChooseDomain || !string.IsNullOrEmpty(sizingToolDomainTextBox.Text);
        }

        private void sizingToolDomainTextBox_TextChanged(object sender, EventArgs e)
        {
            nextButtonValidate();
        }

        private IEnumerable<Control> PanelTwoControls()
        {
            // ToList builds a separate list, so later changes to panelTwo.Controls do not affect
            // what the caller iterates.
            return panelTwo.Controls.Cast<Control>().ToList();
        }

        /// <summary>
        /// Runs on a worker thread: one thread samples each checked DC until the countdown ends,
        /// then the results are processed and the wizard moves on to them.
        /// </summary>
        private void StartMonitoring()
        {
            // Invoke blocks until the UI thread has reset the shared lists and started the
            // countdown, so no sampling thread sees data from the previous scan.
            uiThreadInvoke(initVariablesBeforeMonitoring);

            // Creates one thread per checked DC, each capturing its own DC name. With no checked
            // DC the list is empty, the wait returns at once, and processResults finds nothing.
            List<Thread> threads = getCheckedDCNames().Select(dc => new Thread(() => startMonitoringDomainController(dc))).ToList();
            threads.forEach(thread => thread.Start());

            // Returns only after every sampling thread has ended, and each surviving monitor fills
            // its result dictionary before its thread ends, so processResults reads complete data.
            waitForThreadsAndWriteStateToFile(threads);
            processResults();
            // Called with a null sender and null arguments, from this worker thread.
            moveNext(null, null);
        }

        private bool didThreadsFinish(List<Thread> threads)
        {
            // All returns true for an empty list.
            return threads.All(thread => !thread.IsAlive);
        }

        private void SizingToolResultsPanel_VisibleChanged(object sender, EventArgs e)
        {
            // The summary text and the browser are shown only in SizingToolResults; in
            // SizingToolThankYouOfferInspector the same panel appears without them.
            sizingToolResultsAreInPanel.Visible = (stateMachine.CurrentState == StateMachine.State.SizingToolResults);
            sizingToolWebBrowser.Visible = (stateMachine.CurrentState == StateMachine.State.SizingToolResults);
        }

        private void SizingToolChooseHowLongPanel_VisibleChanged(object sender, EventArgs e)
        {
            // Both parts are shown only in SizingToolChooseHowLong, so during SizingToolWorking
            // the shared panel shows only its other controls.
            sizingToolHowLongWhitePanel.Visible = stateMachine.CurrentState == StateMachine.State.SizingToolChooseHowLong;
            sizingToolRunningDescriptionPanel.Visible = stateMachine.CurrentState == StateMachine.State.SizingToolChooseHowLong;
        }

        private void SizingToolChooseDCPanel_VisibleChanged(object sender, EventArgs e)
        {
            // Both parts are shown only in SizingToolChooseDomain; in SizingToolCheckRequirements
            // the shared panel appears without them.
            sizingToolChooseDomainWhitePanel.Visible = stateMachine.CurrentState == StateMachine.State.SizingToolChooseDomain;
            sizingToolDescribeTestsPanel.Visible = stateMachine.CurrentState == StateMachine.State.SizingToolChooseDomain;
        }

        private void SizingToolStarterPanel_VisibleChanged(object sender, EventArgs e)
        {
            // The description appears in SizingToolStarter but not in Eula, although both use this
            // panel.
            sizingToolDescriptionPanel.Visible = stateMachine.CurrentState == StateMachine.State.SizingToolStarter;
        }

        private void processResults()
        {
            // Monitors whose MonitorResults is null or empty get no CSV row, but they still take
            // part in the aggregation below.
            resultsDictionaryList = PerformanceMonitorsResults.Select(res => res.MonitorResults).Where(dict => dict != null && dict.Count > 0).ToList();

            calculateAggregatedResults();

            // Each unavailable DC then gets an NA row carrying its reason. This happens after
            // aggregation, so such DCs never affect the totals.
            foreach (string dc in unAvailableDcs.Keys)
            {
                //To identify which DCs had connection errors and not just Credentials
                unAvailableDcs.forEach(unavailableDc => Logger.WriteLine("UNAVAILABLE DC IN PROCESS RESULTS: " + unavailableDc.Key));
                resultsDictionaryList.Add(createUnavailableDcsResultsDictionary(dc));
            }

            Logger.WriteLine("[SizingTool] Finished processing results...");
        }

        /// <summary>
        /// Fills every token of the summary and shows the results page. processResults must have
        /// run first, since the aggregated figures come from it.
        /// </summary>
        private void prepareSizingToolResultsPanel()
        {
            // Cleared first, so a second call does not list any DC twice.
            compliantDCs.Clear();
            incompliantDCs.Clear();
            foreach (PerformanceMonitor monitor in PerformanceMonitorsResults)
            {
                // A DC counts as compliant only if its RAM, CPU and disk checks all passed.
                // Monitors already removed as unavailable are no longer in the list and appear in
                // neither group.
                if (monitor.dcAgentRamCompliant && monitor.dcAgentCpuCompliant && monitor.dcAgentDiskCompliant)
                    compliantDCs.Add(monitor.DomainController);
                else
                    incompliantDCs.Add(monitor.DomainController);
            }

            // A counter that no scanned DC gave, as when every DC is unavailable, counts as 0.
            Func<string, float> aggregated = counterName => AggregatedResultsDictionary.ContainsKey(counterName) ? AggregatedResultsDictionary[counterName] : 0;
            // The keys must match the placeholders in getSummaryText exactly; a token without an
            // entry stays in the text as written.
            sizingToolResultsDict["___DOMAIN_NAME___"] = TreeViewUtils.CurrentDomain;
            sizingToolResultsDict["___DEPLOYMENT_PLANNER_VERSION___"] = VERSION;
            sizingToolResultsDict["___SCAN_TIME___"] = scanTime;
            sizingToolResultsDict["___TOTAL_DC_NUMBER___"] = DomainUtils.numberOfDomainControllers.ToString();
            sizingToolResultsDict["___SCANNED_DC_NUMBER___"] = PerformanceMonitorsResults.Count.ToString();
            // The account count is users plus computers, so 1,200 users and 300 computers give
            // 1500.
            sizingToolResultsDict["___ACCOUNTS_NUMBER___"] = (sizingToolNumberOfUsers + sizingToolNumberOfTotalComputers).ToString();
            sizingToolResultsDict["___COMPUTERS_NUMBER___"] = sizingToolNumberOfTotalComputers.ToString();
            sizingToolResultsDict["___USERS_NUMBER___"] = sizingToolNumberOfUsers.ToString();
            // Sent and received packet rates are added and then formatted with no decimals, which
            // rounds: 12.6 + 30.5 = 43.1 is shown as 43.
            sizingToolResultsDict["___AGGREGATED_PPS___"] = string.Format("{0:0}", aggregated("Packets Sent/sec") + aggregated("Packets Received/sec"));
            sizingToolResultsDict["___LDAP_BIND___"] = string.Format("{0:0}", aggregated("LDAP Successful Binds/sec"));
            sizingToolResultsDict["___LDAP_SEARCH___"] = string.Format("{0:0}", aggregated("LDAP Searches/sec"));
            sizingToolResultsDict["___KERB_AUTH___"] = string.Format("{0:0}", aggregated("KDC AS Requests"));
            sizingToolResultsDict["___KERB_SERVICE_ACCESS___"] = string.Format("{0:0}", aggregated("KDC TGS Requests"));
            sizingToolResultsDict["___NTLM_AUTH___"] = string.Format("{0:0}", aggregated("NTLM Authentications"));
            sizingToolResultsDict["___NUM_OF_COMPLIANT_DCS___"] = compliantDCs.Count.ToString();

            // The summary text is HTML-encoded and wrapped in pre, so its line breaks and symbols
            // such as # and < show as written.
            CollapsableCardHtmlContent summaryCard = new CollapsableCardHtmlContent("Summary",
                new CardInnerTitle(compliantDCs.Count, PerformanceMonitorsResults.Count, "of the scanned domain controllers are compliant with the DC sensor"),
                false, string.Format("<pre>{0}</pre>", HttpUtility.HtmlEncode(getSummaryText())));

            // Rows list the compliant DCs first, then the non-compliant ones, then the unavailable
            // DCs with their recorded reason.
            IEnumerable<string> dcRows = compliantDCs.Select(dc => TableHtmlContent.createTableRow(dc, "Compliant"))
                .Concat(incompliantDCs.Select(dc => TableHtmlContent.createTableRow(dc, "Not compliant")))
                .Concat(unAvailableDcs.Select(dc => TableHtmlContent.createTableRow(dc.Key, "Unavailable: " + dc.Value)));
            CollapsableCardHtmlContent domainControllersCard = new CollapsableCardHtmlContent("Domain Controllers",
                new CardInnerTitle(PerformanceMonitorsResults.Count, DomainUtils.numberOfDomainControllers, "of the domain controllers were scanned"),
                true, new ScrollableTableHtmlContent("Domain Controller", "Result", dcRows).ToString());

            // The page height is the browser's current height minus ScrollHeightPadding.
            sizingToolWebBrowser.DocumentText = new ResultsHtmlContent(sizingToolWebBrowser.Height - ScrollHeightPadding,
                new AccordionHtmlContent(new[] { summaryCard, domainControllersCard }).ToString()).ToString();
        }

        private void waitForThreadsAndWriteStateToFile(List<Thread> threads)
        {
            // With the default Frequency of 60,000 ms, saves happen every 20 × 60,000 = 1,200,000
            // ms, which is 20 minutes; with the 3,000 ms Frequency of the shortest scan, every 60
            // s. Thread completion is checked only after a full sleep, so results can wait up to
            // one Frequency after the last thread ends.
            int numOfTimeStateWasNotWrittenToFile = 0;
            while (!didThreadsFinish(threads))
            {
                Thread.Sleep(Frequency);
                // The state file is written only on every SLEEPS_BETWEEN_STATE_FILE_WRITES-th
                // wake-up, and each wake-up is one Frequency apart, so saves happen every
                // SLEEPS_BETWEEN_STATE_FILE_WRITES × Frequency milliseconds.
                if (++numOfTimeStateWasNotWrittenToFile % SLEEPS_BETWEEN_STATE_FILE_WRITES == 0)
                {
                    // Locked so that no sampling thread adds or removes a monitor while the list
                    // is being serialised.
                    lock (synchronization)
                    {
                        SerializerUtils.WriteStateToFile(PerformanceMonitorsResults);
                    }
                }
            }
        }
        private void startMonitoringDomainController(string dc)
        {
            // A null monitor means creation failed, and createPerformanceMonitorForDC has already
            // recorded the reason in unAvailableDcs, so the thread just ends.
            PerformanceMonitor monitor = createPerformanceMonitorForDC(dc);
            if (monitor == null)
            {
                return;
            }
            if (monitor.FreeHDDInGB < FREE_SPACE_REQUIRED_IN_HARD_DISK_IN_GB)
            {
                Logger.WriteLine(
                        "{0} has only {1}GB free in hard disk, in order to install DC-Sensor at least {2}GB free is required",
                        dc, monitor.FreeHDDInGB, FREE_SPACE_REQUIRED_IN_HARD_DISK_IN_GB);
            }
            int iteration = 0;
            // The monitor is added before its first sample, so a state-file write can include it;
            // it is removed again below if it proves unusable.
            lock (synchronization)
            {
                PerformanceMonitorsResults.Add(monitor);
            }
            while (!timerIsDown)
            {
                Logger.WriteLine("Sampling monitor {0} - iteration {1}", dc, iteration);
                // The post-increment compares the old value, so this runs once, on the sixth pass.
                // The stop button therefore appears only after some DC has completed five sampling
                // passes.
                if (iteration++ == 5)
                {
                    // Locking the button makes the visibility check and the show step one unit
                    // across threads, so threads arriving together show it once. The button stays
                    // hidden if the countdown has already finished.
                    lock (stopScanningButton)
                    {
                        Logger.WriteLine("{0}: Reached 5 samples and acquired lock", dc);
                        if (!stopScanningButton.Visible && secondsLeftToRun > 0)
                        {
                            uiThreadInvoke(() =>
                            {
                                stopScanningButton.Visible = true;
                            });
                            Logger.WriteLine("{0} UI updated (203)", dc);
                        }
                        Logger.WriteLine("{0} releasing lock", dc);
                    }
                }
                try
                {
                    // Sampling holds the monitor's own lock, so other code that locks the same
                    // monitor cannot run at the same time.
                    lock (monitor)
                    {
                        monitor.sample();
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Error: Monitor for {0} - sampling error: {1}", monitor.DomainController, e.ToString());

                    // Failures add up over the whole scan and are not reset here. With the 60-try
                    // limit and the default 60 s Frequency, a DC that fails every time is dropped
                    // after about an hour.
                    monitor.numberOfTriesToReachDC++;
                    Logger.WriteLine("[SizingTool] Checking if to retry for DC {0}: numberOfTriesToReachDC: {1} maxNumberOfTriesToReachDC: {2}", monitor.DomainController, monitor.numberOfTriesToReachDC, maxNumberOfTriesToReachDC);
                    if (monitor.numberOfTriesToReachDC >= maxNumberOfTriesToReachDC)
                    {
                        Logger.WriteLine("Monitor for {0} - monitor.numberOfTriesToReachDC={1} - DC is unreachable", monitor.DomainController, monitor.numberOfTriesToReachDC);
                        lock (synchronization)
                        {
                            // The DC moves from the results list to the unavailable map, and the
                            // thread ends without the compliance check.
                            unAvailableDcs.Add(monitor.DomainController, "DC is unreachable");
                            PerformanceMonitorsResults.Remove(monitor);
                        }

                        return;
                    }
                    else if (timerIsDown)
                    {
                        // Once the timer is down the loop stops instead of sleeping again, and the
                        // sample count check below decides the outcome.
                        Logger.WriteLine("Monitor for {0} - sampling error - timer is down", monitor.DomainController);
                        break;
                    }
                }
                Logger.WriteLine("Done with iteration {0}, Sleeping for {1}", iteration, Frequency);
                // The thread also sleeps after a failure, so a failing DC is retried once per
                // Frequency.
                Thread.Sleep(Frequency);
            }
            // A scan stopped early, or a DC that failed often, can leave the monitor's
            // sampleCounter below 5. Such a DC is reported as unavailable rather than judged.
            if (monitor.sampleCounter < 5)
            {
                Logger.WriteLine("[SizingTool] Not enough samples for DC {0}", monitor.DomainController);
                lock (synchronization)
                {
                    unAvailableDcs.Add(monitor.DomainController, "Not enough samples taken");
                    PerformanceMonitorsResults.Remove(monitor);
                }
                return;
            }

            lock (synchronization)
            {
                unAvailableDcs.forEach(unavailableDc => Logger.WriteLine("Unavailable DC: " + unavailableDc.Key));
            }

            Logger.WriteLine("[SizingTool] Processing results of {0}", monitor.DomainController);
            // These run on this sampling thread before it ends, so the waiting loop treats the
            // thread as alive until the compliance flags and the result dictionary are ready.
            monitor.checkCompatability(sizingToolMaximumResourcesPercentage);
            monitor.fillResultsDictionary();
            Logger.WriteLine("[SizingTool] Finished processing results of {0}", monitor.DomainController);
        }

        private void validateAdTreeFormInitialization()
        {
            // Builds the tree form on demand when initADTree has not already made one.
            if (adTreeForm == null)
            {
                Logger.WriteLine("AD Tree was not initialized, initializing now");
                adTreeForm = new ADTreeForm();
            }
        }

        /// <summary>
        /// The DC name must contain a dot; the text before the first dot, upper-cased, becomes
        /// dcName, so dc01.corp.example gives DC01. Every metric is NA, and error takes the reason
        /// stored for this DC, so unAvailableDcs must already hold an entry for it. The 24 keys
        /// follow the order of the CSV header columns.
        /// </summary>
        private Dictionary<string, string> createUnavailableDcsResultsDictionary(string dc)
        {   
            return new Dictionary<string, string>()
                        {
                            {"dcName", dc.Substring(0, dc.IndexOf('.')).ToUpper()}, 
                            {"cpu_Usage", "NA"}, 
                            {"totalRAM", "NA"}, 
                            {"totalHDD", "NA"}, 
                            {"freeHDD", "NA"}, 
                            {"dcAgentCompatible", "NA"}, 
                            {"cpuCompatible", "NA"}, 
                            {"numberOfCores", "NA"},
                            {"coresRequired", "NA"}, 
                            {"ramCompatible", "NA"}, 
                            {"ramRequired", "NA"}, 
                            {"diskCompatible", "NA"}, 
                            {"samplesTaken", "NA"}, 
                            {"ramPeak", "NA"}, 
                            {"cpuPeak", "NA"}, 
                            {"ldapSearch", "NA"}, 
                            {"ldapSuccessfulBinds", "NA"}, 
                            {"packetsSent", "NA"}, 
                            {"packetsReceived", "NA"}, 
                            {"kdcASRequests", "NA"},  
                            {"kdcTGSRequests", "NA"}, 
                            {"ntlmAuthentications", "NA"}, 
                            {"nicNumber", "NA"}, 
                            {"error", @unAvailableDcs[dc]}
                        };
        }

        private void initVariablesBeforeMonitoring()
        {
            // A scan started again after Back from the results begins without the last one's.
            timerIsDown = false;
            // Clearing AggregatedResultsDictionary is required, because calculateAggregatedResults
            // uses Add, which throws on a key already present.
            PerformanceMonitorsResults.Clear();
            unAvailableDcs.Clear();
            AggregatedResultsDictionary.Clear();
            resultsZipDownloaded = false;
            // Sets the run time, sample count and retry limit from the drop-down before the
            // countdown starts.
            updateTimeToRun();
            sizingToolMaximumResourcesPercentage = 0.8f;
            sizingToolCountDownTimer.Start();
            panelTimer.Visible = true;
        }

        /// <summary>
        /// Creates monitors for a list of DCs over up to three rounds and returns only those that
        /// were created.
        /// </summary>
        internal List<PerformanceMonitor> createPerformanceMonitors(List<string> domainControllers)
        {
            List<PerformanceMonitor> monitors = new List<PerformanceMonitor>();
            List<string> dcsToHandle = new List<string>(domainControllers);
            // Each round calls createPerformanceMonitorForDC, which itself tries up to five times,
            // so one DC can be tried up to 15 times.
            int maximumTriesToCreateMonitor = 3;
            int counter = 0;

            List<string> dcsToRetry = new List<string>();

            // Stops once every DC has a monitor, the countdown has ended, or three rounds have
            // passed.
            while (dcsToHandle.Any() && !timerIsDown && counter < maximumTriesToCreateMonitor)
            {
                Logger.WriteLine("Starting to create monitors for {0} DCs, attempt {1}", dcsToHandle.Count, counter);
                dcsToRetry.Clear();

                foreach (string dc in dcsToHandle)
                {
                    Logger.WriteLine("Creating monitor for DC {0}", dc);
                    PerformanceMonitor monitor = createPerformanceMonitorForDC(dc);
                    if (monitor == null)
                    {
                        Logger.WriteLine("Adding DC {0} to retry list", dc);
                        dcsToRetry.Add(dc);
                        continue;
                    }
                    Logger.WriteLine("Adding DC {0} to handled list", dc);
                    // The round number is stored as tries already spent, so a DC first reached in
                    // the third round starts with 2.
                    monitor.numberOfTriesToReachDC = counter;
                    monitors.Add(monitor);
                    // An earlier round may have recorded this DC as failed to initialize.
                    unAvailableDcs.Remove(dc);
                }
                counter++;
                dcsToHandle.Clear();
                // Only the DCs that failed this round are tried in the next round, after one
                // Frequency of sleep.
                dcsToHandle.AddRange(dcsToRetry);
                if (dcsToHandle.Any())
                {
                    Logger.WriteLine("Sleeping for {0} after {1} failures in creating monitors", Frequency, dcsToHandle.Count);
                    Thread.Sleep(Frequency);
                }
            }

            // DCs still failing after the last round, or when the countdown ended, get the
            // unreachable reason, which replaces the initialize-failure text. For example, if A
            // succeeds in round 0 and B fails all three rounds, the result holds A's monitor and B
            // is marked unreachable.
            foreach (string dc in dcsToRetry)
            {
                unAvailableDcs[dc] = "DC is unreachable";
            }

            Logger.WriteLine("Done creating monitors. Created {0}/{1}", monitors.Count, domainControllers.Count);
            return monitors;
        }
        /// <summary>
        /// Returns a new monitor, or null after recording a reason for the DC in unAvailableDcs.
        /// </summary>
        internal PerformanceMonitor createPerformanceMonitorForDC(string domainController)
        {
            int maxNumberOfTriesToCreateMonitor = 5;
            int numberOfCreationTries = 0;
            // With the post-increment the body runs at most five times, and the sleep happens only
            // between tries, never after the last one.
            while (numberOfCreationTries++ < maxNumberOfTriesToCreateMonitor)
            {
                try
                {
                    return new PerformanceMonitor(domainController);
                }
                catch (Exception ex)
                {
                    // Only a Win32Exception whose message contains Access is denied is treated as
                    // a permission error; any other exception is retried.
                    if (ex is Win32Exception && ex.Message.Contains("Access is denied"))
                    {
                        Logger.WriteLine("[SizingTool]: User does not have permissions to run Deployment Planner\r\nException: {0}", ex);
                        // Serialises threads that hit a permission error at the same time, so that
                        // each one's request to show the dialog and close the form is made in
                        // turn. The form is closing, so this DC is not tried again.
                        lock (synchronization)
                        {
                            popPermissionDeniedErrorBox();
                        }
                        break;
                    }

                    // No sleep follows the fifth failure. With the default Frequency, a DC that
                    // fails every try costs four minutes of sleep.
                    if (numberOfCreationTries < maxNumberOfTriesToCreateMonitor)
                    {
                        Logger.WriteLine("[SizingTool] Retrying to initialize PerformanceMonitor for DC: {0}\r\nRetry Number: {2}\r\nException: {1}", domainController, ex, numberOfCreationTries);
                        Thread.Sleep(Frequency);
                    }
                    else
                    {
                        Logger.WriteLine("[SizingTool] Failed to initialize PerformanceMonitor for DC {0}, {1}", domainController, ex);
                    }
                }
            }
            // Reached after all tries fail or after a permission error. The indexer overwrites any
            // earlier reason for the DC.
            lock (synchronization)
            {
                unAvailableDcs[domainController] = "Failed to initialize monitor for this DC";
            }
            return null;
        }

        private void popPermissionDeniedErrorBox()
        {
            // The box is created on the calling thread and shown on the UI thread. Invoke keeps
            // the worker waiting until the dialog is closed and the window has been asked to
            // close.
            ErrorBox msg = new ErrorBox("User does not have permissions to run the Deployment Planner,\nplease try again with the correct permissions.", false);
            uiThreadInvoke(() =>
            {
                msg.ShowDialog();
                this.Close();
            });
        }

        /// <summary>
        /// For each counter, sums the series element by element across DCs, then divides the total
        /// of that summed series by the average sample count.
        /// </summary>
        private void calculateAggregatedResults()
        {
            Logger.WriteLine("[SizingTool] Calculating aggregated domain results");

            Dictionary<string, float[]> movingAvgResults = new Dictionary<string, float[]>();

            // With no monitor left in PerformanceMonitorsResults the average is 0. The cast
            // truncates, for example samples of 5, 6 and 6 average 5.67 and become 5.
            int avgOfNumberSamplesTaken = (int)PerformanceMonitorsResults.Select(res => res.sampleCounter).DefaultIfEmpty().Average();
            Logger.WriteLine("[SizingTool] Average number of samples taken in each DC: {0}", avgOfNumberSamplesTaken);

            foreach (PerformanceMonitor res in PerformanceMonitorsResults)
            {
                Logger.WriteLine("[SizingTool] Aggregating results for DC: {0}", res.DomainController);

                foreach (PerformanceCounterWrapper counterWrapper in res.PerformanceCounters)
                {
                    // The first DC's array starts the entry for a counter, and later DCs are added
                    // to it element by element.
                    if (!movingAvgResults.ContainsKey(counterWrapper.counterName))
                    {
                        movingAvgResults.Add(counterWrapper.counterName, counterWrapper.movingAverageValues);
                    }
                    else
                    {
                        // Zip stops at the shorter array, so series of different lengths are cut:
                        // [1, 2, 3] plus [4, 5] gives [5, 7].
                        movingAvgResults[counterWrapper.counterName] = movingAvgResults[counterWrapper.counterName].Zip(counterWrapper.movingAverageValues, (x, y) => x + y).ToArray();
                    }
                }
                Logger.WriteLine("[SizingTool] Finished aggregating results for DC: {0}", res.DomainController);
            }

            // Guards the division below; a zero average only occurs when no monitor is left or
            // every monitor took no samples.
            avgOfNumberSamplesTaken = avgOfNumberSamplesTaken == 0 ? 1 : avgOfNumberSamplesTaken;

            // For example, a counter whose summed series totals 600, with an average of 6 samples,
            // gives 100. movingAvgResults keys are unique, so each name is added once to the
            // emptied target.
            movingAvgResults.forEach(kvp => AggregatedResultsDictionary.Add(kvp.Key, kvp.Value.Sum() / avgOfNumberSamplesTaken));
        }

        /// <summary>
        /// adTreeForm must already exist, which initADTree or validateAdTreeFormInitialization
        /// ensure.
        /// </summary>
        private IEnumerable<string> getCheckedDCNames()
        {
            Logger.WriteLine("Checked DCs (to monitor): {0}", string.Join(",", adTreeForm.CheckedDCs));
            Logger.WriteLine("Number of DCs to scan: {0}", adTreeForm.CheckedDCs.Count());
            return adTreeForm.CheckedDCs;
        }

        private void updateTimeToRun()
        {
            // Index 0 gives 86,400 s, 1 gives 25,200 s, 2 gives 604,800 s, 3 gives 3,600 s, and 4
            // gives 300 s with sampling every 3,000 ms. Any other index keeps the previous run
            // time.
            switch (chooseHowLongDropList.SelectedIndex)
            {
                case 0:
                    secondsToRun = 1 * 24 * 60 * 60;
                    break;
                case 1:
                    secondsToRun = 7 * 60 * 60;
                    break;
                case 2:
                    secondsToRun = 7 * 24 * 60 * 60;
                    break;
                case 3:
                    secondsToRun = 1 * 60 * 60;
                    break;
                case 4:
                    secondsToRun = 5 * 60;
                    Frequency = 3000;
                    break;
            }
            scanTime = chooseHowLongDropList.SelectedItem.ToString();
            // For example, index 3 with the default 60,000 ms gives 3,600 / 60 = 60 samples, and
            // index 4 gives 300 / 3 = 100.
            secondsLeftToRun = secondsToRun;

            // The sampling interval is turned from milliseconds into seconds before the run time is
            // divided by it; integer division truncates at each step.
            numberOfSamplesToTake = secondsLeftToRun / (Frequency / 1000);      // Max number of samples
            maxNumberOfTriesToReachDC = 60;                              // Number of tries to reach DC (Frequency = 60 sec -> 1H retries to reach DC)
            Logger.WriteLine("Going to scan for {0} seconds", secondsToRun);

        }
        /// <summary>
        /// Started from click handlers and not awaited by them; while the dialog is in use, the
        /// controls that could start it again are disabled.
        /// </summary>
        async private void initADTree(bool showADTreeForm)
        {
            try
            {
                // Runs synchronously on the UI thread, so CurrentDomain is set from the text box
                // before the check below.
                uiThreadInvoke(() =>
                {
                    if (showADTreeForm)
                    {
                        label_ChooseDC.Enabled = false;
                        showADTreePictureBox.Enabled = false;
                        nextButton.Enabled = false;
                        textedBackButton.Enabled = false;
                    }
                    TreeViewUtils.CurrentDomain = sizingToolDomainTextBox.Text;
                });
                Logger.WriteLine("CURRENT MACHINE NAME: {0}", Environment.MachineName);
                Logger.WriteLine("USER DOMAIN NAME: {0}", Environment.UserDomainName);
                Logger.WriteLine("USER NAME: {0}", Environment.UserName);

                // The tree is rebuilt only when none exists or the domain text differs from the
                // one the form holds. Equals is case-sensitive, so a change in letter case alone
                // also rebuilds it.
                if (adTreeForm == null || !adTreeForm.CurrentDomain.Equals(TreeViewUtils.CurrentDomain))
                {
                    Logger.WriteLine("About to initialize AD tree for domain {0}", TreeViewUtils.CurrentDomain);
                    // Building runs on the thread pool. Because the method starts on the UI
                    // thread, the code after the await resumes there, and the tree access,
                    // ShowDialog and finally block rely on that.
                    await Task.Run(() => this.adTreeForm = new ADTreeForm());
                    Logger.WriteLine("AD tree initialized!");

                    Logger.WriteLine("About to calculate general counters");
                    // Account counts are gathered on a separate thread that is not waited for.
                    new Thread(() =>
                        {
                            Logger.WriteLine("Started calculating general counters");
                            calculateGeneralCounters();
                            Logger.WriteLine("Done calculating general counters!");
                        }).Start();
                }

                // The first root node is expanded only when the tree has one.
                if (adTreeForm.ADTreeView.Nodes.Count > 0)
                    adTreeForm.ADTreeView.Nodes[0].Expand();

                // The handlers are taken off before they are subscribed, so a tree that is reused
                // keeps one subscription each.
                adTreeForm.DCS_Calculated -= new ADTreeForm.DCSelectedEventHandler(AdTreeForm_DCS_Calculated);
                adTreeForm.DCS_Selected -= new ADTreeForm.DCSelectedEventHandler(AdTreeForm_DCS_Selected);
                adTreeForm.DCS_Calculated += new ADTreeForm.DCSelectedEventHandler(AdTreeForm_DCS_Calculated);
                adTreeForm.DCS_Selected += new ADTreeForm.DCSelectedEventHandler(AdTreeForm_DCS_Selected);
                if (showADTreeForm)
                {
                    this.adTreeForm.StartPosition = FormStartPosition.CenterParent;
                    this.adTreeForm.ShowDialog(this);
                }
            }
            catch (Exception e)
            {
                // Any failure, including one while building the tree, is only logged, and
                // adTreeForm keeps its previous value, which may be null.
                Logger.WriteLine("Deployment planner failed with error {0}", e.Message);
            }
            finally
            {
                // The controls come back whether the tree was shown or building it failed.
                if (showADTreeForm)
                {
                    label_ChooseDC.Enabled = true;
                    showADTreePictureBox.Enabled = true;
                    nextButton.Enabled = true;
                    textedBackButton.Enabled = true;
                }
            }
        }

        private void calculateGeneralCounters()
        {
            try
            {
                Logger.WriteLine("About to retrieve rootDSE for {0}", TreeViewUtils.CurrentDomain);
                // The domain's RootDSE supplies its default naming context, such as
                // DC=corp,DC=example, which is then bound as the search root.
                DirectoryEntry rootDSE = new DirectoryEntry(string.Format("LDAP://{0}/RootDSE", TreeViewUtils.CurrentDomain));
                string defaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value.ToString();
                Logger.WriteLine("rootDSE defaultNamingContext: {0}", defaultNamingContext);

                DirectoryEntry de = new DirectoryEntry("LDAP://" + defaultNamingContext);

                Logger.WriteLine("About to collect number of user accounts for domain {0}", TreeViewUtils.CurrentDomain);
                // Each count is set only when its lookup succeeds; a failure leaves the earlier
                // value in place.
                sizingToolNumberOfUsers = DomainUtils.GetNumberOfUsers(de);
                Logger.WriteLine("Number of users accounts for domain {0}: {1}", TreeViewUtils.CurrentDomain, sizingToolNumberOfUsers);

                Logger.WriteLine("About to collect number of computer accounts for domain {0}", TreeViewUtils.CurrentDomain);
                sizingToolNumberOfTotalComputers = DomainUtils.GetNumberOfComputers(de, SearchScope.Subtree);
                Logger.WriteLine("Number of active (30 days) computer for domain {0}: {1}", TreeViewUtils.CurrentDomain, sizingToolNumberOfTotalComputers);
            }
            catch (Exception e)
            {
                Logger.WriteLine("Failed to calculate general counters {0}", e.Message);
            }
        }

        /// <summary>
        /// The tree form raises this, possibly off the UI thread, so the label update goes through
        /// uiThreadInvoke.
        /// </summary>
        private void AdTreeForm_DCS_Calculated()
        {
            uiThreadInvoke(() =>
            {
                label_CalculatingNumberOfDCs.Text = string.Format("Number of DCs to scan: {0}", (adTreeForm.CheckedDCs.Count()));
            });
        }

        private void AdTreeForm_DCS_Selected()
        {
            uiThreadInvoke(() =>
            {
                label_CalculatingNumberOfDCs.Text = "Calculating number of DCs";
                label_CalculatingNumberOfDCs.Visible = true;
            });
        }


        #region Events
        private void adTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Passes the node and its new check state to TreeViewUtils.checkSiteChildren.
            TreeViewUtils.checkSiteChildren(e.Node, e.Node.Checked);
        }
        private void label_ChooseDC_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The returned task is not awaited, so this handler returns at the first await inside
            // initADTree.
            initADTree(true);
        }
        private void showADTreePictureBox_Click(object sender, EventArgs e)
        {
            initADTree(true);
        }
        private void sizingToolCountDownTimer_Tick(object sender, EventArgs e)
        {
            // Each tick removes one second. The stop button sets the count to 0, so the next tick
            // takes it to -1 and ends the scan the same way a timeout does.
            if (--secondsLeftToRun <= 0)
            {
                sizingToolCountDownTimer.Stop();
                uiThreadInvoke(() =>
                {
                    downCounterLabel.Text = "Falcon Identity Protection Deployment Planner is processing data. Please do not close this window for the duration of the process. Upon completion, the results will be displayed automatically.";
                    label_Days.Visible = false;
                    label_Hours.Visible = false;
                    label_Minutes.Visible = false;
                    label_Seconds.Visible = false;
                    stopScanningButton.Visible = false;
                });
                // Set last. Each sampling thread sees it at its next loop check, which may be up
                // to one Frequency later.
                timerIsDown = true;
            }
            else
            {
                // For example, 90,061 seconds left gives 1 day, and the 3,661-second remainder
                // gives 1 hour, 1 minute and 1 second.
                int totalSecondsLeft = secondsLeftToRun % (60 * 60 * 24);
                int daysLeft = secondsLeftToRun / (60 * 60 * 24);
                int hoursLeft = totalSecondsLeft / (60 * 60);
                int minutesLeft = (totalSecondsLeft / 60) % 60;
                int secondsLeft = totalSecondsLeft % 60;

                uiThreadInvoke(() =>
                {
                    downCounterLabel.Text = string.Format("{0}    :    {1}    :    {2}    :    {3}", 
                                                                        Utils.getTimeUnitsWithPaddingZero(daysLeft),
                                                                        Utils.getTimeUnitsWithPaddingZero(hoursLeft), 
                                                                        Utils.getTimeUnitsWithPaddingZero(minutesLeft), 
                        Utils.getTimeUnitsWithPaddingZero(secondsLeft));
                });
            }
        }

        /// <summary>
        /// Until prepareSizingToolResultsPanel fills sizingToolResultsDict, the placeholders remain
        /// as written.
        /// </summary>
        private string getSummaryText()
        {
            string res =
"Scanned Domain: ___DOMAIN_NAME___\r\n" +
"Deployment Planner Version: ___DEPLOYMENT_PLANNER_VERSION___\r\n" +
"Scan time: ___SCAN_TIME___\r\n" +
"Total # of Domain Controllers: ___TOTAL_DC_NUMBER___\r\n" +
"# of scanned Domain Controllers: ___SCANNED_DC_NUMBER___\r\n" +
"Performance measurements of the DC Sensor and all other services are based on 80% resource consumption\r\n" +
"\r\n" +
"Accounts:\r\n" +
"# of Accounts: ___ACCOUNTS_NUMBER___\r\n" +
"# of computer accounts: ___COMPUTERS_NUMBER___\r\n" +
"# of user accounts: ___USERS_NUMBER___\r\n" +
"\r\n" +
"Traffic:\r\n" +
"Aggregated # of packets/sec: ___AGGREGATED_PPS___\r\n" +
"Aggregated protocol statistics: (total of all scanned DCs):\r\n" +
"# LDAP Bind/sec: ___LDAP_BIND___\r\n" +
"# LDAP Search/sec: ___LDAP_SEARCH___\r\n" +
"# Kerberos authentication TGT/sec: ___KERB_AUTH___\r\n" +
"# Kerberos service access TGS/sec: ___KERB_SERVICE_ACCESS___\r\n" +
"# NTLM authentication/sec: ___NTLM_AUTH___\r\n" +
"\r\n" +
"*Other protocol usage counters, such as DC RPC, are based on estimation.\r\n" +
"Expect +-10% accuracy shift in sizing results.\r\n" +
"\r\n" +
"Results:\r\n" +
"___NUM_OF_COMPLIANT_DCS___  of the scanned DCs are compliant with Falcon Identity Protection DC sensors";

            // Plain text replacement, so each token is replaced at every place it occurs.
            foreach (KeyValuePair<string, string> res_pair in sizingToolResultsDict)
            {
                res = res.Replace(res_pair.Key, res_pair.Value);
            }

            return res;
        }

        private void stopScanningButton_Click(object sender, EventArgs e)
        {
            stopScanningButton.Visible = false;

            // After a timeout the elapsed time is not recomputed, and the drop-down text remains
            // the scan time.
            if (!timerIsDown)
            {
                // For example, 3,600 seconds in total with 2,475 left gives 1,125 seconds, shown
                // as 0 days 0 hours 18 minutes 45 seconds.
                int scanTimeInSeconds = secondsToRun - secondsLeftToRun;
                updateScanTime(scanTimeInSeconds);
                secondsLeftToRun = 0;
            }
        }

        private void updateScanTime(int scanTimeInSeconds)
        {
            int seconds = scanTimeInSeconds % 60;                               // 62 -> 2
            int minutes = (scanTimeInSeconds / 60) % 60;         // 62 -> 60 -> 1 
            int hours = (scanTimeInSeconds / (60 * 60)) % 24;
            // The stop button works only while time is left, so elapsed time stays under the 7-day
            // maximum and the day count stays between 0 and 6.
            int days = (scanTimeInSeconds / (60 * 60 * 24)) % 7;

            string dayUnitsString = getTimeUnitsString("day", days);
            string hourUnitsString = getTimeUnitsString("hour", hours);
            string minuteUnitsString = getTimeUnitsString("minute", minutes);
            string secondsUnitsString = getTimeUnitsString("second", seconds);
            scanTime = string.Format("{0} {1} {2} {3}", dayUnitsString, hourUnitsString, minuteUnitsString, secondsUnitsString);
        }

        private string getTimeUnitsString(string unit, int num)
        {
            // The unit is singular only for exactly 1; 0 gives the plural, as in 0 days 1 hour.
            return string.Format("{0} {1}{2}", num, unit, num == 1 ? "" : "s");
        }
        #endregion Events

        private void downloadResultsPictureBox_Click(object sender, EventArgs e)
        {
            // Today's short date in the current culture; any slashes, which a file name cannot
            // hold, become underscores.
            string fileTimeStamp = DateTime.Today.ToShortDateString().Replace('/', '_');

            SaveFileDialog saveZip = new SaveFileDialog();
            saveZip.Filter = "ZIP File|*.zip";
            saveZip.Title = "Export Results";
            saveZip.AddExtension = true;
            saveZip.FileName = string.Format("Falcon-Identity-Protection-Deployment-Planner-Results-{0}-{1}-{2}",
                                            Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                                            TreeViewUtils.CurrentDomain,
                                            fileTimeStamp);

            // If the dialog is cancelled, nothing is written and resultsZipDownloaded keeps its
            // value.
            if (saveZip.ShowDialog() == DialogResult.OK)
            {
                Logger.WriteLine("User wants to download results zip file");
                // leaveOpen is false, so disposing the archive also closes the file stream
                // returned by OpenFile.
                using (ZipArchive archive = new ZipArchive(saveZip.OpenFile(), ZipArchiveMode.Create, false))
                {
                    using (Stream csvEntryStream = archive.CreateEntry(string.Format("Falcon-Identity-Protection-Deployment-Planner-CSV-{0}-{1}-{2}.csv",
                                                                                        Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                                                                                        TreeViewUtils.CurrentDomain,
                                                                                        fileTimeStamp)).Open())
                    {
                        using (StreamWriter writer = new StreamWriter(csvEntryStream))
                        {
                            // The 24 header columns line up with the 24 keys of
                            // createUnavailableDcsResultsDictionary.
                            writer.WriteLine("DC Name, CPU Usage (%), Total RAM (GB), Total HDD (GB), Free HDD (GB), DC Sensor Compatible, CPU Compatible,Number of cores, Additional Cores Required, RAM Compatible, Additional RAM Required (GB), Disk Compatible, Samples Number, RAM Peak (MB), CPU Peak (%), LDAP Search, Successful LDAP Bind, Packets Sent, Packets Received, AS Requests, TGS Requests, NTLM Authentication, Network Interface, Error");
                            Logger.WriteLine("results dictionary list is of size: {0}", resultsDictionaryList.Count);

                            foreach (Dictionary<string, string> resDictionary in resultsDictionaryList)
                            {
                                string value;
                                if(resDictionary.TryGetValue("dcName", out value))
                                    Logger.WriteLine("Writing to csv results of {0}", value);
                                else
                                    Logger.WriteLine("Can't get dc name associated with dictionary");

                                // Values are joined in the dictionary's enumeration order, and a
                                // value containing a comma is wrapped in double quotes so it stays
                                // one field.
                                var resVal = resDictionary.Where(d => d.Key != null).Select(d =>d.Value.Contains(",") ? string.Format("\"{0}\"", d.Value) : d.Value);
                                writer.WriteLine(string.Join(",", resVal));
                            }
                        }
                    }

                    using (Stream summaryEntryStream = archive.CreateEntry(string.Format("Falcon-Identity-Protection-Deployment-Planner-Summary-{0}-{1}-{2}.txt",
                                                                                        Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                                                                                        TreeViewUtils.CurrentDomain,
                                                                                        fileTimeStamp)).Open())
                    {

                        using (StreamWriter writer = new StreamWriter(summaryEntryStream))
                        {
                            writer.WriteLine(getSummaryText());
                        }
                    }

                    // The log entry uses the logger's file name and its content as read at export
                    // time.
                    using (Stream logEntryStream = archive.CreateEntry(Logger.LogFileName).Open())
                    {
                        using (StreamWriter writer = new StreamWriter(logEntryStream))
                        {
                            writer.WriteLine(Logger.GetLogContent());
                        }
                    }
                }
                // Set only after all three entries have been written.
                resultsZipDownloaded = true;
            }
        }


        #region Command Center Animation

        /// <summary>
        /// Timer and state for a dots indicator, which starts at three dots.
        /// </summary>
        internal System.Windows.Forms.Timer dotsTimer = new System.Windows.Forms.Timer();
        private eDotsState dotsState = eDotsState.ThreeDots;
        private enum eDotsState
        {
            oneDot,
            twoDots,
            ThreeDots
        }

        /// <summary>
        /// Clips the label to the ellipse that fills its current bounds; a later resize does not
        /// update the region.
        /// </summary>
        private void RoundLabel(Label label)
        {
            GraphicsPath grPath = new GraphicsPath();
            grPath.AddEllipse(0, 0, label.Width, label.Height);
            label.Region = new Region(grPath);
        }

        #endregion

    }
}
