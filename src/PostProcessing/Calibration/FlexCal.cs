/*
 * Keeps a channel's flexible calibration state and turns it into 16-bit masks. That state covers
 * which correction terms are applied, which the existing calibration allows, the user's customized
 * choices and per-port selections. Terms are keyed by ResponseEnum: the constructor fills the
 * two-port range, and Allocate4PortParams adds the cross-term range when the external test set is
 * on. SetTermsCanBeApplied derives the allowed terms from the calibrator. SetAppropriateTerms
 * combines those with the chosen method into termsApplied, and every GetBitsApplied variant reads
 * termsApplied only while the feature is on. Changes to the on-state or the selection set the DSP
 * translation action flag and raise events carrying the channel number.
 */
using System;
using System.Collections.Generic;
using ObneTec.MTEnum;
using System.Security.Permissions;
using System.Runtime.Serialization;
using ObneTec;
using ObneTec.VNAException;
using ObneTec.PostProcessing;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl;
namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// GetObjectData and the protected constructor store only the applied, customized and
    /// port-selection maps, the on flag and the method. termsCanBeApplied, commParam and
    /// allowToBeTurnOn are not stored, so after deserialization CommonRFStructures must be set and
    /// ValidateAllocatedTerms called before terms or masks are used.
    /// </summary>
    [Serializable]
    internal class FlexCal : IFlexCal, ISerializable
    {        
        #region Private Members       
        /// <summary>
        /// Selects how SetAppropriateTerms fills termsApplied. The public setter only ever stores
        /// APPLY_SELECTION, so other values reach this field only through deserialization.
        /// </summary>
        private FlexCalMethodEnum inputMethod = FlexCalMethodEnum.APPLY_SELECTION;  
        /// <summary>
        /// Changed only through FlexCalIsOn, which refuses true unless a full-term calibration
        /// exists; while false, every GetBitsApplied variant returns zero masks.
        /// </summary>
        private bool isOn = false;

        /// <summary>
        /// This flag is the hot item.  Will effect the RF Response Measurement and the Reflection measurement.
        /// Including Port1 and Port2 response, enhanced response and directivity, and match.
        /// </summary>
        private IDictionary<ResponseEnum, bool> termsApplied;

        //This flag is just flag.  Not hot item in this Class.  After choosing correction method it will have a
        //chance to customize what terms to be applied.
        private IDictionary<ResponseEnum, bool> termsCanBeApplied;


        /// <summary>
        /// Supplies SysConfig, ChannelComponents, ActionClass and ChanNum to the rest of the class,
        /// and can be replaced through CommonRFStructures.
        /// </summary>
        protected IICommonRFCalParamAccess commParam;

        /// <summary>
        /// The user's per-term choice for APPLY_SELECTION, starting true for each two-port term.
        /// GetCustomizeCalCorrectValue clears an entry for good when the calibration cannot support
        /// that term.
        /// </summary>
        private IDictionary<ResponseEnum, bool> customizedTerms;
        /// <summary>
        /// Read by the P1_GREATER_THAN_P2 method; SetAppropriateTerms reads only the PORT1 and
        /// PORT2 entries.
        /// </summary>
        private IDictionary<PortNumberEnum, bool> fullTermsPortSel;
        /// <summary>
        /// Read by the P1_NOT_GREATER_THAN_P2 method; again only PORT1 and PORT2 are read.
        /// </summary>
        private IDictionary<PortNumberEnum, bool> reflOnlyPortSel;


        #endregion



        #region IFlexCal Members
        /// <summary>
        /// Indicates whether any correction term is applied.
        /// </summary>
        /// <returns>true if at least one term is applied.  false if none is applied.</returns>
        public bool AnyTermsApplied()
        {
            // Stops at the first true entry; an empty map yields false. Cross terms count too once
            // Allocate4PortParams has added them.
            bool anyTrue = false;

            foreach (KeyValuePair<ResponseEnum, bool> kvp in TermsApplied)
            {
                if (kvp.Value == true)
                {
                    anyTrue = true;
                    break;
                }

            }

            return anyTrue;
        }

        /// <summary>
        /// Builds the maps for a fresh channel. Each two-port term starts applied and customized
        /// but not allowed, so APPLY_SELECTION yields nothing until SetTermsCanBeApplied marks
        /// terms allowed, and no mask is non-zero until the feature is on.
        /// </summary>
        public FlexCal(IICommonRFCalParamAccess commonParam)
        {
            commParam = commonParam;

            termsApplied = new Dictionary<ResponseEnum, bool>();
            customizedTerms = new Dictionary<ResponseEnum, bool>();
            termsCanBeApplied = new Dictionary<ResponseEnum, bool>();

            // Relies on the ResponseEnum values from Rcv1Response to Trans2Match being consecutive
            // integers; the ++ visits every value in that range.
            for (ResponseEnum i = ResponseEnum.Rcv1Response; i <= ResponseEnum.Trans2Match; i++)
            {
                termsApplied.Add(i, true);
                customizedTerms.Add(i, true);
                termsCanBeApplied.Add(i, false);
            }

            fullTermsPortSel = new Dictionary<PortNumberEnum, bool>();
            reflOnlyPortSel = new Dictionary<PortNumberEnum, bool>();

            ISystemConfiguration config = commonParam.SysConfig;

            // The bound is exclusive, so a port equal to MaxPortAvailableWithExtTestSet is not
            // added. Both selection maps start with every listed port selected.
            for (PortNumberEnum p = PortNumberEnum.PORT1; p < config.MaxPortAvailableWithExtTestSet; p++)
            {
                fullTermsPortSel.Add(p, true);
                reflOnlyPortSel.Add(p, true);
            }


        }
        #endregion






        #region ISerializable Members

        /// <summary>
        /// Reads back the six values that GetObjectData writes, under the same keys. A missing key
        /// or a type mismatch is logged to the event log and rethrown. termsCanBeApplied is left
        /// null here, and ValidateAllocatedTerms rebuilds it later.
        /// </summary>
        protected FlexCal(SerializationInfo info, StreamingContext context)
        {
            try
            {

                termsApplied = (IDictionary<ResponseEnum, bool>)info.GetValue("TermsApplied", typeof(IDictionary<ResponseEnum, bool>));
                customizedTerms = (IDictionary<ResponseEnum, bool>)info.GetValue("CustomizeTerms", typeof(IDictionary<ResponseEnum, bool>));
                reflOnlyPortSel = (IDictionary<PortNumberEnum, bool>)info.GetValue("ReflectionOnlyTerms", typeof(IDictionary<PortNumberEnum, bool>));
                fullTermsPortSel = (IDictionary<PortNumberEnum, bool>)info.GetValue("FullCalTerms", typeof(IDictionary<PortNumberEnum, bool>));
                isOn = info.GetBoolean("IsOn");
                inputMethod = (FlexCalMethodEnum)info.GetValue("InputMethod", typeof(FlexCalMethodEnum));
            }

            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in serialization of FlexCal.", e);
                throw;
            }
        }

        /// <summary>
        /// The string keys must match the deserializing constructor exactly; a renamed key makes
        /// objects written with the old name fail to load.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("TermsApplied", termsApplied);
                info.AddValue("CustomizeTerms", customizedTerms);
                info.AddValue("ReflectionOnlyTerms", reflOnlyPortSel);
                info.AddValue("FullCalTerms", fullTermsPortSel);
                info.AddValue("IsOn", isOn);
                info.AddValue("InputMethod", inputMethod);

            }

            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetObjectData of FlexCal", e);
                throw;
            }
        }
        #endregion




        #region Internal Functions

        /// <summary>
        /// Brings a deserialized instance back to a usable shape. It recreates termsCanBeApplied
        /// with the four two-port terms disallowed if the map is null, then adds cross terms if the
        /// test set is on. Exceptions are logged and not rethrown.
        /// </summary>
        internal void ValidateAllocatedTerms()
        {
            try
            {
                if (termsCanBeApplied == null)
                {
                    termsCanBeApplied = new Dictionary<ResponseEnum, bool>();
                    termsCanBeApplied.Add(ResponseEnum.Rcv1Response, false);
                    termsCanBeApplied.Add(ResponseEnum.Trans1Match, false);
                    termsCanBeApplied.Add(ResponseEnum.Rcv2Response, false);
                    termsCanBeApplied.Add(ResponseEnum.Trans2Match, false);

                }

                // Needs CommonRFStructures set first, because Allocate4PortParams reads SysConfig
                // through it.
                Allocate4PortParams();
            }

            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Allocate4PortParams of flexcal.", e);

            }
        }

        /// <summary>
        /// Goes through commParam, so it follows any object later assigned to CommonRFStructures.
        /// </summary>
        private ISystemConfiguration SysConfig
        {
            get { return CommonRFStructures.SysConfig; }

        }

        /// <summary>
        /// Adds the range Crs2R1Response through Crs4Trans4Match to each map that lacks
        /// Crs2R1Response, so repeated calls add nothing. It does nothing while the external test
        /// set is off, and it never removes cross terms once they exist.
        /// </summary>
        internal void Allocate4PortParams()
        {
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                // Crs2R1Response stands for the whole cross-term range; the bit methods test the
                // same key before reading cross terms.
                if (termsApplied.ContainsKey(ResponseEnum.Crs2R1Response) == false)
                {
                    for (ResponseEnum i = ResponseEnum.Crs2R1Response; i <= ResponseEnum.Crs4Trans4Match; i++)
                        termsApplied.Add(i, true);

                }

                if (customizedTerms.ContainsKey(ResponseEnum.Crs2R1Response) == false)
                {
                    for (ResponseEnum i = ResponseEnum.Crs2R1Response; i <= ResponseEnum.Crs4Trans4Match; i++)
                        customizedTerms.Add(i, true);

                }

                if (termsCanBeApplied.ContainsKey(ResponseEnum.Crs2R1Response) == false)
                {
                    // New cross terms start disallowed, while the applied and customized maps give
                    // them true, matching how the constructor seeds the two-port range.
                    for (ResponseEnum i = ResponseEnum.Crs2R1Response; i <= ResponseEnum.Crs4Trans4Match; i++)
                        termsCanBeApplied.Add(i, false);

                }


            }
        }

        internal IICommonRFCalParamAccess CommonRFStructures
        {
            get
            {
                return commParam;
            }

            set
            {
                commParam = value;
            }
        }

        #endregion

        #region IApplyFlexCal Members


        /// <summary>
        /// Returns the field itself, so writes through it bypass SetAppropriateTerms and the DSP
        /// flag.
        /// </summary>
        public IDictionary<ResponseEnum, bool> TermsApplied
        {
            get { return termsApplied; }
        }

        /// <summary>
        /// Get/Set the value indicating the first port drive is greater than/less than 
        /// the second port drive.
        /// Only valid when Correction method is "Apply Selection".
        /// </summary>
        public FlexCalMethodEnum InputMethod
        {
            get
            {
                // Reports APPLY_SELECTION whatever inputMethod holds.
                return FlexCalMethodEnum.APPLY_SELECTION;
            }

            set
            {

                // The supplied value is not used: the field is set to APPLY_SELECTION, and the
                // change event still fires with that value.
                inputMethod = FlexCalMethodEnum.APPLY_SELECTION;
                if (InputMethodChangedEvent != null)
                {
                    InputMethodChangedEvent(this, new ThreeParamEventArgs<FlexCalMethodEnum>(inputMethod, commParam.ChanNum, ApplicationEnum.Public));
                }

            }
        }

        /// <summary>
        /// Filled by SetTermsCanBeApplied from the existing calibration.
        /// GetCustomizeCalCorrectValue treats false here as a veto on the customized choice.
        /// </summary>
        public IDictionary<ResponseEnum, bool> TermsCanBeApplied
        {
            get { return termsCanBeApplied; }
        }

        /// <summary>
        /// Returns the field itself; entries written here take effect only on the next
        /// SetAppropriateTerms.
        /// </summary>
        public IDictionary<ResponseEnum, bool> CustomizeTerms
        {
            get { return customizedTerms; }
        }



        public IDictionary<PortNumberEnum, bool> FullTermPortSel
        {
            get
            {

                return fullTermsPortSel;
            }
        }

        public IDictionary<PortNumberEnum, bool> ReflOnlyPortSel
        {
            get
            {

                return reflOnlyPortSel;
            }
        }


        #endregion

        #region Internal Functions
        /// <summary>
        /// Flags the measurement translation config only while the feature is on; when it is off,
        /// all masks are zero anyway.
        /// </summary>
        internal void CheckIfNeedToSendToDSP()
        {
            if (FlexCalIsOn)
            {
                CommonRFStructures.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                CommonRFStructures.ActionClass.SettingChanges();
            }
        }
        #endregion


        #region IFlexCal Members

        /// <summary>
        /// Get/Set the value indicating when the feature should be on/off.
        /// </summary>
        public bool FlexCalIsOn
        {
            get
            {
                return isOn;
            }

            // Turning on is checked: no calibration, or one that is not full-term, throws
            // VNAArgumentException before isOn changes. Turning off is not checked. Each accepted
            // assignment, even to the current value, sets the DSP translation flag. The finally
            // block raises IsOnChangedEvent with the resulting isOn whether or not the assignment
            // was accepted.
            set
            {
                try
                {
                    if (value == true)
                    {
                        // CalExist is tested first so that ExistingCal is read only when a
                        // calibration exists.
                        if (CommonRFStructures.ChannelComponents.TrCalibrator.CalExist == false)
                            throw new VNAArgumentException(ExceptionEnum.NoCalibration,
                                                                "Cannot apply flexible cal without calibration.",
                                                                "No Calibration.");
                        else
                            if (RFCalibratorHelper.IsFullTermCal(CommonRFStructures.ChannelComponents.TrCalibrator.ExistingCal.CalType) == false)
                                throw new VNAArgumentException(ExceptionEnum.InvalidCalType,
                                                                "Existing cal is not a full term cal.  Need full term cal for this feature.",
                        "Not Allowed.");
                    }

                    isOn = value;

                    // Set for both on and off, since switching either way changes every mask
                    // between zero and the applied terms.
                    CommonRFStructures.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    CommonRFStructures.ActionClass.SettingChanges();

                }

                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // Also runs after a rejected turn-on, so listeners then receive the unchanged
                    // isOn.
                    if (IsOnChangedEvent != null)
                        IsOnChangedEvent(this, new ThreeParamEventArgs<bool>(isOn, CommonRFStructures.ChanNum, ApplicationEnum.Public));
                }
            }
        }

        /// <summary>
        /// Overwrites each term from Rcv1Response up to Trans2Match, or up to Crs4Trans4Match while
        /// the test set is on. The dictionary indexer adds missing keys rather than throwing, so
        /// with the test set on this also creates cross terms that were never allocated.
        /// </summary>
        private void SetAllTermsAs(bool val)
        {
            // Locks the map itself, the same object SetAppropriateTerms locks after this returns.
            lock (TermsApplied)
            {
                ResponseEnum maxRes = ResponseEnum.Trans2Match;
                if (SysConfig.IsExternalPortsTestSetOn)
                {
                    maxRes = ResponseEnum.Crs4Trans4Match;
                }

                for (ResponseEnum i = ResponseEnum.Rcv1Response; i <= maxRes; i++)
                    TermsApplied[i] = val;
            }
        }

        /// <summary>
        /// SetAppropriateTerms already raises UpdateSelectionEvent in its finally block, so this
        /// method delivers that event twice per call.
        /// </summary>
        public void ApplySelection()
        {

            SetAppropriateTerms();
            if (UpdateSelectionEvent != null)
                UpdateSelectionEvent(this, new ThreeParamEventArgs<FlexCalMethodEnum>(inputMethod, CommonRFStructures.ChanNum, ApplicationEnum.Public));

        }

        /// <summary>
        /// ORs each applied term's constant into one mask, returning 0 while the feature is off or
        /// no term is applied. The constants share bits, so different terms can set the same bits.
        /// Example: all four two-port terms applied gives 17|33|18|34 = 51; Rcv1Response alone
        /// gives 17.
        /// </summary>
        internal UInt16 GetBitsApplied()
        {
            UInt16 bitsMask = 0;
            if (FlexCalIsOn && AnyTermsApplied())
            {
                if (termsApplied[ResponseEnum.Rcv1Response])
                    bitsMask = (UInt16)(bitsMask | 17);
                if (termsApplied[ResponseEnum.Rcv2Response])
                    bitsMask = (UInt16)(bitsMask | 33);

                if (termsApplied[ResponseEnum.Trans1Match])
                    bitsMask = (UInt16)(bitsMask | 18);
                if (termsApplied[ResponseEnum.Trans2Match])
                    bitsMask = (UInt16)(bitsMask | 34);

                // Cross terms are read only when Crs2R1Response exists, so this mask depends on
                // whether Allocate4PortParams has added them, not on the current test-set setting.
                if (termsApplied.ContainsKey(ResponseEnum.Crs2R1Response))
                {
                    if (termsApplied[ResponseEnum.Crs2R1Response])
                        bitsMask = (UInt16)(bitsMask | 20);
                    if (termsApplied[ResponseEnum.Crs4R3Response])
                        bitsMask = (UInt16)(bitsMask | 24);
                    if (termsApplied[ResponseEnum.Crs2T1Match])
                        bitsMask = (UInt16)(bitsMask | 36);
                    if (termsApplied[ResponseEnum.Crs4T3Match])
                        bitsMask = (UInt16)(bitsMask | 40);
                    if (termsApplied[ResponseEnum.Crs2R2Response])
                        bitsMask = (UInt16)(bitsMask | 65);
                    if (termsApplied[ResponseEnum.Crs4R4Response])
                        bitsMask = (UInt16)(bitsMask | 66);
                    if (termsApplied[ResponseEnum.Crs1R1Response])
                        bitsMask = (UInt16)(bitsMask | 68);
                    if (termsApplied[ResponseEnum.Crs3R3Response])
                        bitsMask = (UInt16)(bitsMask | 72);
                    if (termsApplied[ResponseEnum.Crs2T2Match])
                        bitsMask = (UInt16)(bitsMask | 129);
                    if (termsApplied[ResponseEnum.Crs4T4Match])
                        bitsMask = (UInt16)(bitsMask | 130);
                    if (termsApplied[ResponseEnum.Crs1T1Match])
                        bitsMask = (UInt16)(bitsMask | 132);
                    if (termsApplied[ResponseEnum.Crs4Trans4Match])
                        bitsMask = (UInt16)(bitsMask | 136);
                }


            }

            return bitsMask;

        }

        /// <summary>
        /// Splits the two-port terms between two masks for one port. PORT1 puts Rcv1Response in
        /// switchPath1 (17) and Rcv2Response in switchPath2 (33). PORT2 puts Trans1Match in
        /// switchPath1 (18) and Trans2Match in switchPath2 (34). Any other port, or the feature
        /// off, leaves both at 0.
        /// </summary>
        private void GetBitsAppliedWithSamplerBounce2P(PortNumberEnum port, ref UInt16 switchPath1, ref UInt16 switchPath2)
        {
            // Both outputs are cleared first, so a caller's earlier values never carry into the
            // result.
            switchPath1 = 0;
            switchPath2 = 0;

            if (FlexCalIsOn && AnyTermsApplied())
            {
                if (port == PortNumberEnum.PORT1)
                {
                    if (termsApplied[ResponseEnum.Rcv1Response])
                        switchPath1 = (UInt16)(switchPath1 | 17);
                    if (termsApplied[ResponseEnum.Rcv2Response])
                        switchPath2 = (UInt16)(switchPath2 | 33);
                }

                if (port == PortNumberEnum.PORT2)
                {
                    if (termsApplied[ResponseEnum.Trans1Match])
                        switchPath1 = (UInt16)(switchPath1 | 18);
                    if (termsApplied[ResponseEnum.Trans2Match])
                        switchPath2 = (UInt16)(switchPath2 | 34);
                }
            }
        }

        /// <summary>
        /// Same split as the two-port version, plus cross terms for ports 1 to 4. Most cross terms
        /// go to switchPath1; only Crs2T1Match on PORT3 and Crs4T3Match on PORT4 go to switchPath2.
        /// Example: PORT3 with Crs2R1Response and Crs1R1Response applied gives switchPath1 = 20|68
        /// = 84 and switchPath2 = 0.
        /// </summary>
        private void GetBitsAppliedWithSamplerBounce4P(PortNumberEnum port, ref UInt16 switchPath1, ref UInt16 switchPath2)
        {
            switchPath1 = 0;
            switchPath2 = 0;

            if (FlexCalIsOn && AnyTermsApplied())
            {
                if (port == PortNumberEnum.PORT1)
                {
                    if (termsApplied[ResponseEnum.Rcv1Response])
                        switchPath1 = (UInt16)(switchPath1 | 17);

                    if (termsApplied[ResponseEnum.Rcv2Response])
                        switchPath2 = (UInt16)(switchPath2 | 33);

                    if (termsApplied[ResponseEnum.Crs2R2Response])
                        switchPath1 = (UInt16)(switchPath1 | 65);

                    if (termsApplied[ResponseEnum.Crs2T2Match])
                        switchPath1 = (UInt16)(switchPath1 | 129);
                }

                if (port == PortNumberEnum.PORT2)
                {
                    if (termsApplied[ResponseEnum.Trans1Match])
                        switchPath1 = (UInt16)(switchPath1 | 18);

                    if (termsApplied[ResponseEnum.Trans2Match])
                        switchPath2 = (UInt16)(switchPath2 | 34);

                    if (termsApplied[ResponseEnum.Crs4R4Response])
                        switchPath1 = (UInt16)(switchPath1 | 66);

                    if (termsApplied[ResponseEnum.Crs4T4Match])
                        switchPath1 = (UInt16)(switchPath1 | 130);
                }

                if (port == PortNumberEnum.PORT3)
                {
                    if (termsApplied[ResponseEnum.Crs2R1Response])
                        switchPath1 = (UInt16)(switchPath1 | 20);

                    if (termsApplied[ResponseEnum.Crs2T1Match])
                        switchPath2 = (UInt16)(switchPath2 | 36);

                    if (termsApplied[ResponseEnum.Crs1R1Response])
                        switchPath1 = (UInt16)(switchPath1 | 68);
                    if (termsApplied[ResponseEnum.Crs1T1Match])
                        switchPath1 = (UInt16)(switchPath1 | 132);
                }

                if (port == PortNumberEnum.PORT4)
                {
                    if (termsApplied[ResponseEnum.Crs4R3Response])
                        switchPath1 = (UInt16)(switchPath1 | 24);

                    if (termsApplied[ResponseEnum.Crs4T3Match])
                        switchPath2 = (UInt16)(switchPath2 | 40);

                    if (termsApplied[ResponseEnum.Crs3R3Response])
                        switchPath1 = (UInt16)(switchPath1 | 72);
                    if (termsApplied[ResponseEnum.Crs4Trans4Match])
                        switchPath1 = (UInt16)(switchPath1 | 136);
                }
            }
        }


        /// <summary>
        /// Uses the four-port split only when cross terms are allocated and the test set is on now.
        /// Cross terms left over after the test set is switched off are then ignored.
        /// </summary>
        internal void GetBitsAppliedWithSamplerBounce(PortNumberEnum port, ref UInt16 switchPath1, ref UInt16 switchPath2)
        {
            if (termsApplied.ContainsKey(ResponseEnum.Crs2R1Response) && SysConfig.IsExternalPortsTestSetOn)
            {
                GetBitsAppliedWithSamplerBounce4P(port, ref switchPath1, ref switchPath2);
            }

            else
            {
                GetBitsAppliedWithSamplerBounce2P(port, ref switchPath1, ref switchPath2);
            }

        }
        /// <summary>
        /// A per-port mask using the same constants, with both switch paths merged into one value.
        /// While the test set is on, cross terms are read without a ContainsKey check, so
        /// Allocate4PortParams must have run first. Example: PORT1 with Rcv1Response and
        /// Rcv2Response gives 17|33 = 49; PORT3 with the test set off gives 0.
        /// </summary>
        internal UInt16 GetBitsApplied(PortNumberEnum port)
        {
            UInt16 bitsMask = 0;

            // Read once so every port branch sees the same setting.
            bool extTestSetOn = SysConfig.IsExternalPortsTestSetOn;

            if (FlexCalIsOn && AnyTermsApplied())
            {
                if (port == PortNumberEnum.PORT1)
                {
                    if (termsApplied[ResponseEnum.Rcv1Response])
                        bitsMask = (UInt16)(bitsMask | 17);

                    if (termsApplied[ResponseEnum.Rcv2Response])
                        bitsMask = (UInt16)(bitsMask | 33);

                    if (extTestSetOn)
                    {
                        if (termsApplied[ResponseEnum.Crs2R2Response])
                            bitsMask = (UInt16)(bitsMask | 65);

                        if (termsApplied[ResponseEnum.Crs2T2Match])
                            bitsMask = (UInt16)(bitsMask | 129);
                    }
                }

                if (port == PortNumberEnum.PORT2)
                {
                    if (termsApplied[ResponseEnum.Trans1Match])
                        bitsMask = (UInt16)(bitsMask | 18);

                    if (termsApplied[ResponseEnum.Trans2Match])
                        bitsMask = (UInt16)(bitsMask | 34);

                    if (extTestSetOn)
                    {
                        if (termsApplied[ResponseEnum.Crs4R4Response])
                            bitsMask = (UInt16)(bitsMask | 66);

                        if (termsApplied[ResponseEnum.Crs4T4Match])
                            bitsMask = (UInt16)(bitsMask | 130);
                    }

                }

                if (port == PortNumberEnum.PORT3)
                {
                    if (extTestSetOn)
                    {
                        if (termsApplied[ResponseEnum.Crs2R1Response])
                            bitsMask = (UInt16)(bitsMask | 20);

                        if (termsApplied[ResponseEnum.Crs2T1Match])
                            bitsMask = (UInt16)(bitsMask | 36);

                        if (termsApplied[ResponseEnum.Crs1R1Response])
                            bitsMask = (UInt16)(bitsMask | 68);
                        if (termsApplied[ResponseEnum.Crs1T1Match])
                            bitsMask = (UInt16)(bitsMask | 132);
                    }

                }

                if (port == PortNumberEnum.PORT4)
                {
                    if (extTestSetOn)
                    {
                        if (termsApplied[ResponseEnum.Crs4R3Response])
                            bitsMask = (UInt16)(bitsMask | 24);

                        if (termsApplied[ResponseEnum.Crs4T3Match])
                            bitsMask = (UInt16)(bitsMask | 40);

                        if (termsApplied[ResponseEnum.Crs3R3Response])
                            bitsMask = (UInt16)(bitsMask | 72);
                        if (termsApplied[ResponseEnum.Crs4Trans4Match])
                            bitsMask = (UInt16)(bitsMask | 136);
                    }

                }
            }

            return bitsMask;
        }

        /// <summary>
        /// Returns the customized choice for r, but a term the calibration cannot support yields
        /// false and its customized entry is cleared too. The choice therefore stays false even
        /// after the term is allowed again. Example: customized true, allowed false gives false and
        /// leaves customized false; customized true, allowed true gives true.
        /// </summary>
        private bool GetCustomizeCalCorrectValue(ResponseEnum r)
        {
            bool flag = customizedTerms[r];
            if (customizedTerms[r] == true && termsCanBeApplied[r] == false)
            {
                customizedTerms[r] = false;
                flag = false;
            }

            return flag;

        }


        /// <summary>
        /// Rebuilds termsApplied from scratch: all terms are cleared, then the method sets some
        /// back. APPLY_SELECTION copies the customized terms, filtered by what is allowed.
        /// P1_GREATER_THAN_P2 uses the full-term port selection, and P1_NOT_GREATER_THAN_P2 the
        /// reflection-only one. A failure is logged, and the event and DSP check still run.
        /// </summary>
        private void SetAppropriateTerms()
        {
            try
            {
                SetAllTermsAs(false);
                lock (termsApplied)
                {
                    switch (inputMethod)
                    {
                        case FlexCalMethodEnum.APPLY_SELECTION:

                            ResponseEnum maxRes = ResponseEnum.Trans2Match;
                            // Cross terms are included only when the test set is on and they are
                            // allocated.
                            if (SysConfig.IsExternalPortsTestSetOn &&
                                termsApplied.ContainsKey(ResponseEnum.Crs2R1Response))
                            {
                                maxRes = ResponseEnum.Crs4Trans4Match;
                                
                            }
                            for (ResponseEnum r = ResponseEnum.Rcv1Response; r <= maxRes; r++)
                            {
                                termsApplied[r] = GetCustomizeCalCorrectValue(r);
                            }
                            break;
                        // Example: PORT1 and PORT2 both selected sets all four two-port terms.
                        // PORT1 alone sets just Rcv1Response, and PORT2 alone sets just
                        // Trans2Match.
                        case FlexCalMethodEnum.P1_GREATER_THAN_P2:
                            if (fullTermsPortSel[PortNumberEnum.PORT1])
                                termsApplied[ResponseEnum.Rcv1Response] = true;
                            if (fullTermsPortSel[PortNumberEnum.PORT2])
                                termsApplied[ResponseEnum.Trans2Match] = true;

                            if (fullTermsPortSel[PortNumberEnum.PORT1] && fullTermsPortSel[PortNumberEnum.PORT2])
                            {
                                termsApplied[ResponseEnum.Trans1Match] = true;
                                termsApplied[ResponseEnum.Rcv2Response] = true;
                            }

                            break;

                        // This branch never sets Trans1Match or Rcv2Response, whatever is
                        // selected.
                        case FlexCalMethodEnum.P1_NOT_GREATER_THAN_P2:

                            if (reflOnlyPortSel[PortNumberEnum.PORT1])
                                termsApplied[ResponseEnum.Rcv1Response] = true;
                            if (reflOnlyPortSel[PortNumberEnum.PORT2])
                                termsApplied[ResponseEnum.Trans2Match] = true;
                            break;
                        default:
                            break;


                    }

                }

            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetAppropriateTerms() of flexcal.cs." , e);
            }

            finally
            {
                // Runs even after an exception, so listeners and the DSP check see whatever state
                // the rebuild reached.
                if (UpdateSelectionEvent != null)
                    UpdateSelectionEvent(this, new ThreeParamEventArgs<FlexCalMethodEnum>(inputMethod, commParam.ChanNum, ApplicationEnum.Public));

                CheckIfNeedToSendToDSP();

            }
        }

        /// <summary>
        /// Marks the terms that a calibration over the given ports supports. It only sets true, so
        /// repeated calls build a union. Indexer assignment adds cross-term keys even if they were
        /// never allocated, while ALL_PORTS touches only keys already present. Unlisted CalPort
        /// values change nothing.
        /// </summary>
        private void SetTermsCanBeApplied(CalPort p)
        {
            switch (p)
            {
                case CalPort.PORTS_1_AND_2:


                    termsCanBeApplied[ResponseEnum.Rcv1Response] = true;
                    termsCanBeApplied[ResponseEnum.Trans1Match] = true;
                    termsCanBeApplied[ResponseEnum.Rcv2Response] = true;
                    termsCanBeApplied[ResponseEnum.Trans2Match] = true;
                    break;
                case CalPort.PORTS_1_AND_3:
                    termsCanBeApplied[ResponseEnum.Rcv1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2R1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2R2Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs1R1Response] = true;

                    break;
                case CalPort.PORTS_1_AND_4:
                    termsCanBeApplied[ResponseEnum.Rcv1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs4R3Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2T2Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4Trans4Match] = true;
                    break;

                case CalPort.PORTS_2_AND_3:
                    termsCanBeApplied[ResponseEnum.Trans2Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs2T1Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4R4Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs1R1Response] = true;


                    break;
                case CalPort.PORTS_2_AND_4:
                    termsCanBeApplied[ResponseEnum.Trans2Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4T3Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4T4Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4Trans4Match] = true;

                    break;

                case CalPort.PORTS_3_AND_4:
                    termsCanBeApplied[ResponseEnum.Crs1R1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs3R3Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs1T1Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4Trans4Match] = true;
                    break;

                case CalPort.PORTS_1_2_AND_3:
                    termsCanBeApplied[ResponseEnum.Rcv1Response] = true;
                    termsCanBeApplied[ResponseEnum.Trans1Match] = true;
                    termsCanBeApplied[ResponseEnum.Rcv2Response] = true;
                    termsCanBeApplied[ResponseEnum.Trans2Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs2R1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2R2Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs1R1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2T1Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4R4Response] = true;
                    break;

                case CalPort.PORTS_1_2_AND_4:
                    termsCanBeApplied[ResponseEnum.Rcv1Response] = true;
                    termsCanBeApplied[ResponseEnum.Trans1Match] = true;
                    termsCanBeApplied[ResponseEnum.Rcv2Response] = true;
                    termsCanBeApplied[ResponseEnum.Trans2Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4R3Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2T2Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4Trans4Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4T3Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4T4Match] = true;
                    break;

                case CalPort.PORTS_1_3_AND_4:
                    termsCanBeApplied[ResponseEnum.Rcv1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2R1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2R2Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs1R1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs4R3Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs2T2Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4Trans4Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs3R3Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs1T1Match] = true;
                    break;

                case CalPort.PORTS_2_3_AND_4:
                    termsCanBeApplied[ResponseEnum.Trans2Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs2T1Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4R4Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs1R1Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs4T3Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4T4Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs4Trans4Match] = true;
                    termsCanBeApplied[ResponseEnum.Crs3R3Response] = true;
                    termsCanBeApplied[ResponseEnum.Crs1T1Match] = true;
                    break;

                case CalPort.ALL_PORTS:


                    for (ResponseEnum i = ResponseEnum.Rcv1Response; i <= ResponseEnum.Crs4Trans4Match; i++)
                    {
                        if (termsCanBeApplied.ContainsKey(i))
                            termsCanBeApplied[i] = true;
                    }

                    break;

                default:
                    break;


            }
        }

        /// <summary>
        /// Clears each present key, then marks terms again from the existing calibration. ThreePort
        /// and TransRefl use the calibration's port selection. TwoPort uses the first subset, and
        /// also the second when it is used, giving the union of both. Other cal types, or no
        /// calibration, leave every term disallowed.
        /// </summary>
        internal void SetTermsCanBeApplied()
        {
            IRFCalibrator calObject = CommonRFStructures.ChannelComponents.TrCalibrator;
            for (ResponseEnum i = ResponseEnum.Rcv1Response; i <= ResponseEnum.Crs4Trans4Match; i++)
            {
                if (termsCanBeApplied.ContainsKey(i))
                    termsCanBeApplied[i] = false;
            }

            if (calObject.CalExist)
            {
                switch (calObject.ExistingCal.CalType)
                {
                    case CalType.ThreePort:
                    case CalType.TransRefl:
                        SetTermsCanBeApplied(calObject.ExistingCal.PortSelection);
                        break;
                    case CalType.TwoPort:
                        // The subset's transmission-port selection is converted to a CalPort
                        // before marking.
                        SetTermsCanBeApplied(HelperFunctions.ConvertTransmissionPortToCalPort(calObject.ExistingCal.TwoPortSubSets[CalNum.One].PortSelection));
                        if (calObject.ExistingCal.TwoPortSubSets[CalNum.Two].IsUsed)
                            SetTermsCanBeApplied(HelperFunctions.ConvertTransmissionPortToCalPort(calObject.ExistingCal.TwoPortSubSets[CalNum.Two].PortSelection));
                        break;
                    default:
                        break;

                }

            }
        }

        /// <summary>
        /// Acts only when the value really changes. Disallowing while on turns the feature off
        /// through FlexCalIsOn, which sets the DSP flag and raises IsOnChangedEvent. Allowing
        /// recomputes termsCanBeApplied from the calibration. The change event fires last in both
        /// cases.
        /// </summary>
        public bool AllowToBeTurnOn
        {
            get
            {

                return allowToBeTurnOn;
            }
            internal set
            {
                if (allowToBeTurnOn != value)
                {
                    allowToBeTurnOn = value;
                    if (allowToBeTurnOn == false && isOn == true)
                        FlexCalIsOn = false;

                    if (allowToBeTurnOn == true)
                        SetTermsCanBeApplied();

                    if (AllowToBeTurnedOnChangeEvent != null)
                        AllowToBeTurnedOnChangeEvent(this, new ThreeParamEventArgs<bool>(allowToBeTurnOn, CommonRFStructures.ChanNum, ApplicationEnum.Public));
                }
            }
        }

        /// <summary>
        /// Starts false, so the first internal set to true always runs SetTermsCanBeApplied.
        /// </summary>
        private bool allowToBeTurnOn;

        #endregion

        #region IFlexCal Members

        /// <summary>
        /// Raised from the FlexCalIsOn setter's finally block, both on success and on rejection.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> IsOnChangedEvent;

        #endregion

        #region IFlexCal Members


        /// <summary>
        /// Raised by the InputMethod setter, always carrying APPLY_SELECTION.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<FlexCalMethodEnum>> InputMethodChangedEvent;

        #endregion

        #region IFlexCal Members


        /// <summary>
        /// Raised by SetAppropriateTerms and again by ApplySelection.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<FlexCalMethodEnum>> UpdateSelectionEvent;

        #endregion

        #region IFlexCal Members


        /// <summary>
        /// Raised by AllowToBeTurnOn only when its value changes.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> AllowToBeTurnedOnChangeEvent;

        #endregion
    }
}
