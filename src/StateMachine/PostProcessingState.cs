/*
 * Post-processing state for the state controller. For each channel, OnRun checks that the
 * application is not exiting and that the channel is displayed. If the hardware layer reports new
 * data for that channel, the data is parsed under a per-channel lock, with the channel's
 * application Run passed as the post-parse action, and limit checking then runs over all channels.
 * A setting change stops the sweep and stamps LastStartTime before switching to Configuration, and
 * a commit moves to command processing. The stopwatch is not serialized and is recreated after
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VallaLio.Impl.StateMachine
{
    [Serializable]
    internal class PostProcessingState : IState, System.Runtime.Serialization.IDeserializationCallback
    {
        internal PostProcessingState()
        {
            // This creates one lock per channel the system builds (NumberChannelMax), so every
            // channel number indexes a valid entry in ProcessChannelTraceData.
            for (ObneTec.MTEnum.ChannelEnum i = (ObneTec.MTEnum.ChannelEnum)0;
            i < ObneTec.MTEnum.ChannelEnum.NumberChannelMax;
            i++)
            {
                processLocks.Add(new object());
            }
        }

        /// <summary>
        /// Indexed by (int)ChannelNumber. The capacity of 1 is only an initial size, because the
        /// constructor appends one lock per channel.
        /// </summary>
        private List<object> processLocks = new List<object>(1);



        /// <summary>
        /// This is the same list that ProcessChannelTraceData locks on, so any other code taking
        /// these locks is serialized with the parsing of that channel.
        /// </summary>
        public List<object> ProcessLocks
        {
            get { return processLocks; }
        }
        
        #region IDeserializationCallback Members

        void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization(object sender)
        {
            // Deserialization of a Serializable class skips constructors and field initializers,
            // so without this the NonSerialized stopwatch would stay null.
            stopWatch = new System.Diagnostics.Stopwatch();


        }

        #endregion
        [NonSerialized()]
        private Stopwatch stopWatch = new Stopwatch();

public void OnCommit(StateController stateController)
{
    stateController.SwitchState(StateEnum.CommandProcessing);
}
public void OnRun(StateController stateController)
{
    
}

public void OnSettingChanged(StateController stateController)
{
    // The sweep is stopped before the state switch, and LastStartTime is reset so that durations
    // measured from it start at this setting change.
    stateController.SysCtrl.HamClass.StopSweep(1);
    stateController.LastStartTime = DateTime.Now;

    stateController.SwitchState(StateEnum.Configuration);

    
}
public void OnDspEvent(StateController stateController)
{
    throw new System.Exception("The method or operation is not implemented.");
}

        public void OnImmediateCommit(StateController stateController)
        {
            stateController.States[StateEnum.CommandProcessing].OnImmediateCommit(stateController);
        }
        public void OnRun(ObneTec.MTEnum.ChannelEnum ch, StateController stateController)
        {
            // If the entry is not a Channel, the as-cast yields null, and the
            // NullReferenceException this causes later is caught inside ProcessChannelTraceData.
            Channel thisChannel = stateController.Channels[ch] as Channel;
            LockAndProcChannel(thisChannel, stateController);
        }
        public void ProcessChannelTraceData(ObneTec.IChannel channel,
            StateController stateController)
        {
            //****************************************************************
            //* - when the set items on the channels is running, potentially
            //*   there may be an error during the process. A way out for this
            //*   is to catch the exception and then let the code work anyway.
            //****************************************************************
            try
            {

                Channel thisChannel = (Channel)channel;
                
                // Returns early during application exit, so no parsing or limit processing starts
                // on shutdown.
                if ((stateController.SysCtrl != null && stateController.SysCtrl.IsExitingApp))
                {
                    return;
                }


                // Only displayed channels are parsed and limit-checked; for a hidden channel this
                // pass does nothing.
                if (thisChannel.IsDisplay)
                {
                    if (stateController.SysCtrl != null)
                    {
						// Limit processing below runs on every pass for a displayed channel, even
						// when no new data arrived or the lock attempt timed out.
						if (stateController.SysCtrl.HamClass.IsGotNewChannelData(thisChannel.ChannelNumber))
                        {
							// The channel application's Run is handed to ParseSingleChannelData as
							// its action, so ParseSingleChannelData decides when it is invoked.
							VallaLio.Impl.HardwareAbstraction.PostProcessingDelegate action = () => { thisChannel.CurrentApplicationInt.Run(); };

							// Waits up to 2 seconds for the channel's lock. On timeout the new
							// data is skipped for this pass rather than blocking. The lock is
							// released in finally, even when parsing throws.
							if (System.Threading.Monitor.TryEnter(ProcessLocks[(int)thisChannel.ChannelNumber], TimeSpan.FromSeconds(2)))
							{
								try
								{
									stateController.SysCtrl.HamClass.ParseSingleChannelData(thisChannel, action);
								}
								finally
								{
									System.Threading.Monitor.Exit(ProcessLocks[(int)thisChannel.ChannelNumber]);
								}
							}
						}
                        ((SystemLimitController)stateController.SysCtrl.SystemLimitController).ProcessLimit(stateController.Channels);
                    }

                }

            
            }
            catch (Exception)
            {
            }
        }

        #region private helper functions
        public void OnDspEvent()
        { 
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Thin wrapper that adds no locking of its own; the per-channel lock is taken inside
        /// ProcessChannelTraceData.
        /// </summary>
        private void LockAndProcChannel(ObneTec.IChannel channel,
            StateController stateController)
        {
            ProcessChannelTraceData(channel, stateController);
        }
        #endregion
        #region IState Members

        public StateEnum StateName
        {
            get { return StateEnum.PostProcessing; }
        }


        #endregion

    }
}
