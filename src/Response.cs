/*
 * Keeps response definitions for a trace and the logic behind each response.
 * TraceResponseCollection maps each response enum value to one IResponse and serializes that map
 * under one named entry. ResponseSetting is a plain holder for a response's numerator,
 * denominator, driving port, label and name, with no side effects. Response tracks, per driving
 * port, a bit field of the parameters its numerator and denominator need. Each change to those
 * parameters flags the action class for the current hardware model, calls SettingChanges and
 * raises a change event. It also picks the sweep to measure, inverts phase for ratio measurements
 * and converts between real/imaginary and magnitude/phase forms.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using ObneTec;
using VallaLio.Impl.ActionClass;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    /// <summary>
    /// Serializable wrapper around a dictionary, so each response enum value maps to at most one
    /// response; assigning an existing key replaces the earlier response.
    /// </summary>
    [Serializable]
    class TraceResponseCollection : ITraceResponseCollection, ISerializable
    {
        #region Members

        Dictionary<MTEnum.ResponseEnum, IResponse> responses;

        #endregion

        #region Responses

        public IDictionary<MTEnum.ResponseEnum, IResponse> Responses
        {
            get { return responses; }
        }

        #endregion

        #region Constructor

        public TraceResponseCollection()
        {
            responses = new Dictionary<MTEnum.ResponseEnum, IResponse>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Deserialization constructor; the "Responses" name must match the one written in
        /// GetObjectData, or GetValue throws and the error is logged and rethrown.
        /// </summary>
        private TraceResponseCollection(SerializationInfo info, StreamingContext context)
        {
            try
            {
                responses = (Dictionary<MTEnum.ResponseEnum, IResponse>)info.GetValue("Responses", typeof(Dictionary<MTEnum.ResponseEnum, IResponse>));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of TraceResponseCollection.", ex);

                throw ex;
            }
        }

        /// <summary>
        /// Writes the whole dictionary as a single entry, so the keys and responses are serialized
        /// along with it.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Responses", responses);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of TraceResponseCollection.", ex);

                throw ex;
            }
        }

        #endregion

        #region ITraceResponseCollection Members

        public int Count
        {
            get { return Responses.Count; }
        }

        /// <summary>
        /// Enumerates only the responses, not their keys, in the dictionary's own order.
        /// </summary>
        public IEnumerator<IResponse> GetEnumerator()
        {
            return Responses.Values.GetEnumerator();
        }

        /// <summary>
        /// Reading a key that was never assigned throws KeyNotFoundException from the dictionary;
        /// the setter is internal, so only this assembly can add or replace entries.
        /// </summary>
        public IResponse this[MTEnum.ResponseEnum key]
        {
            get
            {
                return (IResponse)Responses[key];
            }
            internal set
            {
                Responses[key] = value;
            }
        }

        #endregion

    }

    /// <summary>
    /// Unlike Response, setting these properties only stores the value: no bit fields change, no
    /// action flags are set and no events fire.
    /// </summary>
    class ResponseSetting : IResponseSetting
    {
        #region Members

        MTEnum.ParamDefEnum denominator;
        MTEnum.ParamDefEnum numerator;

        MTEnum.PortNumberEnum drivingPort;

        MTEnum.ResponseEnum paramName;

        /// <summary>
        /// Starts as an empty string rather than null, so readers can use Label without a null
        /// check.
        /// </summary>
        string label = "";

        #endregion

        #region Constructors

        /// <summary>
        /// The parameterless constructor leaves ParamName at the enum's zero value.
        /// </summary>
        public ResponseSetting(MTEnum.ResponseEnum name)
        {
            ParamName = name;
        }

        public ResponseSetting() { }

        #endregion

        #region Public Properties

        public MTEnum.ParamDefEnum Denominator
        {
            get { return denominator; }
            set { denominator = value; }
        }

        public MTEnum.PortNumberEnum DrivingPort
        {
            get { return drivingPort; }
            set { drivingPort = value; }
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public MTEnum.ParamDefEnum Numerator
        {
            get { return numerator; }
            set { numerator = value; }
        }

        public MTEnum.ResponseEnum ParamName
        {
            get { return paramName; }
            set { paramName = value; }
        }

        #endregion

    }

    /// <summary>
    /// Base for concrete response types, which must implement IsSpecialCombo. The numerator and
    /// denominator setters keep the bit field of the current driving port in step with those two
    /// parameters.
    /// </summary>
    [Serializable]
    abstract class Response : IResponse, IResponseSetting, ISerializable
    {
        #region IResponse Members

        /// <summary>
        /// One bit field per driving port, indexed by the port enum's integer value; each field
        /// marks which measured parameters that port needs.
        /// </summary>
        private ResponseTableBitField[] bitField;
        protected string label;

        /// <summary>
        /// Raised from the finally blocks of the matching setters, so they fire even if a bit-field
        /// update throws.
        /// </summary>
        public virtual event EventHandler ResponseNumerEvent;
        public virtual event EventHandler ResponseDenomEvent;
        public virtual event EventHandler ResponseDrivingPortEvent;

        protected IRatioData dataInterface;

        protected MTEnum.ResponseEnum paramName;

        #endregion

        internal abstract bool IsSpecialCombo();

        #region De/Serialization

        /// <summary>
        /// Only the bit fields, driving port, numerator, denominator, name and channel are
        /// restored. ChannelComponents, ActionClass, label, sweepAssign and DataInterface stay at
        /// their defaults and must be set before the setters or SysCtrl-based members are used.
        /// </summary>
        Response(SerializationInfo info, StreamingContext context)
        {
            try
            {
                bitField = (ResponseTableBitField[])info.GetValue("BitField", typeof(ResponseTableBitField[]));
                    // GetType on the field's default value yields its enum type, which GetValue
                    // needs to convert the stored entry.
                    drivingPort = (MTEnum.PortNumberEnum)info.GetValue("DrivingPort", drivingPort.GetType());
                    denominator = (MTEnum.ParamDefEnum)info.GetValue("Denominator", denominator.GetType());
                    numerator = (MTEnum.ParamDefEnum)info.GetValue("Numerator", numerator.GetType());
                    paramName = (MTEnum.ResponseEnum)info.GetValue("ParamName", paramName.GetType());
                    chanNum = (MTEnum.ChannelEnum)info.GetValue("ChanNum", chanNum.GetType());
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of Response.", ex);

                throw ex;
            }
        }

        /// <summary>
        /// The names written here must match those read by the deserialization constructor above.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("BitField", BitField);
                info.AddValue("DrivingPort", drivingPort);
                info.AddValue("Denominator", denominator);
                info.AddValue("Numerator", numerator);
                info.AddValue("ParamName", ParamName);
                info.AddValue("ChanNum", chanNum);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of Response.", ex);

                throw ex;
            }
        }

        #endregion

        internal IIActionClass ActionClass
        {
            get { return actionClass; }
            set { actionClass = value; }
        }

        #region Members

        IIApplicationAccessPoint channelComponents;
        protected MTEnum.ParamDefEnum numerator;
        protected MTEnum.ParamDefEnum denominator;
        IIActionClass actionClass;
        protected MTEnum.ChannelEnum chanNum;
        protected MTEnum.MeasureSweep sweepAssign;

        protected MTEnum.PortNumberEnum drivingPort;


        #endregion

        #region Constructors

        /// <summary>
        /// Leaves ChannelComponents null, so SysCtrl, SysConfig and every setter that reaches them
        /// throw until ChannelComponents is assigned.
        /// </summary>
        public Response()
        {
            bitField = new ResponseTableBitField[4];
            for (int i = 0; i < 4; i++)
            {
                bitField[i].ClearField();
            }
        }

        /// <summary>
        /// The loop bound comes from SysConfig, which reads through the access point just stored,
        /// so the assignment must come first.
        /// </summary>
        public Response(IIApplicationAccessPoint accessPt)
        {
            channelComponents = accessPt;
            bitField = new ResponseTableBitField[4];
            for (int i = 0; i < SysConfig.MaxPortsAvailableWithExtTestSetIntVal; i++)
            {
                bitField[i].ClearField();
            }
        }

        #endregion

        #region Private Properties

        protected ISystemConfiguration SysConfig
        {
            get { return SysCtrl.Configuration; }
        }

        public IIApplicationAccessPoint ChannelComponents
        {
            get { return channelComponents; }
            set { channelComponents = value; }
        }

        /// <summary>
        /// Resolved through ChannelComponents on every access rather than cached, so it follows
        /// whatever access point is currently set.
        /// </summary>
        protected ISystemControl SysCtrl
        {
            get { return ChannelComponents.SysControl; }
        }

        #endregion

        public ResponseTableBitField[] BitField
        {
            get { return bitField; }
            set { bitField = value; }
        }

        #region Methods

        /// <summary>
        /// Averaged calculation applies only when all three hold: the sweep is not segmented,
        /// averaging is on and its type is one-point smoothing.
        /// </summary>
        private bool ShouldCalculateWithAveraging()
        {
            bool ret = false;
            IAveraging averagingPtr = ChannelComponents.AveragingControl;
            if (!ChannelComponents.ApplicationConfiguration.IsSegmentedSweepMode &&
                averagingPtr.AveragingIsOn &&
               (averagingPtr.Type == MTEnum.AveragingTypeEnum.OnePointSmoothing))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when the pass being post-processed is for this response's driving port
        /// and AllOn succeeds for the measured bits against that port's mask.
        /// </summary>
        protected virtual bool DoPostProcessing(IPostProcessingParam param)
        {
            bool ret = false;
            if (this.drivingPort == param.CurrentDrivingPort)
            {
                ResponseTableBitField bit = new ResponseTableBitField(param.MeasBit);
                if (bit.AllOn(BitField[(int)drivingPort].Mask))
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Dispatches to the averaged or the plain calculation, which subclasses may override.
        /// </summary>
        public virtual void Calculate()
        {
            IAveraging averagingPtr = ChannelComponents.AveragingControl;
            if (this.ShouldCalculateWithAveraging())
            {
                CalculateResponseWAveraging();
            }
            else
            {
                CalculateResponse();
            }
        }

        public virtual void CalculateResponse()
        {
            IPostProcessingParam pParam = ChannelComponents.PostProcessingParam;

            int start = pParam.StartIndex;
            int stop = pParam.StopIndex;
            for (int i = start; i <= stop; i++)
            {
            }

        }

        public virtual void CalculateResponseWAveraging()
        {
            IPostProcessingParam pParam = ChannelComponents.PostProcessingParam;

            int start = pParam.StartIndex;
            int stop = pParam.StopIndex;
            for (int i = start; i <= stop; i++)
            {
            }
        }

        #endregion

        #region IResponse Members

        /// <summary>
        /// Read live from the access point each time, not stored on the response.
        /// </summary>
        public IAveraging Averaging
        {
            get { return ChannelComponents.AveragingControl; }
        }

        #region CheckInvertPhaseForRatioMeasure

        /// <summary>
        /// Looked up by chanNum on each use, so it reflects the channel collection's current entry.
        /// </summary>
        IChannel GetActiveChannel
        {
            get { return SysCtrl.ChannelCollection[chanNum]; }
        }
        /// <summary>
        /// A response counts as a ratio unless its numerator or denominator is B_Star_AR; only
        /// ratios get their phase inverted.
        /// </summary>
        internal bool IsRatio()
        {
            bool ret = true;
            if ((numerator == MTEnum.ParamDefEnum.B_Star_AR) || (denominator == MTEnum.ParamDefEnum.B_Star_AR))
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Negating the imaginary part conjugates the value, which flips its phase sign and keeps
        /// its magnitude. Nothing changes unless the channel's application has phase inversion
        /// applied and the response is a ratio.
        /// </summary>
        internal void InvertPhaseIfNeeded(ref FloatComplex val, int index)
        {
            IApplication app = GetActiveChannel.CurrentApplication;
            if (app.PhaseInversionApplied == true)
            {
                bool invert = true;
                
                // In BB configuration inversion depends on frequency. With a break frequency of
                // 10, a point at 5 is not inverted and a point at 12 is. A point at exactly 10 is
                // inverted only when the first frequency, index 0, is also 10.
                if (app.AppConfigType == MTEnum.AppConfigType.BB)
                {
                    double breakFreq = app.TestSet.BBBreakFreq;

                    // The point index is mapped through FrequencyIndexes before the frequency list
                    // is read, so index must be within FrequencyIndexes.
                    double trFreq = this.ChannelComponents.FrequencyList[ChannelComponents.FrequencyIndexes[index]];
                    double oscFrequency = this.ChannelComponents.FrequencyList[ChannelComponents.FrequencyIndexes[0]];

                    if (trFreq == breakFreq && trFreq == oscFrequency)
                    {
                        invert = true;
                    }
                    else if (trFreq <= breakFreq)
                        invert = false;
                }

                if (IsRatio())
                {
                    if (invert)
                    {
                        val.Imag = -val.Imag;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// The old numerator's bit is turned off before the new one is set, so the port's field
        /// holds only the current numerator. The finally block still flags the action class, calls
        /// SettingChanges and raises the event when the bit update throws.
        /// </summary>
        public virtual MTEnum.ParamDefEnum Numerator
        {
            get { return numerator; }
            set
            {
                try
                {
                    // Turn off the numerator bit field
                    bitField[(int)drivingPort].SetOff(numerator);
                    numerator = value;
                    bitField[(int)drivingPort].SetOn(numerator);
                }
                finally
                {
                    // Each hardware model uses a different action flag; for any other model no
                    // flag is set, but SettingChanges and the event still run.
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNAII)
                    {
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    }
                    else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNAI)
                    {
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
                    }

                    ActionClass.SettingChanges();

                    if (this.ResponseNumerEvent != null)
                    {
                        this.ResponseNumerEvent(this, new OneParamEventArg<MTEnum.ParamDefEnum>(numerator));
                    }
                }

            }
        }
        /// <summary>
        /// Mirrors the Numerator setter but tracks the denominator's bit and raises
        /// ResponseDenomEvent.
        /// </summary>
        public virtual MTEnum.ParamDefEnum Denominator
        {
            get { return denominator; }
            set
            {
                try
                {
                    // Turn off the denominator bit field
                    bitField[(int)drivingPort].SetOff(denominator);
                    denominator = value;
                    bitField[(int)drivingPort].SetOn(denominator);
                }
                finally
                {
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNAII)
                    {
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    }
                    else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNAI)
                    {
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);

                    } 

                    ActionClass.SettingChanges();

                    if (this.ResponseDenomEvent != null)
                    {
                        this.ResponseDenomEvent(this, new OneParamEventArg<MTEnum.ParamDefEnum>(denominator));
                    }
                }
            }
        }
        /// <summary>
        /// The old port's field is cleared while drivingPort still names that port, then both
        /// parameter bits are set on the new port's field. Reversing this order would leave the old
        /// port's bits set.
        /// </summary>
        public virtual MTEnum.PortNumberEnum DrivingPort
        {
            get { return drivingPort; }
            set
            {
                try
                {
                    BitField[(int)drivingPort].ClearField();
                    drivingPort = value;
                    BitField[(int)drivingPort].SetOn(numerator);
                    BitField[(int)drivingPort].SetOn(denominator);
                }
                finally
                {
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNAII)
                    {
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    }
                    else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNAI)
                    {
                        ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
                    }

                    ActionClass.SettingChanges();

                    if (this.ResponseDrivingPortEvent != null)
                    {
                        this.ResponseDrivingPortEvent(this, new OneParamEventArg<MTEnum.PortNumberEnum>(drivingPort));
                    }
                }
            }


        }
        /// <summary>
        /// There is no setter here, so paramName changes only through deserialization or derived
        /// classes.
        /// </summary>
        public virtual MTEnum.ResponseEnum ParamName
        {
            get { return paramName; }
        }
        public virtual string Label
        {
            get { return label; }
            set { label = value;}
        }

        /// <summary>
        /// Passes straight through to DataInterface, which must be set first or the access throws.
        /// </summary>
        public List<FloatComplex> DataBuffer
        {
            get { return DataInterface.DataBuffer; }
            set { DataInterface.DataBuffer = value; }
        }

        public virtual IRatioData DataInterface
        {
            get { return dataInterface; }
            set { dataInterface = value; }
        }

        #endregion

        #region Conversions

        // from R/I to lin mag and phase
        public FloatComplex ConvertRIToLinMagPhase(FloatComplex val)
        {
            // Example: (3, 4) gives magnitude 5 and phase about 53.13 degrees.
            FloatComplex ret;
            ret.Real = NMathFunctions.Sqrt(val.Real * val.Real + val.Imag * val.Imag); // mag
            // Atan2 returns radians in (-π, π], so the phase, converted to degrees, lies in (-180,
            // 180].
            ret.Imag = (float)(180 / Math.PI) * NMathFunctions.Atan2(val.Imag, val.Real); // phase
            return ret;
        }

        // from linear mag and phase to R/I
        public FloatComplex ConvertLinMagPhaseToRI(FloatComplex val)
        {
            FloatComplex ret;
            // Inverse of the conversion above: magnitude 5 at 53.13 degrees gives back about (3,
            // 4).
            float phaseInRad = (float)(val.Imag * (Math.PI / 180)); // phase in rad
            ret.Real = (float)(val.Real * NMathFunctions.Cos(phaseInRad));
            ret.Imag = (float)(val.Real * NMathFunctions.Sin(phaseInRad));
            return ret;
        }

        #endregion

        /// <summary>
        /// Read from the channel at chanNum on each access.
        /// </summary>
        protected bool SamplerBounce
        {
            get { return SysCtrl.ChannelCollection[chanNum].SamplerBounce; }
        }

        protected bool ExtTestSetConnected
        {
            get { return SysConfig.IsExternalPortsTestSetOn; }
        }

        #region SweepAssign
        /// <summary>
        /// Only stored; the sweep chosen for measuring comes from MeasureSweep, which does not read
        /// this value.
        /// </summary>
        public virtual MTEnum.MeasureSweep SweepAssign
        {
            get { return sweepAssign; }
            set { sweepAssign = value; }
        }

        /// <summary>
        /// Writes to the shared system control, so the setting applies beyond this response.
        /// </summary>
        internal void SetSweepingPort(MTEnum.PortNumberEnum port)
        {
            SysCtrl.SweepingPort = port;
        }

        /// <summary>
        /// Computed from the current state on each read rather than stored.
        /// </summary>
        public virtual MTEnum.MeasureSweep MeasureSweep
        {
            get
            {
                MTEnum.MeasureSweep ret = MTEnum.MeasureSweep.LowFrequency;

                // With neither sampler bounce nor an external test set, the low-frequency sweep is
                // used whatever the numerator is.
                if (!this.SamplerBounce && !this.ExtTestSetConnected)
                {
                    ret = MTEnum.MeasureSweep.LowFrequency;
                }
                else
                {
                    // Otherwise the numerator alone decides. For example, numerator C with an
                    // external test set connected gives Third.
                    switch (numerator)
                    {
                        case MTEnum.ParamDefEnum.A:
                            {
                                ret = MTEnum.MeasureSweep.LowFrequency;
                            }
                            break;
                        case MTEnum.ParamDefEnum.B:
                            {
                                ret = MTEnum.MeasureSweep.HighFrequency;
                            }
                            break;
                        case MTEnum.ParamDefEnum.C:
                            {
                                ret = MTEnum.MeasureSweep.Third;
                            }
                            break;
                        case MTEnum.ParamDefEnum.D:
                            {
                                ret = MTEnum.MeasureSweep.Fourth;
                            }
                            break;
                        case MTEnum.ParamDefEnum.B_Star_AR:
                            {
                                ret = MTEnum.MeasureSweep.LowFrequency;
                            }
                            break;
                        // Any numerator not listed uses the bound sweep when sampler bounce is on.
                        // With only the external test set on, it falls back to LowFrequency.
                        default:
                            {
                                if (this.SamplerBounce)
                                {
                                    ret = MTEnum.MeasureSweep.BoundSweep;
                                }
                                else
                                {
                                    ret = MTEnum.MeasureSweep.LowFrequency;
                                }
                            }
                            break;
                    }
                }
                return ret;
            }
        }

        #endregion
    }

}
