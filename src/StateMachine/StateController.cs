/*
 * Switches the client-side controller between post-processing, configuration and
 * command-processing states, and runs queued DSP actions per channel. Channel and system events
 * are forwarded to the current state. Per-channel trace callbacks call OnRun for that channel,
 * while the parameterless OnRun runs the current state and then adopts any state queued by
 * SwitchState. Init builds the state map and queue, and must run after construction and after
 * deserialization. Assigning Channels wires the event handlers and calls Start, and Stop undoes
 * the trace registration and clears SysCtrl.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.HardwareAbstraction;
using VallaLio.Impl.PostProcessing;
using ObneTec;
using ObneTec.Utilities;
using System.Runtime.Serialization;

namespace VallaLio.Impl.StateMachine {
	/// <summary>
	/// StateController class.
	///  State controller is a part of State Design Pattern.  It controls state and help dispatch 
	/// 	command this class is used in Client side 
	/// </summary>
	[Serializable]
	internal class StateController : MTObjectsWithSystemControl, IStateController, IDeserializationCallback {
		/// <summary>
		/// Static, so the last reported display-channel count is shared by every instance; it
		/// starts at 1.
		/// </summary>
		internal static int lastNumberOfDisplayChannel = 1;
		/// <summary>
		/// Holds states requested through SwitchState until OnRun takes them; Init seeds it with
		/// PostProcessing.
		/// </summary>
		private BlockingQueue stateQueue;
		private IState state;
		private ICommandQueue dspCommandQueue;  // DSP communication
		private bool inImmediateCommit;
		/// <summary>
		/// Holds one instance per StateEnum, built in Init; SwitchState and Init look states up
		/// here.
		/// </summary>
		private IDictionary<StateEnum, IState> states;
		private IChannelCollection channels;
		private bool isStarted;
		private bool isSystemStart;
		private object objLock = new object();
		internal ICommandQueue DspCommandQueue {
			get { return dspCommandQueue; }
			set { dspCommandQueue = value; }
		}

		public IDictionary<StateEnum, IState> States {
			get { return states; }
			internal set { states = value; }
		}

		public object StateLock {
			get { return stateLock; }
			set { stateLock = value; }
		}

		/// <summary>
		/// This method is used by other system pattern
		/// </summary>	
		public void DequeueChannels() {
			SystemControl sc = SysCtrl;
			if (sc.AllowSendingChannelInfoToDSP) {
				// Repeats until no channel action flag is on or a preset becomes pending, so it
				// relies on the executed actions clearing the flags.
				while (sc.AnyChannelActionOn() && !sc.IsPresetPending) {
					for (MTEnum.ChannelEnum ch = 0; ch < MTEnum.ChannelEnum.Count; ch++) {
						// A channel's queue is drained only if that channel is displayed, or if a
						// non-standard preset is active.
						if ((sc.ChannelCollection[(int)ch].IsDisplay) ||
							(sc.IsInPresetState && (sc.PresetSetting.Type != MTEnum.PresetSetupEnum.Standard))) {
							Queue<IIActionClass> actionQueue = DspCommandQueue[ch];
							ProcessActionQueue(actionQueue);
						}

						// The system queue is drained between channels whenever a system action
						// flag is on, not just once at the end.
						if (sc.ActionClass.ActionFlag.AnyOn()) {
							DequeueSystem();
						}

					}

				}
			}
		}

		/// <summary>
		/// DequeueSystem
		/// </summary>
		public void DequeueSystem() {
            // System actions wait while a preset is pending or a query is in progress, and stay
            // queued for a later call.
            if (!SysCtrl.IsPresetPending && !SysCtrl.InMiddleOfQuery) {
				Queue<IIActionClass> actionQueue = DspCommandQueue[MTEnum.ChannelEnum.System];
				ProcessActionQueue(actionQueue);
			}
		}

		/// <summary>
		/// Drains the queue one action at a time. The queue lock is held only around each dequeue,
		/// so an action runs without it. The loop stops once a dequeue leaves the queue empty; with
		/// three queued actions the remaining sizes are 2, 1, 0, giving three executions. objLock
		/// keeps concurrent callers from draining at the same time.
		/// </summary>
		private void ProcessActionQueue(Queue<IIActionClass> actionQueue) {
			IIActionClass action = null;
			int size = 0;
			lock (objLock) {
				do {
					using (TimedLock.Lock(actionQueue, TimeSpan.FromSeconds(5))) {
						if (actionQueue.Count > 0) {
							action = actionQueue.Dequeue();
							size = actionQueue.Count;
						}
					}
					if (action != null) {
						action.Execute();
					}
				} while (size > 0);
			}
		}

		/// <summary>
		/// Called from both the constructor and OnDeserialization, because deserialization does not
		/// run the constructor. It rebuilds the state map, fetches the DSP queue from HamClass and
		/// makes a new state queue.
		/// </summary>
		private void Init() {
			IState postProcessingState = new PostProcessingState();
			IState commandState = new CommandProcessingState();
			IState configurationState = new ConfigurationState();

			states = new Dictionary<StateEnum, IState>();
			States.Add(StateEnum.PostProcessing, postProcessingState);

			States.Add(StateEnum.Configuration, configurationState);
			States.Add(StateEnum.CommandProcessing, commandState);

			// PostProcessing is the current state and is also queued, so the first OnRun keeps it.
			State = States[StateEnum.PostProcessing];

			dspCommandQueue = SysCtrl.HamClass.GetDspCommandQueue();
			stateQueue = new BlockingQueue(32, 2f);
			stateQueue.Enqueue(States[StateEnum.PostProcessing]);
		}


		/// <summary>
		/// GetDspCommandQueue
		/// </summary>
		/// <returns></returns>
		public ICommandQueue GetDspCommandQueue() {
			return dspCommandQueue;
		}

		/// <summary>
		/// OnDeserialization
		/// </summary>
		/// <param name="sender"></param>
		void IDeserializationCallback.OnDeserialization(object sender) {
			Init();
		}

		/// <summary>
		/// Channels
		/// </summary>
		public IChannelCollection Channels {
			get {
				return channels;
			}
			// Subscribes to every channel's application events and to the system setting-change
			// event, then calls Start. Channels must be non-null, because its Count is read here.
			set {
				channels = value;

				for (int ch = 0; ch < channels.Count; ch++) {
					channels[ch].CurrentApplication.OnSettingChange += new EventHandler(CurrentMeasurement_OnSettingChange);
					channels[ch].CurrentApplication.OnCommit += new EventHandler(CurrentMeasurement_OnCommit);
					channels[ch].CurrentApplication.OnImmediateCommit += new EventHandler(CurrentApplication_OnImmediateCommit);
				}

				SysCtrl.OnSettingChange += new EventHandler(System_OnSettingChange);

				Start();
			}
		}

		/// <summary>
		/// Start the worker.
		/// </summary>
		public void Start() {
			// isStarted ensures the trace registration and the display-count subscription happen
			// only on the first call.
			if (!isStarted) {
				isStarted = true;
				for (MTEnum.ChannelEnum ch = 0; ch < MTEnum.ChannelEnum.Count; ch++) {
					SysCtrl.HamClass.ChannelEventController.RegisterTraceEvent(ch, new WaitOrTimerCallback(this.WaitTraceProc));
				}
				Channels.NumberOfChanDisplayEvent+=new EventHandler(channels_NumberOfChanDisplayEvent);
			}
		}

		private static void channels_NumberOfChanDisplayEvent(object sender, EventArgs e) {
			OneParamEventArg<int> args=(OneParamEventArg<int>)e;
			int numberOfChanDisplay=args.Arg1;
			if (numberOfChanDisplay == lastNumberOfDisplayChannel)
				return;
			else {
				lastNumberOfDisplayChannel=numberOfChanDisplay;
			}
		}

		/// <summary>
		/// Stop the worker and cleanup resources.
		/// </summary>
		public void Stop() {
 			// Unregisters the trace events before closing the state queue. Clearing SysCtrl makes
 			// OnRun skip the state and SerializeChannel skip markers.
 			for (MTEnum.ChannelEnum ch = 0; ch < MTEnum.ChannelEnum.Count; ch++) {
				SysCtrl.HamClass.ChannelEventController.UnRegisterTraceEvent(ch);
			}

			if (SysCtrl.HamClass.ChannelEventController != null) {
				SysCtrl.HamClass.ChannelEventController.UnRegisterDspInfoEvent();
			}

			stateQueue.Close();
			SysCtrl = null;
		}

		/// <summary>
		/// On a signalled event the channel always runs. On a timeout it runs only if the channel
		/// is displayed. The state object must be a ChannelTaskInfo.
		/// </summary>
		internal void WaitTraceProc(object state, bool timeOut) {
			ChannelTaskInfo cti = (ChannelTaskInfo)state;

			if (timeOut == false) {
				OnRun(cti.ChannelIndex);
			} else {
				Channel ch = Channels[cti.ChannelIndex] as Channel;

				if (ch.IsDisplay) {
					OnRun(cti.ChannelIndex);
				}
			}
		}

		private void CurrentApplication_OnImmediateCommit(object sender, EventArgs e) {
			OnImmediateCommit();
		}

		private void System_OnSettingChange(object sender, EventArgs e) {
			OnSettingChanged();
		}

		/// <summary>
		/// SerializeAllChannels
		/// </summary>
		/// <param name="pathName"></param>
		public void SerializeAllChannels(string pathName) {
			// Writes the whole collection first, then each channel separately through
			// SerializeChannel.
			BinarySerializer<ChannelCollection> serializerC = new BinarySerializer<ChannelCollection>("ChannelCollection");
			serializerC.ToStream((ChannelCollection)Channels);
			for (MTEnum.ChannelEnum i = 0; i < MTEnum.ChannelEnum.Count; i++) {
				SerializeChannel(i);
			}
		}

		/// <summary>
		/// SerializeAllChannelsAsync
		/// </summary>
		public void SerializeAllChannelsAsync() {
			// Runs SerializeAllChannels through BeginInvoke with an empty path, and the caller
			// does not wait for it.
			Action<string> serializeAsync = new Action<string>(SerializeAllChannels);
			serializeAsync.BeginInvoke("", null, null); // Fire and Forget
		}

		/// <summary>
		/// SerializeChannel
		/// </summary>
		/// <param name="index"></param>
		public void SerializeChannel(MTEnum.ChannelEnum index) {
			// Stream names come from the channel number, with "Limit" and "Marker" suffixes.
			// Errors are written to the event log instead of being thrown. The inner try lets a
			// marker or RF-calibration failure be logged with its own message.
			try {
				Channel ch = (Channel)Channels[(int)index];
				BinarySerializer<Channel> serializer = new BinarySerializer<Channel>(ch.ChannelNumber.ToString());
				serializer.ToStream(ch);
				BinarySerializer<ChannelLimitController> limitSerializer = new BinarySerializer<ChannelLimitController>(ch.ChannelNumber.ToString() + "Limit");
				limitSerializer.ToStream(((ApplicationBase)ch.CurrentApplication).ChannelLimitController);
				try {
					BinarySerializer<ChanMarker> markerSerializer = new BinarySerializer<ChanMarker>(ch.ChannelNumber.ToString() + "Marker");
					if (SysCtrl != null) {
						markerSerializer.ToStream((ChanMarker)((IMarkerTable)SysCtrl.MarkerController)[ch.ChannelNumber]);
					}

					((RFCalibrator)ch.TransmisionReflection.RFCalibrator).SerializeRFCal();
				} catch (Exception e) {
					MtELWrapper.WriteErrorToEventLog("Error in deserialization of RFCalibrator.", e);
				}
			} catch (Exception e) {
                MtELWrapper.WriteErrorToEventLog("error in SerializeChannel", e);
			}
		}

		private void CurrentMeasurement_OnCommit(object sender, EventArgs e) {
			// The commit is forwarded before the args are read. If the args are not
			// TwoParamEventArgs of channel and application, the cast throws.
			OnCommit();
			TwoParamEventArgs<MTEnum.ChannelEnum, MTEnum.ApplicationEnum> args = (TwoParamEventArgs<MTEnum.ChannelEnum, MTEnum.ApplicationEnum>)e;
			MTEnum.ChannelEnum ch = args.Arg1;
			MTEnum.ApplicationEnum app = args.Arg2;
		}

		private void CurrentMeasurement_OnSettingChange(object sender, EventArgs e) {
			OnSettingChanged();
		}


		/// <summary>
		/// State
		/// </summary>
		public IState State {
			get { return this.state; }
			set {
				// Only the setter takes SynRoot, so it serializes writers but not readers.
				lock (SynRoot) {
					this.state = value;
				}
			}
		}

		private object stateLock = new object();

		private object SynRoot = new object();



		public DateTime LastStartTime = new DateTime();

		private bool doCommit = true;

		/// <param name="sysCtrl"></param>
		internal StateController(ISystemControl sysCtrl)
			: base(sysCtrl) {
			Init();
		}

		public bool IsSystemStart {
			get { return isSystemStart; }
			set { isSystemStart = value; }
		}

		#region IStateController Members

		public void StartSystem() {
			IsSystemStart = true;
			SysCtrl.HamClass.StartSweep(1);
		}

		/// <summary>
		/// Runs the current state and switches to a queued state, if any.
		/// </summary>
		public void OnRun() {
			// The state runs only while SysCtrl is set and the application is not exiting. The
			// queued-state check below still happens either way.
			if (SysCtrl != null && !SysCtrl.IsExitingApp)
				State.OnRun(this);

			// Checking the queue to see if we need to change any state
			IState stateInQueue = (IState)stateQueue.Dequeue();

			// A switch takes effect only between runs. A null result, such as one enqueued by
			// SwitchState for an unmatched value, leaves the current state in place.
			if (stateInQueue != null) {
				State = stateInQueue;
			}
		}

		/// <summary>
		/// OnImmediateCommit
		/// </summary>
		public void OnImmediateCommit() {
			// The flag is true only while the state handles the commit, so InImmediateCommit reads
			// true for code the state calls.
			inImmediateCommit = true;
			State.OnImmediateCommit(this);
			inImmediateCommit = false;
		}

		/// <summary>
		/// IState
		/// </summary>
		public void OnSettingChanged() {
			State.OnSettingChanged(this);
		}

		/// <summary>
		/// On Commit
		/// </summary>
		public void OnCommit() {
			// The state handles a commit only while doCommit is set; it starts as true.
			if (doCommit) {
				State.OnCommit(this);
			}
		}

		public void OnRun(MTEnum.ChannelEnum ch) {
			State.OnRun(ch, this);
		}

		/// <summary>
		/// SwitchState
		/// </summary>
		/// <param name="state"></param>
		public void SwitchState(StateEnum state) {
			IState newState = null;
			switch (state) {
				case StateEnum.CommandProcessing:
					newState = States[StateEnum.CommandProcessing];
					break;
				case StateEnum.Configuration:
					newState = States[StateEnum.Configuration];
					break;
				case StateEnum.PostProcessing:
					newState = States[StateEnum.PostProcessing];
					break;
			}
			// The switch is only queued, and OnRun applies it after the current state's run.
			stateQueue.Enqueue(newState);
		}

		/// <summary>
		/// InImmediateCommit property
		/// </summary>
		public bool InImmediateCommit {
			get { return inImmediateCommit; }
			set { inImmediateCommit = value; }
		}

		#endregion
	}
}
