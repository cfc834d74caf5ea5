/*
 * Runs the state controller on a background thread, calling its OnRun repeatedly until cancelled.
 */
using System;
using System.Threading;

namespace VallaLio.Impl.StateMachine
{
    [Serializable]
    internal class SystemScheduler
    {
        public Thread BackgroundThread
        {
            get
            {
                return backgroundThread;
            }
        }
        #region private 
        private StateController stateController;
        private Thread backgroundThread;
        /// <summary>
        /// Starts true, so the loop exits at once if the thread runs before Start clears it.
        /// </summary>
        private bool isCancel = true;
        #endregion

        #region public    

        public SystemScheduler(StateController stCtrl)
        {
            this.stateController = stCtrl;
        }

        public StateController StateController
        {
            get
            {
                return this.stateController;
            }

            set
            {
                this.stateController = value;
            }       
        }

        /// <summary>
        /// Must be called before Start, which otherwise finds no thread; a thread can be started
        /// only once, so restarting after Stop needs Init again.
        /// </summary>
        public void Init()
        {

            backgroundThread = new Thread(new ThreadStart(this.backgroundWorkerDoWork));
            backgroundThread.IsBackground = true;
        }

        /// <summary>
        /// backgroundworker do work
        /// </summary>
        private void backgroundWorkerDoWork()
        {
            // Loops with no wait between calls; each exception is logged by its message and the
            // loop continues.
            while (!isCancel)
            {
                try
                {
                    stateController.OnRun();
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog(e.Message);
                }
            }

        }

        public void Start()
        {
            // Cleared before the thread starts so the loop's first check passes.
            isCancel = false;
            backgroundThread.Start();

            this.StateController.Start();

        }

        public void Stop()
        {
            isCancel = true;
            // Waits at most 200 ms for the loop to end, then commits and stops the controller
            // whether or not it has ended.
            backgroundThread.Join(200);

            this.StateController.OnCommit();
            this.StateController.Stop();
        }

        #endregion
    }
}
