/*
 * Runs the troubleshooting ALC verification measurement on channel 1 through the hardware
 * calibration controller. Perform with a port first makes that port the active trace's driving
 * port and requires a power meter. If the parent troubleshooting object is not already in verify
 * mode, it switches it in. It then flags the channel's action object to send the ALC
 * configuration, commits channel 1 and starts the single-point measure function. LogStatus records
 * the outcome, and power meter problems reach subscribers through PowerMeterErrorEvent.
 */
using System;
using System.Runtime.CompilerServices;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using ObneTec.Utilities;

namespace VallaLio.Impl
{
	internal class TSAlcVerifyControl : BaseHardwareCal, ITSAlcVerifyConfig 
	{
		#region Event

		private EventHandler<OneParamEventArg<PowerMeterError>> powerMeterErrorHandler;
        /// <summary>
        /// The synchronized accessors lock on this instance, so handlers added or removed from
        /// different threads are not lost.
        /// </summary>
        public event EventHandler<OneParamEventArg<PowerMeterError>> PowerMeterErrorEvent
		{
		    [MethodImpl(MethodImplOptions.Synchronized)]
		    add { this.powerMeterErrorHandler += value; }
		    [MethodImpl(MethodImplOptions.Synchronized)]
		    remove { this.powerMeterErrorHandler -= value; }    
		}
		#endregion

		#region Constructor

		public TSAlcVerifyControl(IIHardwareCalController ctrl, IITroubleShooting parent)
			:base(ctrl)
		{
			Parent = parent;
		}

		#endregion
		#region Members
		TSALCVerifyTypeEnum alcVerifyType;
		bool enableFixedGain;
		private PortNumberEnum portUse;
		private IITroubleShooting parent;

		internal IITroubleShooting Parent
		{
			get{return parent;}
			set{parent = value;}
		}
		#endregion
		#region Public Methods

		public override ActionClass.IIActionClass ActionClass
		{
			get
			{
				return base.ActionClass;
			}
		}
		/// <summary>
		/// Always resolves to the channel 1 trace action object; the setup steps below set flags
		/// and signal changes through it.
		/// </summary>
		public ActionClass.IIActionClass ChActionClass
		{
			get
			{
				return SysCtrl.ActionCollectionInstance[ChannelEnum.Ch1].TrActionObj;
			}
		}
      	public TSALCVerifyTypeEnum AlcVerifyType
		{
			get{return alcVerifyType;}
			internal set{alcVerifyType = value;}
		}
		public bool CalInProcess
		{
			get
			{
				return ((HardwareCal)HardwareController.SysCtrl.Diagnostics.HardwareCal).CalInProgress;
			}
		}
		public bool EnableFixedGain
		{
			get
			{
				return enableFixedGain;
			}
			internal set
			{enableFixedGain = value;}
		}
	
		/// <summary>
		/// Reports ready unless the power meter control returns NoPowerMeter; any other meter type
		/// counts as ready.
		/// </summary>
		private bool PowerMeterReady()
		{
			bool ready = true;
			PowerMeterTypeEnum pmType = HardwareController.SysCtrl.PowerMeterControl.GetPowerMeterType();
			if(pmType == PowerMeterTypeEnum.NoPowerMeter)
			{
				ready = false;
			}

			return ready;
		}
		/// <summary>
		/// Configure Power Level Verification
		/// </summary>
		public void Perform(bool EnableFixedGain, PortNumberEnum port, TSALCVerifyTypeEnum type)
		{
			// The mode change is skipped when the parent already reports ALC verify mode.
			if(!Parent.IsInALCVerifyMode)
				SetAlcVerifyMode(type);
			Perform(EnableFixedGain, port);
		}
		/// <summary>
		/// Any type other than PWRLVL_VERIFICATION selects the hot switch test mode.
		/// </summary>
		private void SetAlcVerifyMode(TSALCVerifyTypeEnum type)
		{
			if(type == TSALCVerifyTypeEnum.PWRLVL_VERIFICATION)
				Parent.SetTroubleshootingMode(TroubleShootingMode.PWRLVL_VERIFICATION);
			else
				Parent.SetTroubleshootingMode(TroubleShootingMode.VERIFY_HOTSWITCH_TEST);
		}
		/// <summary>
		/// Holding channel 1 first is optional. Setting changes are signalled before the parent
		/// returns to the default troubleshooting mode.
		/// </summary>
		public void SetToDefaultTSMode(bool hold)
		{
			if(hold)
				HardwareController.SysCtrl.HoldSetup[ChannelEnum.Ch1].HoldChannel();
			ChActionClass.SettingChanges();
			Parent.SetTroubleshootingMode(TroubleShootingMode.DEFAULT);
		}
		public override  void SetCalCompletStatus(OneParamEventArg<CalStatus> arg)
		{
			base.SetCalCompletStatus(arg);
		}

		public void Perform(bool enableFixedGain, PortNumberEnum port)
		{
			try
			{
				this.PortUse = port;
				ITraceCollection traceCol = this.HardwareController.SysCtrl.ChannelCollection[0].CurrentApplication.TraceCollection;
				// The driving port is written only when it differs from the requested port.
				if(port != traceCol.ActiveTrace.ExternalAnalog1.DrivingPort)
				{
					traceCol.ActiveTrace.ExternalAnalog1.DrivingPort = port;
				}

				//Special exception for power meter. Throw power meter error.
				if(!PowerMeterReady())
				{
					throw new VNASystemException(ExceptionEnum.POWER_METER_INIT_FAILED,
						"Power Meter not Available.","Not Available.");
				}
				// Unlike the three-argument overload, this path also runs SetAlcVerifySetup, and
				// it takes the mode from the stored AlcVerifyType instead of a parameter.
				if(!Parent.IsInALCVerifyMode)
				{
					Parent.SetAlcVerifySetup();
					SetAlcVerifyMode(this.AlcVerifyType);
				}
				// EnableFixedGain is stored and the ALC configuration flag is set before the
				// channel 1 commit. The commit comes before HardwareController.Perform, so the
				// measurement starts on committed settings.
				this.EnableFixedGain = enableFixedGain;
				ChActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendTBSALCConfig);
				ChActionClass.SettingChanges();
				HardwareController.SysCtrl.ForceCommit(ChannelEnum.Ch1);
                this.Parent.SetProperGenericStartTroubleshooting(this.Parent.TroubleshootingMode);

                HardwareController.Perform(AC_ManagedDspTypes.DspConst.START_FUNCTION.SCPI_START_TB_SINGLE_POINT_MEASURE_ALC_VERIFY, this, HardwareCalEnum.VerifyALC);
			}
			catch(VNAArgumentException e)
			{
				throw e;
			}
			catch(VNASystemException e)
			{
				throw e;
			}
		}
		public PortNumberEnum PortUse
		{
			get{return portUse;}
			internal set{portUse = value;}
		}
		/// <summary>
		/// Raises PowerMeterErrorEvent only when at least one handler is subscribed.
		/// </summary>
		internal void InformPowerMeterErrors(PowerMeterError error)
		{
			if(powerMeterErrorHandler !=null)
			{
				powerMeterErrorHandler(this, new OneParamEventArg<PowerMeterError>(error));
			}
		}
		#endregion

		#region overridden methods
		/// <summary>
		/// The parameterless overload always throws, so callers must use an overload that takes a
		/// port.
		/// </summary>
		public override void Perform()
		{
			throw new System.Exception("The method or operation is not implemented.");
		}
		/// <summary>
		/// LastCalPerformStatus is recorded for every status. Only OK assigns the DSP timestamp and
		/// sets CalExist. A failure leaves both unchanged and logs the current time instead.
		/// </summary>
		public override void LogStatus(CalStatus status)
		{
			//Cal log capability is not available for Krakatoa.
			InternalCalInfo.LastCalPerformStatus = status;
			if (status == CalStatus.OK)
			{
				AssignTimeStampToDSPTimeStamp();
				InternalCalInfo.CalExist = true;
				MtELWrapper.WriteInfoToServiceLog("Alc Verification Cal Completed on " + CalInfo.TimeStamp.ToString());
			}
			else
			{
				MtELWrapper.WriteInfoToServiceLog("Alc Verification Cal Fail.  Last Trigger On  " + DateTime.Now.ToString());
			}
		}

		#endregion
	}
}
