/*
 * Keeps the power settings of the instrument's internal sources and the limits read from the
 * system configuration. InternalSrc holds a source's on state, address, frequency and power
 * limits, and owns an IInternalSrcPower. InternalSrcPower stores two powers: a target used while
 * the source is on, and a temporary one edited while it is off. Both reach their source and the
 * system controller through a shared InternalSrcCollection parent, finding the source by casting
 * srcNum to an index into Parent.Sources. Turning a source on queries the configuration, applies
 * the high and then the low limit, and moves the temporary power into the target, with changes
 * reported through Parent.SendInternalSrcUpdateInfo.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using ObneTec;

namespace VallaLio.Impl 
{
	[Serializable]
	internal class InternalSrcPower: IInternalSrcPower,ISerializable
	{
		/// <summary>
		/// Only FlatnessCalDone reads or writes this flag, and it is not serialized.
		/// </summary>
		private bool flatnessCalExist = false;
		private InternalSrcCollection parent;
		internal InternalSrcCollection Parent{get{return this.parent;}set{this.parent = value;}}
		/// <summary>
		/// targetPower is the power in effect while the source is on; tempPower holds a value
		/// entered while it is off and is copied into targetPower when the source becomes active.
		/// </summary>
		private float targetPower;
		private float tempPower;
		private MTEnum.IntSrcEnum srcNum;

		public InternalSrcPower(MTEnum.IntSrcEnum srcNum, InternalSrcCollection parent)
		{
			this.srcNum = srcNum;
			this.parent = parent;
		}

		protected InternalSrcPower(SerializationInfo info, StreamingContext context) 
		{
			try
			{
				this.srcNum = (MTEnum.IntSrcEnum)info.GetValue("SrcNum",typeof(MTEnum.IntSrcEnum));
				this.targetPower = info.GetSingle("TargetPower");
				// TempPower has its own try, so when the entry is absent tempPower stays 0 while
				// SrcNum and TargetPower still load; any other failure is logged, not thrown,
				// leaving the object partly filled. Parent is not restored and stays null until
				// assigned.
				try{this.tempPower = info.GetSingle("TempPower");}catch(System.Exception){}
			}
			catch(System.Exception e)
			{
				MtELWrapper.WriteErrorToEventLog("error in Serialization of InternalSrcPower.", e);
			}

		}
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			try
			{
				info.AddValue("SrcNum", this.srcNum);
				info.AddValue("TargetPower",this.targetPower);
				try{info.AddValue("TempPower",this.tempPower);}catch(System.Exception){}
			}
			catch(System.Exception e)
			{
				MtELWrapper.WriteErrorToEventLog("error in GetObjectData of InternalSrcPower.cs",e);
			}
		
		}

		#region IInternalSrcPower Members

		public bool FlatnessCalDone
		{
			get{return flatnessCalExist;}
			set{flatnessCalExist = value;}
		}

		#endregion

		#region IIntSrcCal Members

		public bool FlatnessCalExist()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void PerformFlatnessCal()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion

		/// <summary>
		/// Returns null when there is no parent, which makes Power fall back to tempPower and skips
		/// the queried limits.
		/// </summary>
		private IInternalSrc SrcConfig
		{
			get
			{
				if(Parent == null) return null;
				else return Parent.Sources[(int)this.srcNum];
			}
		}

		internal void InitializeSetup(float pwr, float target)
		{
			this.tempPower = pwr;
			this.targetPower = target;
		}
		
		/// <summary>
		/// Reached through InternalSrc.QueryIntSrcInfo once a source is on, to promote the pending
		/// power to the target.
		/// </summary>
		internal void ValidatePowerWhenSrcBecomeActive()
		{
			try
			{
				if(this.SrcConfig != null && this.SrcConfig.IsOn)
				{
					// Example: tempPower 25, targetPower 0, HighPwr 20, LowPwr -20 gives 20 in
					// both fields and a warning. When the two already match, nothing is clamped or
					// shown, but the update in finally is still sent.
					if(this.tempPower != targetPower)
					{
						this.targetPower = this.tempPower = this.ValidatePower(this.targetPower, this.tempPower, 
							this.SrcConfig.HighPwr, this.SrcConfig.LowPwr);
						Parent.SysCtrl.InformClientOfDisplayMessage("Int. Src power is changed for " + srcNum.ToString(), 
							MTEnum.DisplayInfoType.Warning);
					}
				}

			}
			catch(System.Exception e)
			{
				MtELWrapper.WriteErrorToEventLog("Error in trying to set internal src power.", e);
			}
			finally
			{
				// This block repeats the null check made above, so with no parent nothing is sent.
				if(SrcConfig != null && SrcConfig.IsOn)
				{
					Parent.SendInternalSrcUpdateInfo((IBlankIntSrc)Parent.Sources[(int)this.srcNum], IntMTConstants.ActionType.System,
						true, ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
				}
			}
		}

		/// <summary>
		/// Clamps newPwr to the range low to high, checking high first. Example: with high 10 and
		/// low -20, newPwr 12 gives 10, -30 gives -20 and 5 gives 5.
		/// </summary>
		private float ValidatePower(float oldPwr, float newPwr, float high, float low)
		{
			float retVal = oldPwr;

			float actualHigh = high;
			float actualLow = low;

			
			if(newPwr > actualHigh) retVal = actualHigh;
			else if(newPwr < actualLow) retVal = actualLow;
			else retVal = newPwr; 


			return retVal;
		}

		internal float GetTargetPwr()
		{
			return this.targetPower;
		}

		public float Power
		{
			get
			{
				// Reports targetPower only when the parent's source is on; otherwise, including
				// with no parent, it reports the pending tempPower.
				if(this.SrcConfig != null )
				{
					if(SrcConfig.IsOn) return this.targetPower;
					else return this.tempPower;
				}
				else return this.tempPower;
			}
			set
			{
				bool change = true;
				try
				{
					if(this.SrcConfig != null)
					{
						// While off, only tempPower changes, clamped to the fixed range -15 to 30
						// rather than the queried limits, and the update is sent with change
						// false.
						if(!this.SrcConfig.IsOn)
						{
							tempPower = ValidatePower(tempPower, value, 30, -15);
							change = false;
						}
						else
						{
							this.tempPower = this.targetPower = this.ValidatePower(this.targetPower, value, 
								this.SrcConfig.HighPwr, this.SrcConfig.LowPwr);
							change = true;
						}
					}
					else
					{
						// With no parent there are no limits, so the value is stored unchanged in
						// both fields.
						tempPower = targetPower = value;
					}
				}
				catch(VNAException.VNAArgumentException e)
				{
					// Argument exceptions reach the caller; all others are only logged.
					throw e;					
				}
				catch(System.Exception e)
				{
					MtELWrapper.WriteErrorToEventLog("Error in trying to set internal src power.", e);
				}
				finally
				{
					 // The update is sent even after a logged error; with no parent nothing is
					 // sent.
					 if(Parent != null)
					 Parent.SendInternalSrcUpdateInfo((IBlankIntSrc)Parent.Sources[(int)this.srcNum], IntMTConstants.ActionType.System, 
						change, ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
				}
			}
		}


	}


	[Serializable]
	internal  class InternalSrc: IInternalSrc,IBlankIntSrc,ISerializable
	{

		private MTEnum.IntSrcEnum srcNum;
		private int srcAddress;
		private bool isActive;
		private float lowPwr;
		private float highPwr;
		/// <summary>
		/// Must be set before LowPwr or HighPwr is assigned, since their setters read and may write
		/// its Power.
		/// </summary>
		private IInternalSrcPower srcPowerConfig;
		private InternalSrcCollection parent;
		internal InternalSrcCollection Parent{get{return this.parent;}set{this.parent = value;}}

		private void ValidateIntSrcPower()
		{
			if(this.isActive) ((InternalSrcPower)this.SrcPowerConfig).ValidatePowerWhenSrcBecomeActive();
		}
		
		/// <summary>
		/// These defaults stay until changed. QueryIntSrcInfo replaces the model and the frequency
		/// range, while maxPtsAllow and verID change only through their internal setters.
		/// </summary>
		private int maxPtsAllow = 200001;
		private string model = "";
		private double highFreq = 8.5e9;
		private double lowFreq = 10;
		private float verID = .1f;
		private MTEnum.QueryStatus lastQueryStatus = MTEnum.QueryStatus.Unknown;


		public InternalSrc(MTEnum.IntSrcEnum srcNum, int srcAdr, InternalSrcCollection parent)
		{
			this.srcNum = srcNum;
			this.parent = parent;
			this.srcAddress = srcAdr;
		}

		#region IInternalSrc
		public MTEnum.IntSrcEnum SrcNum{get{return this.srcNum;}}
		
		private int ValidateAddress(int address, int min, int max)
		{

			int retVal = address;
			if(address < min) retVal = min;
			if(address > max) retVal = max; 
			return retVal;
			
		}

		public int Address{
			get
			{
				return this.srcAddress;
			}
			internal set{}
			}
		public bool IsOn
		{
			get{return this.isActive;}
			set
			{
				// isActive is stored before the query so that ValidateIntSrcPower sees the source
				// as on. Without a parent, only the flag changes. The final update is sent with
				// change false whether turning on or off.
				this.isActive = value;
				if(value && Parent != null) QueryIntSrcInfo();
				if(Parent != null) 
				{
					Parent.SendInternalSrcUpdateInfo(this, IntMTConstants.ActionType.System
						,false,ActionClass.ActionBitField.Flag.DSPSystemMeasConfig);
				}
			}
		}
		public int MaxPtsAllowForSrc
		{
			get{return this.maxPtsAllow;}
			internal set{this.maxPtsAllow = value;}
		}
		public string ModelStr
		{
			get{return this.model;}
			internal set{this.model = value;}
		}
		public double HighFreq{get{return this.highFreq;}internal set{this.highFreq = value;}}
		public double LowFreq{get{return this.lowFreq;}internal set{this.lowFreq = value;}}

		#endregion
		
		#region ISerializable implementation 

		
		/// <summary>
		/// Only SrcNum, SrcAddress and the power object are restored; the on state, power limits
		/// and parent are not. Unlike InternalSrcPower, a failure here is logged and rethrown.
		/// </summary>
		protected InternalSrc(SerializationInfo info, StreamingContext context) 
		{
			try
			{
				this.srcNum = (MTEnum.IntSrcEnum)info.GetValue("SrcNum", typeof(MTEnum.IntSrcEnum));
				this.srcAddress = info.GetInt32("SrcAddress");
				this.srcPowerConfig = (IInternalSrcPower)info.GetValue("IntSrcPower", typeof(IInternalSrcPower));
			}
			catch(System.Exception e)
			{
				MtELWrapper.WriteErrorToEventLog(e.Message);
				throw;
			}
		}
		public void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			info.AddValue("SrcNum", this.srcNum);
			info.AddValue("SrcAddress", this.srcAddress);
			info.AddValue("IntSrcPower", this.srcPowerConfig);
		}
		#endregion

		#region PublicImplementation
		public IInternalSrcPower SrcPowerConfig
		{
			get{return this.srcPowerConfig;}
			internal set{this.srcPowerConfig = value;}
		}
		
		public float VerID{get{return this.verID;}internal set{this.verID = value;}}
		public float LowPwr
		{
			get{return this.lowPwr;}
			internal set
			{
				// Raises the current power to the new floor. When the power object is an
				// InternalSrcPower, its setter clamps again and sends an update if it has a
				// parent.
				this.lowPwr = value; 
				if(this.SrcPowerConfig.Power < value)this.SrcPowerConfig.Power = value; 
			}
		}
		
		public float HighPwr
		{
			get{return this.highPwr;}
			internal set
			{
				// The limit is stored before Power is lowered, so a clamp that reads this source's
				// HighPwr already uses the new value. Example: Power 12 and a new HighPwr of 10
				// set Power to 10.
				this.highPwr = value;
				if(this.SrcPowerConfig.Power > value) this.SrcPowerConfig.Power = value; 
			}
		}
		
		public void SetRF(bool on)
		{
			throw new Exception("The method or operation is not implemented.");
			
		}


		/// <summary>
		/// The internal sources are the instrument's own: their range is the model's source range.
		/// A power set while the source was off becomes its target within that range.
		/// </summary>
		public void QueryIntSrcInfo()
		{
			// Requires a parent. HighPwr is applied before LowPwr, and ValidateIntSrcPower runs
			// last so the pending power is clamped against both new limits.
			SystemConfiguration config = (SystemConfiguration)Parent.SysCtrl.Configuration;
			ModelStr = Parent.SysCtrl.RENROTIXModel + " " + srcNum;
			LowFreq = config.LowSrcFreq;
			HighFreq = config.HighSrcFreq;
			HighPwr = config.MaxSrcPower;
			LowPwr = config.MinSrcPower;
			LastQueryStatus = MTEnum.QueryStatus.Success;
			ValidateIntSrcPower();
		}
		private void SetAllActiveInternalSrcInactive()
		{
			for(int i = 0; i < 1; i++)
			{
				if(Parent.SysCtrl.ChannelCollection[i].InternalSrcControl[SrcNum].IsActive)
				{
					Parent.SysCtrl.ChannelCollection[i].InternalSrcControl[SrcNum].IsActive = false;
				}
			}
		}

		public MTEnum.QueryStatus LastQueryStatus
		{
			get{return lastQueryStatus;}
			internal set{lastQueryStatus = value;}
    }
		public float SrcPower
		{
      // Delegates to the power object; for an InternalSrcPower, this is the target while the
      // source is on and the pending value while it is off.
      get { return this.SrcPowerConfig.Power; }
		} 
	
		#endregion


	}
}
