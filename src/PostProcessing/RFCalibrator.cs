using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using ObneTec.PostProcessing;
using VallaLio.Impl.PostProcessing.Calibration;
using System.Runtime.CompilerServices;
using VallaLio.Impl.PostProcessing;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable()]
    internal partial class RFCalibrator : PostProcessingControlBase, ObneTec.PostProcessing.IRFCalibrator, IIPostProcessingControl, IIRFCalibratorCalAction, ISerializable, IDisposable
    {
        #region members

        /// <summary>
        /// Per-type calibration parameter objects. The serialization constructor and GetObjectData
        /// read and write only solxCal, acCal and lrxCal, and CleanUpObjects sets all five to null.
        /// </summary>
        private RFCalSolX solxCal;
        private RFCalSSLT ssltCal;
        private RFCalSSST ssstCal;
        private RFCalLRX lrxCal;
        private RFCalAC acCal;

        /// <summary>
        /// Stored under the "ExistingCal" key in GetObjectData and read back from the same key in
        /// the serialization constructor.
        /// </summary>
        private ObneTec.PostProcessing.Calibration.ICommonRFCalParams existingCalStructures;
        /// <summary>
        /// Shared calibration structure that AssignSerializationObject hands to the SolX, AutoCal,
        /// LRX, adapter-removal and subset collections as their common parent. It is stored under
        /// "CommonRFCalAccess". CleanUpObjects sets it to null, so it must not be used after
        /// cleanup.
        /// </summary>
        private VallaLio.Impl.PostProcessing.Calibration.IICommonRFCalParamAccess commonRFCalAcces;

        /// <summary>
        /// Guards Dispose(bool) so that the parameter objects are disposed at most once.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Of these flags, calComplete, calExist, displayCalStatus, interpolation and applyCal are
        /// persisted. isSimulatedCal is not persisted and keeps its default after binary recall.
        /// </summary>
        private bool calComplete;
        private bool calExist;
        private bool displayCalStatus;
        private bool interpolation;
        private bool isSimulatedCal;
        private IRFCalCoefficientCollection coefficientsCollection;
        /// <summary>
        /// Unlike coefficientsCollection, this collection is not written by GetObjectData. After a
        /// recall it stays null until something sets it, so ActiveCoefficientsCollection falls back
        /// to the main collection.
        /// </summary>
        private IRFCalCoefficientCollection interpolativeCoefficientCollection;
        private bool applyCal;
        private ObneTec.MTEnum.RFCalApplyStatusEnum calCorrectedStatus;
        private IManualAdapterRemoval manualAdapterRemoval;
        private ICalMerge calMerge;
        private INetworkExtraction ntwkExtraction;
        private IFlexCal flexCal;
        private IHybridCal hybridCal;
        /// <summary>
        /// The per-port bit fields are sized in the action constructor from the maximum port count
        /// with an external test set. The transmission bit fields are sized to 1.
        /// </summary>
        private CalMeasurementBitFieldCollection measurementNeededBitField;
        private CalMeasurementBitFieldCollection measurementCompleteBitField;

        private CalTransMeasurementBitFieldCollection transMeasurementNeededBitField;
        private CalTransMeasurementBitFieldCollection transMeasurementCompleteBitField;
        private CalActionBitField calActionNeeded;
        private object lockObj = new object();
        private bool completeNeededMeasurement = false;
        private bool inThruUpdate = false;
        private bool inRecallCalSetup = false;
        private bool inGpibCtrl;
        private bool inProcessingCalComplete = false;
        /// <summary>
        /// Default reciprocal port and status, used until other code saves a different pair.
        /// </summary>
        private MTEnum.TransmissionPort savedReciprocalPort = MTEnum.TransmissionPort.TrPat;
        private bool savedReciprocalStatus = false;
        private bool inCalOptions = false;
        private bool inHybridCal = false;
        private IAutoCalConfigColl m_AutoCalConfigColl;
        private bool inSecondStageMeasurement = false;

        /// <summary>
        /// Data-filter interface obtained from the system's HAM factory. The QData methods below
        /// use it only on the 3-port and 5-port models, and only when it is non-null.
        /// </summary>
        private Mobius_USB_Interface.IMobius mobius2;

        #endregion
        #region properties
        internal bool InCalOptions
        {
            get
            {
                return this.inCalOptions;
            }
        }
        public bool InHybridCal
        {
            get
            {
                return inHybridCal;
            }
        }
        internal bool InSecondStageMeasurement
        {
            get
            {
                return inSecondStageMeasurement;
            }
            set
            {
                inSecondStageMeasurement = value;
            }
        }

        public IRFCalCoefficientCollection CoefficientsCollection
        {
            get
            {
                return coefficientsCollection;
            }
            set
            {
                coefficientsCollection = value;
            }
        }
        public IAutoCalConfigColl AutoCalConfigColl
        {
            get
            {
                return m_AutoCalConfigColl;
            }
            set
            {
                m_AutoCalConfigColl = value;
            }
        }
        /// <summary>
        /// Returns the interpolative collection only when CalStatus and Interpolation are both true
        /// and that collection exists. For example, with interpolation on but no interpolative
        /// collection built yet, callers get coefficientsCollection instead.
        /// </summary>
        public IRFCalCoefficientCollection ActiveCoefficientsCollection
        {
            get
            {
                if (CalStatus && Interpolation && InterpolativeCoefficientCollection != null)
                {
                    return interpolativeCoefficientCollection;
                }
                else
                {
                    return coefficientsCollection;
                }
            }
        }
        public IRFCalCoefficientCollection InterpolativeCoefficientCollection
        {
            get
            {
                return interpolativeCoefficientCollection;
            }
            set
            {
                interpolativeCoefficientCollection = value;
            }
        }

        #endregion

        /// <summary>
        /// Standard dispose pattern. Finalization is suppressed because the managed parameter
        /// objects are released explicitly here.
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing, releases the SolX and AutoCal parameter objects through their RFCalBase
        /// view. The LRX parameters are released only on the 5-port model, matching where LRX is
        /// wired up in AssignSerializationObject.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            //One final check to make sure we were disposed
            if (!disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    ((RFCalBase)SolxParams).Dispose();
                    ((RFCalBase)ACParams).Dispose();
                    
                    // The LRX parameters are only touched on the 5-port model, so other models
                    // never dispose them here.
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_5_Port)
                    {
                        ((RFCalBase)LRXParams).Dispose();
                    }
                }
            }
            // Set outside the check so that a later call with either argument returns without
            // disposing again.
            disposed = true;
        }
        #region events
        /// <summary>
        /// Each event's backing field is marked NonSerialized so that binary serialization does not
        /// try to write the subscribers. After deserialization every event starts with no handlers.
        /// </summary>
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<bool>> CalStatusEvent;
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<MTEnum.RFCalApplyStatusEnum>> RFCalCorrectedEvent;
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<bool>> CalInterpolationEvent;
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<bool>> DisplayCalStatusEvent;
        [field: NonSerialized()]
        public event EventHandler CalMethodEvent;
        [field: NonSerialized()]
        public event EventHandler CalTypeEvent;
        [field: NonSerialized()]
        public event EventHandler LineTypeEvent;
        [field: NonSerialized()]
        public event EventHandler CalPortSelectionEvent;
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<bool>> IncludeIsolationEvent;
        [field: NonSerialized()]
        public event EventHandler LoadTypeEvent;
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<bool>> CalCompleteEvent;
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<CalMeasurementEventArgs>> CalMeasureTableEvent;
        [field: NonSerialized()]
        public event EventHandler RefImpedanceEvent;
        [field: NonSerialized()]
        public event EventHandler CompleteNeededMeasurementEvent;
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<bool>> CheckAllowThruUpdateEvent;
        [field: NonSerialized()]
        public event EventHandler<ThreeParamEventArgs<bool>> IsolationMeasuredChangeEvent;
        #endregion

        #region constructors
        /// <summary>
        /// Lightweight constructor that only creates the auto-cal configuration collection and the
        /// data filter. Bit fields, CalActionNeeded and ExistingCal are left unset, unlike the
        /// action constructor.
        /// </summary>
        internal RFCalibrator() : base()
        {
            m_AutoCalConfigColl = new AutoCalConfigCollection(this);
            // Casting SysCtrl to SystemControl throws InvalidCastException if the system control
            // is a different implementation.
            mobius2 = ((SystemControl)SysCtrl).HamClass.HamFactory.GetDifClass().GetDataFilter();

        }

        /// <summary>
        /// Builds a fully wired calibrator for one channel action. Any exception is written to the
        /// event log and swallowed, so a failure part-way leaves the later fields (for example
        /// ExistingCal or mobius2) unset rather than failing construction.
        /// </summary>
        internal RFCalibrator(VallaLio.Impl.ActionClass.IIActionClass action)
            : base(action)
        {
            try
            {
                ObneTec.ISystemConfiguration sysConfigLocalObject = action.ChannelComponents.SysControl.Configuration;


                calExist = false;
                applyCal = false;
                isSimulatedCal = false;

                // For example, if the configuration allows 4 ports with the external test set,
                // both collections are created for 4 ports. The value is narrowed to ushort.
                this.measurementCompleteBitField = new CalMeasurementBitFieldCollection((ushort)(sysConfigLocalObject.MaxPortsAvailableWithExtTestSetIntVal));
                this.measurementNeededBitField = new CalMeasurementBitFieldCollection((ushort)(sysConfigLocalObject.MaxPortsAvailableWithExtTestSetIntVal));

                this.transMeasurementCompleteBitField = new CalTransMeasurementBitFieldCollection(1);
                this.transMeasurementNeededBitField = new CalTransMeasurementBitFieldCollection(1);

                // The action bit field starts with every flag cleared. Only IsRFCalParameter is
                // then switched on.
                this.CalActionNeeded = new CalActionBitField((ushort)0);
                this.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.IsRFCalParameter);

                // The common access object is bound to this action before ExistingCal is replaced
                // below, when such an object already exists.
                if (CommonRFAccess != null)
                {
                    CommonRFAccess.ActionClass = action;
                }

                // ExistingCal is created from this channel's components, so each channel gets its
                // own calibration parameter set.
                this.ExistingCal = new CommonRFCalParamAccess(this.ActionClass.ChannelComponents);
                m_AutoCalConfigColl = new AutoCalConfigCollection(this);
                // The cal-option, hybrid and second-stage states start cleared for a new
                // calibrator.
                InSecondStageMeasurement = false;
                inCalOptions = false;
                inHybridCal = false;
                mobius2 = ((SystemControl)action.ChannelComponents.SysControl).HamClass.HamFactory.GetDifClass().GetDataFilter();
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator constructor. ", ex);
            }
        }
        #endregion

        #region AutoCalConfigCollection

        /// <summary>
        /// Maps a general calibration type to its auto-cal equivalent. Sst, Solx, Slt, LRX and ECal
        /// map by name, and any other value falls back to Solx.
        /// </summary>
        private MTEnum.AutoCalType ConvertToAutoCalType(MTEnum.CalType autoCalType)
        {
            MTEnum.AutoCalType type = MTEnum.AutoCalType.Solx;
            switch (autoCalType)
            {
                case ObneTec.MTEnum.CalType.Sst:
                    type = MTEnum.AutoCalType.Sst;
                    break;
                case ObneTec.MTEnum.CalType.Solx:
                    type = MTEnum.AutoCalType.Solx;
                    break;
                case ObneTec.MTEnum.CalType.Slt:
                    type = MTEnum.AutoCalType.Slt;
                    break;
                case ObneTec.MTEnum.CalType.LRX:
                    type = MTEnum.AutoCalType.Lrx;
                    break;
                case ObneTec.MTEnum.CalType.ECal:
                    type = MTEnum.AutoCalType.ECal;
                    break;
                default:
                    type = MTEnum.AutoCalType.Solx;
                    break;
            }
            return type;
        }
        #endregion AutoCalConfigCollection

        /// <summary>
        /// Public entry point that releases calibration objects through CleanUpObjects.
        /// </summary>
        public void Cleanup()
        {
            CleanUpObjects();
        }

        /// <summary>
        /// Order matters: the SolX and AutoCal parameter objects and the common access object are
        /// cleaned through their own CleanUpObjects while still referenced. Only after that are the
        /// fields dropped.
        /// </summary>
        internal void CleanUpObjects()
        {
            
            ((RFCalBase)SolxParams).CleanUpObjects();
            ((RFCalBase)ACParams).CleanUpObjects();

            solxCal = null;
            ssltCal = null;
            ssstCal = null;
            lrxCal = null;
            acCal = null;

            ((CommonRFCalParamAccess)commonRFCalAcces).CleanUpObjects();
            // Only the frequency lists are emptied. The coefficient collections themselves stay
            // assigned, and each clear is skipped when the collection or its list is null.
            if (coefficientsCollection != null && coefficientsCollection.FrequencyList != null)
            {
                coefficientsCollection.FrequencyList.Clear();
            }
            if (interpolativeCoefficientCollection != null && interpolativeCoefficientCollection.FrequencyList != null)
            {
                interpolativeCoefficientCollection.FrequencyList.Clear();
            }
            // Set to null only after its CleanUpObjects call above, so that call still has a live
            // reference.
            commonRFCalAcces = null;
            ntwkExtraction = null;
            flexCal = null;
            calMerge = null;
            manualAdapterRemoval = null;
            
        }

        /// <summary>
        /// Deserialization constructor. It restores only the persisted fields. Channel components,
        /// bit fields, the data filter and the auto-cal collection are not set here;
        /// AssignSerializationObject and AssignSerializationParam supply those afterwards. A
        /// missing required key is logged and rethrown.
        /// </summary>
        protected RFCalibrator(SerializationInfo info, StreamingContext context)
        {
            try
            {
                solxCal = (RFCalSolX)info.GetValue("SolxParams", typeof(RFCalSolX));

                acCal = (RFCalAC)info.GetValue("AutoCal", typeof(RFCalAC));

                calComplete = info.GetBoolean("CalComplete");
                calExist = info.GetBoolean("CalExist");
                displayCalStatus = info.GetBoolean("DisplayCalStatus");
                interpolation = info.GetBoolean("Interpolation");
                applyCal = info.GetBoolean("ApplyCal");
                coefficientsCollection = (IRFCalCoefficientCollection)info.GetValue("CoefficientsCollection", typeof(IRFCalCoefficientCollection));

                this.existingCalStructures = (ICommonRFCalParams)info.GetValue("ExistingCal",
                                                   typeof(ICommonRFCalParams));

                this.commonRFCalAcces = (IICommonRFCalParamAccess)info.GetValue("CommonRFCalAccess",
                                                   typeof(IICommonRFCalParamAccess));
                // LRX and manual adapter-removal data are optional. If the stream lacks these
                // entries, the lookup throws, the message is logged, and construction continues
                // with those fields left null.
                try
                {
                    if (info.GetValue("LRXParams", typeof(RFCalLRX)) != null)
                    {
                        // commonRFCalAcces has already been read above, so the LRX parameters can
                        // be attached to it immediately.
                        lrxCal = (RFCalLRX)info.GetValue("LRXParams", typeof(RFCalLRX));
                        lrxCal.CommonRFStructures = commonRFCalAcces;
                    }

                    if (info.GetValue("ManualAdapterRemoval", typeof(IManualAdapterRemoval)) != null)
                    {
                        manualAdapterRemoval = (IManualAdapterRemoval)info.GetValue("ManualAdapterRemoval", typeof(IManualAdapterRemoval));
                    }
                }

                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("No LRL and Manual adaptercal info from this recall file.", ex);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of RFCalibrator.", ex);
                throw;
            }
        }

        /// <summary>
        /// Writes the same keys the serialization constructor reads. lrxCal and
        /// manualAdapterRemoval may be null; the constructor checks for null before using them.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("SolxParams", solxCal);
                info.AddValue("LRXParams", lrxCal);
                info.AddValue("AutoCal", acCal);

                info.AddValue("CalComplete", calComplete);
                info.AddValue("CalExist", calExist);
                info.AddValue("DisplayCalStatus", displayCalStatus);
                info.AddValue("Interpolation", interpolation);
                info.AddValue("ApplyCal", applyCal);
                info.AddValue("CoefficientsCollection", coefficientsCollection);
                info.AddValue("ExistingCal", existingCalStructures);
                info.AddValue("CommonRFCalAccess", commonRFCalAcces);
                info.AddValue("ManualAdapterRemoval", manualAdapterRemoval);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of RFCalibrator", ex);
                throw;
            }
        }
        /// <summary>
        /// True only on the 3-port or 5-port model, when the data filter exists and reports its
        /// QData as valid. Every other model returns false.
        /// </summary>
        private bool QDataValid()
        {
            bool valid = false;
            if ((SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_3_Port) || (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_5_Port))
            {
                if (mobius2 != null)
                {
                    valid = mobius2.QDataValid();
                }
            }

            return valid;
        }
        /// <summary>
        /// Uses the same conditions that SerializeRFCal and DeserializeQData use to decide whether
        /// a QData file is written or read: a 3-port or 5-port model, thru update measurable, and
        /// high sensitivity enabled.
        /// </summary>
        private bool QDataPresent()
        {
            bool valid = false;
            if ((SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_3_Port) || (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_5_Port))
            {
                if (CanMeasureThruUpdate() && ((IICommonRFCalParamAccess)this.ExistingCal).HighSensitivity)
                {
                    valid = true;
                }
            }
            return valid;
        }

        /// <summary>
        /// Reads QData from the same per-channel path that SerializeRFCal writes to. For example,
        /// channel 2 uses the serialization folder plus "2QData.XML".
        /// </summary>
        internal void DeserializeQData()
        {

            if ((SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_3_Port) || (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_5_Port))
            {
                if (CanMeasureThruUpdate() && ((IICommonRFCalParamAccess)this.ExistingCal).HighSensitivity)
                {
                    if (mobius2 != null)
                    {
                        string tmpfile = Utlities.getPath(Utlities.PATHCONSTANTS.SERIALIZATION) + ChanNum.ToString() + "QData.XML";

                        mobius2.DeserializeQData(tmpfile);

                    }
                }
            }
        }


        /// <summary>
        /// Saves this calibrator under the channel's synchronization lock, so no other work on the
        /// channel changes it mid-write. Errors are logged and not rethrown, so callers cannot tell
        /// whether the save succeeded.
        /// </summary>
        internal void SerializeRFCal()
        {

            lock (this.ChannelComponents.ChannelSynObject)
            {
                try
                {
                    // A calibration in progress is aborted first, so that the persisted state is
                    // not taken from an unfinished measurement sequence.
                    if (InRFCalState == true)
                    {
                        this.AbortCal();
                    }
                    // The binary stream is named from the channel number. For example, channel 3
                    // is saved as "3RFCalibrator".
                    BinarySerializer<RFCalibrator> sOut = new BinarySerializer<RFCalibrator>(ChanNum.ToString() + "RFCalibrator");
                    sOut.ToStream(this);
                    // The QData file is written only when the same conditions as QDataPresent hold
                    // and the data filter exists.
                    if ((SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_3_Port) || (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_5_Port))
                    {

                        if (CanMeasureThruUpdate() && ((IICommonRFCalParamAccess)this.ExistingCal).HighSensitivity)
                        {
                            if (mobius2 != null)
                            {
                                string tmpfile = Utlities.getPath(Utlities.PATHCONSTANTS.SERIALIZATION) + ChanNum.ToString() + "QData.XML";
                                mobius2.SerializeQData(tmpfile);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in serialization of RFCalibrator.", ex);
                }
            }
        }

        /// <summary>
        /// Copies runtime wiring (channel components, processing chain, traces, action flags and
        /// action class) from clone. It then reattaches this object's own calibration parameters
        /// and subset collections to this object's common access object, so that they share one
        /// parent.
        /// </summary>
        internal void AssignSerializationObject(RFCalibrator clone)
        {
            try
            {
                this.channelComponents = clone.channelComponents;

                this.NextProcessingBlock = clone.NextProcessingBlock;
                this.processingParams = clone.ProcessingParams;
                    
                this.TraceCollection = clone.TraceCollection;
                this.calActionNeeded = clone.calActionNeeded;
                this.ActionClass = clone.ActionClass;

                ((CommonRFCalParamAccess)this.CommonRFAccess).AssignSerializationObject(clone.CommonRFAccess);

                // This must follow the common access assignment above, so that SolX and its port
                // connectors are attached to the updated structure.
                solxCal.CommonRFStructures = commonRFCalAcces;

                ((SOLXCalPortCollection)this.solxCal.PortConnectors).AssignCommonStruct(this.commonRFCalAcces);

                acCal.CommonRFStructures = commonRFCalAcces;

                // LRX and adapter-removal rewiring runs only on the 5-port model. Exceptions here
                // are ignored, and the method continues with the bit fields.
                try
                {
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.NIVNA_5_Port)
                    {
                        if (this.commonRFCalAcces != null)
                        {
                            if (lrxCal != null)
                            {
                                lrxCal.CommonRFStructures = commonRFCalAcces;
                                ((LRXSubSet)lrxCal.LRXSubSetCollections[MTEnum.CalNum.One]).SetParent(lrxCal.CommonRFStructures);
                                ((LRXDeviceCollection)lrxCal.LRXSubSetCollections[MTEnum.CalNum.One].LRXDevice).SetParent(lrxCal.CommonRFStructures);
                            }

                            if (manualAdapterRemoval != null)
                            {
                                ((ManualAdapterRemoval)manualAdapterRemoval).CommonRFStructures = commonRFCalAcces;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    //no action Needed
                }
                // Takes the bit fields from clone and re-parents the two-port, TFR, load-type and
                // per-transmission-port thru models. An exception stops the rest of this block
                // silently.
                try
                {
                    this.measurementNeededBitField = clone.measurementNeededBitField;
                    this.measurementCompleteBitField = clone.measurementCompleteBitField;
                    this.transMeasurementNeededBitField = clone.transMeasurementNeededBitField;
                    this.transMeasurementCompleteBitField = clone.transMeasurementCompleteBitField;

                    ((TFRCalSubSetCollection)this.TFRCalSubSet).Parent = commonRFCalAcces;
                    ((TwoPortCalSubsetCollection)this.TwoPortCalSubSet).Parent = commonRFCalAcces;
                    
                    foreach (KeyValuePair<ObneTec.MTEnum.TransmissionPort, ObneTec.PostProcessing.Calibration.IThruRecipModel> ports in this.TransmissionPorts)
                    {
                        ((ThruRecipModel)ports.Value).SetParent(commonRFCalAcces);
                    }

                    ((LoadTypeSubSetCollection)this.LoadTypeCollection).Parent = commonRFCalAcces;
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                // Failures outside the two inner blocks are logged and then rethrown to the
                // caller.
                MtELWrapper.WriteErrorToEventLog("Exception caught in AssignSerializationObject of RFCalibrator.", ex);
                throw ex;
            }
        }


        /// <summary>
        /// With recallAll false (a cal-options recall), only calExist, displayCalStatus and
        /// interpolation are taken from clone. With recallAll true, calComplete is taken too, and
        /// applyCal is recalled subject to a frequency-range check.
        /// </summary>
        internal void AssignSerializationParam(RFCalibrator clone, bool recallAll)
        {
            try
            {
                this.calExist = clone.calExist;
                //If recall CalOptions, do not recall extended Info.
                if (recallAll == false)
                {
                    this.displayCalStatus = clone.displayCalStatus;
                    this.interpolation = clone.interpolation;
                }
                else
                {
                    this.calComplete = clone.calComplete;
                    this.displayCalStatus = clone.displayCalStatus;
                    this.interpolation = clone.interpolation;

                    //Don't recall if freqs are outside system limits
                    if (clone.applyCal == true)
                    {
                        Boolean appliCalFlag = clone.applyCal;

                        if (clone.calExist == true)
                        {

                            // The calibration is applied only if its span lies within the
                            // channel's allowed limits. For example, with allowed limits of 1 to
                            // 100 and a calibration from 0.5 to 50, the start is below the
                            // minimum, so applyCal becomes false. A calibration from 10 to 120
                            // fails on the stop frequency instead.
                            if (clone.ExistingCal.StartFrequency < this.WorkingChan.MinFreqAllow)
                            {
                                appliCalFlag = false;

                            }
                            else if (clone.ExistingCal.StopFrequency > this.WorkingChan.MaxFreqAllow)
                            {
                                appliCalFlag = false;
                            }
                            else if (clone.ExistingCal.StopFrequency < this.WorkingChan.MinFreqAllow)
                            {
                                appliCalFlag = false;
                            }
                            else if (clone.ExistingCal.StartFrequency > this.WorkingChan.MaxFreqAllow)
                            {
                                appliCalFlag = false;
                            }
                            this.applyCal = appliCalFlag;
                        }


                    }
                }
                // Connectors are refreshed in both recall modes, even when no range check ran.
                this.InternalActiveCal.UpdateConnectors();
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in AssignSerializationParam of RFCalibrator.", ex);
            }
        }

      

        /// <summary>
        /// After the segmented-sweep setup is recalled, the action's maximum points is limited to
        /// the calibration's point count unless interpolation is on, because without interpolation
        /// the sweep must match the calibrated points.
        /// </summary>
        internal void HandleRecallCalSetupSegmentedSweep()
        {
            RecallSegmentedSweepCalSetup();

            if (Interpolation == false)
            {
                this.ActionClass.AdjustMaxPoints(ExistingCal.CalPoints);
            }
        }

        /// <summary>
        /// Aligns the linear sweep with the recalled calibration: point count first, then CW mode,
        /// then CW frequency.
        /// </summary>
        internal void HandleRecallCalSetupLinearSweep()
        {
            if (ExistingCal.CwMode == false)
            {
                // The point count is only reduced, never increased. For example, a sweep of 801
                // points with a 401-point calibration and interpolation off becomes 401 points,
                // while a 201-point sweep is left as it is.
                if (this.ActionClass.Datapoints > ExistingCal.CalPoints && this.interpolation == false)
                {
                    ChannelComponents.LinearFrequencySweep.Frequency.NumPoints = ExistingCal.CalPoints;
                }



                if (Interpolation == false)
                {
                    this.ActionClass.AdjustMaxPoints(ExistingCal.CalPoints);
                }
            }

            // CW mode is written only when it differs from the calibration's setting, so an
            // unchanged state is not assigned again.
            if (this.ActionClass.ChannelComponents.CwMode.IsCwOn != ExistingCal.CwMode)
            {
                this.ActionClass.ChannelComponents.CwMode.IsCwOn = ExistingCal.CwMode;
            }

            // The recalled CW frequency is applied only if it lies within the current start and
            // stop frequencies. For example, with a sweep of 1 to 3 and a CW frequency of 5, the
            // channel keeps its existing CW frequency.
            if (ExistingCal.CwFrequency >= ChannelComponents.LinearFrequencySweep.Frequency.StartFreq && ExistingCal.CwFrequency <= ChannelComponents.LinearFrequencySweep.Frequency.StopFreq)
            {
                this.ActionClass.ChannelComponents.CwMode.CwFrequency = ExistingCal.CwFrequency;
            }
            
        }
    }
}
