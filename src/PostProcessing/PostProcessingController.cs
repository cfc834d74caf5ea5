/*
 * Runs one channel's ordered list of post-processing steps. Each Execute overload does nothing
 * during the system initialization phase, otherwise locks the list object and calls the matching
 * Execute overload on every step in list order. Any exception ends the run and is logged, together
 * with the type name of the step that was running, instead of being passed to the caller. Only the
 * parameterless overload also skips work while the system is recalling state and stops early when
 * the channel has an abort pending. The constructor leaves the list null, so ProcessingList must
 * be assigned before any Execute call.
 */
using System;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable()]
    internal class PostProcessingController : MTObjectsWithSystemControl, IPostProcessingController
    {
        /// <summary>
        /// This list object is also the lock target; assigning a new list through the setter means
        /// later calls lock a different object than a run already in progress.
        /// </summary>
        private List<IIPostProcessingControl> processingList;
        private MTEnum.ChannelEnum chanNum;

        public PostProcessingController(MTEnum.ChannelEnum chanNum, ISystemControl sysCtrl) : base (sysCtrl)
        {
            this.chanNum = chanNum;
        }

        public List<IIPostProcessingControl> ProcessingList
        {
            get
            {
                return processingList;
            }
            set
            {
                processingList = value;
            }
        }

        public void Execute()
        {
            // Records which step is running so the catch block can name it in the log; it stays
            // null when the failure happens before the first step starts.
            string processingTypeName = null;

            try
            {                
                if (!SysCtrl.InitializationPhase)
                {
                    // must synchronize for proper behavior
                    lock (ProcessingList)
                    {                        
                        if (!SysCtrl.InRecallState)
                        {
                            // The channel enum value is used directly as the index into
                            // ChannelCollection and the entry is cast to Channel.
                            Channel channel = (Channel)SysCtrl.ChannelCollection[(int)chanNum];

                            foreach (IIPostProcessingControl processing in ProcessingList)
                            {
                                // The abort flag is checked only between steps, so a step that has
                                // started always finishes and only the remaining ones are skipped.
                                if (channel.IsAbortPending)
                                {
                                    break;
                                }
                                processingTypeName = processing.GetType().Name + " ";
                                processing.Execute();
                            }
                            // Acknowledged once after the loop, which also covers an abort that
                            // arrived while the last step was running.
                            if (channel.IsAbortPending)
                            {
                                channel.AcknowledgeAbortPending();
                            }
                        }
                    } // lock
                } // if
            }
            catch (Exception e)
            {
                // Because the catch wraps the whole loop, the steps after the failing one are not
                // executed in this call.
                MtELWrapper.WriteErrorToEventLog("Error in Execute of PostProcessingController while executing: " + processingTypeName + e.Message);
            }
        }

        /// <summary>
        /// Passes the start/stop range to every step; there is no recall-state or abort check in
        /// this overload.
        /// </summary>
        public void Execute(int start, int stop)
        {
            string processingTypeName = null;

            try
            {                
                if (!SysCtrl.InitializationPhase)
                {
                    // must synchronize for proper behavior
                    lock (ProcessingList)
                    {                        
                        foreach (IIPostProcessingControl processing in ProcessingList)
                        {
                            processingTypeName = processing.GetType().Name + " ";
                            processing.Execute(start, stop);
                        }
                    } // lock
                } // if
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Execute of PostProcessingController while executing: " + processingTypeName + e.Message);
            }
        }

        /// <summary>
        /// Same as the range overload, additionally passing executeNextBlock through to every step
        /// unchanged.
        /// </summary>
        public void Execute(int start, int stop, bool executeNextBlock)
        {
            string processingTypeName = null;

            try
            {                
                if (!SysCtrl.InitializationPhase)
                {
                    // must synchronize for proper behavior
                    lock (ProcessingList)
                    {                        
                        foreach (IIPostProcessingControl processing in ProcessingList)
                        {
                            processingTypeName = processing.GetType().Name + " ";
                            processing.Execute(start, stop, executeNextBlock);
                        }
                    } // lock
                } // if
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Execute of PostProcessingController while executing: " + processingTypeName + e.Message);
            }
        }
    }
}
