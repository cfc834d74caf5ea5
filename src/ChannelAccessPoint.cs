using System;
using System.Collections.Generic;
using System.Linq;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using ObneTec.PostProcessing;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.PostProcessing.Calibration;

using CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
    /// <summary>
    /// Provides container for channels and thus the states and access from different applications.
    /// </summary>
    [Serializable()]
    internal class ChannelAccessPoint : IChannelAccessPoint, IIApplicationAccessPoint
    {
        private ICwMode cwMode;
        private List<double> frequencyList;
        private List<double> segFrequencyList;
        private List<double> rcvrFreqList;
        private IFrequencySweep frequencySweep;
        private ILinearPowerSweep linearPowerSweep;
        private ILogFrequencySweep logFrequencySweep;
        private ILinearFrequencySweep linearFrequencySweep;
        private ILinearSegmentedSweep linearSegmentedSweep;
        private IPostProcessingParam postProcessingParam;
        private List<int> frequencyIndexes;
        private List<int> segSweepIndexes;
        private ChannelData channelData;
        private ITraceCollection traceCollection;
        private IICommonAppConfig applicationConfiguration;
        private IRcvrCalModule rcvrCalModule;
        private IPowerSweepPortPowerCollection powerSweepPortPowerCollection;
        private ISparamDataCollection sparamData;
        private IRecipOrthoCollection recipOthoData;
        private IRFCalibrator trCalibrator;
        private ChannelEnum chanNum;
        private ApplicationEnum appName;
        private IMultipleSourceControl msControl;
        private ITestSetControl tsControl;
        private IAveraging averagingControl;
        private IGainRanging gainRanging;
        private IChannelLimitController channelLimitController;
        private IImpedanceTransformation impedanceTransformation;
        private IExtAnalogOut extAnalogout;
        private IReferencePlane referencePlane;
        private IEmbeddingDeembedding embeddingDeembedding;

        /// <summary>
        /// Data proteced and used for synchronization
        /// </summary>
        private object channelSynObject = new Object();
        private ISystemControl systemControl;

        /// <summary>
        /// signal notifying current setting is the same as the past 
        /// </summary>
        private System.Threading.AutoResetEvent settingChangedAutoResetEvent =
            new System.Threading.AutoResetEvent(false);

        private INByN nByNApp;

        /// <summary>
        /// default constructor
        /// </summary>
        public ChannelAccessPoint(ChannelEnum chanNum, ApplicationEnum name, ISystemControl sysCtrl)
        {
            // sysCtrl must be non-null because its model is read below, and it is stored in
            // systemControl only at the end of the constructor.
            ChanNum = chanNum;
            AppName = name;

            /* first time frequency and point list would be with all types of VNA */
            frequencyList = new List<double>();
            rcvrFreqList = new List<double>();

            // Each model gets a default 201-point sweep: n1930 runs from 50 kHz to 8.5 GHz, n1925
            // from 10 MHz to 6 GHz, and every other model from 70 kHz to 70 GHz. Only
            // frequencyList receives positional values here; rcvrFreqList only goes through
            // ComputeNewFreqListSize.
            if (sysCtrl.NIVNAModel == NIVNAModel.n1930)
            {
                ActionHelper.ComputeNewFreqListSize(202, frequencyList, 50000d);
                ActionHelper.ComputeNewFreqListSize(202, rcvrFreqList, 50000d);
                // 201 points span 200 equal steps: (8.5e9 - 5e4) / 200 = 42,499,750 Hz per step.
                double delta50MHz = (8.5e+09 - 50000d) / 200.0;
                ActionHelper.CalculatePositionalList(201, 201, 50000d, 8.5e+09, delta50MHz, frequencyList);
            }
            else if (sysCtrl.NIVNAModel == NIVNAModel.n1925)
            {
                ActionHelper.ComputeNewFreqListSize(202, frequencyList, 1e+07);
                ActionHelper.ComputeNewFreqListSize(202, rcvrFreqList, 1e+07);
                // (6e9 - 1e7) / 200 = 29,950,000 Hz per step between the 201 points.
                double delta10MHz = (6e+09 - 1e+07) / 200.0;
                ActionHelper.CalculatePositionalList(201, 201, 1e+07, 6e+09, delta10MHz, frequencyList);
            }
            else
            {
                ActionHelper.ComputeNewFreqListSize(202, frequencyList, 70000d);
                ActionHelper.ComputeNewFreqListSize(202, rcvrFreqList, 70000d);
                // (7e10 - 7e4) / 200 = 349,999,650 Hz per step. This branch also covers any model
                // not matched above.
                double delta70MHz = (7e+10 - 70000d) / 200.0;
                ActionHelper.CalculatePositionalList(201, 201, 70000d, 7e+10, delta70MHz, frequencyList);
            }

            /* first time frequency would be with all types of indexes */
            frequencyIndexes = new List<int>();

            ActionHelper.ComputeNewFreqIndexListSize(202, true, frequencyIndexes);
            // Each index is set to its own position, giving 0, 1, 2, ... for however many entries
            // ComputeNewFreqIndexListSize left in the list.
            for (int points = 0; points < frequencyIndexes.Count; points++)
            {
                frequencyIndexes[points] = points;
            }

            systemControl = sysCtrl;
        }


        /// <summary>
        /// cw mode
        /// </summary>
        public ICwMode CwMode
        {
            get { return cwMode; }
            set { cwMode = value; }
        }

        /// <summary>
        /// These getters return the stored list itself, not a copy, so a caller that edits it
        /// changes this channel's sweep.
        /// </summary>
        internal List<double> FrequencySweepFreqList
        {
            get { return frequencyList; }
            set { frequencyList = value; }
        }

        public List<double> RcvrFrequencyList
        {
            get { return rcvrFreqList; }
            set { rcvrFreqList = value; }
        }

        internal List<double> SegSweepFreqList
        {
            get { return segFrequencyList; }
            set { segFrequencyList = value; }
        }
        internal List<int> FrequencySweepIndexes
        {
            get { return frequencyIndexes; }
            set { frequencyIndexes = value; }
        }
        internal List<int> SegSweepIndexes
        {
            get { return segSweepIndexes; }
            set { segSweepIndexes = value; }

        }

        /// <summary>
        /// Every sweep type listed maps to FrequencySweepIndexes, and a type not in the switch
        /// yields null. ApplicationConfiguration is not set by the constructor, so it must be
        /// assigned before this runs or the switch throws NullReferenceException.
        /// </summary>
        private List<int> GetActiveSweepIndexList()
        {
            List<int> freqIdxList = null;
            switch (ApplicationConfiguration.ActiveSweepType)
            {
                case SweepTypeEnum.LinearFrequencySweep:
                    freqIdxList = FrequencySweepIndexes;
                    break;
                case SweepTypeEnum.LogFrequencySweep:
                    freqIdxList = FrequencySweepIndexes;
                    break;
                case SweepTypeEnum.FrequencySweep:
                    freqIdxList = FrequencySweepIndexes;
                    break;
                case SweepTypeEnum.LinearPowerSweep:
                    freqIdxList = FrequencySweepIndexes;
                    break;
                case SweepTypeEnum.SegmentedLinearSweep:
                case SweepTypeEnum.INDEX_SEGMENTED:
                    freqIdxList = FrequencySweepIndexes;
                    break;
                case SweepTypeEnum.ManualFrequencySweep:
                    freqIdxList = FrequencySweepIndexes;
                    break;
            }
            return freqIdxList;
        }
        public List<int> FrequencyIndexes
        {
            get { return GetActiveSweepIndexList(); }
            set {
                    GetActiveSweepIndexList();
                }

        }
        /// <summary>
        /// Same mapping as GetActiveSweepIndexList: each listed type returns
        /// FrequencySweepFreqList, any other type returns null, and ApplicationConfiguration must
        /// already be assigned.
        /// </summary>
        private List<double> GetActiveSweepFreqList()
        {
            List<double> freqList = null;
            switch (ApplicationConfiguration.ActiveSweepType)
            {
                case SweepTypeEnum.LinearFrequencySweep:
                    freqList = FrequencySweepFreqList;
                    break;
                case SweepTypeEnum.LogFrequencySweep:
                    freqList = FrequencySweepFreqList;
                    break;
                case SweepTypeEnum.FrequencySweep:
                    freqList = FrequencySweepFreqList;
                    break;
                case SweepTypeEnum.LinearPowerSweep:
                    freqList = FrequencySweepFreqList;
                    break;
                case SweepTypeEnum.SegmentedLinearSweep:
                case SweepTypeEnum.INDEX_SEGMENTED:
                    freqList = FrequencySweepFreqList;
                    break;
                case SweepTypeEnum.ManualFrequencySweep:
                    freqList = FrequencySweepFreqList;
                    break;
            }
            return freqList;
        }
        /// Only use by MT API class PointStartStopAPI layer directly 
        /// get freq list
        public List<double> FrequencyList
        {

            get { return GetActiveSweepFreqList(); }
            set {
                GetActiveSweepFreqList();
            }
        }

        /// sweep type dataset
        public IFrequencySweep FrequencySweep
        {
            get { return frequencySweep; }
            set { frequencySweep = value; }
        }
        public ILinearFrequencySweep LinearFrequencySweep
        {
            get { return linearFrequencySweep; }
            set { linearFrequencySweep = value; }
        }
        public ILinearPowerSweep LinearPowerSweep
        {
            get { return linearPowerSweep; }
            set { linearPowerSweep = value; }
        }
        public ILogFrequencySweep LogFrequencySweep
        {
            get { return logFrequencySweep; }
            set { logFrequencySweep = value; }
        }        
        public ILinearSegmentedSweep LinearSegmentedSweep
        {
            get { return linearSegmentedSweep; }
            set { linearSegmentedSweep = value; }
        }

        /// <summary>
        /// Gets or sets post-processing parameters
        /// </summary>
        public IPostProcessingParam PostProcessingParam
        {
            get { return postProcessingParam; }
            set { postProcessingParam = value; }
        }

        /// <summary>
        /// Gets or sets the channel specific Data like info like Name/Models etc.
        /// </summary>
        public ChannelData ChannelData
        {
            get { return channelData; }
            set { channelData = value; }
        }
       

       /// <summary>
        /// Gets or sets trace collection
        /// </summary>
        public ITraceCollection TraceCollection 
        {
            get { return traceCollection; }
            set { traceCollection = value; }
        }

        /// <summary>
        /// Gets or sets ApplicationConfiguration
        /// </summary>
        public IICommonAppConfig ApplicationConfiguration
        {
            get { return applicationConfiguration; }
            set { applicationConfiguration = value; }
        }

        /// <summary>
        /// Gets or sets RcvrCalModule
        /// </summary>
        public IRcvrCalModule RcvrCalModule
        {
            get { return rcvrCalModule; }
            set { rcvrCalModule = value; }
        }
        /// <summary>
        /// Gets or sets PowerSweepPortPowerCollection
        /// </summary>
        public IPowerSweepPortPowerCollection PowerSweepPortPowerCollection
        {
            get { return powerSweepPortPowerCollection; }
            set { powerSweepPortPowerCollection = value; }
        }

        /// <summary>
        /// Gets or sets Sparam data collection
        /// </summary>
        public ISparamDataCollection SparamData
        {
            get { return sparamData; }
            set { sparamData = value; }
        }

        /// <summary>
        /// Gets or sets reciprocal/orthogonal data collection
        /// </summary>
        public IRecipOrthoCollection RecipOrthoData
        {
            get { return recipOthoData; }
            set { recipOthoData = value; }
        }

        /// <summary>
        /// Gets or sets Test Receiver Calibrator
        /// </summary>
        public IRFCalibrator TrCalibrator
        {
            get { return trCalibrator; }
            set { trCalibrator = value; }
        }
        /// <summary>
        /// Gets or sets channel number
        /// </summary>
        public ChannelEnum ChanNum
        {
            get { return chanNum; }
            set { chanNum = value; }
        }
        /// <summary>
        /// Gets or sets application name
        /// </summary>
        public ApplicationEnum AppName
        {
            get { return appName; }
            set { appName = value; }
        }
        
       /// <summary>
        /// User calibration coefficients will be without commit state..
        /// ex.. Perform cal is not commit state...even if vna is on and sweeping
        /// </summary>
        public IRFCalCoefficientCollection RFCalCoefficientsTable
        {
            // TrCalibrator must be a PostProcessing.RFCalibrator. Any other IRFCalibrator makes
            // these casts throw InvalidCastException, and an unset one throws
            // NullReferenceException. The same rule holds for the other coefficient tables and for
            // the common RF access below.
            get { return ((PostProcessing.RFCalibrator)TrCalibrator).ActiveCoefficientsCollection; }
            
        }

        /// <summary>
        /// User non interpolative calibration coefficients
        /// may use as loaded coefficients from file or actual user cal
        /// perform coefficients
        /// </summary>
        public IRFCalCoefficientCollection RFCalNonInterpolativeCoefficientsTable
        {
            get { return ((PostProcessing.RFCalibrator)TrCalibrator).CoefficientsCollection; }
        }

        /// <summary>
        /// User interpolative calibration coefficients
        /// always used when user load a previously saved or perform R response cal
        /// it does not use when user perform CW frequency(S11 or S22) response 
        /// so the user should use non interpolative one if they perform cw frequency
        /// and retrieve coefficients
        /// </summary>
        public IRFCalCoefficientCollection RFCalInterpolativeCoefficientsTable
        {
            get { return ((PostProcessing.RFCalibrator)TrCalibrator).InterpolativeCoefficientCollection; }
        }

        /// <summary>
        /// Gets the multiple source controls.
        /// </summary>
        public IMultipleSourceControl MultipleSourceControl
        {
            get { return msControl; }
            set { msControl = value; }
        }
        /// <summary>
        /// Gets or sets the test set control.
        /// </summary>
        /// <value>The test set control.</value>
        public ITestSetControl TestSetControl
        {
            get { return tsControl; }
            set { tsControl = value; }
        }

        /// <summary>
        /// Gets the the channel synching object
        /// </summary>
        public object ChannelSynObject
        {
            // There is no setter, so every caller that locks on this gets the same instance for
            // the life of the channel.
            get { return channelSynObject; }
        }

        /// <summary>
        /// Gets or sets the averaging control.
        /// </summary>
        /// <value>The averaging control.</value>
        public IAveraging AveragingControl
        {
            get { return averagingControl; }
            set { averagingControl = value; }
        }

        /// <summary>
        /// Test Receiver (RF) calibrator access has factory common data
        /// </summary>
        public IICommonRFCalParamAccess TRCommonRFCalAccess
        {
            get { return ((PostProcessing.RFCalibrator)TrCalibrator).CommonRFAccess; }
        }
        /// <summary>
        /// Access to base cal factory instance
        /// User can do new stimulus by using CalFactory instance
        /// </summary>
        public Rendalor.Calibration.CalFactory CalFactory
        {
            get { return ((PostProcessing.RFCalibrator)TrCalibrator).CommonRFAccess.CalFactory; }
        }
        /// <summary>
        /// Access to base cal module instance
        /// </summary>
        public Rendalor.Calibration.BaseCal BaseCalModule
        {
            get
            {
                // The base cal is created on first access by CalFactory.orderCal for the system's
                // model and stored on CommonRFAccess. Later reads return that stored instance.
                if (((PostProcessing.RFCalibrator)TrCalibrator).CommonRFAccess.BaseCal == null)
                {

                    //
                    // Post processing update (reference plane or FT) won't occur 
                    // when the display is off, so the point range is set here
                    //
                    if (!SysControl.ChannelCollection[ChanNum].IsDisplay)
                    {
                        // With the display off, the range is set to cover the index list. For
                        // example, a 202-entry index list gives ApplicationNumPoints = 201, with
                        // start and stop both 0. postProcessingParam must already be assigned, or
                        // this throws.
                        postProcessingParam.ApplicationNumPoints = FrequencyIndexes.Count - 1;
                        postProcessingParam.StartIndex = 0;
                        postProcessingParam.StopIndex = 0;
                    }

                    ((PostProcessing.RFCalibrator)TrCalibrator).CommonRFAccess.BaseCal = CalFactory.orderCal(systemControl.NIVNAModel);
                }
                return ((PostProcessing.RFCalibrator)TrCalibrator).CommonRFAccess.BaseCal;
            }
        }
        /// <summary>
        /// get the information whether the base cal is initialized or not
        /// based on this action if not then initialize it
        /// </summary>
        public bool isBaseCalNull
        {
            get
            {
                // This only reports the state and never creates the base cal; reading
                // BaseCalModule is what creates it.
                if (((PostProcessing.RFCalibrator)TrCalibrator).CommonRFAccess.BaseCal == null)
                {
                    // base cal not initialized
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// marker controls is metioned each application(sweep mode specific)
        /// so we make the instance at the access point
        /// </summary>
        public IChanMarker ChanMarkerControl
        {
            // SysControl.MarkerController must implement IMarkerTable. Markers are looked up by
            // this channel's number, not held by this object.
            get
            {
                // always have a global marker instance in case of SCPI
                return ((IMarkerTable)(SysControl.MarkerController))[ChanNum];
            }
        }

        /// <summary>
        /// gain ranging control
        /// </summary>
        public IGainRanging GainRanging
        {
            get { return gainRanging; }
            set { gainRanging = value; }
        }

        /// <summary>
        /// limit line controller
        /// </summary>
        public IChannelLimitController ChannelLimitController
        {
            get { return channelLimitController; }
            set { channelLimitController = value; }
        }

        /// <summary>
        /// impedance transformatio control
        /// </summary>
        public IImpedanceTransformation ImpedanceTransformation
        {
            get { return impedanceTransformation; }
            set { impedanceTransformation = value; }
        }

        public IExtAnalogOut ExtAnalogOut
        {
            get { return extAnalogout; }
            set { extAnalogout = value; }
        }

        public IReferencePlane ReferencePlane
        {
            get { return referencePlane; }
            set { referencePlane = value; }
        }

        public IEmbeddingDeembedding EmbeddingDeembedding
        {
            get { return embeddingDeembedding; }
            set { embeddingDeembedding = value; }
        }

        /// <summary>
        /// signal other channnel of the current setting being different from the changed one.
        /// </summary>
        public void SignalCurrentSettingInvalid()
        {
            // The event stays signaled until one IsCurrentSettingsNotValid call consumes it, so
            // several Sets before a check collapse into a single true.
            settingChangedAutoResetEvent.Set();
        }


        /// <summary>
        /// returns whether the current setting is different from the setting just changed.
        /// </summary>
        /// <returns>Boolean representing status of the setting change</returns>
        public bool IsCurrentSettingsNotValid()
        {
            //preventing race condition in case of fast programming in SCPI
            bool result = settingChangedAutoResetEvent.WaitOne(new TimeSpan(0), false);
            // WaitOne with a zero timeout never blocks. When the event was set, it returns true
            // and the auto-reset clears the event. Only the first check after a Set sees true, and
            // later checks return false until the next Set.
            return result;
        }

        /// <summary>
        /// NbyN app
        /// </summary>
        public INByN NByNApp
        {
            get { return nByNApp; }
            set { nByNApp = value; }
        }

        /// <summary>
        /// Factory calibration coefficients table containing user calibration coefficients
        /// </summary>
        public IRFCalCoefficientCollection FactoryRFCalCoefficientsTable
        {
            // RFCal must be a FactoryRFCal. The table belongs to the system's factory cal, not to
            // this channel.
            get { return ((FactoryRFCal)(SysControl.FactoryCal.RFCal)).CoefficientsCollection; }
        }

        /// <summary>
        /// get cubic spline  to take advantage of static inst (0 port is RCVR A ; 1 port is RCVR B)
        ///                                                 (0 PORT is sparam 11 ; 1 PORT is sparam 12)
        /// </summary>
        public NaturalCubicSpline[,] FC_SMag
        {
            // The splines live on the system's factory cal, not on this channel, so a set is seen
            // by every caller that reaches the same SysControl.FactoryCal. Reads go through the
            // interface, but writes need RFCal to be a FactoryRFCal.
            get
            {
                return SysControl.FactoryCal.RFCal.FC_SMag;
            }
            set
            {
                ((FactoryRFCal)(SysControl.FactoryCal.RFCal)).FC_SMag = value;
            }
        }

        /// <summary>
        /// get cubic spline  to take advantage of static inst (0 port is RCVR A ; 1 port is RCVR B)
        ///                                                 (0 PORT is sparam 11 ; 1 PORT is sparam 12)
        /// </summary>
        public NaturalCubicSpline[,] FC_SPhase
        {
            // Same sharing and cast rule as FC_SMag.
            get
            {
                return SysControl.FactoryCal.RFCal.FC_SPhase;
            }
            set
            {
                ((FactoryRFCal)(SysControl.FactoryCal.RFCal)).FC_SPhase = value;
            }

        }

        /// <summary>
        /// active sweep type
        /// </summary>
        public ObneTec.MTEnum.SweepTypeEnum ActiveSweepType
        {
            // Throws NullReferenceException until ApplicationConfiguration is assigned.
            get { return ApplicationConfiguration.ActiveSweepType; }

        }

        /// <summary>
        /// system control
        /// </summary>
        public ISystemControl SysControl
        {
            get { return systemControl;}
            internal set { systemControl = value; }
        }

        /// <summary>
        /// integrate application does not need to access to channel world explicity
        /// </summary>
        public void ForceCommit()
        {
            ((SystemControl)SysControl).ForceCommit(chanNum);
        }
        /// <summary>
        /// These forwarding methods need SysControl to be a SystemControl instance; the casts throw
        /// InvalidCastException otherwise.
        /// </summary>
        public void ForceCommit(ChannelEnum ch)
        {
            ((SystemControl)SysControl).ForceCommit(ch);
        }
        /// <summary>
        /// scpi server and integrated application processor call MT API directly over
        /// remoting boundaries, so this will involve client notification call
        /// and also do not need to break encapsulation of MT Channel
        /// </summary>
        public void InformClientOfDisplayMessage(ChannelEnum chan, string msg, DisplayInfoType type)
        {
            ((SystemControl)SysControl).InformClientOfDisplayMessage(chan, msg, type);
        }
        public void InformClientOfDisplayMessage(string msg, DisplayInfoType type)
        {
            ((SystemControl)SysControl).InformClientOfDisplayMessage(msg, type);
        }
        public void InformClientOfDisplayMessage(string msg, DisplayInfoType type, bool wait)
        {
            ((SystemControl)SysControl).InformClientOfDisplayMessage(msg, type, wait);
        }
    }
}
