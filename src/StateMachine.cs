/*
 * Tracks which wizard screen is current; callers call next() and back(), then read CurrentState.
 * The machine starts in Load and moves to Eula, or straight to SizingToolStarter when a registry
 * flag records acceptance. From there it moves linearly through choose domain, check requirements,
 * choose how long, working, results and a final offer screen. back() handles only some states and
 * throws for the rest.
 */
using System;
using WeakPasswords.Properties;

namespace WeakPasswords
{
    public class StateMachine
    {
        private const int MaxExecutionBeforeRegistration = 99999;

        public StateMachine()
        {
            CurrentState = State.Load;
        }

        /// <summary>
        /// The setter is public, so callers can jump to any state directly, bypassing next and
        /// back.
        /// </summary>
        public State CurrentState { get; set; }
        /// <summary>
        /// Captured when the instance is created, so GetExecutionTime measures local-clock time
        /// since construction.
        /// </summary>
        private readonly DateTime startTime = DateTime.Now;

        public TimeSpan GetExecutionTime => DateTime.Now - startTime;

        /// <summary>
        /// Advances one step. SizingToolThankYouOfferInspector, PerformanceCounter and Close have
        /// no successor and throw.
        /// </summary>
        public void next()
        {
            switch (CurrentState)
            {
                case State.Load:
                {
                    if (wasEulaAccepted())
                        CurrentState = State.SizingToolStarter;
                    else
                        CurrentState = State.Eula;

                    break;
                }
                case State.Eula:
                {
                    // Moving forward from Eula counts as acceptance. The flag is saved so that
                    // later runs go from Load straight to SizingToolStarter.
                    eulaAccepted();
                    CurrentState = State.SizingToolStarter;
                    break;
                }
                case State.SizingToolStarter:
                {
                    CurrentState = State.SizingToolChooseDomain;
                    break;
                }
                case State.SizingToolChooseDomain:
                    CurrentState = State.SizingToolCheckRequirements;
                    break;

                case State.SizingToolCheckRequirements:
                    CurrentState = State.SizingToolChooseHowLong;
                    break;

                case State.SizingToolChooseHowLong:
                    CurrentState = State.SizingToolWorking;
                    break;

                case State.SizingToolWorking:
                    CurrentState = State.SizingToolResults;
                    break;

                case State.SizingToolResults:
                    CurrentState = State.SizingToolThankYouOfferInspector;
                    break;

                default:
                    throw new Exception($"State {CurrentState} cannot be moved forward");
            }
        }

        /// <summary>
        /// Going back from ChooseHowLong or from Results returns to ChooseDomain, so going forward
        /// again repeats the requirements check. Back from Eula leads to Close. Load, Starter,
        /// CheckRequirements, Working, PerformanceCounter and Close throw.
        /// </summary>
        public void back()
        {
            switch (CurrentState)
            {
                case State.Eula:
                    CurrentState = State.Close;
                    break;

                case State.SizingToolThankYouOfferInspector:
                    CurrentState = State.SizingToolResults;
                    break;

                case State.SizingToolResults:
                    CurrentState = State.SizingToolChooseDomain;
                    break;

                case State.SizingToolChooseHowLong:
                    CurrentState = State.SizingToolChooseDomain;
                    break;

                case State.SizingToolChooseDomain:
                    CurrentState = State.SizingToolStarter;
                    break;

                default:
                    throw new Exception($"State {CurrentState} cannot be moved backwards");
            }
        }

        private bool wasEulaAccepted()
        {
            // Casts the stored value to string and parses it, using "False" when the setting is
            // absent. bool.Parse accepts only true or false, in any letter case, and throws on
            // anything else.
            return bool.Parse((string) RegistryUtils.getSetting("EulaAccepted", "False"));
        }

        private void eulaAccepted()
        {
            RegistryUtils.saveSetting("EulaAccepted", true);
        }

        /// <summary>
        /// The declaration order doesn't follow the flow; for example, Working is declared after
        /// the offer screen. Transitions come only from the switches above.
        /// </summary>
        public enum State
        {
            SizingToolStarter,
            SizingToolChooseDomain,
            SizingToolCheckRequirements,
            SizingToolChooseHowLong,
            SizingToolResults,
            SizingToolThankYouOfferInspector,
            SizingToolWorking,
            PerformanceCounter,
            Load,
            Eula,
            Close
        }
    }
}
