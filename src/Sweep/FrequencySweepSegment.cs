/*
 * Models one segment of a segmented frequency sweep: start, stop and step, point counts, CW mode,
 * IF bandwidth, averaging and per-port source power, with subclasses supplying the limits and
 * validation through abstract methods. Segments link to each other through prev/next references
 * and report to a parent SegmentedSweepBase, which supplies the point budget and the calibration
 * check and receives change notifications with action flags. Constructors build a fresh segment,
 * one that inherits settings from a previous segment, or a copy of another segment with point
 * counts capped by instrument model. Most public setters run the parent's calibration check, clear
 * discrete mode when this is segment 1, delegate to a subclass setter or validator, then notify
 * the parent. State is saved and restored through ISerializable under matching string keys.
 */
using System;
using System.Runtime.Serialization;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;
using VallaLio.Impl.Sweep;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.VNAException;

namespace VallaLio.Impl.Sweep
{
	internal abstract class FrequencySweepSegment: IFrequencySweepSegment, ISerializable
	{
		private bool isOn = false;
		protected double stepSize = 0;
		private int averagingFactor = 1;
		private double iFBWVal = 0;
		private IFBWEnum iFBW;
		private VariableSpanTypeEnum spanType;

		/// <summary>
		/// Accepts averaging factors from 1 to 1024; the AveragingFactor setter stores whatever
		/// this validator leaves in its result.
		/// </summary>
		private VallaLio.Impl.Validation.Validator<int> averagingFactorValidator = new RangeValidator<int>(new ValidationSpec<int>(1, 1024));
		/// <summary>
		/// Has no initializer, so it stays null unless assigned through StepSizeValidator.
		/// </summary>
		private VallaLio.Impl.Validation.Validator<double> stepSizeValidator;
		/// <summary>
		/// Accepts bandwidths from 10 to 500000; every constructor that takes a model replaces this
		/// instance and sets its model.
		/// </summary>
		private IFBWNumValidator iFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000));
		private Validator<IFBWEnum> iFBWValidator = new RangeValidator<IFBWEnum>(new ValidationSpec<IFBWEnum>(IFBWEnum.IFBW_10, IFBWEnum.IFBW_500000));


		protected FrequencySweepSegment prevSegment = null;
		protected FrequencySweepSegment nextSegment = null;
		protected double startFrequency = 0;
		protected double stopFrequency = 0;
		/// <summary>
		/// Set only by the CenterFreq and SpanFreq setters and CloneSegment; nothing here derives
		/// them from start and stop.
		/// </summary>
		protected double centerFrequency = 0;
		protected double spanFrequency = 0;
		protected double cwFreq = 0;
		protected bool cwMode = false;
		/// <summary>
		/// freqNumPoints counts swept points and cwPoints counts CW points; GetNumPoints picks one
		/// by cwMode.
		/// </summary>
		protected int freqNumPoints = 0;
		protected int cwPoints = 0;
		/// <summary>
		/// SetDiscreteToFalseIfNeeded tests segNum - 1 == 0, so only segment 1 clears the parent's
		/// discrete mode.
		/// </summary>
		private uint segNum = 1;
		private SegmentedSweepBase parent = null;
		
		private ISegPortPowerCollection powerCollections;
		/// <summary>
		/// Chooses the point cap in the copy constructors and is passed to the IFBW validator;
		/// defaults to FCP when a constructor does not set it.
		/// </summary>
		public NIVNAModel m_NIVNAModel = NIVNAModel.FCP;
		protected abstract double GetMaxStepSize();
		protected abstract int GetMinPoint();
		/// <summary>
		/// ValidateStart and ValidateStop receive start and stop by ref, may adjust both, and
		/// return false when the value is rejected.
		/// </summary>
		protected abstract bool ValidateStart(double value, ref double start, ref double stop);
		protected abstract bool ValidateStop(double value, ref double start, ref double stop);
		protected abstract bool ValidateStepSize(double value, ref double stepSize);
		protected abstract void SetNumPoints(int val);
		protected abstract void SetStartFreq(double value);
		internal abstract void SetCwFreq(double value);
		internal abstract void SetCwMode(bool mode);

		/// <summary>
		/// Gates SetFreqNumPoints, which writes only while this is true.
		/// </summary>
		private bool isDiscrete = false;

		/// <summary>
		/// Sets up only identity, parent and model; frequencies and points stay zero and no power
		/// collection is created.
		/// </summary>
		public FrequencySweepSegment(SegmentedSweepBase parent, uint num, NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAp)
		{
			this.segNum = num;
			this.Parent = parent;
			this.prevSegment = null;
			this.nextSegment = null;
			this.m_NIVNAModel = enumNIVNAModel;
			this.iFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000));
			this.iFBWValValidator.NIVNAModel = this.m_NIVNAModel;
		}


		public FrequencySweepSegment(SegmentedSweepBase parent, uint num, double start, double stop, int points, int maxPorts, NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAp)
		{
			this.segNum = num;
			this.Parent = parent;
			this.startFrequency = start;
			this.stopFrequency = stop;
			this.spanType = VariableSpanTypeEnum.StartStopSpan;

			this.freqNumPoints = points;
			this.cwPoints = 1;
			this.cwMode = false;
			this.cwFreq = start;
			this.prevSegment = null;
			this.nextSegment = null;
			
			this.isOn = true;
			this.averagingFactor = 1;
			this.iFBWVal = 100000;
			this.iFBW = IFBWEnum.IFBW_100000;

			// Passes numPoints - 1 as the interval count, so 11 points gives 10 intervals;
			// FindStepSize returns the step and may write back an adjusted point count through the
			// ref.
			this.stepSize = CalculateStepSize(start, stop, ref freqNumPoints);

			this.powerCollections = new SegPortPowerCollection(maxPorts, this, appAp);
			this.isDiscrete = false;
			this.m_NIVNAModel = enumNIVNAModel;
			this.iFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000));
			this.iFBWValValidator.NIVNAModel = this.m_NIVNAModel;
		}

		/// <summary>
		/// Takes averaging, IFBW and per-port source power from prev, which must be non-null;
		/// prevSegment itself stays null, so linking is left to the caller.
		/// </summary>
		public FrequencySweepSegment(SegmentedSweepBase parent, uint num, double start, double stop, int points, int maxPorts, FrequencySweepSegment prev, NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAp)
		{
			this.segNum = num;
			this.Parent = parent;
			this.startFrequency = start;
			this.stopFrequency = stop;
			this.spanType = VariableSpanTypeEnum.StartStopSpan;

			this.freqNumPoints = points;
			this.cwPoints = 1;
			this.cwMode = false;
			this.cwFreq = start;
			this.prevSegment = null;
			this.nextSegment = null;
			
			this.isOn = true;
			this.averagingFactor = prev.averagingFactor;
			this.iFBWVal = prev.iFBWVal;
			this.iFBW = prev.iFBW;

			this.stepSize = CalculateStepSize(start, stop, ref freqNumPoints);

			this.powerCollections = new SegPortPowerCollection(maxPorts, this, appAp);
			foreach (ISegPortPower port in this.powerCollections)
			{
				SegPortPower power = (SegPortPower)port;
				// Looks up prev's power by the same port key and copies it without running the
				// power validator.
				power.SetSrcPowerWithoutValidation(prev.PowerCollections[power.Port].SrcPower);
			}
			this.isDiscrete = false;
			this.m_NIVNAModel = enumNIVNAModel;
			this.iFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000));
			this.iFBWValValidator.NIVNAModel = this.m_NIVNAModel;
		}

		/// <summary>
		/// Builds a segment without a parent, so InformParentOfChange does nothing and
		/// CouplePwrSetting reports false until Parent is assigned.
		/// </summary>
		public FrequencySweepSegment(uint num, double start, double stop, int points, int maxPorts, NIVNAModel enumNIVNAModel,IIApplicationAccessPoint appAp) 
		{
			this.segNum = num;
			this.startFrequency = start;
			this.stopFrequency = stop;
			this.spanType = VariableSpanTypeEnum.StartStopSpan;

			this.freqNumPoints = points;
			this.cwPoints = 1;
			this.cwMode = false;
			this.cwFreq = start;
			this.prevSegment = null;
			this.nextSegment = null;
			
			this.isOn = true;
			this.averagingFactor = 1;
			this.iFBWVal = 100000;
			this.iFBW = IFBWEnum.IFBW_100000;

			this.stepSize = CalculateStepSize(start, stop, ref freqNumPoints);

			this.powerCollections = new SegPortPowerCollection(maxPorts);
			this.isDiscrete = false;
			this.m_NIVNAModel = enumNIVNAModel;
			this.iFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000));
			this.iFBWValValidator.NIVNAModel = this.m_NIVNAModel;
		}

		/// <summary>
		/// Leaves frequencies, points and isOn at their defaults; only the power collection and
		/// model are set up.
		/// </summary>
		public FrequencySweepSegment(uint num, int maxPorts, NIVNAModel enumNIVNAModel, IIApplicationAccessPoint appAp)
		{
			this.segNum = num;
			this.prevSegment = null;
			this.nextSegment = null;

			this.powerCollections = new SegPortPowerCollection(maxPorts, this, appAp);
			this.isDiscrete = false;
			this.m_NIVNAModel = enumNIVNAModel;
			this.iFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000));
			this.iFBWValValidator.NIVNAModel = this.m_NIVNAModel;
		}

		/// <summary>
		/// Copies another segment under a new parent; point counts are capped by model, for example
		/// a 30000-point source on FSH6 becomes 20001 points.
		/// </summary>
		public FrequencySweepSegment(SegmentedSweepBase parent, FrequencySweepSegment seg, int maxPorts, NIVNAModel enumNIVNAModel,IIApplicationAccessPoint appAp)
		{
			
			this.parent = parent;
			this.segNum = seg.SegmentNum;
			this.startFrequency= seg.StartFreq;
			this.stopFrequency = seg.StopFreq;
			this.spanType = VariableSpanTypeEnum.StartStopSpan;
			this.m_NIVNAModel = enumNIVNAModel;
			this.iFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000));
			this.iFBWValValidator.NIVNAModel = this.m_NIVNAModel;
			int calcMaxPoint;
			if (m_NIVNAModel == NIVNAModel.FSH4)
				calcMaxPoint = 3201;
			else if (m_NIVNAModel == NIVNAModel.FSH6)
				calcMaxPoint = 20001;
			else
				calcMaxPoint = 25000;

			if (seg.freqNumPoints > calcMaxPoint)
			{
				this.freqNumPoints = calcMaxPoint;
			}
			else
			{
				this.freqNumPoints = seg.freqNumPoints;
			}

			if (seg.cwPoints > calcMaxPoint)
			{
				this.cwPoints = calcMaxPoint;
			}
			else
			{
				this.cwPoints = seg.cwPoints;
			}
			this.cwMode = seg.cwMode;
			this.cwFreq = seg.cwFreq;
			this.prevSegment = null;
			this.nextSegment = null;
			
			this.isOn = seg.isOn;
			this.averagingFactor = seg.averagingFactor;
			// GetClosestIFBW returns the bandwidth value to store and fills the matching enum
			// through the ref argument.
			this.iFBWVal = HelperFunctions.GetClosestIFBW(seg.iFBWVal, ref iFBW);
			// The step is recomputed from the copied start and stop and the capped point count
			// instead of being copied.
			this.stepSize = CalculateStepSize(startFrequency, stopFrequency, ref freqNumPoints);
			this.powerCollections = new SegPortPowerCollection(maxPorts, this,appAp);
			// Walks port enum values from PORT1 while the integer value is below maxPorts; the
			// source collection must hold an entry for each of those ports.
			for (PortNumberEnum port = PortNumberEnum.PORT1; (int)port < maxPorts; port++)
			{
				((SegPortPower)this.powerCollections[port]).SetSrcPowerOnInit(seg.PowerCollections[port].SrcPower);
			}
			this.isDiscrete = seg.isDiscrete;
		}

		/// <summary>
		/// Takes no model, so m_NIVNAModel still holds its FCP initializer when the cap is chosen,
		/// giving 25000, and the IFBW validator keeps its field-initializer instance.
		/// </summary>
		public FrequencySweepSegment(SegmentedSweepBase parent, FrequencySweepSegment seg, int maxPorts,IIApplicationAccessPoint appAp)
		{
			this.parent = parent;
			this.segNum = seg.SegmentNum;
			this.startFrequency= seg.StartFreq;
			this.stopFrequency = seg.StopFreq;
			this.spanType = VariableSpanTypeEnum.StartStopSpan;
			int calcMaxPoint;
			if (m_NIVNAModel == NIVNAModel.FSH4)
				calcMaxPoint = 3201;
			else if (m_NIVNAModel == NIVNAModel.FSH6)
				calcMaxPoint = 20001;
			else
				calcMaxPoint = 25000;
			if (seg.freqNumPoints > calcMaxPoint)
			{
				this.freqNumPoints = calcMaxPoint;
			}
			else
			{
				this.freqNumPoints = seg.freqNumPoints;
			}

			if (seg.cwPoints > calcMaxPoint)
			{
				this.cwPoints = calcMaxPoint;
			}
			else
			{
				this.cwPoints = seg.cwPoints;
			}
			this.cwMode = seg.cwMode;
			this.cwFreq = seg.cwFreq;
			this.prevSegment = null;
			this.nextSegment = null;
			
			this.isOn = seg.isOn;
			this.averagingFactor = seg.averagingFactor;
			this.iFBWVal = HelperFunctions.GetClosestIFBW(seg.iFBWVal, ref iFBW);
			this.stepSize = CalculateStepSize(startFrequency, stopFrequency, ref freqNumPoints);
			this.powerCollections = new SegPortPowerCollection(maxPorts, this,appAp);
			for (PortNumberEnum port = PortNumberEnum.PORT1; (int)port < maxPorts; port++)
			{
				((SegPortPower)this.powerCollections[port]).SetSrcPowerOnInit(seg.PowerCollections[port].SrcPower);
			}
			this.isDiscrete = seg.isDiscrete;
		}


		/// <summary>
		/// Reads a BlankFrequencySweepSegment through its public properties; the power collection
		/// is built with the given source power limits and no parent is set.
		/// </summary>
		public FrequencySweepSegment(BlankFrequencySweepSegment seg, int maxPorts,float minSrcPwr, float maxSrcPwr, NIVNAModel enumNIVNAModel,IIApplicationAccessPoint appAP)
		{
			this.segNum = seg.SegmentNum;
			this.startFrequency= seg.StartFreq;
			this.stopFrequency = seg.StopFreq;
			this.spanType = VariableSpanTypeEnum.StartStopSpan;

			this.m_NIVNAModel = enumNIVNAModel;
			this.iFBWValValidator = new IFBWNumValidator(new ValidationSpec<double>(10, 500000));
			this.iFBWValValidator.NIVNAModel = this.m_NIVNAModel;
			int calcMaxPoint;
			if (m_NIVNAModel == NIVNAModel.FSH4)
				calcMaxPoint = 3201;
			else if (m_NIVNAModel == NIVNAModel.FSH6)
				calcMaxPoint = 20001;
			else
				calcMaxPoint = 25000;

			if (seg.FreqNumPoints > calcMaxPoint)
			{
				this.freqNumPoints = calcMaxPoint;
			}
			else
			{
				this.freqNumPoints = seg.FreqNumPoints;
			}

			if (seg.CwNumPoints > calcMaxPoint)
			{
				this.cwPoints = calcMaxPoint;
			}
			else
			{
				this.cwPoints = seg.CwNumPoints;
			}
			this.cwMode = seg.CwMode;
			this.cwFreq = seg.CwFreq;
			this.prevSegment = null;
			this.nextSegment = null;
			
			this.isOn = seg.IsOn;
			this.averagingFactor = seg.AveragingFactor;
			this.iFBWVal = HelperFunctions.GetClosestIFBW(seg.SegmentIFBW, ref iFBW);
			this.stepSize = CalculateStepSize(startFrequency, stopFrequency, ref freqNumPoints);

			this.powerCollections = new SegPortPowerCollection(maxPorts, this,minSrcPwr,maxSrcPwr);
			for (PortNumberEnum port = PortNumberEnum.PORT1; (int)port < maxPorts; port++)
			{
				((SegPortPower)this.powerCollections[port]).SetSrcPowerOnInit(seg.PowerCollections[port].SrcPower);
			}
			this.isDiscrete = seg.IsDiscrete;
		}

		/// <summary>
		/// Restores the fields stored by GetObjectData under the same keys; any exception is logged
		/// and swallowed, so fields read before the failure keep their values and the rest keep
		/// their initializers. Links, parent, center and span are not restored.
		/// </summary>
		protected FrequencySweepSegment(SerializationInfo info, StreamingContext context)
		{
			try
			{
				this.segNum = info.GetUInt16("SegNum");
				this.startFrequency = info.GetDouble("StartFrequency");
				this.stopFrequency = info.GetDouble("StopFrequency");
				this.stepSize = info.GetDouble("StepSize");
				this.cwPoints = info.GetInt16("CwPoints");
				this.freqNumPoints = info.GetInt16("FreqNumPoints");
				this.iFBWVal = info.GetDouble("IFBW");
				this.iFBW = (IFBWEnum)info.GetValue("IFBWEnum",typeof(IFBWEnum));
				this.isOn = info.GetBoolean("IsOn");
				this.spanType = (VariableSpanTypeEnum)info.GetValue("SpanType", typeof(VariableSpanTypeEnum)); 
				this.cwMode = info.GetBoolean("CwMode");
				this.cwFreq = info.GetDouble("CwFreq");
				this.averagingFactor = info.GetInt16("AveragingFactor");
				this.powerCollections = (SegPortPowerCollection)info.GetValue("PowerCollections",typeof(SegPortPowerCollection));
				this.isDiscrete = info.GetBoolean("IsDiscrete");
			}
			catch (Exception ex)
			{
				VallaLio.Impl.MtELWrapper.WriteErrorToEventLog("error in Serialization of FrequencySweepSegment.", ex);
			}
		}

		#region ISerializable Members
		/// <summary>
		/// Each key written here must match a key read by the serialization constructor; the method
		/// is virtual so subclasses can add their own values.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			try
			{
				info.AddValue("SegNum", this.segNum);
				info.AddValue("StartFrequency", this.startFrequency);
				info.AddValue("StopFrequency", this.stopFrequency);
				info.AddValue("StepSize", this.stepSize);
				info.AddValue("CwPoints", this.cwPoints);
				info.AddValue("FreqNumPoints", this.freqNumPoints);
				info.AddValue("IFBW", this.iFBWVal);
				info.AddValue("IFBWEnum", this.iFBW);
				info.AddValue("IsOn", this.isOn);
				info.AddValue("SpanType", this.spanType);
				info.AddValue("CwMode", this.cwMode);
				info.AddValue("CwFreq",this.cwFreq);
				info.AddValue("AveragingFactor",this.averagingFactor);
				info.AddValue("PowerCollections", this.powerCollections);
				info.AddValue("IsDiscrete", this.isDiscrete);
			}
			catch (Exception ex)
			{
				VallaLio.Impl.MtELWrapper.WriteErrorToEventLog("error in GetObjectData of FrequencySweepSegment.cs", ex);
			}
		}

		#endregion

		#region Construction operation

		internal Validator<int> AveragingFactorValidator
		{
			get
			{
				return averagingFactorValidator;
			}
			set
			{
				averagingFactorValidator = value;
			}
		}

		internal Validator<double> StepSizeValidator
		{
			get
			{
				return stepSizeValidator;
			}
			set
			{
				stepSizeValidator = value;
			}
		}

		internal Validator<IFBWEnum> IFBWValidator
		{
			get
			{
				return iFBWValidator;
			}
			set
			{
				iFBWValidator = value;
			}
		}

		internal IFBWNumValidator IFBWValValidator
		{
			get
			{
				return iFBWValValidator;
			}
			set
			{
				iFBWValValidator = value;
			}
		}

		internal SegmentedSweepBase Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				this.parent = value;
			}
		}

		#endregion

		/// <summary>
		/// Reads the coupling flag from the parent's linear sweep port power collection; without a
		/// parent it reports false.
		/// </summary>
		private bool CouplePwrSetting
		{
			get
			{
				bool couplePwr = false;
				if(Parent!=null)
				{
					couplePwr = Parent.ActionClass.ChannelComponents.LinearFrequencySweep.PortPowerCollection.CouplePwrItems;
				}

				return couplePwr;
			}
		}

		protected void InformOfSrcPwrChange(PortNumberEnum portNum)
		{
			SegmentedSweepBase ssb = this.Parent;
		}

		/// <summary>
		/// Does nothing when no parent is set; otherwise forwards this segment and the flags with a
		/// final false argument.
		/// </summary>
		protected void InformParentOfChange(bool informDSP, ActionBitField.Flag flag)
		{
			if (Parent != null)
			{
				this.Parent.InformClientOfChange(this, informDSP, flag,false);
			}
		}

		/// <summary>
		/// Copies sweep settings but not segment number, parent, links or power; cloneThis must be
		/// a FrequencySweepSegment because of the casts, and the parent is not notified.
		/// </summary>
		internal void CloneSegment(IFrequencySweepSegment cloneThis)
		{
			this.averagingFactor = cloneThis.AveragingFactor;
			this.startFrequency = cloneThis.StartFreq;
			this.stopFrequency = cloneThis.StopFreq;
			this.stepSize = cloneThis.StepSize;
			this.cwFreq = cloneThis.CwFreq;
			this.cwMode = cloneThis.CwMode;
			this.iFBWVal = HelperFunctions.GetClosestIFBW(((FrequencySweepSegment)cloneThis).iFBWVal, ref this.iFBW);
			this.freqNumPoints = ((FrequencySweepSegment)cloneThis).freqNumPoints;
			this.cwPoints = ((FrequencySweepSegment)cloneThis).cwPoints;
			this.centerFrequency = ((FrequencySweepSegment)cloneThis).centerFrequency;
			this.isOn = cloneThis.IsOn;
			this.spanFrequency = ((FrequencySweepSegment)cloneThis).spanFrequency;
			this.spanType = cloneThis.VariableSpanType;
			this.isDiscrete = cloneThis.IsDiscrete;
		}


		#region Helper functions
		protected virtual double MinStepSize
		{
			get
			{
				return 10;
			}
		}

		protected double MaxStepSize
		{
			get
			{
				return this.GetMaxStepSize();
			}
		}

		protected int MinPoint
		{
			get
			{
				return this.GetMinPoint();
			}
		}
		
		/// <summary>
		/// Points still free in the parent's budget, for example 1000 allowed minus 800 used gives
		/// 200; requires a parent.
		/// </summary>
		protected virtual int MaxPoint
		{
			get
			{
				return  this.Parent.MaxPointsAllow - this.Parent.TotalNumPoints;
			}
		}

		/// <summary>
		/// On entry result holds the segment's current count, which is added to MaxPoint so its own
		/// points count toward its limit. For example, MaxPoint 200 and current 100 give a cap of
		/// 300, so 350 becomes 300. Always returns true.
		/// </summary>
		protected bool ValidateNumPoint(int point, ref int result)
		{
			bool rt = true;	
			int tmpMaxPoint = this.MaxPoint + result; 
			result = point;

			if (point < this.MinPoint)
			{
				result = this.MinPoint;
			}
			else if (point > tmpMaxPoint)
			{
				result = tmpMaxPoint; 
			}

			// A single point switches the cwMode field on directly, without SetCwMode and without
			// notifying the parent.
			if ((result == 1) && (!this.cwMode))
			{
				this.cwMode = true;
			}

			return rt;
		}

		#endregion

		public FrequencySweepSegment PrevSegment
		{
			get
			{
				return this.prevSegment;
			}
			set
			{
				this.prevSegment = value;
			}
		}
		
		public FrequencySweepSegment NextSegment
		{
			get
			{
				return this.nextSegment;
			}
			set
			{
				this.nextSegment = value;
			}
		}


		protected virtual double CalculateStepSize(double start, double stop, ref int numPoints)
		{
			double result = 0;
			ActionHelper.FindStepSize(start, stop, numPoints - 1, ref numPoints, ref result);
			return result;
		}

		/// <summary>
		/// Returns the interval count, not the point count: a span of 1e6 with step 1e5 gives 10,
		/// and a zero step gives an infinite or NaN double.
		/// </summary>
		protected virtual double CalculateNumPointBaseOnStepSize(double start, double stop, int stepSize)
		{
			double num = 0;
			double diff = stop - start;
			num = diff / stepSize;
			return num;
		}

		/// <summary>
		/// In StartStepSizeSpan mode stop follows from start and step: start 1e6, step 1e5 and 11
		/// points give stop = 1e5 * 10 + 1e6 = 2e6.
		/// </summary>
		protected virtual void PerformNeededActionBaseOnVariableSpan()
		{
			if (VariableSpanType == VariableSpanTypeEnum.StartStepSizeSpan)
			{
				stopFrequency = CalculateStopBaseOnNumAndStep(startFrequency, freqNumPoints - 1, stepSize);
			}
		}

		protected virtual double CalculateStopBaseOnNumAndStep(double start, int num, double step)
		{
			return step * num + start; 
		}

		public UInt32 SegmentNum
		{
			get
			{
				return this.segNum;
			}
			set
			{
				this.segNum = value;
			}
		}

		/// <summary>
		/// Returns the swept point count even while CW mode is on, unlike NumPoints.
		/// </summary>
		internal int NonCwNumPoints
		{
			get
			{
				return this.freqNumPoints;
			}
		}

		protected int GetNumPoints()
		{
			if (cwMode == true)
			{
				return this.cwPoints;
			}
			return this.freqNumPoints;
		}

		/// <summary>
		/// Ignored unless the segment is in discrete mode.
		/// </summary>
		internal void SetFreqNumPoints(int num)
		{
			if(isDiscrete == true)
			{
				this.freqNumPoints = num;
			}
		}


		/// <summary>
		/// The calibration check runs first and can throw before discrete mode is cleared or points
		/// change.
		/// </summary>
		public int NumPoints
		{
			get
			{
				return GetNumPoints();
			}
			set
			{
				try
				{
					this.Parent.CheckIfAllowWithCalAndThrowException();
					this.SetDiscreteToFalseIfNeeded();
					SetNumPoints(value);
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
			}
		}

		/// <summary>
		/// Returns the stored start whatever the mode.
		/// </summary>
		public double ActualStartFreq
		{
			get
			{
				return this.startFrequency;
			}
		}

		public double ActualStopFreq
		{
			get
			{
				return this.stopFrequency;
			}
		}

		private double GetStartFreq()
		{
			return startFrequency;
		}
			
		public double StartFreq
		{
			get
			{
				return GetStartFreq();
			}
			set
			{
				try
				{
					this.Parent.CheckIfAllowWithCalAndThrowException();
					SetDiscreteToFalseIfNeeded();
					this.SetStartFreq(value);
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
			}
		}

		/// <summary>
		/// segNum is unsigned, so segment 0 wraps to uint.MaxValue and only segment 1 matches.
		/// </summary>
		private void SetDiscreteToFalseIfNeeded()
		{
			if((this.segNum - 1) == 0)
			{
				this.Parent.SetIsDiscreteMode(false);
			}
		}

		public double StopFreq
		{
			get
			{
				return this.stopFrequency;
			}
			set
			{
				try
				{
					this.Parent.CheckIfAllowWithCalAndThrowException();
					this.SetDiscreteToFalseIfNeeded();		
					// In CW mode on an IP segmented sweep, writing stop moves the CW frequency,
					// and only when it differs.
					if ((this.cwMode == true) && (Parent.SegmentedSweepType == SegSweepType.SegmentedIPSweep))
					{
						if (this.cwFreq != value)
							this.CwFreq = value;
					}
					else
					{
						double origStopFreq = stopFrequency;
						try
						{
							bool rt = true;
							// Stop is derived from step and points in StartStepSizeSpan mode, so
							// setting it directly is refused.
							if (this.VariableSpanType == VariableSpanTypeEnum.StartStepSizeSpan)
							{
								throw new VNAArgumentException(ExceptionEnum.ArgFail,"Not allowed with StartStepSize variable span.","Not Allowed.");
							}
							rt = ValidateStop(value, ref startFrequency, ref stopFrequency);
							// The step is recomputed even when ValidateStop rejected the value,
							// before the exception is thrown.
							stepSize = CalculateStepSize(startFrequency, stopFrequency, ref freqNumPoints);
							if (!rt)
							{
								throw new VNAArgumentException(ExceptionEnum.ArgOutOfRange,"Stop entered is not valid.","GenRange Error.");
							}
						}
						catch (VNAArgumentException vaEx)
						{
							throw vaEx;
						}
						finally
						{
							// Notifies the parent whenever stop actually changed, including on the
							// paths that throw.
							if (stopFrequency != origStopFreq)
								this.InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
						}

					}
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
			}
		}
		
		/// <summary>
		/// In CW mode center reads and writes the CW frequency; otherwise the value is stored and
		/// reported without validation or any change to start or stop.
		/// </summary>
		public double CenterFreq
		{
			get
			{
				if (cwMode)
				{
					return this.cwFreq;
				}
				return this.centerFrequency;
			}
			set
			{
				if (cwMode)
				{
					this.CwFreq = value;
				}
				else
				{
					this.centerFrequency = value;
					this.InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
				}

			}
		}

		/// <summary>
		/// In CW mode span reads as 0 and writes are ignored.
		/// </summary>
		public double SpanFreq
		{
			get
			{
				if (cwMode)
				{
					return 0;
				}
				return this.spanFrequency;
			}
			set
			{
				if (cwMode)
				{
					
				}
				else
				{
					this.spanFrequency = value;
					this.InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
				}
			}
		}

		/// <summary>
		/// Unlike NumPoints, StartFreq, StopFreq and StepSize, this setter skips the calibration
		/// check.
		/// </summary>
		public double CwFreq
		{
			get
			{
				return this.cwFreq;
			}
			set
			{
				try
				{
					SetDiscreteToFalseIfNeeded();
					this.SetCwFreq(value);
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
			}
		}

		public bool CwMode
		{
			get
			{
				return cwMode;
			}
			set
			{
				try
				{
					SetDiscreteToFalseIfNeeded();
					this.SetCwMode(value);
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
			}
		}

		public bool IsOn
		{
			get
			{
				return this.isOn;
			}
			set
			{
				try
				{
					// Turning a segment off is refused when the parent reports exactly one active
					// segment.
					if ((!value) && (Parent.NumActiveSegments() == 1))
					{
						throw new VNAArgumentException(ExceptionEnum.ArgFail,"Must have one active segment", "Not Allowed.");
					}
					this.isOn = value;
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
				finally
				{
					// Runs from finally, so the parent gets the full frequency list and buffer
					// flags even when the change was refused.
					this.InformParentOfChange(true, ActionBitField.Flag.UpdateFreqList | ActionBitField.Flag.SendFreqList | ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendSegSweepConfig | ActionBitField.Flag.SendFreqIndex | ActionBitField.Flag.ClearDataBuffer | ActionBitField.Flag.ReconfigureDataBuffer | ActionBitField.Flag.ResetAvgCount | ActionBitField.Flag.UpdateRcvrFreqList);
				}
			}
		}

		public double ActualStepSize
		{
			get
			{
				return this.stepSize;
			}
		}
		/// <summary>
		/// Reads as 0 in CW mode, while ActualStepSize still returns the stored step.
		/// </summary>
		public double StepSize
		{
			get
			{
				if (this.cwMode == true)
				{
					return 0.0;
				}
				return this.stepSize;
			}
			set
			{
				try
				{
					this.Parent.CheckIfAllowWithCalAndThrowException();
					SetDiscreteToFalseIfNeeded();
					// In CW mode the write is dropped after the calibration check and the discrete
					// reset have already run.
					if (this.cwMode == true)
					{
						return ;
					}

					double origStepSize = 0;
					bool rt = true;
					try
					{
						// origStepSize starts at 0 and ValidateStepSize writes the step to apply
						// into it.
						rt = this.ValidateStepSize(value, ref origStepSize);
						if (!rt)
						{
							throw new VNAArgumentException(ExceptionEnum.ArgOutOfRange,"Stepsize exceed max or min allowed.","GenRange");
						}
					}
					catch (VNAArgumentException vaEx)
					{
						throw vaEx;
					}
					finally
					{
						// The value left by ValidateStepSize is adopted in finally, so it takes
						// effect even when validation reports failure; in StartStepSizeSpan mode
						// stop is then recomputed.
						if (stepSize != origStepSize)
						{
							stepSize = origStepSize;
							this.PerformNeededActionBaseOnVariableSpan();
						}
						this.InformParentOfChange(true, ActionBitField.Flag.SegSweepFreqAction);
					}
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
			}
		}

		public int AveragingFactor
		{
			get
			{
				return averagingFactor; 
			}
			set
			{
				int result = 0;
				try
				{
					this.AveragingFactorValidator.Validate(value, ref result);
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
				finally
				{
					// Runs in finally, so whatever Validate left in result is stored and reported
					// even when Validate throws.
					averagingFactor = result;
					this.InformParentOfChange(true, ActionBitField.Flag.DSPSegSweepConfig);
				}
			}
		}

		/// <summary>
		/// Changing the span type does not recompute stop here; that happens on the next step
		/// change.
		/// </summary>
		public VariableSpanTypeEnum VariableSpanType
		{
			get
			{
				return this.spanType;
			}
			set
			{
				this.spanType = value;
				this.InformParentOfChange(true,ActionBitField.Flag.DSPSegSweepConfig);
			}
		}

		/// <summary>
		/// Updates only the enum; the numeric bandwidth is not changed and the parent is not
		/// notified.
		/// </summary>
		public IFBWEnum IFBWEnum
		{
			get
			{
				return this.iFBW;
			}
			set
			{
				IFBWEnum result = (IFBWEnum)0;
				try
				{
					this.iFBWValidator.Validate(value, ref result);	
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
				finally
				{
					this.iFBW = result;
				}
			}
		}

		/// <summary>
		/// The validator returns both the numeric bandwidth and its enum; if it leaves them
		/// untouched, the defaults 1 and IFBW_3 are stored from finally.
		/// </summary>
		public double SegmentIFBW
		{
			get
			{
				return this.iFBWVal;
			}
			set
			{
				double iFBWValue = 1;
				IFBWEnum iFBWEnum = IFBWEnum.IFBW_3;
				try
				{
					this.iFBWValValidator.Validate(value, ref iFBWValue, ref iFBWEnum);
				}
				catch (VNAArgumentException vaEx)
				{
					throw vaEx;
				}
				finally
				{
					this.iFBWVal = iFBWValue;
					this.iFBW = iFBWEnum;
					this.InformParentOfChange(true,ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep | ActionBitField.Flag.SendSegSweepConfig | ActionBitField.Flag.SendDataPointAttributes);
				}
			}
		}

		public ISegPortPowerCollection PowerCollections
		{
			get
			{
				return this.powerCollections;
			}
			internal set
			{
				this.powerCollections = value;
			}
		}

		/// <summary>
		/// Requires the collection to be a SegPortPowerCollection because of the cast.
		/// </summary>
		internal void SetSegPortPowerValidatorSpec(float min, float max)
		{
			((SegPortPowerCollection)this.PowerCollections).SetPowerValidationSpec(min, max);
		}
		
		/// <summary>
		/// Both index properties throw in this class; only an override supplies a value.
		/// </summary>
		public virtual int StartIndex
		{
			get
			{
				throw new Exception("The method or operation is not implemented.");
			}
			set
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}

		public virtual int StopIndex
		{
			get
			{
				throw new Exception("The method or operation is not implemented.");
			}
			set
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}

		/// <summary>
		/// The internal setter writes the count directly, without point validation or step
		/// recalculation.
		/// </summary>
		public virtual int FreqNumPoints
		{
			get
			{
				return this.freqNumPoints;
			}
			internal set
			{
				this.freqNumPoints = value;
			}
		}

		public virtual int CwNumPoints
		{
			get
			{
				return this.cwPoints;
			}
			internal set
			{
				this.cwPoints = value;
			}
		}

		/// <summary>
		/// Gates SetFreqNumPoints; segment 1's public setters clear the parent's discrete mode
		/// instead of this flag.
		/// </summary>
		public bool IsDiscrete
		{
			get
			{
				return isDiscrete;
			}
			internal set
			{
				isDiscrete = value;
			}
		}
	}
	 

}
