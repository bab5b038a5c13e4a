/*
 * Drives the wizard-style navigation of the main window. Next and Back step a shared state
 * machine, and handleState then rebuilds the header, buttons and visible panel for the new state
 * on the UI thread through uiThreadInvoke. Next runs on a thread-pool task, so it can show dialogs
 * and advance without blocking the form; any error it hits is shown and then followed by a step
 * back. Entering some states starts background work: the requirements state waits for the AD tree,
 * probes performance counters on a checked domain controller and advances by itself on success,
 * while the working state starts monitoring. The file also estimates how many computers will be
 * scanned, animating a label while it counts, and kills tracked child process trees when the form
 * closes.
 */
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.DirectoryServices;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml.Serialization;

using Preempt.ActiveDirectory;

using WeakPasswords.Controls;
using System.Management;
using System.Resources;

namespace WeakPasswords
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Makes the custom header drag the window: after mouse capture is released, a non-client
        /// left-button-down with the caption hit-test code is sent, so Windows treats the drag as a
        /// title-bar drag.
        /// </summary>
        private void HeaderMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, SaveResultsPopUp.HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// The whole transition runs on a background task. The steps before stateMachine.next()
        /// depend on the state being left: leaving domain selection builds the AD tree on the UI
        /// thread if it does not exist yet, and leaving the results without having downloaded them
        /// offers a save dialog first.
        /// </summary>
        private void moveNext(object sender, EventArgs ea)
        {
            Task.Run(() =>
            {
                try
                {
                    if (stateMachine.CurrentState == StateMachine.State.SizingToolChooseDomain)
                    {
                        if (adTreeForm == null)
                        {
                            uiThreadInvoke(() => initADTree(false));
                        }
                    }
                    if (stateMachine.CurrentState == StateMachine.State.SizingToolResults)
                    {
                        if (!resultsZipDownloaded)
                        {
                            SaveResultsPopUp saveResultsPopUp = new SaveResultsPopUp();
                            uiThreadInvoke(() =>
                            {
                                saveResultsPopUp.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                                saveResultsPopUp.ShowDialog(this);
                                // The download runs only if the user chose to save in the popup;
                                // closing it any other way just continues to the next state.
                                if (saveResultsPopUp.saveResultsClicked)
                                {
                                    downloadResultsPictureBox_Click(null, null);
                                }
                            });
                        }
                    }
                    // The state advances only after the actions for the old state, and the UI is
                    // then rebuilt for the new state.
                    stateMachine.next();
                    uiThreadInvoke(handleState);
                }
                catch (Exception error)
                {
                    // Every exception in the flattened chain is searched, so a WebException
                    // wrapped at any depth switches to a connectivity message; the first one found
                    // supplies the detail text.
                    var webExceptions = Utils.flattenException(error).Where(ex => ex is WebException);
                    var childWebException = webExceptions.FirstOrDefault();

                    string overrideMessage = string.Empty;
                    if (childWebException != null)
                    {
                        overrideMessage = string.Format("Encountered the following error while attempting to contact Falcon Identity Protection servers: {0}\r\nPlease check your internet connection.", childWebException.Message);
                    }
                    // An empty override lets handleError build the text from the error itself;
                    // either way handleError steps back to the previous state.
                    handleError(error, overrideMessage);
                }
            });
        }

        /// <summary>
        /// Runs on a background task started by handleState, so the sleeps do not freeze the form.
        /// The counter goes 0, 3, ..., 417, which is 140 waits of 3 seconds, about 7 minutes at
        /// most, and the loop ends early once adTreeForm exists. The wizard advances only if the
        /// counter probe succeeds.
        /// </summary>
        private void checkForMinimumRequirements()
        {
            for (int i = 0; adTreeForm == null && i < 140 * 3; i += 3)
            {
                Logger.WriteLine("AD Tree is not initialized yet");
                Thread.Sleep(3000);
            }
            if (userCanReadPerformanceCounters())
            {
                moveNext(null, null);
            }
        }

        /// <summary>
        /// Returns true only when every probe below succeeds against one domain controller. If no
        /// tree exists or no controller is checked, it goes straight to the generic failure message
        /// at the end.
        /// </summary>
        private bool userCanReadPerformanceCounters()
        {
            if (adTreeForm != null && adTreeForm.CheckedDCs != null && adTreeForm.CheckedDCs.Count() > 0)
            {
                string domainName = String.Empty;
                // The text box is read on the UI thread because this method is called from a
                // background task.
                uiThreadInvoke(() =>
                {
                    domainName = this.sizingToolDomainTextBox.Text;
                });
                string machineName = String.Format("{0}.{1}", Environment.MachineName, domainName);
                Logger.WriteLine("Current machine full name is: {0}", machineName);
                // The local machine is preferred when it is one of the checked controllers; its
                // name is built as machine name plus domain text, for example "DC01" and
                // "corp.local" give "DC01.corp.local", and compared case-insensitively. Otherwise
                // the first checked controller is used.
                string targetDomainController = adTreeForm.CheckedDCs.Any(domainController => domainController.Equals(machineName, StringComparison.OrdinalIgnoreCase)) ? machineName : adTreeForm.CheckedDCs.First();
                try
                {
                    // The probes run in this order, and the first one that throws ends the check
                    // in the catch block.
                    Logger.WriteLine("Sampling {0} to see if user can read performance counters", targetDomainController);
                    Logger.WriteLine("Sampling category: LogicalDisk");
                    new PerformanceCounterCategory("LogicalDisk", targetDomainController);
                    Logger.WriteLine("Sampling category: Process");
                    new PerformanceCounterCategory("Process", targetDomainController);
                    Logger.WriteLine("Sampling category: Memory");
                    new PerformanceCounterCategory("Memory", targetDomainController);
                    Logger.WriteLine("Sampling category: Processor");
                    new PerformanceCounterCategory("Processor", targetDomainController);
                    // For this category an actual sample is read from one counter with an empty
                    // instance name, rather than only naming the category.
                    Logger.WriteLine("Sampling category: Security System-Wide Statistics");
                    (new PerformanceCounter("Security System-Wide Statistics", "KDC AS Requests", "", targetDomainController)).NextSample();
                    Logger.WriteLine("Sampling category: Network Interface");
                    new PerformanceCounterCategory("Network Interface", targetDomainController);
                    // GetCategories lists the category names on the target, and whichever of NTDS
                    // or DirectoryServices it has is probed.
                    if (PerformanceCounterCategory.GetCategories(targetDomainController).Select((category) => category.CategoryName).Contains("NTDS"))
                    {
                        Logger.WriteLine("Sampling category: NTDS");
                        new PerformanceCounterCategory("NTDS", targetDomainController);
                    }
                    else
                    {
                        Logger.WriteLine("Sampling category: DirectoryServices");
                        new PerformanceCounterCategory("DirectoryServices", targetDomainController);
                    }
                    Logger.WriteLine("User can read performance counters!");
                    return true;
                }
                catch (Exception error)
                {
                    // The failure is classified by message text: access denied from Win32 asks for
                    // domain admin rights, a missing category or an invalid counter layout asks
                    // for an elevated run and logs the categories that do exist, and anything else
                    // gets a generic message with the exception logged.
                    string message;
                    if (error is Win32Exception && error.Message.Contains("Access is denied"))
                    {
                        Logger.WriteLine("[SizingTool]: User does not have permissions to run Deployment Planner\nException: {0}", error);
                        message = "You do not have the correct permissions to run the Falcon Identity Protection Deployment Planner. Close this instance and run it using Domain Admin privileges.";
                    }
                    else if (error.Message.Contains("Category does not exist") || error.Message.Contains("The Counter layout for the Category specified is invalid"))
                    {
                        message = "You do not have the correct permissions to run the Falcon Identity Protection Deployment Planner. Close this instance and run as administrator.";
                        Logger.WriteLine("Available Categories: {0}", String.Join(",", PerformanceCounterCategory.GetCategories(targetDomainController).Select((category) => category.CategoryName)));
                    }
                    else
                    {
                        message = "An error has occurred, please contact Falcon Identity Protection Support or try again";
                        Logger.WriteLine("An error has occurred while checking if user can read performance counters: {0}", error);
                    }
                    // On failure the spinner is replaced by the message and a Close button, and
                    // false is returned, so checkForMinimumRequirements does not advance.
                    uiThreadInvoke(() =>
                    {
                        this.pictureBox_SizingToolCheckingRequirements.Visible = false;
                        this.label_CheckingRequirements.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                        this.label_CheckingRequirements.Text = message;
                        this.button_SizingToolClose.Visible = true;
                    });
                    return false;
                }
            }

            // if we get to this point, we couldn't initialize the AD Tree in time
            Logger.WriteLine("Couldn't initialize AD Tree in time");
            // Also reached when the tree exists but no domain controller is checked.
            uiThreadInvoke(() =>
            {
                this.pictureBox_SizingToolCheckingRequirements.Visible = false;
                this.label_CheckingRequirements.TextAlign = System.Drawing.ContentAlignment.TopLeft;
                this.label_CheckingRequirements.Text = "An error has occurred, please contact Falcon Identity Protection Support or try again";
                this.button_SizingToolClose.Visible = true;
            });

            return false;
        }

        /// <summary>
        /// Shows the counting animation, creates the OU picker on first use for the domain typed in
        /// starterDomainInput, checks its root node, and then counts and shows the result.
        /// </summary>
        private void initAndRun()
        {
            handleCalculatingNumberOfComputersToScanUI();
            //Disable and calculate number of computers needed to be scanned
            if (OU_Options == null)
            {
                OU_Options = new OrganizationalUnitsTreeViewForm(new DomainContext(starterDomainInput.Text), this);
            }
            if (OU_Options.OUsTreeView.Nodes.Count > 0)
            {
                // Checking the root lets getCheckedNodes start its walk from a checked node; an
                // empty tree leaves nothing checked, and the count then covers the whole domain.
                OU_Options.OUsTreeView.Nodes[0].Checked = true;
            }
            handleUserWaitingUI();
        }

        /// <summary>
        /// Disables the panel's controls and starts a 250 ms timer that animates the dots; the
        /// timer is created inside the UI invoke so its ticks arrive on the UI thread.
        /// showNumberOfComputers stops it.
        /// </summary>
        public void handleCalculatingNumberOfComputersToScanUI()
        {
            var panelTwoControlls = PanelTwoControls();

            uiThreadInvoke(() =>
            {
                dotsTimer = new System.Windows.Forms.Timer();
                dotsTimer.Tick += new EventHandler(Timer_Tick);
                dotsTimer.Interval = 250;
                dotsTimer.Start();
                Utils.forEach(panelTwoControlls, (ctrl) => ctrl.Enabled = false);
                ComputersNumberLabel.Text = "Calculating number of computers to scan...";
                ComputersNumberLabel.Visible = true;
            });
        }

        /// <summary>
        /// Each tick moves one step in the cycle one, two, three, one dots, so a full cycle takes
        /// 750 ms.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            dotsState = nextDotsState();
            uiThreadInvoke(() =>
            {
                switch (dotsState)
                {
                    case eDotsState.oneDot:
                        ComputersNumberLabel.Text = "Calculating number of computers to scan.";
                        break;
                    case eDotsState.twoDots:
                        ComputersNumberLabel.Text = "Calculating number of computers to scan..";
                        break;
                    case eDotsState.ThreeDots:
                        ComputersNumberLabel.Text = "Calculating number of computers to scan...";
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Any state outside the cycle, such as the initial value, maps to ThreeDots, matching the
        /// three-dot text set when the animation starts.
        /// </summary>
        private eDotsState nextDotsState()
        {
            switch (dotsState)
            {
                case eDotsState.oneDot:
                    return eDotsState.twoDots;
                case eDotsState.twoDots:
                    return eDotsState.ThreeDots;
                case eDotsState.ThreeDots:
                    return eDotsState.oneDot;
                default:
                    return eDotsState.ThreeDots;
            }
        }

        /// <summary>
        /// The list starts empty and is filled with the checked OU paths by the counting call.
        /// </summary>
        private void handleUserWaitingUI()
        {
            List<string> checkedPaths = new List<string>();
            getNumberOfTotalComputersInCheckedNodes(checkedPaths);
            showNumberOfComputers();
        }

        /// <summary>
        /// Stops the animation, re-enables the controls and shows the count. Because the
        /// domain-wide count is capped at the threshold, a domain with at least that many active
        /// computers returns exactly the threshold and is shown as "is more than" it.
        /// </summary>
        public void showNumberOfComputers()
        {
            uiThreadInvoke(() =>
            {
                var panelTwoControlls = PanelTwoControls();
                Utils.forEach(panelTwoControlls, (ctrl) => ctrl.Enabled = true);
                ComputersNumberLabel.Text = "Number of computers";
                ComputersNumberLabel.Text += (numberOfComputersBeingScanned < COMPUTERS_COUNT_WARNING_THRESHOLD) ? String.Format(": {0}", numberOfComputersBeingScanned) : String.Format(" is more than {0}", COMPUTERS_COUNT_WARNING_THRESHOLD);
                ComputersNumberLabel.Visible = true;
                dotsTimer.Stop();
            });
            // Tests run only when the count is strictly below the threshold.
            runTests = (numberOfComputersBeingScanned < COMPUTERS_COUNT_WARNING_THRESHOLD);
        }

        /// <summary>
        /// With nothing checked, the count falls back to all recently active computers in the
        /// domain; otherwise it covers only the checked directory entries.
        /// </summary>
        public void getNumberOfTotalComputersInCheckedNodes(List<string> checkedPaths)
        {
            if (OU_Options.OUsTreeView.Nodes.Count > 0)
            {
                OU_Options.getCheckedNodes(OU_Options.OUsTreeView.Nodes[0], checkedPaths);
            }
            numberOfComputersBeingScanned = checkedPaths.Count == 0 ? numberOfTotalComputers() : TreeViewUtils.numberOfComputersInGivenDirectoryEntries(checkedPaths);
        }

        /// <summary>
        /// Counts computer objects whose lastLogonTimestamp is within the last 30 days. ToFileTime
        /// gives the same 100-nanosecond Windows file time that AD stores. SizeLimit stops the
        /// search at the threshold, so the result never exceeds it.
        /// </summary>
        internal int numberOfTotalComputers()
        {
            long filterADDate = DateTime.Now.AddDays(-30D).ToFileTime();
            string path = "LDAP://" + starterDomainInput.Text;
            DirectoryEntry directoryEntry = new DirectoryEntry(path);
            var directorySearcher = new DirectorySearcher(directoryEntry)
            {
                Filter = String.Format("(&(objectClass=computer)(lastlogontimestamp>={0}))", filterADDate),
                SizeLimit = COMPUTERS_COUNT_WARNING_THRESHOLD
            };
            SearchResultCollection results = directorySearcher.FindAll();
            return results.Count;
        }



        /// <summary>
        /// Shows the scanning warning as a modal dialog; any exception from creating or showing it
        /// is ignored.
        /// </summary>
        private void warnUser()
        {
            try
            {
                MachineScanningWarning warning = new MachineScanningWarning(this)
                {
                    StartPosition = System.Windows.Forms.FormStartPosition.CenterParent
                };
                warning.ShowDialog(this);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Also called by handleError, so a failed Next always ends with one step back.
        /// </summary>
        private void moveBack(object sender, EventArgs e)
        {
            stateMachine.back();
            uiThreadInvoke(handleState);
        }

        /// <summary>
        /// Hides the display panel while it rebuilds the screen, and the finally block shows it
        /// again even after an exception or a close.
        /// </summary>
        private void handleState()
        {
            try
            {
                initialLoading.Hide();
                displayPanel.Hide();

                if (stateMachine.CurrentState == StateMachine.State.Eula)
                {
                    headerToolLabel.Text = CurrentBuild == Build.ForSales ? "Inspector" : "Falcon Identity Protection Deployment Planner";
                }

                if (stateMachine.CurrentState == StateMachine.State.SizingToolStarter)
                {
                    headerToolLabel.Text = "Falcon Identity Protection Deployment Planner";
                }
                else if (stateMachine.CurrentState == StateMachine.State.SizingToolChooseDomain)
                {
                    // Prefills the domain from the USERDNSDOMAIN environment variable of the
                    // current logon.
                    sizingToolDomainTextBox.Text = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
                }
                else if (stateMachine.CurrentState == StateMachine.State.SizingToolChooseHowLong)
                {
                    chooseHowLongDropList.SelectedIndex = 0;
                }

                // Close is handled before the stateToDescription lookup, and the method returns
                // right after the form closes.
                if (stateMachine.CurrentState == StateMachine.State.Close)
                {
                    doClose();
                    return;
                }

                StateDescription currDescription = stateToDescription[stateMachine.CurrentState];

                SetProgressPanelState(currDescription.ProgressPanelState);

                // An empty NextButtonText hides the Next button.
                nextButton.Visible = !string.IsNullOrEmpty(currDescription.NextButtonText);
                nextButton.Text = currDescription.NextButtonText;
                
                if (currDescription.HideBackButton)
                {
                    textedBackButton.Visible = false;
                    noTextBackButton.Visible = false;
                }
                else
                {
                    // When the back button is allowed, the text button is used if there is text,
                    // otherwise the icon-only one, so exactly one of them is visible.
                    textedBackButton.Visible = !string.IsNullOrEmpty(currDescription.BackButtonText);
                    textedBackButton.Text = currDescription.BackButtonText;

                    noTextBackButton.Visible = !textedBackButton.Visible;
                }

                if (stateMachine.CurrentState == StateMachine.State.SizingToolWorking)
                {
                    noTextBackButton.Visible = false;
                    // Monitoring starts on a background task so the UI stays responsive.
                    Task.Run(() =>
                    {
                        StartMonitoring();
                    }
                    );
                }
                else if (stateMachine.CurrentState == StateMachine.State.SizingToolResults)
                {
                    prepareSizingToolResultsPanel();
                }
                if (stateMachine.CurrentState == StateMachine.State.SizingToolCheckRequirements)
                {
                    // The requirements check sleeps and contacts a remote machine, so it runs off
                    // the UI thread and calls moveNext itself on success.
                    Task.Run(() =>
                    {
                        checkForMinimumRequirements();
                    });
                }
                // Validation runs after the button setup so it sees the Next button for the new
                // state.
                nextButtonValidate();

                showPanelForCurrentState();
            }
            finally
            {
                displayPanel.Show();
            }
        }

        private void doClose()
        {
            this.Close();
        }

        /// <summary>
        /// Hides the panel of every other state, sizes the current one to fill displayPanel at its
        /// origin, and forces an immediate repaint with Update.
        /// </summary>
        private void showPanelForCurrentState()
        {
            StateMachine.State state = stateMachine.CurrentState;
            Utils.forEach(
                from kvp in stateToDescription
                where kvp.Key != state
                select kvp.Value.Panel,
                (p => p.Visible = false)
            );
            var currPanel = stateToDescription[state].Panel;
            currPanel.Size = displayPanel.Size;
            currPanel.Location = new Point(0, 0);
            currPanel.Visible = true;
            this.Update();
        }

        /// <summary>
        /// The message is chosen in this order: the override, a generic text when the error has no
        /// message, or the error message; the last two add a line about going back. The modal box
        /// is shown before the step back.
        /// </summary>
        private void handleError(Exception error, string overrideMessage)
        {
            string errMessage = String.Empty;
            if (!string.IsNullOrEmpty(overrideMessage))
            {
                errMessage = overrideMessage;
            }
            else if (string.IsNullOrEmpty(error.Message))
            {
                errMessage = "An error has occured\n\nClick OK to go back to the previous screen.";
            }
            else
            {
                errMessage = string.Format("{0}\n\nClick OK to go back to the previous screen.", error.Message);
            }
            ErrorBox errorBox = new ErrorBox(errMessage);
            uiThreadInvoke(() =>
            {
                errorBox.ShowDialog(this);
            });
            moveBack(null, null);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            doClose();
        }

        /// <summary>
        /// The OU picker is created on a background task the first time, so the domain lookup does
        /// not block the UI; it is then expanded and shown modally. Any exception is ignored.
        /// </summary>
        private async void OUsOptionsLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (OU_Options == null)
                {
                    await Task.Run(() => { return OU_Options = new OrganizationalUnitsTreeViewForm(new DomainContext(starterDomainInput.Text), this); });
                }
                OU_Options.expand();
                OU_Options.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                OU_Options.ShowDialog(this);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Both the OU link and its picture box follow the toggle state.
        /// </summary>
        private void LocalAdminsToggleButton_CheckedChanged(object sender, EventArgs e)
        {
            external_Link_PictureBox.Enabled = (sender as ToggleButton).Checked;
            OUsOptionsLabel.Enabled = (sender as ToggleButton).Checked;
        }

        /// <summary>
        /// Forwards the picture box click to the link handler; the as-cast gives null for plain
        /// click arguments, and the handler does not use them.
        /// </summary>
        private void OUsOptionsPictureBox_Click(object sender, EventArgs e)
        {
            OUsOptionsLabel_LinkClicked(sender, e as LinkLabelLinkClickedEventArgs);
        }

        /// <summary>
        /// The EULA form is created once and reused on later clicks.
        /// </summary>
        private void licenseAgreementLabel_Click(object sender, EventArgs e)
        {
            if (eulaForm == null)
            {
                eulaForm = new EulaForm();
                eulaForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            }
            eulaForm.ShowDialog();
        }

        /// <summary>
        /// Ends a process tree depth first: WMI finds the direct children by parent process id,
        /// each child's tree is ended before the parent, and pid 0 stops the recursion at once.
        /// </summary>
        private static void KillProcessAndChildren(int pid)
        {
            if (pid == 0)
            {
                return;
            }
            ManagementObjectSearcher searcher = new ManagementObjectSearcher
                    ("Select * From Win32_Process Where ParentProcessID=" + pid);
            ManagementObjectCollection moc = searcher.Get();
            foreach (ManagementObject mo in moc)
            {
                KillProcessAndChildren(Convert.ToInt32(mo["ProcessID"]));
            }
            try
            {
                Process proc = Process.GetProcessById(pid);
                proc.Kill();
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is Win32Exception)
            {
                // Process already exited, or exited before it could be killed.
            }
        }

        /// <summary>
        /// Runs the base closing logic first, then ends the tree of each tracked child process.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            foreach (int childProcessId in ChildProcesses)
            {
                KillProcessAndChildren(childProcessId);
            }
        }

        /// <summary>
        /// Routes to the same download handler as the results picture box.
        /// </summary>
        private void lastWindowSaveResultsClick(object sender, EventArgs e)
        {
            downloadResultsPictureBox_Click(null, null);
        }

        /// <summary>
        /// Routes to the same download handler as the results picture box.
        /// </summary>
        private void downloadResultsButton_Click(object sender, EventArgs e)
        {
            downloadResultsPictureBox_Click(null, null);
        }

        /// <summary>
        /// Disposes the designer component container when disposing, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
