/*
 * Models one sweep band of a multiple-source setup: a start and stop frequency in Hz, per-band
 * equation collections for internal and external sources, and two module-control bits. Every
 * change is checked against the owning MultipleSourceControl through ValidateBand, and is rejected
 * with a VNAArgumentException when that check fails. Accepted changes mark the controller as
 * edited through SetEditMode and notify listeners through SendEventToListener. Neighbouring bands
 * are linked through PrevBand and NextBand. The start and stop setters use these links to keep at
 * least 10 Hz between adjacent bands. Outside define mode they also keep at least 10 Hz between a
 * band's own start and stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ObneTec;
using VallaLio;
using System.Windows.Forms;
using MSEqnSrc = ObneTec.MTEnum.MSEqnSrc;
using MSEventSrc = ObneTec.MTEnum.MSEventSrc;

namespace VallaLio.Impl
{
    /// <summary>
    /// Serialized through ISerializable. Only the band number, both frequencies, the equation
    /// dictionary and the internal control bit are written. The controller, the neighbour links and
    /// the other flags must be restored by whoever deserializes the band.
    /// </summary>
    [Serializable]
    internal class MultipleSrcBand : IMultipleSrcBand, ISerializable
    {
        /// <summary>
        /// Position of the band as given by its creator. The blank-band constructor leaves it at 0.
        /// </summary>
        private int bandNum;
        private double strtFreq; //Hz
        private double stpFreq; //Hz        
        private bool extModuleCtrlBitEn = false;
        private bool intModuleCtrlBitEn = false;
        /// <summary>
        /// Adjacent bands in frequency order, null at either end. They supply the 10 Hz spacing
        /// limits in MinFreqAllow, MaxFreqAllow and the two Validate*Freq methods.
        /// </summary>
        private IMultipleSrcBand prevBand, nextBand;
        /// <summary>
        /// Each constructor fills two keys: INTERNAL, built with the system's internal source
        /// count, and EXTERNAL, built with a count of 1. The setters below index into these entries
        /// and cast them to the concrete MSEqnInfo types.
        /// </summary>
        private IDictionary<MSEqnSrc, IMSEqnInfoCollection> msEqnCollections;
        /// <summary>
        /// Owning controller. SysCtrl, SysConfig, WorkingChan and every validation and event call
        /// go through it, so it must be set before any of them is used.
        /// </summary>
        private MultipleSourceControl msController;
        /// <summary>
        /// Set only by the constructor that takes just a controller. Nothing here reads it back
        /// except through the private property.
        /// </summary>
        private bool isBlankBand;

        /// <summary>
        /// Resolved through MSControl on each access rather than cached, so it follows a controller
        /// that is replaced later through the MSControl setter.
        /// </summary>
        private ISystemControl SysCtrl
        {
            get { return MSControl.SysCtrl; }
        }

        private ISystemConfiguration SysConfig
        {
            get { return MSControl.SysConfig; }
        }

        /// <summary>
        /// Starts true, and every constructor also sets it to true. SetEntireBand sets it back to
        /// true after a successful update. The internal setters let the controller clear it.
        /// </summary>
        private bool isValidWhenAdd = true;

        /// <summary>
        /// Copies the number and frequency range from another band under a new parent, and builds
        /// fresh equation collections seeded from the clone's collections. The clone's collections
        /// must be the concrete MSEqnInfoCollection type, or the casts throw. The control bits,
        /// neighbour links and blank flag are not copied.
        /// </summary>
        public MultipleSrcBand(MultipleSrcBand clone, MultipleSourceControl parent)
        {
            this.bandNum = clone.bandNum;
            msController = parent;
            this.strtFreq = clone.strtFreq;
            this.stpFreq = clone.stpFreq;
            msEqnCollections = new Dictionary<MSEqnSrc, IMSEqnInfoCollection>();
            // The internal collection is sized from the new parent's system control, not from the
            // clone's parent.
            MSEqnInfoCollection intCollection = new MSEqnInfoCollection(parent.SysCtrl.InternalSrcs.Count, this, ((MSEqnInfoCollection)clone.MSEquations[MSEqnSrc.INTERNAL]));
            msEqnCollections.Add(MSEqnSrc.INTERNAL, intCollection);
            MSEqnInfoCollection extCollection = new MSEqnInfoCollection(1, this, (MSEqnInfoCollection)clone.MSEquations[MSEqnSrc.EXTERNAL]);
            msEqnCollections.Add(MSEqnSrc.EXTERNAL, extCollection);
        }

        /// <summary>
        /// Creates a band with both frequencies left at 0. The caller sets the range later, for
        /// example through SetStartStop or SetEntireBand.
        /// </summary>
        public MultipleSrcBand(int bandNum, MultipleSourceControl controller)
        {
            this.msController = controller;
            this.bandNum = bandNum;
            this.msEqnCollections = new Dictionary<MSEqnSrc, IMSEqnInfoCollection>();
            // The count comes from the controller argument directly, because this constructor does
            // not read SysCtrl.
            MSEqnInfoCollection intCollection = new MSEqnInfoCollection(controller.SysCtrl.InternalSrcs.Count, this, MSEqnSrc.INTERNAL);
            msEqnCollections.Add(MSEqnSrc.INTERNAL, intCollection);
            MSEqnInfoCollection extCollection = new MSEqnInfoCollection(1, this, MSEqnSrc.EXTERNAL);
            msEqnCollections.Add(MSEqnSrc.EXTERNAL, extCollection);
            this.isValidWhenAdd = true;
        }

        /// <summary>
        /// Creates a band whose stop sits 10 Hz above the start, the minimum in-band spacing kept
        /// by ValidateStartFreq and ValidateStopFreq.
        /// </summary>
        public MultipleSrcBand(int bandNum, MultipleSourceControl controller, double strtFreq)
        {
            this.msController = controller;
            this.bandNum = bandNum;
            this.strtFreq = strtFreq;
            // Example: a start of 1000000 Hz gives a stop of 1000010 Hz.
            this.stpFreq = strtFreq + 10;
            this.msEqnCollections = new Dictionary<MSEqnSrc, IMSEqnInfoCollection>();
            MSEqnInfoCollection intCollection = new MSEqnInfoCollection(controller.SysCtrl.InternalSrcs.Count, this, MSEqnSrc.INTERNAL);
            msEqnCollections.Add(MSEqnSrc.INTERNAL, intCollection);
            MSEqnInfoCollection extCollection = new MSEqnInfoCollection(1, this, MSEqnSrc.EXTERNAL);
            msEqnCollections.Add(MSEqnSrc.EXTERNAL, extCollection);
            this.isValidWhenAdd = true;
        }

        #region MultipleSrcBand(ForDefineButton)
        /// <summary>
        /// Creates a band with no number and zero frequencies, flagged as blank.
        /// </summary>
        public MultipleSrcBand(MultipleSourceControl controller)
        {
            this.msController = controller;
            // msController is assigned first because the SysCtrl property used below reads it
            // through MSControl. Swapping the order would cause a null dereference.
            this.IsBlankBand = true;
            this.msEqnCollections = new Dictionary<MSEqnSrc, IMSEqnInfoCollection>();
            MSEqnInfoCollection intCollection = new MSEqnInfoCollection(SysCtrl.InternalSrcs.Count, this, MSEqnSrc.INTERNAL);
            msEqnCollections.Add(MSEqnSrc.INTERNAL, intCollection);
            MSEqnInfoCollection extCollection = new MSEqnInfoCollection(1, this, MSEqnSrc.EXTERNAL);
            msEqnCollections.Add(MSEqnSrc.EXTERNAL, extCollection);
            this.isValidWhenAdd = true;
        }
        #endregion

        /// <summary>
        /// Creates a band with an explicit range. The range is stored as given and is not validated
        /// against neighbours or the controller.
        /// </summary>
        public MultipleSrcBand(int bandNum, MultipleSourceControl controller, double strtFreq, double stopFreq)
        {
            this.msController = controller;
            this.bandNum = bandNum;
            this.strtFreq = strtFreq;
            this.stpFreq = stopFreq;
            this.msEqnCollections = new Dictionary<MSEqnSrc, IMSEqnInfoCollection>();
            MSEqnInfoCollection intCollection = new MSEqnInfoCollection(SysCtrl.InternalSrcs.Count, this, MSEqnSrc.INTERNAL);
            msEqnCollections.Add(MSEqnSrc.INTERNAL, intCollection);
            MSEqnInfoCollection extCollection = new MSEqnInfoCollection(1, this, MSEqnSrc.EXTERNAL);
            msEqnCollections.Add(MSEqnSrc.EXTERNAL, extCollection);
            this.isValidWhenAdd = true;
        }
        /// <summary>
        /// Protected constructor for serializaion/deserialization. Deserialization uses
        /// this method to create a new object from stream data.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected MultipleSrcBand(SerializationInfo info, StreamingContext context)
        {
            // Any read failure is logged and swallowed, so a band can come back partly populated.
            // Field initializers still run before this body, so the control bits start false and
            // isValidWhenAdd starts true.
            try
            {
                this.bandNum = info.GetInt32("BandNum");
                this.strtFreq = info.GetDouble("StartFreq");
                this.stpFreq = info.GetDouble("StopFreq");
                // The dictionary is restored as one serialized object, under the key GetObjectData
                // uses. The two keys must stay identical.
                this.msEqnCollections = (IDictionary<MSEqnSrc, IMSEqnInfoCollection>)info.GetValue("MSEqnCollection", typeof(IDictionary<MSEqnSrc, IMSEqnInfoCollection>));
                this.intModuleCtrlBitEn = info.GetBoolean("IntSrcCtrlBitEn");
            }
            catch (Exception ex)
            {
                // The log text is kept as written. The exception does not propagate to the
                // deserializer.
                MtELWrapper.WriteErrorToEventLog("error in Serialization of MultipleSrcBand.", ex);
            }
        }

        /// <summary>
        /// Serialization creates a stream by passing this data to Info
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Write failures are logged and swallowed, so the stream may lack some entries. The
            // constructor above would then log on read as well.
            try
            {
                info.AddValue("BandNum", bandNum);
                info.AddValue("StartFreq", strtFreq);
                info.AddValue("StopFreq", stpFreq);
                // The external control bit, the neighbour links and the controller are not
                // written. After a round trip the external bit is false and both links are null.
                info.AddValue("MSEqnCollection", msEqnCollections);
                info.AddValue("IntSrcCtrlBitEn", intModuleCtrlBitEn);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of MultipleSrcBand.cs", ex);
            }
        }

        private bool IsBlankBand
        {
            get { return isBlankBand; }
            set{isBlankBand = value;}
        }

        /// <summary>
        /// Maintained from outside this class. Nothing here updates the neighbours when this band
        /// changes.
        /// </summary>
        internal IMultipleSrcBand PrevBand
        {
            get { return prevBand; }
            set { prevBand = value; }
        }

        internal IMultipleSrcBand NextBand
        {
            get { return nextBand; }
            set { nextBand = value; }
        }
        /// <summary>
        /// Number of this sweep band.
        /// </summary>
        public int BandNum { get { return bandNum; } }

        /// <summary>
        /// Returns the live dictionary, not a copy. Callers that write into it bypass validation,
        /// edit marking and events.
        /// </summary>
        public IDictionary<MSEqnSrc, IMSEqnInfoCollection> MSEquations
        {
            get { return msEqnCollections; }
        }

        /// <summary>
        /// Looks up the channel the controller's ActionClass currently targets, so the result can
        /// change between calls.
        /// </summary>
        private IChannel WorkingChan
        {
            get { return SysCtrl.ChannelCollection[msController.ActionClass.ChannelNumber]; }
        }

        private MTEnum.ChannelEnum ChanNum
        {
            get { return this.msController.ActionClass.ChannelNumber; }
        }

        /// <summary>
        /// Lowest start the band may take. With no previous band the controller supplies the limit.
        /// Example: a previous band stopping at 1000 Hz gives 1010 Hz.
        /// </summary>
        internal double MinFreqAllow
        {
            get
            {
                if (this.prevBand == null)
                    return this.msController.GetMinFreqAllowed(true);
                return this.prevBand.StopFreq + 10;
            }
        }

        /// <summary>
        /// Highest stop the band may take. Example: a next band starting at 5000 Hz gives 4990 Hz.
        /// With no next band the controller supplies the limit.
        /// </summary>
        internal double MaxFreqAllow
        {
            get
            {
                if (this.nextBand == null)
                    return this.msController.GetMaxfreqAllowed(true);
                return this.nextBand.StartFreq - 10;
            }
        }

        /// <summary>
        /// A band without a controller, as right after deserialization, is treated as outside
        /// define mode.
        /// </summary>
        private bool IsInDefineMode
        {
            get
            {
                if (this.msController == null)
                    return false;
                return this.msController.IsInDefineMode;
            }
        }

        /// <summary>
        /// Clamps a proposed start into the allowed range and returns false when clamping was
        /// needed. The result is written to result either way. The stop check runs before the
        /// neighbour check, so only one of them can apply. Example: stop 2000, previous stop 1000,
        /// input 2500 gives 1990 and false. Input 900 gives 1010 and false. Input 1500 gives 1500
        /// and true.
        /// </summary>
        internal bool ValidateStartFreq(double val, ref double result)
        {
            double temp = val;
            bool diff = true;
            // In define mode a start at or above the current stop is allowed, so the stop can be
            // moved afterwards.
            if (IsInDefineMode == false && temp >= this.stpFreq)
            {
                temp = (this.stpFreq - 10);
                diff = false;
            }
            else if (this.prevBand != null && temp <= this.prevBand.StopFreq)
            {
                // Keeps the same 10 Hz gap that MinFreqAllow reports.
                temp = this.prevBand.StopFreq + 10;
                diff = false;
            }
            result = temp;
            return diff;
        }

        public double StartFreq
        {
            get { return strtFreq; }
            set
            {
                // Receives the clamped value from ValidateStartFreq. The finally blocks below
                // commit it even when the entered value was out of bounds and an exception is on
                // its way to the caller.
                double setValue = this.strtFreq;
                try
                {

                    //check in bound range
                    bool isInbound = ValidateStartFreq(value, ref setValue);
                    if (isInbound == false)
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.GenRangeStartStopValue, "Start entered is not valid.", "GenRange Error.");

                }
                catch (VNAException.VNAArgumentException vne)
                {
                    throw vne;
                }
                finally
                {
                    // The finally block runs on both paths. It validates the clamped start at band
                    // level and commits it only if the controller accepts it.
                    try
                    {
                        double origValue = this.strtFreq;
                        // The candidate is stored temporarily because ValidateBand reads the
                        // frequencies from this band through the event args.
                        if (this.strtFreq != setValue)
                        {
                            this.strtFreq = setValue;
                        }
                        //Check to see if Freqs are within limits of master
                        bool isAllValid = true;
                        // The band-level check is skipped in define mode, so the clamped value is
                        // then accepted without controller validation.
                        if (msController.IsInDefineMode == false)
                            isAllValid = msController.ValidateBand(new MultipleSrcEventArgs(this, MSEventSrc.MSBandFreqRange));
                        // Restores the old start before deciding, so a rejected candidate never
                        // stays stored.
                        this.strtFreq = origValue;
                        if (isAllValid == false)
                        {
                            // On rejection setValue falls back to the original value, so the
                            // commit below changes nothing. This new exception replaces any
                            // exception already pending from the bound check.
                            setValue = origValue;
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.GenRangeStartStopValue, "Equation out of range - StartFreq", "MT MultipleSrc");
                        }
                    }
                    catch (VNAException.VNAArgumentOutOfRangeException vneor)
                    {
                        throw vneor;
                    }
                    finally
                    {
                        // Commits only an actual change, so an unchanged value does not mark the
                        // controller as edited.
                        if (this.strtFreq != setValue)
                        {
                            strtFreq = setValue;
                            msController.SetEditMode(true);
                        }
                        // Listeners are notified on every path, including rejections, so a display
                        // can revert to the stored value.
                        SendEventToListenerFreqRangeSrc();
                    }
                }
            }
        }

        private void SendEventToListenerFreqRangeSrc()
        {
            msController.SendEventToListener(new MultipleSrcEventArgs(this, MSEventSrc.MSBandFreqRange));
        }

        /// <summary>
        /// Mirror of ValidateStartFreq for the stop. Example: start 1000, next start 5000, input
        /// 800 gives 1010 and false. Input 6000 gives 4990 and false. Input 3000 gives 3000 and
        /// true.
        /// </summary>
        internal bool ValidateStopFreq(double val, ref double result)
        {
            double temp = val;
            bool diff = true;
            // In define mode a stop at or below the start is allowed.
            if (IsInDefineMode == false && temp <= this.StartFreq)
            {
                temp = (this.strtFreq + 10);
                diff = false;
            }
            else if (this.nextBand != null && temp >= this.nextBand.StartFreq)
            {
                temp = (this.nextBand.StartFreq - 10);
                diff = false;
            }
            result = temp;
            return diff;
        }

        public double StopFreq
        {
            get { return stpFreq; }
            set
            {
                // Unlike StartFreq, setValue starts from the entered value. It is overwritten by
                // ValidateStopFreq before it is used.
                double setValue = value;
                try
                {
                    //check in bound range
                    bool isInbound = ValidateStopFreq(value, ref setValue);
                    if (isInbound == false)
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.GenRangeStartStopValue, "Stop entered is not valid.", "GenRange Error.");
                }
                catch (VNAException.VNAArgumentException vne)
                {
                    throw vne;
                }
                finally
                {
                    try
                    {
                        // Same trial, validate and restore sequence as the StartFreq setter,
                        // applied to stpFreq.
                        double origValue = this.stpFreq;
                        if (this.stpFreq != setValue)
                        {
                            this.stpFreq = setValue;
                        }
                        bool isAllValid = true;
                        if (msController.IsInDefineMode == false)
                            isAllValid = msController.ValidateBand(new MultipleSrcEventArgs(this, MSEventSrc.MSBandFreqRange));
                        // The original stop is restored before the commit decision. The finally
                        // block below then stores setValue only if it differs.
                        this.stpFreq = origValue;
                        if (isAllValid == false)
                        {
                            setValue = origValue;
                            throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.GenRangeStartStopValue, "Equation out of range - StopFreq", "MT MultipleSrc");
                        }
                    }
                    catch (VNAException.VNAArgumentOutOfRangeException vneor)
                    {
                        throw vneor;
                    }
                    finally
                    {
                        // Also runs after a failed bound check, so a clamped stop accepted by the
                        // controller is stored even though the caller receives an exception.
                        if (this.stpFreq != setValue)
                        {
                            this.stpFreq = setValue;
                            msController.SetEditMode(true);
                        }
                        SendEventToListenerFreqRangeSrc();
                    }
                }
            }
        }

        /// <summary>
        /// Enabling requires both external sources 1 and 2 to be active on the working channel.
        /// Disabling is always accepted. When the value changes in sweep mode, the sweep is
        /// reconfigured. Listeners are notified in every case, including no change and failure.
        /// </summary>
        public bool ExtModuleCtrlBitEn
        {
            get { return extModuleCtrlBitEn; }
            set
            {
                try
                {
                    if (this.extModuleCtrlBitEn != value)
                    {
                        // The inactive-source check applies only when enabling.
                        if (value)
                        {
                            // On failure the bit stays false, the client is shown a message and
                            // the exception reaches the caller.
                            if (WorkingChan.ExternalSrcControl[MTEnum.ExtSrcEnum.Ext1].IsActive
                                && WorkingChan.ExternalSrcControl[MTEnum.ExtSrcEnum.Ext2].IsActive)
                                this.extModuleCtrlBitEn = value;
                            else
                            {
                                this.extModuleCtrlBitEn = false;
                                ((SystemControl)SysCtrl).InformClientOfDisplayMessage(this.ChanNum, "External source 1 and/or 2 not active.",
                                    MTEnum.DisplayInfoType.NoAction);
                                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.SourceNotActive,
                                    "External source 1 and/or 2 not active", "Not allowed");
                            }
                        }
                        else
                            this.extModuleCtrlBitEn = value;
                        // Only sweep mode schedules hardware work. In other modes the new bit is
                        // stored without being sent.
                        if (WorkingChan.TransmisionReflection.AppConfigType == MTEnum.AppConfigType.SweepMode)
                        {
                            // Requests a new frequency list, a sweep stop and restart, a data
                            // buffer clear and reconfigure, and resending the generator channel
                            // configuration. SettingChanges then acts on these flags.
                            msController.ActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.SendFreqList
                                | ActionClass.ActionBitField.Flag.SendStopSweep | ActionClass.ActionBitField.Flag.SendStartSweep
                                | ActionClass.ActionBitField.Flag.ClearDataBuffer | ActionClass.ActionBitField.Flag.ReconfigureDataBuffer
                                | ActionClass.ActionBitField.Flag.SendGenChannelConfig);
                            msController.ActionClass.SettingChanges();
                        }
                    }
                }
                catch (VNAException.VNAArgumentException vne)
                {
                    throw vne;
                }
                finally
                {
                    // The event is raised even when the value did not change or the check threw.
                    msController.SendEventToListener(new MultipleSrcEventArgs(this, MSEventSrc.MSBandExtModCtrlBit));
                }
            }
        }

        /// <summary>
        /// Same rules as ExtModuleCtrlBitEn, but checks internal sources 1 and 2. Unlike the
        /// external bit, this bit is serialized.
        /// </summary>
        public bool IntModuleCtrlBitEn
        {
            get { return intModuleCtrlBitEn; }
            set
            {
                try
                {
                    if (intModuleCtrlBitEn != value)
                    {
                        if (value)
                        {
                            // Both internal sources must be active. If either is inactive, the bit
                            // remains false and an exception is thrown after the display message.
                            if (WorkingChan.InternalSrcControl[MTEnum.IntSrcEnum.Int1].IsActive
                                && WorkingChan.InternalSrcControl[MTEnum.IntSrcEnum.Int2].IsActive)
                                this.intModuleCtrlBitEn = value;
                            else
                            {
                                this.intModuleCtrlBitEn = false;
                                ((SystemControl)SysCtrl).InformClientOfDisplayMessage(this.ChanNum, "Internal source 1 and/or 2 not active.",
                                    MTEnum.DisplayInfoType.NoAction);
                                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.SourceNotActive,
                                    "Internal source 1 and/or 2 not active", "Not allowed");
                            }
                        }
                        else
                            this.intModuleCtrlBitEn = value;
                        // The change is pushed to the hardware only in sweep mode.
                        if (WorkingChan.TransmisionReflection.AppConfigType == MTEnum.AppConfigType.SweepMode)
                        {
                            msController.ActionClass.ActionFlag.SetOn(ActionClass.ActionBitField.Flag.SendFreqList
                                | ActionClass.ActionBitField.Flag.SendStopSweep | ActionClass.ActionBitField.Flag.SendStartSweep
                                | ActionClass.ActionBitField.Flag.ClearDataBuffer | ActionClass.ActionBitField.Flag.ReconfigureDataBuffer
                                | ActionClass.ActionBitField.Flag.SendGenChannelConfig);
                            msController.ActionClass.SettingChanges();
                        }
                    }
                }
                catch (VNAException.VNAArgumentException vne)
                {
                    throw vne;
                }
                finally
                {
                    // Listeners are always informed, with the internal control-bit event source.
                    msController.SendEventToListener(new MultipleSrcEventArgs(this, MSEventSrc.MSBandIntModCtrlBit));
                }
            }
        }

        /// <summary>
        /// Replacing the controller redirects SysCtrl, SysConfig and every validation and
        /// notification call. After deserialization it must be set before any setter is used.
        /// </summary>
        public MultipleSourceControl MSControl { get { return msController; } set { this.msController = value; } }

        /// <summary>
        /// Asks the controller whether a single equation taken from the supplied dictionary fits
        /// the given range. The band's own equations are not consulted. The result is the
        /// controller's verdict.
        /// </summary>
        private bool ValidateSrc(double start, double stop,
            IDictionary<MSEqnSrc, IMSEqnInfoCollection> msEquations,
            MSEqnSrc eqSrc, MTEnum.SrcEnum srcNum)
        {
            bool diff = true;
            // The dictionary must contain the requested source type and source number. Otherwise
            // the lookup fails before validation.
            IMSEqnInfoCollection msEqnCol = msEquations[eqSrc];
            IMSEqnInfo msEqnInfo = msEqnCol[srcNum];
            diff = MSControl.ValidateBand(new MultipleSrcEventArgs(this.BandNum, eqSrc, srcNum, msEqnInfo, start, stop));
            return diff;
        }

        private IExternalSrcCollection SystemExtSrc
        {
            get { return this.SysCtrl.ExternalSrcs; }
        }

        private IInternalSrcCollection SystemIntSrc
        {
            get { return this.SysCtrl.InternalSrcs; }
        }

        private IExternalSrcChanConfigCollection ChanExtSrc
        {
            get { return this.SysCtrl.ChannelCollection[this.ChanNum].ExternalSrcControl; }
        }

        private IInternalSrcChanConfigCollection ChanIntSrc
        {
            get { return this.SysCtrl.ChannelCollection[this.ChanNum].InternalSrcControl; }
        }

        /// <summary>
        /// Sets the range together with one equation in a single step. The order is: check start ≤
        /// stop, validate the equation over the new range with the controller, then commit the
        /// frequencies, then the equation. No listener event is sent.
        /// </summary>
        public void SetBandSrcReceiver(double start, double stop, MSEqnSrc eqnSrc, MTEnum.SrcEnum srcReceiver, IMSEqnInfo msEquation)
        {
            bool validity = true;
            try
            {
                //check in bound range
                ValidateStartStopWithinRange(start, stop, ref validity);
            }
            catch (VNAException.VNAArgumentException vne)
            {
                throw vne;
            }
            finally
            {
                if (validity)
                {
                    // This runs only if the range check did not throw. The equation and range are
                    // validated together before anything is written.
                    validity = msController.ValidateBand(new MultipleSrcEventArgs(this.BandNum, eqnSrc, srcReceiver, msEquation, start, stop));
                    if (validity == false)
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.MSSrcReceiverEqnError, "SrcReceiver Equation error", "SetEntireBand");
                    if (validity)
                    {
                        // The frequencies are written directly. Neighbour spacing and the
                        // band-level frequency check are not applied on this path.
                        this.strtFreq = start;
                        this.stpFreq = stop;
                        //set src eqn
                        SetIndividualEqnInfo(eqnSrc, srcReceiver, msEquation);
                        //toggle the Dirty flag
                        msController.SetEditMode(true);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the range and three equations: internal Src1 and Src2, and external Src1. All
        /// three are validated against the new range first, in that order. The first failure throws
        /// with its own error code and nothing is changed. No listener event is sent.
        /// </summary>
        public void SetEntireBand(double start, double stop, IDictionary<MSEqnSrc, 
            IMSEqnInfoCollection> msEquations)
        {
            bool validity = true;
            try
            {
                //check in bound range
                ValidateStartStopWithinRange(start, stop, ref validity);
            }
            catch (VNAException.VNAArgumentException vne)
            {
                throw vne;
            }
            finally
            {
                if (validity)
                {
                    // Each check uses the equations passed in, so a caller can validate a complete
                    // candidate set before any of it is written.
                    validity = ValidateSrc(start, stop, msEquations, MSEqnSrc.INTERNAL, MTEnum.SrcEnum.Src1);
                    if (validity == false)
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.MSInternalSrcEqnError, "Internal src1 eqn error", "SetEntireBand");
                    validity = ValidateSrc(start, stop, msEquations, MSEqnSrc.INTERNAL, MTEnum.SrcEnum.Src2);
                    if (validity == false)
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.MSInternalSrcEqnError, "Internal src2 eqn error", "SetEntireBand");
                    validity = ValidateSrc(start, stop, msEquations, MSEqnSrc.EXTERNAL, MTEnum.SrcEnum.Src1);
                    if (validity == false)
                        throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.MSReceiverEqnError, "Receiver eqn error", "SetEntireBand");
                    if (validity)
                    {
                        this.strtFreq = start;
                        this.stpFreq = stop;

                        // The loop writes the internal entries for enum values 0 and 1, then the
                        // single external entry.
                        MSEqnSrc eqType = MSEqnSrc.INTERNAL;
                        MTEnum.SrcEnum srcNum = MTEnum.SrcEnum.Src1;
                        for (int i = 0; i <= 1; i++)
                        {
                            srcNum = (MTEnum.SrcEnum)i;
                            SetIndividualEqnInfo(eqType, srcNum, msEquations[eqType][srcNum]);
                        }

                        eqType = MSEqnSrc.EXTERNAL;
                        srcNum = MTEnum.SrcEnum.Src1;
                        SetIndividualEqnInfo(eqType, srcNum, msEquations[eqType][srcNum]);
                        // A successful full update marks the band as valid again.
                        if (IsValidWhenAdd == false)
                            IsValidWhenAdd = true;
                        msController.SetEditMode(true);
                    }
                }
            }
        }

        /// <summary>
        /// Copies equation data into the existing entry in place, so the dictionary entry keeps its
        /// identity. It does not validate, mark edits or notify. Callers such as SetEntireBand do
        /// those steps themselves.
        /// </summary>
        public void SetIndividualEqnInfo(MSEqnSrc eqSrc, MTEnum.SrcEnum srcNum, IMSEqnInfo eqnInfo)
        {
            ((MSEqnInfo)MSEquations[eqSrc][srcNum]).SetEqnInfo(eqnInfo);
        }

        /// <summary>
        /// Validates one equation against the band's current range, stores it if accepted and marks
        /// the controller as edited. Listeners are notified whether it succeeds or not.
        /// </summary>
        public void SetEquation(MSEqnSrc eqnSrc, MTEnum.SrcEnum srcNum, IMSEqnInfo eqnInfo)
        {
            bool validity = true;
            try
            {
                // Uses the stored strtFreq and stpFreq, so the range is unchanged by this call.
                validity = msController.ValidateBand(new MultipleSrcEventArgs(this.BandNum, eqnSrc, srcNum, eqnInfo, this.strtFreq, this.stpFreq));
                if (validity == false)
                    throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.MSEqnError, "Equation Error", "SetEquation");
            }
            catch (VNAException.VNAArgumentException vne)
            {
                throw vne;
            }
            finally
            {
                if (validity)
                {
                    ((MSEqnInfo)MSEquations[eqnSrc][srcNum]).SetEqnInfo(eqnInfo);
                    msController.SetEditMode(true);
                }
                // Sent from finally, so a rejected equation still produces an event carrying the
                // rejected equation data.
                msController.SendEventToListener(new MultipleSrcEventArgs(this, eqnSrc, eqnInfo));
            }
        }

        /// <summary>
        /// Applies an equation and a new range together. A copy of the current equation is kept
        /// first. The new equation is then stored and the range is validated with it in place. If
        /// the controller rejects the range, StartStopValidForBand restores the frequencies and the
        /// catch restores the equation.
        /// </summary>
        public void SetEquationWithFreqRange(MSEqnSrc eqnSrc, MTEnum.SrcEnum srcNum, IMSEqnInfo eqnInfo, double start, double stop)
        {
            bool validity = true;
            try
            {
                //check in bound range
                ValidateStartStopWithinRange(start, stop, ref validity);

            }
            catch (VNAException.VNAArgumentException vne)
            {
                throw vne;
            }
            finally
            {
                if (validity)
                {
                    // A standalone MSEqnInfo built for this band and source serves as the backup
                    // container.
                    MSEqnInfo backupEqn = new MSEqnInfo(srcNum, this, eqnSrc);
                    try
                    {
                        backupEqn.SetEqnInfo(MSEquations[eqnSrc][srcNum]);
                        ((MSEqnInfo)MSEquations[eqnSrc][srcNum]).SetEqnInfo(eqnInfo);
                        // This must run after the new equation is stored, because the band-level
                        // check reads the band's current equations.
                        StartStopValidForBand(start, stop);
                    }
                    catch (VNAException.VNAArgumentException vnae)
                    {
                        // The catch restores the previous equation from the backup before the
                        // exception is rethrown.
                        validity = false;
                        ((MSEqnInfo)MSEquations[eqnSrc][srcNum]).SetEqnInfo(backupEqn);
                        throw vnae;
                    }
                    finally
                    {
                        // Listeners are notified on success and on rejection alike.
                        msController.SendEventToListener(new MultipleSrcEventArgs(this, eqnSrc, eqnInfo));
                    }
                }
                else
                {
                    // Reached when start > stop was reported. The range check threw, so this event
                    // accompanies that exception.
                    msController.SendEventToListener(new MultipleSrcEventArgs(this, eqnSrc, eqnInfo));
                }
            }

        }

        /// <summary>
        /// Changes both frequencies at once. The band's equations are not touched. Neighbour
        /// spacing from ValidateStartFreq and ValidateStopFreq is not applied here. Only the start
        /// ≤ stop check and the controller's band check apply. A frequency-range event is raised on
        /// every outcome.
        /// </summary>
        public void SetStartStop(double start, double stop)
        {
            bool validity = true;
            try
            {
                ValidateStartStopWithinRange(start, stop, ref validity);
            }
            catch (VNAException.VNAArgumentException vne)
            {
                throw vne;
            }
            finally
            {
                if (validity)
                {
                    try
                    {
                        // Throws and leaves the old range in place when the controller rejects the
                        // new one.
                        StartStopValidForBand(start, stop);
                    }
                    catch (VNAException.VNAArgumentException vne)
                    {
                        throw vne;
                    }
                    finally
                    {
                        SendEventToListenerFreqRangeSrc();
                    }
                }
                else
                {
                    // The range check failed and has already thrown. This notifies listeners so
                    // displays can show the stored range.
                    SendEventToListenerFreqRangeSrc();
                }
            }
        }

        /// <summary>
        /// Trial-commits a range. Both frequencies are stored first, because ValidateBand reads
        /// them from this band through the event args. If the check fails, both are restored and an
        /// exception is thrown. If it passes, the new range stays and the controller is marked as
        /// edited.
        /// </summary>
        private void StartStopValidForBand(double start, double stop)
        {
            double savedstart = this.strtFreq;
            double savedstop = this.stpFreq;
            // Both values are written before validation, so the check sees the new start and stop
            // together rather than one new value with one old value.
            this.strtFreq = start;
            this.stpFreq = stop;
            bool validity = msController.ValidateBand(new MultipleSrcEventArgs(this, MSEventSrc.MSBandFreqRange));
            if (validity == false)
            {
                // Both saved values are restored before throwing, so a rejected pair leaves no
                // partial change.
                this.strtFreq = savedstart;
                this.stpFreq = savedstop;
                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.GenRangeStartStopValue,
                    "Equation out of range - Start & Stop", "SetStartStop");
            }
            this.msController.SetEditMode(true);
        }

        /// <summary>
        /// Throws when start is above stop, after setting valid to false so the callers' finally
        /// blocks skip their commit step. Equal values pass. Example: start 2e9 and stop 1e9
        /// throws, while 1e9 and 1e9 passes.
        /// </summary>
        private void ValidateStartStopWithinRange(double start, double stop, ref bool valid)
        {
            string temp = "";
            // An applied calibration is only logged as information. It does not block the change.
            if (this.msController.ActionClass.ChannelComponents.TrCalibrator.CalStatus)
            {
                temp = "Cal is applied.";
                MtELWrapper.WriteInfoToEventLog(temp);
            }
            if (start > stop)
            {
                valid = false;
                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.GenRangeStartGreaterThanStop, "Stop must be greater than start", "SetStartStop");
            }
        }

        #region Try to Fix Multiple Source

        /// <summary>
        /// Internal entry point for the controller to set or clear the flag.
        /// </summary>
        internal void SetIsValidWhenAdd(bool valid)
        {
            this.IsValidWhenAdd = valid;
        }

        /// <summary>
        /// Readable by anyone, writable only inside the assembly.
        /// </summary>
        public bool IsValidWhenAdd
        {
            get { return isValidWhenAdd; }
            internal set { isValidWhenAdd = value; }
        }
        #endregion
    }
}
