/*
 * Keeps static flags that record which S-parameter responses (S11 to S44) and which external
 * analog input slots (two per input) a displayed trace has already claimed for calculation. It
 * also builds 8-bit masks of the S-parameters that the active calibration or measurement mode
 * needs. CheckIfNeedCalc is the test-and-set step: for a given S-parameter or external slot it
 * returns true only the first time, then raises the flag so later traces of that kind get false.
 * NeedAssignInOut and its helpers read the same flags to report that a value exists and can be
 * assigned. Flags stay set until ResetAllVariables changes them. The Determine... and Get...Bit
 * methods share one mask layout: for Sij, port i's bit sits in the high nibble and port j's in the
 * low nibble, with port1 to port4 on bits 0 to 3, so S21 is 0x21 and S33 is 0x44.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.PostProcessing;

namespace VallaLio.Impl
{
    ///======================================================================
    /// <summary>
    /// keeps track of which responses have already been calculated
    /// and maps calibration and measurement settings to the bits
    /// of the S-parameters they need
    /// </summary>
    ///======================================================================
    internal class ResponseHelper
    {
        
        #region private var.

        
        /// <summary>
        /// One flag per S-parameter of a four-port set. True means a displayed trace has claimed
        /// that parameter through CheckIfNeedCalc since the flags were last cleared. Being static,
        /// the flags are shared by every caller in the process.
        /// </summary>
        private static bool s11Calculated = false;
        private static bool s12Calculated = false;
        private static bool s21Calculated = false;
        private static bool s22Calculated = false;
        private static bool s13Calculated = false;
        private static bool s23Calculated = false;
        private static bool s31Calculated = false;
        private static bool s32Calculated = false;
        private static bool s33Calculated = false;
        private static bool s14Calculated = false;
        private static bool s24Calculated = false;
        private static bool s34Calculated = false;
        private static bool s41Calculated = false;
        private static bool s42Calculated = false;
        private static bool s43Calculated = false;
        private static bool s44Calculated = false;
        /// <summary>
        /// Two slots for the first external analog input. CheckIfNeedCalc uses slot 0 for a
        /// response driven from port1 and slot 1 for one driven from port2; no other driving port
        /// has a slot.
        /// </summary>
        private static bool[] extAn1Calculated = new bool[2]{false,false};
        /// <summary>
        /// Same two-slot layout as extAn1Calculated, for the second external analog input.
        /// </summary>
        private static bool[] extAn2Calculated = new bool[2] { false, false };

        #endregion

        #region internal property

        /// <summary>
        /// Wraps s11Calculated. The other SxyCalculated properties follow the same pattern, and
        /// ResetAllVariables, NeedAssignSparam and CheckIfNeedCalc read and write the S flags
        /// through these properties rather than the fields.
        /// </summary>
        public static bool S11Calculated
        {
            get
            {
                return s11Calculated;
            }
            set
            {
                s11Calculated = value;
            }
        }

        public static bool S12Calculated
        {
            get
            {
                return s12Calculated;
            }
            set
            {
                s12Calculated = value;
            }
        }

        public static bool S21Calculated
        {
            get
            {
                return s21Calculated;
            }
            set
            {
                s21Calculated = value;
            }
        }

        public static bool S22Calculated
        {
            get
            {
                return s22Calculated;
            }
            set
            {
                s22Calculated = value;
            }
        }

        public static bool S13Calculated
        {
            get
            {
                return s13Calculated;
            }
            set
            {
                s13Calculated = value;
            }
        }

        public static bool S23Calculated
        {
            get
            {
                return s23Calculated;
            }
            set
            {
                s23Calculated = value;
            }
        }

        public static bool S31Calculated
        {
            get
            {
                return s31Calculated;
            }
            set
            {
                s31Calculated = value;
            }
        }

        public static bool S32Calculated
        {
            get
            {
                return s32Calculated;
            }
            set
            {
                s32Calculated = value;
            }
        }

        public static bool S33Calculated
        {
            get
            {
                return s33Calculated;
            }
            set
            {
                s33Calculated = value;
            }
        }

        public static bool S14Calculated
        {
            get
            {
                return s14Calculated;
            }
            set
            {
                s14Calculated = value;
            }
        }

        public static bool S24Calculated
        {
            get
            {
                return s24Calculated;
            }
            set
            {
                s24Calculated = value;
            }
        }

        public static bool S34Calculated
        {
            get
            {
                return s34Calculated;
            }
            set
            {
                s34Calculated = value;
            }
        }

        public static bool S41Calculated
        {
            get
            {
                return s41Calculated;
            }
            set
            {
                s41Calculated = value;
            }
        }

        public static bool S42Calculated
        {
            get
            {
                return s42Calculated;
            }
            set
            {
                s42Calculated = value;
            }
        }

        public static bool S43Calculated
        {
            get
            {
                return s43Calculated;
            }
            set
            {
                s43Calculated = value;
            }
        }

        public static bool S44Calculated
        {
            get
            {
                return s44Calculated;
            }
            set
            {
                s44Calculated = value;
            }
        }

        /// <summary>
        /// The setter replaces the whole array rather than copying into it, so any reference taken
        /// earlier keeps pointing at the old array. CheckIfNeedCalc reads extAn1Calculated directly
        /// but writes through this property; both stay in step because the getter returns that same
        /// field. Every index write in this class assumes the array has at least two slots.
        /// </summary>
        public static bool[] ExtAn1Calculated
        {
            get
            {
                return extAn1Calculated;
            }
            set
            {
                extAn1Calculated = value;
            }
        }

        /// <summary>
        /// Same arrangement as ExtAn1Calculated, for the second external analog input.
        /// </summary>
        public static bool[] ExtAn2Calculated
        {
            get
            {
                return extAn2Calculated;

            }
            set
            {
                extAn2Calculated = value;
            }
        }



        #endregion

        #region intenral function
   
        /// <summary>
        /// Sets every S-parameter flag and all four external-input slots to setVal. Passing false
        /// clears the bookkeeping, so the next CheckIfNeedCalc call for each parameter returns true
        /// again. Passing true marks everything as claimed: CheckIfNeedCalc then returns true only
        /// for the kinds it always calculates, and NeedAssignSparam returns true for every
        /// S-parameter.
        /// </summary>
        public static void ResetAllVariables(bool setVal)
        {
            S11Calculated = setVal;
            S12Calculated = setVal;
            S21Calculated = setVal;
            S22Calculated = setVal;
            S13Calculated = setVal;
            S23Calculated = setVal;
            S31Calculated = setVal;
            S32Calculated = setVal;
            S33Calculated = setVal;
            S14Calculated = setVal;
            S24Calculated = setVal;
            S34Calculated = setVal;
            S41Calculated = setVal;
            S42Calculated = setVal;
            S43Calculated = setVal;
            S44Calculated = setVal;
            // The arrays are written element by element, so the existing array objects are kept
            // and references handed out by the properties see the change.
            ExtAn1Calculated[0] = setVal;
            ExtAn1Calculated[1] = setVal;
            ExtAn2Calculated[0] = setVal;
            ExtAn2Calculated[1] = setVal;

        }

        /// <summary>
        /// Indexes the array by the port's integer value, so only a port whose value is 0 or 1 fits
        /// the two-slot array; a larger value throws IndexOutOfRangeException.
        /// </summary>
        public static void SetExtAn1Calculated(PortNumberEnum port,bool setVal)
        {
            ExtAn1Calculated[(int)port] = setVal;

        }


        /// <summary>
        /// Same as SetExtAn1Calculated, for the second external analog input.
        /// </summary>
        public static void SetExtAn2Calculated(PortNumberEnum port, bool setVal)
        {
            ExtAn2Calculated[(int)port] = setVal;

        }

        /// <summary>
        /// Decides whether a response's value can be assigned. S-parameters and external analog
        /// inputs qualify only when their claim flag is already set; every other response class
        /// always qualifies. The method only reads flags, so an S-parameter reports true only after
        /// CheckIfNeedCalc or ResetAllVariables(true) has raised its flag.
        /// </summary>
        public static bool NeedAssignInOut(ObneTec.IResponse response)
        {

            bool result = false;

            // The branch is chosen by the runtime class, not by ParamName. An SParameter whose
            // ParamName is outside S11 to S44 goes to NeedAssignSparam's default and returns
            // false.
            if (response is SParameter)
            {
                result = NeedAssignSparam(response.ParamName);
                
            }
            else if (response is ExternalAnalogIn)
            {
                result = NeedAssignExternalAnalog(response);
            }
            else
            {
                //other input will always be assigned
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns true when the response is ExternalIn1 or ExternalIn2 and the slot for its
        /// driving port is set. Any other ParamName returns false. For the two external inputs, the
        /// driving port's integer value must be 0 or 1, or the array index throws.
        /// </summary>
        public static bool NeedAssignExternalAnalog(ObneTec.IResponse response)
        {
            bool result = false;

            // The && short-circuits, so the array is indexed only when ParamName matches;
            // responses of other kinds never touch the arrays.
            if (response.ParamName == ResponseEnum.ExternalIn1 && ExtAn1Calculated[(int)response.DrivingPort])
            {
                result = true;
            }

            if (response.ParamName == ResponseEnum.ExternalIn2 && ExtAn2Calculated[(int)response.DrivingPort])
            {
                result = true;
            }


            return result;

        }



        /// <summary>
        /// Reads the flag for one S-parameter: true means CheckIfNeedCalc has claimed it since the
        /// last clear. Any ResponseEnum outside S11 to S44 hits no case and returns false.
        /// </summary>
        public static bool NeedAssignSparam(ResponseEnum type)
        {

            bool result = false;

            switch (type)
            {
                case ResponseEnum.S11:
                    if (S11Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S12:
                    if (S12Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S21:
                    if (S21Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S22:
                    if (S22Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S23:
                    if (S23Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S13:
                    if (S13Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S31:
                    if (S31Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S32:
                    if (S32Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S33:
                    if (S33Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S14:
                    if (S14Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S24:
                    if (S24Calculated)
                    {
                        result = true;
                    }
                    break;
                case ResponseEnum.S34:
                    if (S34Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S41:
                    if (S41Calculated)
                    {
                        result = true;
                    }
                    break;
                case ResponseEnum.S42:
                    if (S42Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S43:
                    if (S43Calculated)
                    {
                        result = true;
                    }
                    break;

                case ResponseEnum.S44:
                    if (S44Calculated)
                    {
                        result = true;
                    }
                    break;
            }

            return result;


        }

        /// <summary>
        /// Test-and-set step for one trace. For a displayed trace it returns true when that
        /// response kind still has to be calculated, and records the claim so the next trace of the
        /// same kind gets false. Example: after ResetAllVariables(false), two displayed S21 traces
        /// give true then false, and NeedAssignSparam(S21) afterwards returns true.
        /// </summary>
        public static bool CheckIfNeedCalc(ITrace traceItem)
        {

            bool result = false;

            // A hidden trace skips all bookkeeping and returns false. It neither triggers a
            // calculation nor stops a later displayed trace from claiming the same parameter.
            if (traceItem.IsDisplay == true)
            {
                // Callers passing traces that share this response object run one at a time. Each
                // flag check and set below happens inside this lock.
                lock (traceItem.Response)
                {

                    ResponseEnum type = traceItem.Response.ParamName;

                    // traceItem.Response must be of the Response class, because this cast runs for
                    // every kind. That includes S-parameters, which never use peakResponse.
                    Response peakResponse = (Response)traceItem.Response;

                    switch (type)
                    {

                        // Every S-parameter case below follows the same test-and-set pattern: only
                        // the first displayed trace since the last clear gets true and raises the
                        // flag.
                        case ResponseEnum.S11:
                            if (S11Calculated == false)
                            {
                                S11Calculated = true;
                                result = true;


                            }
                            break;
                        case ResponseEnum.S12:
                            if (S12Calculated == false)
                            {
                                S12Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S21:
                            if (S21Calculated == false)
                            {
                                S21Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S22:
                            if (S22Calculated == false)
                            {
                                S22Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S13:
                            if (S13Calculated == false)
                            {
                                S13Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S23:
                            if (S23Calculated == false)
                            {
                                S23Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S31:
                            if (S31Calculated == false)
                            {
                                S31Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S32:
                            if (S32Calculated == false)
                            {
                                S32Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S33:
                            if (S33Calculated == false)
                            {
                                S33Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S14:
                            if (S14Calculated == false)
                            {
                                S14Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S24:
                            if (S24Calculated == false)
                            {
                                S24Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S34:
                            if (S34Calculated == false)
                            {
                                S34Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S41:
                            if (S41Calculated == false)
                            {
                                S41Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S42:
                            if (S42Calculated == false)
                            {
                                S42Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S43:
                            if (S43Calculated == false)
                            {
                                S43Calculated = true;
                                result = true;

                            }
                            break;
                        case ResponseEnum.S44:
                            if (S44Calculated == false)
                            {
                                S44Calculated = true;
                                result = true;

                            }
                            break;

                        // External inputs are claimed per driving port, with port1 on slot 0 and
                        // port2 on slot 1. An ExternalIn1 trace driven from port1 and one driven
                        // from port2 are therefore each calculated once. A trace driven from any
                        // other port returns false without touching the arrays.
                        case ResponseEnum.ExternalIn1:
                            if (peakResponse.DrivingPort == PortNumberEnum.port1 && extAn1Calculated[0] == false)
                            {
                                ExtAn1Calculated[0] = true;
                                result = true;

                            }
                            else if (peakResponse.DrivingPort == PortNumberEnum.port2 && extAn1Calculated[1] == false)
                            {
                                ExtAn1Calculated[1] = true;
                                result = true;

                            }

                            break;

                        case ResponseEnum.ExternalIn2:
                            if (peakResponse.DrivingPort == PortNumberEnum.port1 && extAn2Calculated[0] == false)
                            {
                                ExtAn2Calculated[0] = true;
                                result = true;

                            }
                            else if (peakResponse.DrivingPort == PortNumberEnum.port2 && extAn2Calculated[1] == false)
                            {
                                ExtAn2Calculated[1] = true;
                                result = true;

                            }
                            break;



                        // Always true and no flag is kept, so every displayed trace of this kind
                        // is calculated.
                        case ResponseEnum.SecondAnalogInImaginary:
                            result = true;
                            break;

                        // Each trace has its own user-defined ratio, calculated with the trace.
                        case ResponseEnum.UserDefined:
                            result = true;
                            break;

                        // Never calculated by this path, whatever the flags hold.
                        case ResponseEnum.SecondAnalogInReal:
                            result = false;
                            break;

                        // Any response kind not listed returns false and changes no flag.
                        default:
                            break;

                    }
                }


            }

            return result;
        }

        /// <summary>
        /// Builds the mask for one transmission-only subset. For a port pair a&lt;b, Forward needs
        /// S_ba, Reverse needs S_ab, and Both needs the two together. Example for Port13: Forward
        /// gives S31 = 0x41, Reverse gives S13 = 0x14, and Both gives 0x41|0x14 = 0x55. A port pair
        /// or cal type with no case leaves the result at 0.
        /// </summary>
        public static UInt16 DetermineSparamNeededInTwoPort(ITFRCalSubSet subSet)
        {
            // Starts at 0 and each case ORs in one constant. Only the low 8 bits are ever set,
            // although the type is UInt16.
            UInt16 SParamNeeded = 0;

            TransmissionPort precalPort = subSet.Key;
            TFRCalType calType = subSet.CalType;

            switch (precalPort)
            {
                case TransmissionPort.Port12:
                    switch (calType)
                    {
                        case TFRCalType.Forward:
                            // 0x21 is S21: port 2's bit (0x2) in the high nibble and port 1's bit
                            // (0x1) in the low nibble.
                            SParamNeeded |= 0x21;
                            break;
                       case TFRCalType.Reverse:
                            SParamNeeded |= 0x12;
                            break;

                        case TFRCalType.Both:
                            // S12 (0x12) ORed with S21 (0x21) gives 0x33. Masks combine nibble by
                            // nibble, so 0x33 is also what S11|S22 gives: a combined mask records
                            // which ports appear in each index position, not exact pairs.
                            SParamNeeded |= 0x33;
                            break;

                    }
                    break;
                case TransmissionPort.Port13:

                    switch (calType)
                    {
                        case TFRCalType.Forward:
                            SParamNeeded |= 0x41;
                            break;
                        case TFRCalType.Reverse:
                            SParamNeeded |= 0x14;
                            break;
                        case TFRCalType.Both:
                            SParamNeeded |= 0x55;
                            break;
                    }
                    break;

                case TransmissionPort.Port14:

                    switch (calType)
                    {
                        case TFRCalType.Forward:
                            SParamNeeded |= 0x81;
                            break;
                        case TFRCalType.Reverse:
                            SParamNeeded |= 0x18;
                            break;
                        case TFRCalType.Both:
                            SParamNeeded |= 0x99;
                            break;
                    }
                    break;

                case TransmissionPort.Port23:
                    switch (calType)
                    {
                        case TFRCalType.Forward:
                            SParamNeeded |= 0x42;
                            break;
                        case TFRCalType.Reverse:
                            SParamNeeded |= 0x24;
                            break;
                        case TFRCalType.Both:
                            SParamNeeded |= 0x66;
                            break;
                    }

                    break;

                case TransmissionPort.Port24:
                    switch (calType)
                    {
                        case TFRCalType.Forward:
                            SParamNeeded |= 0x82;
                            break;
                        case TFRCalType.Reverse:
                            SParamNeeded |= 0x28;
                            break;
                        case TFRCalType.Both:
                            SParamNeeded |= 0xAA;
                            break;
                    }
                    break;

                case TransmissionPort.Port34:
                    switch (calType)
                    {
                        case TFRCalType.Forward:
                            SParamNeeded |= 0x84;
                            break;
                        case TFRCalType.Reverse:
                            SParamNeeded |= 0x48;
                            break;
                        case TFRCalType.Both:
                            SParamNeeded |= 0xCC;
                            break;
                    }
                    break;
            }
            return SParamNeeded;
        }

        /// <summary>
        /// Overload for a full two-port subset, keyed by PortSelection instead of Key. For a pair
        /// a&lt;b, Both puts both ports in both nibbles. Forward keeps both ports in the high
        /// nibble and only port a in the low nibble; Reverse keeps only port b there. Example for
        /// Port12: Forward 0x31 = S11|S21, Reverse 0x32 = S12|S22, Both 0x33.
        /// </summary>
        public static UInt16 DetermineSparamNeededInTwoPort(ITwoPortCalSubSet subSet)
        {
            UInt16 SParamNeeded = 0;

            TransmissionPort precalPort = subSet.PortSelection;
            TwoPortCalType calType = subSet.CalType;

            switch (precalPort)
            {
                case TransmissionPort.Port12:
                    switch (calType)
                    {
                        case TwoPortCalType.Both:
                            SParamNeeded |= 0x33;
                            break;
                        case TwoPortCalType.Forward:
                            /////S11.S21 AND S22
                            SParamNeeded |= 0x31;
                            break;
                        case TwoPortCalType.Reverse:
                            //////S22,S12,S11
                            SParamNeeded |= 0x32;
                            break;

                    }
                    break;
                case TransmissionPort.Port13:

                    switch (calType)
                    {
                        case TwoPortCalType.Both:
                            SParamNeeded |= 0x55;
                            break;
                        case TwoPortCalType.Forward:
                            ///S11,S31,S33
                            SParamNeeded |= 0x51;
                            break;
                        case TwoPortCalType.Reverse:
                            ////S33,S13,S11
                            SParamNeeded |= 0x54;
                            break;

                    }
                    break;

                case TransmissionPort.Port14:

                    switch (calType)
                    {
                        case TwoPortCalType.Both:
                            SParamNeeded |= 0x99;
                            break;
                        case TwoPortCalType.Forward:
                            ////S11,S41.S44
                            SParamNeeded |= 0x91;
                            break;
                        case TwoPortCalType.Reverse:
                            ////S44,S14,S11
                            SParamNeeded |= 0x98;
                            break;

                    }
                    break;

                case TransmissionPort.Port23:
                    switch (calType)
                    {
                        case TwoPortCalType.Both:
                            SParamNeeded |= 0x66;
                            break;
                        case TwoPortCalType.Forward:
                            ///S22 ,s32,s33
                            SParamNeeded |= 0x62;
                            break;
                        case TwoPortCalType.Reverse:
                            ////s33,s23,s22
                            SParamNeeded |= 0x64;
                            break;

                    }

                    break;

                case TransmissionPort.Port24:
                    switch (calType)
                    {
                        case TwoPortCalType.Both:
                            SParamNeeded |= 0xAA;
                            break;
                        case TwoPortCalType.Forward:
                            ///S22,S42,S44
                            SParamNeeded |= 0xA2;
                            break;
                        case TwoPortCalType.Reverse:
                            ///S44,S24,S22
                            SParamNeeded |= 0xA8;
                            break;

                    }
                    break;

                case TransmissionPort.Port34:
                    switch (calType)
                    {
                        case TwoPortCalType.Both:
                            SParamNeeded |= 0xCC;
                            break;
                        case TwoPortCalType.Forward:
                            ///S33,S43,S44
                            SParamNeeded |= 0xC4;
                            break;
                        case TwoPortCalType.Reverse:
                            ///S44,S34,S33
                            SParamNeeded |= 0xC8;
                            break;

                    }
                    break;
            }
            return SParamNeeded;
        }

        /// <summary>
        /// Collects the S-parameters the active RF calibration needs. It returns 0 when calibration
        /// is off. With flexible cal absent or off, the mask comes from ExistingCal.CalType. With
        /// flexible cal on, the mask comes only from the terms it reports as applied, and
        /// ExistingCal is not read.
        /// </summary>
        public static UInt16 DetermineSParamNeededInTR(IRFCalibrator rf)
        {
            UInt16 neededSParam = 0;

            if (rf.CalStatus == true)
            {
                // The null test comes first, so FlexCalIsOn is read only on a non-null
                // FlexibleCal. The else branch therefore runs only when FlexibleCal exists and is
                // on.
                if (rf.FlexibleCal == null || rf.FlexibleCal.FlexCalIsOn == false)
                {
                    switch (rf.ExistingCal.CalType)
                    {
                        // These four types share one rule. Any CalType not listed in this switch
                        // leaves the mask at 0.
                        case CalType.FullTwoPort:
                        case CalType.FullTwoPortWithIsolation:
                        case CalType.FullTwoPortWithUnknownThru:
                        case CalType.TwoPortEightTermWithIsolation:
                            ///loop through two subsets
                            ITwoPortCalSubSet subSet = rf.ExistingCal.TwoPortSubSets[CalNum.Cal1];
                            // Cal1 is always included with no IsUsed check, while Cal2 counts only
                            // when IsUsed. Example: Cal1 on Port12 and Cal2 on Port34, both set to
                            // Both and both used, give 0x33|0xCC = 0xFF.
                            neededSParam |= DetermineSparamNeededInTwoPort(subSet);
                            subSet = rf.ExistingCal.TwoPortSubSets[CalNum.Cal2];
                            if (subSet.IsUsed)
                            {
                                neededSParam |= DetermineSparamNeededInTwoPort(subSet);
                            }
                            break;

                        case CalType.NWayPower:
                        case CalType.NWayPowerWithIso:
                        case CalType.NWayPowerWithCalFactor:
                        case CalType.NWayPowerCalFactorWithIso:
                        case CalType.NWayPowerExtended:
                        case CalType.NWayPowerExtendedWithIso:
                            //////loop through the four port flags.                     
                            ICalPortUsed portsUsedInCal = rf.ExistingCal.IsPortUsedInCal;
                            // Power cal types need only the reflection terms of the ports used.
                            // Each used port adds its bit to both nibbles, the same value
                            // GetReflectionBit returns. Ports 1 and 3 used give 0x11|0x44 = 0x55.
                            if (portsUsedInCal[PortNumberEnum.port1])
                            {
                                neededSParam |= 0x11;
                            }
                            if (portsUsedInCal[PortNumberEnum.port2])
                            {
                                neededSParam |= 0x22;
                            }
                            if (portsUsedInCal[PortNumberEnum.port3])
                            {
                                neededSParam |= 0x44;
                            }

                            if (portsUsedInCal[PortNumberEnum.port4])
                            {
                                neededSParam |= 0x88;
                            }
                            break;

                        case CalType.PartialFourPort:
                            // Assigned rather than ORed: every port bit in both nibbles.
                            neededSParam = 0xFF;
                            break;

                        case CalType.PicoVNAFourPortWithIsoInT:
                            // For this type the mask holds every port of the three-port selection
                            // in both nibbles. Port123 sets bits 0 to 2 (0x7) in each nibble,
                            // giving 0x77. A selection with no case leaves the mask at 0.
                            CalPort calPortSelection = rf.ExistingCal.PortSelection;
                            switch (calPortSelection)
                            {
                                case CalPort.Port123:
                                    neededSParam = 0x77;
                                    break;

                                case CalPort.Port124:
                                    neededSParam = 0xBB;
                                    break;

                                case CalPort.Port134:
                                    neededSParam = 0xDD;
                                    break;

                                case CalPort.Port234:
                                    neededSParam = 0xEE;
                                    break;
                            }
                            break;

                        case CalType.FourPortOneTRTestSetSingleTNE:
                        case CalType.FourPortOneTRTestSetIsolationTNE:
                        case CalType.FourPortOneTRTestSetFullTNE:
                        case CalType.TwoPortAllTNE:

                        /////loop throught the 6 subsets
                        foreach (KeyValuePair<TransmissionPort, ITFRCalSubSet> subIterator in rf.ExistingCal.TFRCalSubSets.Collection)
                        {
                            // Only subsets marked IsUsed contribute, each through the
                            // ITFRCalSubSet overload. Example: Port12 Forward plus Port34 Reverse
                            // gives 0x21|0x48 = 0x69.
                            if (subIterator.Value.IsUsed)
                            {
                                neededSParam |= DetermineSparamNeededInTwoPort(subIterator.Value);
                            }
                        }

                        break;
                    }
                }
                else
                {
                    ////if flexible cal is on
                    if (rf.FlexibleCal.AnyTermsApplied())
                    {
                        // GetBitsApplied is reached through a cast to FlexCal, so FlexibleCal must
                        // be of that class here. When no terms are applied, this line is skipped
                        // and the mask stays 0.
                        neededSParam |= ((PostProcessing.Calibration.FlexCal)rf.FlexibleCal).GetBitsApplied();
                    }
                }
            }
            return neededSParam;
        }

        /// <summary>
        /// Mask for the MFGC function. It is set only when IsOn, and only for the four two-port
        /// S-parameters, each mapped to its own Sij value (S12 gives 0x12). When off, or for any
        /// other MeasurementParam, it returns 0.
        /// </summary>
        public static UInt16 DetermineSParamNeededInMFGC(IMFGC mfgc)
        {
            UInt16 neededSParam = 0x00;
            if (mfgc.IsOn == true)
            {

                switch (mfgc.MeasurementParam)
                {
                    case ResponseEnum.S11:
                        neededSParam = 0x11;
                        break;

                    case ResponseEnum.S12:
                        neededSParam = 0x12;
                        break;

                    case ResponseEnum.S21:
                        neededSParam = 0x21;
                        break;

                    case ResponseEnum.S22:
                        neededSParam = 0x22;
                        break;
                }


            }


            return neededSParam;
        }
                                                         
        /// <summary>
        /// The value is assigned, not ORed, and isExternalPortsTestSetOn is read only for Misc.
        /// </summary>
        public static UInt16 ConvertMTMeasParamToAppropriateBit(MTMeasParam measParam, bool isExternalPortsTestSetOn)
        {
            // maps the measurement parameter to the port bits
            // of the responses it needs
            UInt16 mtMeasParam;
            switch (measParam)
            {
                case MTMeasParam.CHAMPS_AA1_CHA:
                    mtMeasParam = 0x0000;
                    break;
                case MTMeasParam.CHAMPS_AA2_CHB:
                    mtMeasParam = 0x0022;
                    break;
                case MTMeasParam.CHAMPS_BB1_CHD:
                    mtMeasParam = 0x0032;
                    break;
                case MTMeasParam.CHAMPS_BB2_CHC:
                    mtMeasParam = 0x0012;
                    break;
                case MTMeasParam.CHAMPS_AB1_CHB:
                    mtMeasParam = 0x0021;
                    break;
                case MTMeasParam.CHAMPS_AB2_CHA:
                    mtMeasParam = 0x0031;
                    break;
                case MTMeasParam.CHAMPS_BA1_CHC:
                    mtMeasParam = 0x0011;
                    break;
                case MTMeasParam.CHAMPS_BA2_CHD:
                    mtMeasParam = 0x0023;
                    break;
                case MTMeasParam.CHAMPS_FWD_25:
                    mtMeasParam = 0x0033;
                    break;
                case MTMeasParam.Reserved1:
                    mtMeasParam = 0x0013;
                    break;

                case MTMeasParam.CHAMPS_AA1_UNCOR_FWDCAL_UNCOR_7081:
                    mtMeasParam = 0x0003;
                    break;

                // In the TestSetXY cases, the high nibble holds ports X and Y (12 gives 0x3, 13
                // gives 0x5, 14 gives 0x9, 23 gives 0x6, 24 gives 0xA, 34 gives 0xC). The low
                // nibble holds the ports in the suffix. TestSet24_Ports13 therefore is 0xA0|0x05 =
                // 0xA5.
                case MTMeasParam.TestSet12_Ports13:
                    mtMeasParam = 0x0035;
                    break;
                case MTMeasParam.TestSet13_Ports13:
                    mtMeasParam = 0x0055;
                    break;
                case MTMeasParam.TestSet14_Ports13:
                    mtMeasParam = 0x0095;
                    break;
                case MTMeasParam.TestSet23_Ports13:
                    mtMeasParam = 0x0065;
                    break;
                case MTMeasParam.TestSet24_Ports13:
                    mtMeasParam = 0x00A5;
                    break;
                case MTMeasParam.TestSet34_Ports13:
                    mtMeasParam = 0x00C5;
                    break;

                case MTMeasParam.TestSet12_Ports14:
                    mtMeasParam = 0x0039;
                    break;
                case MTMeasParam.TestSet13_Ports14:
                    mtMeasParam = 0x0059;
                    break;
                case MTMeasParam.TestSet14_Ports14:
                    mtMeasParam = 0x0099;
                    break;
                case MTMeasParam.TestSet23_Ports14:
                    mtMeasParam = 0x0069;
                    break;
                case MTMeasParam.TestSet24_Ports14:
                    mtMeasParam = 0x00A9;
                    break;
                case MTMeasParam.TestSet34_Ports14:
                    mtMeasParam = 0x00C9;
                    break;

                // A single-port suffix puts one bit in the low nibble (Port1 0x1, Port2 0x2, Port3
                // 0x4, Port4 0x8), so TestSet14_Port1 is 0x91. TestSet12_Port1 yields 0x31, the
                // same value as CHAMPS_AB2_CHA above, so the mask alone cannot tell these two
                // apart.
                case MTMeasParam.TestSet12_Port1:
                    mtMeasParam = 0x0031;
                    break;
                case MTMeasParam.TestSet13_Port1:
                    mtMeasParam = 0x0051;
                    break;
                case MTMeasParam.TestSet14_Port1:
                    mtMeasParam = 0x0091;
                    break;
                case MTMeasParam.TestSet23_Port1:
                    mtMeasParam = 0x0061;
                    break;
                case MTMeasParam.TestSet24_Port1:
                    mtMeasParam = 0x00A1;
                    break;
                case MTMeasParam.TestSet34_Port1:
                    mtMeasParam = 0x00C1;
                    break;

                case MTMeasParam.TestSet12_Ports23:
                    mtMeasParam = 0x0036;
                    break;
                case MTMeasParam.TestSet13_Ports23:
                    mtMeasParam = 0x0056;
                    break;
                case MTMeasParam.TestSet14_Ports23:
                    mtMeasParam = 0x0096;
                    break;
                case MTMeasParam.TestSet23_Ports23:
                    mtMeasParam = 0x0066;
                    break;
                case MTMeasParam.TestSet24_Ports23:
                    mtMeasParam = 0x00A6;
                    break;
                case MTMeasParam.TestSet34_Ports23:
                    mtMeasParam = 0x00C6;
                    break;

                case MTMeasParam.TestSet12_Ports24:
                    mtMeasParam = 0x003A;
                    break;
                case MTMeasParam.TestSet13_Ports24:
                    mtMeasParam = 0x005A;
                    break;
                case MTMeasParam.TestSet14_Ports24:
                    mtMeasParam = 0x009A;
                    break;
                case MTMeasParam.TestSet23_Ports24:
                    mtMeasParam = 0x006A;
                    break;
                case MTMeasParam.TestSet24_Ports24:
                    mtMeasParam = 0x00AA;
                    break;
                case MTMeasParam.TestSet34_Ports24:
                    mtMeasParam = 0x00CA;
                    break;

                case MTMeasParam.TestSet12_Port2:
                    // Gives 0x32, the same value as CHAMPS_BB1_CHD above.
                    mtMeasParam = 0x0032;
                    break;
                case MTMeasParam.TestSet13_Port2:
                    mtMeasParam = 0x0052;
                    break;
                case MTMeasParam.TestSet14_Port2:
                    mtMeasParam = 0x0092;
                    break;
                case MTMeasParam.TestSet23_Port2:
                    mtMeasParam = 0x0062;
                    break;
                case MTMeasParam.TestSet24_Port2:
                    mtMeasParam = 0x00A2;
                    break;
                case MTMeasParam.TestSet34_Port2:
                    mtMeasParam = 0x00C2;
                    break;

                case MTMeasParam.CHAMPS_COR_MULTICAL_7081dB:
                    mtMeasParam = 0x000C;
                    break;

                case MTMeasParam.TestSet12_Port3:
                    mtMeasParam = 0x0034;
                    break;
                case MTMeasParam.TestSet13_Port3:
                    mtMeasParam = 0x0054;
                    break;
                case MTMeasParam.TestSet14_Port3:
                    mtMeasParam = 0x0094;
                    break;
                case MTMeasParam.TestSet23_Port3:
                    mtMeasParam = 0x0064;
                    break;
                case MTMeasParam.TestSet24_Port3:
                    mtMeasParam = 0x00A4;
                    break;
                case MTMeasParam.TestSet34_Port3:
                    mtMeasParam = 0x00C4;
                    break;

                case MTMeasParam.TestSet12_Port4:
                    mtMeasParam = 0x0038;
                    break;
                case MTMeasParam.TestSet13_Port4:
                    mtMeasParam = 0x0058;
                    break;
                case MTMeasParam.TestSet14_Port4:
                    mtMeasParam = 0x0098;
                    break;
                case MTMeasParam.TestSet23_Port4:
                    mtMeasParam = 0x0068;
                    break;
                case MTMeasParam.TestSet24_Port4:
                    mtMeasParam = 0x00A8;
                    break;
                case MTMeasParam.TestSet34_Port4:
                    mtMeasParam = 0x00C8;
                    break;

                // With the external test set on, every port is set in both nibbles (0xFF).
                // Otherwise only ports 1 and 2 are set in both nibbles (0x33).
                case MTMeasParam.Misc:
                    if (isExternalPortsTestSetOn == true)
                    {
                        mtMeasParam = 0x00FF;
                    }
                    else
                    {
                        mtMeasParam = 0x0033;
                    }

                    break;

                // Any MTMeasParam not listed maps to 0, which means no S-parameter is needed.
                default:
                    mtMeasParam = 0x0000;
                    break;
            }

            return mtMeasParam;
        }

        #region helper functions



        /// <summary>
        /// Mask for the single S-parameter S_xy: port x's bit in the high nibble and port y's bit
        /// in the low nibble, with port1 to port4 on bits 0 to 3. GetTransmissionBit(port2, port4)
        /// gives 0x20|0x08 = 0x28. If either argument is not one of the four ports, the result is
        /// 0. With x equal to y, the result matches GetReflectionBit(x).
        /// </summary>
        public static UInt16 GetTransmissionBit(PortNumberEnum x, PortNumberEnum y)
        {
            UInt16 transBit = 0x00;

            switch (x)
            {
                case PortNumberEnum.port1:
                    switch (y)
                    {


                        case PortNumberEnum.port1:
                            transBit = 0x11;
                            break;
                        case PortNumberEnum.port2:
                            transBit = 0x12;
                            break;
                        case PortNumberEnum.port3:
                            transBit = 0x14;
                            break;
                        case PortNumberEnum.port4:
                            transBit = 0x18;
                            break;

                    }
                    break;
                case PortNumberEnum.port2:
                    switch (y)
                    {

                        case PortNumberEnum.port1:
                            transBit = 0x21;
                            break;
                        case PortNumberEnum.port2:
                            transBit = 0x22;
                            break;
                        case PortNumberEnum.port3:
                            transBit = 0x24;
                            break;
                        case PortNumberEnum.port4:
                            transBit = 0x28;
                            break;
                    }
                    break;
                case PortNumberEnum.port3:
                    switch (y)
                    {

                        case PortNumberEnum.port1:
                            transBit = 0x41;
                            break;
                        case PortNumberEnum.port2:
                            transBit = 0x42;
                            break;
                        case PortNumberEnum.port3:
                            transBit = 0x44;
                            break;
                        case PortNumberEnum.port4:
                            transBit = 0x48;
                            break;

                    }
                    break;
                case PortNumberEnum.port4:
                    switch (y)
                    {

                        case PortNumberEnum.port1:
                            transBit = 0x81;
                            break;
                        case PortNumberEnum.port2:
                            transBit = 0x82;
                            break;
                        case PortNumberEnum.port3:
                            transBit = 0x84;
                            break;
                        case PortNumberEnum.port4:
                            transBit = 0x88;
                            break;

                    }
                    break;
            }
            return transBit;
        }

        /// <summary>
        /// Mask for the reflection term S_xx: the port's bit in both nibbles, so port3 gives 0x44.
        /// Any value other than the four ports returns 0.
        /// </summary>
        public static UInt16 GetReflectionBit(PortNumberEnum x)
        {
            UInt16 reflectionBit = 0x00;

            switch (x)
            {
                case PortNumberEnum.port1:
                    reflectionBit = 0x11;
                    break;
                case PortNumberEnum.port2:
                    reflectionBit = 0x22;
                    break;
                case PortNumberEnum.port3:
                    reflectionBit = 0x44;
                    break;
                case PortNumberEnum.port4:
                    reflectionBit = 0x88;
                    break;

            }

            return reflectionBit;
        }
        #endregion

        #endregion

    }
}
