/*
 * Keeps a channel's sweep progress and display-synchronization state, turning index updates into
 * events. Writing StopIndex equal to ApplicationNumPoints - 1 counts a completed sweep and raises
 * EndSweepEvent; SweepCount raises ChEndSweepEvent and resets once it reaches ChSweepCountNeeded.
 * Writing StartIndex 0 counts a restart; after enough restarts while CheckSynchronized is set,
 * SynchronizeDisplay turns on, raising SynchronizeDisplayEvent, and from then on each restart
 * raises SweepRestartEvent. FinalDataEndOfSweep keeps a separate counter against the same needed
 * count. All events are raised synchronously inside the setters that trigger them.
 */
using System;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
	[Serializable()]
	internal class PostProcessingParam : MTObjectsWithSystemControl, ObneTec.IPostProcessingParam
	{
		#region private fields
		private int startIndex;
		private int stopIndex;
		private int totalNumPoints;
		private int applicationNumPoints;
		private int displayNumPoints;
		private ObneTec.MTEnum.PortNumberEnum drivingPort;
		private bool synchronizeDisplay;
		private int sweepCountNeeded;
		private int sweepCount;
		private int finalDataSweepCount;
		private bool checkSynchronizeFlag;
		private bool channelInSyncWithDSP;
		private ObneTec.MTEnum.ChannelEnum chanNum;
		private int numStartIndex0;	
		private int gatherData;
		private ObneTec.MTEnum.MTMeasParam measTranslationParam;
		private ObneTec.MTEnum.MTDC_Type dcParam;
		private UInt16 measBit;
		private int pwrSwpFreqIndex;
		private int pointIndex;
		#endregion
		#region Events
		public event EventHandler EndSweepEvent;
		public event EventHandler SweepRestartEvent;
		public event EventHandler FinalDataEndSweepEvent;
		public event EventHandler ChEndSweepEvent;
		public event System.EventHandler SynchronizeDisplayEvent;
		#endregion
		/// <summary>
		/// Created once per instance and handed out through SynchObject; this class itself never
		/// locks on it.
		/// </summary>
		private object synchObject = new object();

		/// <summary>
		/// Point counts default by model: Onyx 3201, O2 20001, any other 25000. stopIndex starts at
		/// the count, not the count - 1, so for Onyx the initial 3201 does not match the
		/// end-of-sweep value 3200; the fields are set directly, so no events fire here.
		/// </summary>
		public PostProcessingParam(ObneTec.MTEnum.ChannelEnum num, ObneTec.ISystemControl sysCtrl) : base (sysCtrl)
		{
			if (sysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.Onyx)
			{
				stopIndex = 3201;
				totalNumPoints = 3201;
				applicationNumPoints = 3201;
				displayNumPoints = 3201;
			}
			else if (sysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.O2)
			{
				stopIndex = 20001;
				totalNumPoints = 20001;
				applicationNumPoints = 20001;
				displayNumPoints = 20001;
			}
			else
			{
				stopIndex = 25000;
				totalNumPoints = 25000;
				applicationNumPoints = 25000;
				displayNumPoints = 25000;
			}
			chanNum = num;
		}

		#region public methods/properties
		public int FinalDataSweepCount
		{
			get {return finalDataSweepCount;}
			set
			{
				finalDataSweepCount = value;
				// Fires only when both the new value and the needed count are positive; with
				// ChSweepCountNeeded 2, writing 1 does nothing and writing 2 raises the event and
				// resets the counter to 0.
				if ((value > 0) && (ChSweepCountNeeded > 0) && (finalDataSweepCount >= ChSweepCountNeeded))
				{
					if (FinalDataEndSweepEvent != null) FinalDataEndSweepEvent(this, new EventArgs());
					finalDataSweepCount = 0;
				}			
			}
		}

		public int SweepCount
		{
			get {return sweepCount;}
			set {
					sweepCount = value;
					// There is no positive-value guard here: with ChSweepCountNeeded 0, every
					// write, including 0, raises ChEndSweepEvent and resets the count.
					if (sweepCount >= ChSweepCountNeeded)
					{
						if (ChEndSweepEvent != null) ChEndSweepEvent(this, new EventArgs());
						sweepCount = 0;
					}			
				}
		}

		public int TotalNumPoints
		{
			get {return totalNumPoints;}
			set {totalNumPoints = value;}
		}

		public int NumStartIndex0
		{
			get {return numStartIndex0;}
			set
			{
				numStartIndex0 = value;
				// The fifth restart since the counter was last cleared (value 5) turns
				// synchronization on; clearing CheckSynchronized then also resets the counter to
				// 0.
				if ((value > 4) && (!SynchronizeDisplay) && CheckSynchronized)
				{
					SynchronizeDisplay = true;
					CheckSynchronized = false;
				}
			}
		}
		
		public int StartIndex
		{
			get {return this.startIndex;}
			set
			{
				this.startIndex = value;
				if (startIndex == 0)
				{

					// Incrementing through the setter runs its threshold check first, so the
					// restart that switches SynchronizeDisplay on also raises SweepRestartEvent
					// below.
					NumStartIndex0 = NumStartIndex0 + 1;

					if (SynchronizeDisplay)
					{
						if (SweepRestartEvent != null) SweepRestartEvent(this, new EventArgs());
					}
				}
			}
		}

		public int StopIndex
		{
			get {return stopIndex;}
			set
			{
				stopIndex = value;
				if (stopIndex == ApplicationNumPoints - 1) // value of stopIndex changed from this application's
					// perspective when only cal file was read.  The value of total number of points in cal file
					// is less than or equal to that of this application.
				{
					// Counted before EndSweepEvent, so when this sweep reaches ChSweepCountNeeded,
					// ChEndSweepEvent fires before EndSweepEvent.
					SweepCount = SweepCount + 1;

					if (EndSweepEvent != null)
					{					
						EndSweepEvent(this, new EventArgs());						
					}
				}
			}
		}

		private int GatherData
		{
			get {return gatherData;}
			set {gatherData = value;}
		}

		public int ApplicationNumPoints
		{
			get {return applicationNumPoints;}
			set 
			{
				// gatherData is cleared only on an actual change; writing the current value leaves
				// it as it is.
				if (value != applicationNumPoints)
				{
					gatherData = 0; // set GatherData false to toggle raw data and corrected data
				}
				applicationNumPoints = value;			
			}
		}

		public int DisplayNumPoints
		{
			get {return displayNumPoints;}
			set {displayNumPoints = value;}
		}

		public void FinalDataEndOfSweep()
		{	
			// Goes through the setter so the completion check and reset in FinalDataSweepCount
			// run.
			FinalDataSweepCount = FinalDataSweepCount + 1;			
		}

		public ObneTec.MTEnum.PortNumberEnum CurrentDrivingPort
		{
			get {return drivingPort;}
			set {drivingPort = value;}
		}

		public bool SynchronizeDisplay
		{
			get {return this.synchronizeDisplay;}
			set 
			{ 
				// The event fires only on a false-to-true change; writing true again raises
				// nothing, and writing false never raises it.
				if (value != synchronizeDisplay)
				{
					synchronizeDisplay = value;
					// Sync display event is used for synchronizing aux channel display
					// only when there is a parameter change
					if (value && (SynchronizeDisplayEvent != null)) SynchronizeDisplayEvent(this, new System.EventArgs()); 
				}
			}
		}

		public int ChSweepCountNeeded
		{
			get {return sweepCountNeeded;}
			set {sweepCountNeeded = value;}
		}

		public bool CheckSynchronized
		{
			get {return checkSynchronizeFlag;}
			set 
			{
				checkSynchronizeFlag = value;
				// Setting false clears the restart counter through the field, bypassing the
				// NumStartIndex0 setter and its threshold check.
				if (!value)
				{
					numStartIndex0 = 0;
				}
			}
		}

		public bool ChannelInSyncWithDSP
		{
			get {return channelInSyncWithDSP;}
			set { channelInSyncWithDSP = value; }
		}
		
		private void SetMeasBit(ObneTec.MTEnum.MTMeasParam param, bool isExternalTestSetOn )
		{
			measBit = ResponseHelper.ConvertMTMeasParamToAppropriateBit(param,isExternalTestSetOn);
		}

		public ObneTec.MTEnum.MTMeasParam MeasTranslationParam
		{
			get {return measTranslationParam;}
			set 
				{
					measTranslationParam = value;
					// The bit is recomputed from the current external test set configuration on
					// every write; a value written directly to MeasBit is replaced by the next
					// write here.
					SetMeasBit(value, SysCtrl.Configuration.IsExternalPortsTestSetOn);
				}
		}

		public UInt16 MeasBit
		{
			get {return measBit;}
			set {measBit = value;}
		}

		public ObneTec.MTEnum.MTDC_Type DCParam
		{
			get { return dcParam; }
			set { dcParam = value; }
		}

		public object SynchObject
		{
			get 
			{
				return synchObject;
			}
		}

		public int PwrSwpFreqIndex
		{
			get {return pwrSwpFreqIndex;}
			set {pwrSwpFreqIndex = value;}
		}

		public int PointIndex
		{
			get {return pointIndex;}
			set {pointIndex = value;}
		}
		#endregion
	}
}
