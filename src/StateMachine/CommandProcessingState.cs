/*
 * Handles the command-processing state of the sweep state machine. A run drains the queued system
 * commands and then the channel commands, starts sweep 1 and moves the controller to
 * PostProcessing. OnRun does this under the controller's state lock and the system lock, while
 * OnImmediateCommit runs the same sequence with no lock and no exception handling. A setting
 * change stops the sweep and returns to Configuration.
 */
using System;
using System.Diagnostics;
using ObneTec.Utilities;
using ObneTec.MTEnum;


namespace VallaLio.Impl.StateMachine
{
    [Serializable]
    internal class CommandProcessingState: IState
    {
        #region Methods

        internal CommandProcessingState()
        {
        }

        public void OnRun(StateController stateController)
        {
            // Held for the whole run, so other code locking StateLock waits until the sweep has
            // started and the state has moved on.
            lock (stateController.StateLock)
            {
                ExecuteCommandWithLock(stateController);
            }
        }
        static	Exception	m_DummyExceptionBucket;

        static void ExecuteCommandWithLock(StateController stateController)
        {
            try
            {
                Stopwatch stopWatch = new Stopwatch();

                stopWatch.Start();
                // With no system control, nothing is dequeued and the state stays
                // CommandProcessing.
                if (stateController.SysCtrl != null)
                {
                    // System and channel queues are drained under two separate 5-second timed
                    // locks on SystemLock, system first, so the lock is released between the two.
                    using (TimedLock.Lock(stateController.SysCtrl.SystemLock, TimeSpan.FromSeconds(5)))
                    {
                        stateController.DequeueSystem();
                    }

                    using (TimedLock.Lock(stateController.SysCtrl.SystemLock, TimeSpan.FromSeconds(5)))
                    {
                        stateController.DequeueChannels();
                    }

                    // The sweep starts only after both queues have been drained.
                    stateController.SysCtrl.HamClass.StartSweep(1);
                    stateController.SwitchState(StateEnum.PostProcessing);
                }

                stopWatch.Stop();
                long milliseconds = stopWatch.ElapsedMilliseconds;
            }
            catch (Exception e)
            {
                // Any exception from the locks, the dequeues or the sweep start ends the run here.
                // It is kept only in this static field, overwriting the previous one, and the
                // state is not switched.
                m_DummyExceptionBucket	= e;
            }
        }
        public void OnSettingChanged(StateController stateController)
        {
            // Stops sweep 1 and records the time before going back to Configuration.
            stateController.SysCtrl.HamClass.StopSweep(1);

            stateController.LastStartTime = DateTime.Now;

            stateController.SwitchState(StateEnum.Configuration);
        }


        public void OnCommit(StateController stateController)
        {
            // A commit while processing re-enters CommandProcessing rather than moving on.
            stateController.SwitchState(StateEnum.CommandProcessing);
        }

        public void OnDspEvent(StateController stateController)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public void OnImmediateCommit(StateController stateController)
        {
            ExecuteCommandWithNoLock(stateController);
        }

        /// <summary>
        /// Unlike ExecuteCommandWithLock, it takes no lock, does not check SysCtrl for null and
        /// lets exceptions reach the caller.
        /// </summary>
        static void ExecuteCommandWithNoLock(StateController stateController)
        {
            Stopwatch stopWatch = new Stopwatch();

            stopWatch.Start();
            stateController.DequeueSystem();

            stateController.DequeueChannels();


            stateController.SysCtrl.HamClass.StartSweep(1);
            stateController.SwitchState(StateEnum.PostProcessing);

            stopWatch.Stop();
            long milliseconds = stopWatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// Per-channel runs do nothing in this state.
        /// </summary>
        public void OnRun(ObneTec.MTEnum.ChannelEnum ch, StateController stateController)
        {
        }

        #endregion

        //#################################################
        #region Properties

        /// <summary>
        /// Name of the state.
        /// </summary>
        public StateEnum StateName
        {
            get { return StateEnum.CommandProcessing; }
        }

        private readonly object RunLock = new object();

        #endregion

    }
}
