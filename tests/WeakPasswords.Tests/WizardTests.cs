/*
 * Tests the setup wizard in two ways. The UI tests create MainWindow on the shared UI thread,
 * click private buttons, and wait until the private state machine and the page panels show the
 * expected step. The other tests drive StateMachine directly through next and back, starting from
 * a chosen state. Each test writes the EulaAccepted setting. The value read when the test instance
 * is created is written back in Dispose, so the stored setting is the same after each test as
 * before it.
 */
using System;
using System.Windows.Forms;
using Xunit;
using State = WeakPasswords.StateMachine.State;

namespace WeakPasswords.Tests
{
    /// <summary>
    /// In xUnit, tests in the same named collection do not run in parallel, so these tests never
    /// race on the UI thread or on the shared setting.
    /// </summary>
    [Collection("Ui")]
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this reads the setting before each test
        /// changes it.
        /// </summary>
        private readonly object eulaAccepted = RegistryUtils.getSetting("EulaAccepted", "False");

        public void Dispose()
        {
            RegistryUtils.saveSetting("EulaAccepted", eulaAccepted);
        }

        /// <summary>
        /// Reads the private field through reflection. Callers invoke this from inside UiThread.Run
        /// or WaitFor, so the read happens on the UI thread.
        /// </summary>
        private static State stateOf(MainWindow window)
        {
            return Private.Get<StateMachine>(window, "stateMachine").CurrentState;
        }

        [Fact]
        public void FirstStartShowsTheAgreementThenWalksToChooseDomainAndBack()
        {
            RegistryUtils.saveSetting("EulaAccepted", false);
            // The environment variable belongs to the whole process and stays set for later tests;
            // the test checks that the domain box is prefilled with it.
            Environment.SetEnvironmentVariable("USERDNSDOMAIN", "corp.test");
            MainWindow window = UiThread.Run(() => new MainWindow(MainWindow.Build.FalconIdentityProtectionDeploymentPlanner));
            try
            {
                UiThread.Run(() => window.Show());
                // The wait checks the page's panel as well as the state, so the button checks
                // below run only once the page is visible.
                UiThread.WaitFor(() => stateOf(window) == State.Eula && Private.Get<Panel>(window, "sizingToolStarterPanel").Visible);
                Assert.Equal("Accept", UiThread.Run(() => Private.Get<Button>(window, "nextButton").Text));

                UiThread.Run(() => Private.Get<Button>(window, "nextButton").PerformClick());
                UiThread.WaitFor(() => stateOf(window) == State.SizingToolStarter && Private.Get<Panel>(window, "sizingToolDescriptionPanel").Visible);
                // Accepting the agreement stores the acceptance, which reads back as the text
                // True.
                Assert.Equal("True", RegistryUtils.getSetting("EulaAccepted", "False"));

                UiThread.Run(() => Private.Get<Button>(window, "nextButton").PerformClick());
                UiThread.WaitFor(() => stateOf(window) == State.SizingToolChooseDomain && Private.Get<Panel>(window, "sizingToolChooseDomainWhitePanel").Visible);
                Assert.Equal("corp.test", UiThread.Run(() => Private.Get<TextBox>(window, "sizingToolDomainTextBox").Text));

                // From the domain page, noTextBackButton returns to the starter page.
                UiThread.Run(() => Private.Get<Button>(window, "noTextBackButton").PerformClick());
                UiThread.WaitFor(() => stateOf(window) == State.SizingToolStarter);
            }
            finally
            {
                // The window's handle belongs to the UI thread, so it is disposed there.
                UiThread.Run(() => window.Dispose());
            }
        }

        [Fact]
        public void NextAtOnceOnChooseDomainBuildsTheTreeOnTheUiThreadAndReachesChooseHowLong()
        {
            RegistryUtils.saveSetting("EulaAccepted", true);
            Environment.SetEnvironmentVariable("USERDNSDOMAIN", "corp.test");
            MainWindow window = UiThread.Run(() => new MainWindow(MainWindow.Build.FalconIdentityProtectionDeploymentPlanner));
            try
            {
                UiThread.Run(() => window.Show());
                UiThread.WaitFor(() => stateOf(window) == State.SizingToolStarter);
                UiThread.Run(() => Private.Get<Button>(window, "nextButton").PerformClick());
                UiThread.WaitFor(() => stateOf(window) == State.SizingToolChooseDomain);

                // Next is pressed without waiting for anything else on the domain page. The run is
                // expected to pass through CheckRequirements on its own and reach ChooseHowLong.
                UiThread.Run(() => Private.Get<Button>(window, "nextButton").PerformClick());

                UiThread.WaitFor(() => stateOf(window) == State.SizingToolChooseHowLong);
                // The tree's window belongs to the UI thread, not to the worker that Next runs on.
                TreeView tree = Private.Get<ADTreeForm>(window, "adTreeForm").ADTreeView;
                // InvokeRequired is read on the UI thread; false there means the tree's handle was
                // created on that thread.
                Assert.True(UiThread.Run(() => tree.IsHandleCreated && !tree.InvokeRequired));
            }
            finally
            {
                UiThread.Run(() => window.Dispose());
            }
        }

        [Fact]
        public void DecliningTheAgreementClosesTheWindow()
        {
            RegistryUtils.saveSetting("EulaAccepted", false);
            MainWindow window = UiThread.Run(() => new MainWindow(MainWindow.Build.FalconIdentityProtectionDeploymentPlanner));
            UiThread.Run(() => window.Show());
            UiThread.WaitFor(() => stateOf(window) == State.Eula);

            // On the agreement page, textedBackButton declines the agreement.
            UiThread.Run(() => Private.Get<Button>(window, "textedBackButton").PerformClick());

            // The wait accepts either a disposed or a hidden window.
            UiThread.WaitFor(() => window.IsDisposed || !window.Visible);
            Assert.Equal(State.Close, stateOf(window));
        }

        [Fact]
        public void AnAcceptedAgreementIsSkippedOnTheNextStart()
        {
            RegistryUtils.saveSetting("EulaAccepted", true);
            StateMachine stateMachine = new StateMachine();

            // With acceptance stored, a new machine's first next goes straight to
            // SizingToolStarter.
            stateMachine.next();

            Assert.Equal(State.SizingToolStarter, stateMachine.CurrentState);
        }

        [Fact]
        public void AStoredAcceptanceThatIsNotABooleanFailsTheFirstStep()
        {
            // A stored value that is not True or False makes the first next throw FormatException;
            // it is not treated as either answer.
            RegistryUtils.saveSetting("EulaAccepted", "yes");

            Assert.Throws<FormatException>(() => new StateMachine().next());
        }

        /// <summary>
        /// Together these cases cover the whole forward path, from the starter page to the
        /// thank-you page, one step each.
        /// </summary>
        [Theory]
        [InlineData(State.SizingToolStarter, State.SizingToolChooseDomain)]
        [InlineData(State.SizingToolChooseDomain, State.SizingToolCheckRequirements)]
        [InlineData(State.SizingToolCheckRequirements, State.SizingToolChooseHowLong)]
        [InlineData(State.SizingToolChooseHowLong, State.SizingToolWorking)]
        [InlineData(State.SizingToolWorking, State.SizingToolResults)]
        [InlineData(State.SizingToolResults, State.SizingToolThankYouOfferInspector)]
        public void NextFollowsTheFlow(State from, State to)
        {
            // Setting CurrentState in the initializer tests each step on its own, without walking
            // through the earlier pages.
            StateMachine stateMachine = new StateMachine { CurrentState = from };

            stateMachine.next();

            Assert.Equal(to, stateMachine.CurrentState);
        }

        /// <summary>
        /// Back does not always retrace next: from Results it goes to ChooseDomain, and declining
        /// the agreement goes to Close.
        /// </summary>
        [Theory]
        [InlineData(State.Eula, State.Close)]
        [InlineData(State.SizingToolChooseDomain, State.SizingToolStarter)]
        [InlineData(State.SizingToolChooseHowLong, State.SizingToolChooseDomain)]
        [InlineData(State.SizingToolResults, State.SizingToolChooseDomain)]
        [InlineData(State.SizingToolThankYouOfferInspector, State.SizingToolResults)]
        public void BackReturnsToTheGivenPage(State from, State to)
        {
            StateMachine stateMachine = new StateMachine { CurrentState = from };

            stateMachine.back();

            Assert.Equal(to, stateMachine.CurrentState);
        }

        [Theory]
        [InlineData(State.SizingToolThankYouOfferInspector)]
        [InlineData(State.Close)]
        [InlineData(State.PerformanceCounter)]
        public void NextFromALastStateThrows(State state)
        {
            StateMachine stateMachine = new StateMachine { CurrentState = state };

            // Assert.Throws with Exception requires that exact type, so a more specific exception
            // type would fail this test.
            Exception error = Assert.Throws<Exception>(() => stateMachine.next());

            Assert.Contains("cannot be moved forward", error.Message);
            // A refused next leaves the state as it was.
            Assert.Equal(state, stateMachine.CurrentState);
        }

        /// <summary>
        /// These states offer no way back, including the starter page and the two steps that run
        /// without input.
        /// </summary>
        [Theory]
        [InlineData(State.Load)]
        [InlineData(State.SizingToolStarter)]
        [InlineData(State.SizingToolCheckRequirements)]
        [InlineData(State.SizingToolWorking)]
        public void BackFromAStateWithoutWayBackThrows(State state)
        {
            StateMachine stateMachine = new StateMachine { CurrentState = state };

            Exception error = Assert.Throws<Exception>(() => stateMachine.back());

            Assert.Contains("cannot be moved backwards", error.Message);
        }
    }
}
