/*
 * Translates middle-tier settings, traces and calibration state into the DSP constants a
 * measurement needs, and builds the sweep point lists the DSP works from. Most members are
 * stateless enum-to-enum switches. The translation group ORs 16-bit response masks from the
 * displayed traces of one port, adds MFGC and calibration-applied bits, clears two bits, and picks
 * a MEAS_PARAM through an ordered chain of AllOn tests where the first match wins. The list group
 * has a required call order: FindStepSize picks a step and point count, then
 * CalculatePositionalList fills the values and writes an end sentinel (9999f for float lists, -1
 * for double and int lists), and only then can the closest-value searches and index builders run,
 * since they stop at that sentinel. No fields are kept; all shared state lives in the lists, trace
 * collections and calibrator objects passed in, and the two list resizers lock on the list they
 * are given.
 */
using System;
using RalleRa;
using System.Collections.Generic;
using System.Diagnostics;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.MTEnum;
using VallaLio.Impl.PostProcessing;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using VallaLio.Impl.PostProcessing.Calibration;

namespace VallaLio.Impl.ActionClass
{
    /// <summary>A helper class for some of the action performed by the MiddleTier</summary>
    internal class ActionHelper
    {
        /// <summary>Gets the measurement direction</summary>
        /// <param name="traces">A trace collection</param>
        /// <returns>The measurement direction</returns>
        public static DspConst.MEASUREMENT_DIRECTION GetMeasurementDirection(ITraceCollection traces)
        {
            // Scans the displayed traces for forward and reverse evidence, then reduces the two
            // flags to one direction. Both seen gives NONE, reverse only gives REVERSE, and
            // anything else gives FORWARD, including the case where no trace is displayed.
            DspConst.MEASUREMENT_DIRECTION measDirect = DspConst.MEASUREMENT_DIRECTION.FORWARD;

            // Set by S11 or S21 S-parameters, or by user-defined responses driven from port 1.
            bool fwd = false;
            // Set by S22 or S12 S-parameters, or by user-defined responses driven from port 2.
            bool rev = false;

            // Only the first NumberOfDisplayTrace entries are visited; IsDisplay then filters out
            // the hidden ones among them.
            for (int i = 0; i < traces.NumberOfDisplayTrace; i++)
            {
                if (traces[i].IsDisplay == true)
                {
                    // The explicit cast throws InvalidCastException when the trace's response
                    // object is not a Response.
                    Response resp = (Response)traces[i].Response;
                    // S-parameters decide direction by their name; user-defined responses, handled
                    // below, decide it by their driving port.
                    if (resp is SParameter)
                    {
                        switch (resp.ParamName)
                        {
                            case ResponseEnum.S11:
                            case ResponseEnum.S21:
                                fwd = true;
                                break;
                            case ResponseEnum.S22:
                            case ResponseEnum.S12:
                                rev = true;
                                break;
                            // Any other S-parameter name leaves both flags as they are.
                            default:
                                break;
                        }
                    }
                    else if (resp is UserDefined)
                    {
                        // User-defined responses are classed by the port that drives them; ports
                        // other than 1 and 2 add nothing.
                        switch (resp.DrivingPort)
                        {
                            case PortNumberEnum.PORT_1:
                                fwd = true;
                                break;
                            case PortNumberEnum.PORT_2:
                                rev = true;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Example: displayed S11 and S12 set both flags, so the result is NONE; S22 alone
            // gives REVERSE; S21 alone gives FORWARD.
            if (fwd && rev)
            {
                measDirect = DspConst.MEASUREMENT_DIRECTION.NONE;
            }
            else if (rev)
            {
                measDirect = DspConst.MEASUREMENT_DIRECTION.REVERSE;
            }
            else
            {
                measDirect = DspConst.MEASUREMENT_DIRECTION.FORWARD;
            }
            return measDirect;
        }

        /// <summary> Gets the time stamp structure from the time stamp object</summary>
        /// <param name="timeStamp">The time stamp object</param>
        /// <returns>The time stamp structure</returns>
        public static DspConst.TIME_STAMP_STRUCT GetTimeStamp(ITimeStamp timeStamp)
        {
            // Copies the six calendar and clock fields one by one into a new DSP struct; the
            // source object is only read.
            DspConst.TIME_STAMP_STRUCT tStamp = new DspConst.TIME_STAMP_STRUCT();
            tStamp.Year = timeStamp.Year;
            tStamp.Month = timeStamp.Month;
            tStamp.Date = timeStamp.Date;
            tStamp.Hour = timeStamp.Hour;
            tStamp.Minute = timeStamp.Minute;
            tStamp.Second = timeStamp.Second;

            return tStamp;
        }

        /// <summary>
        /// helper function to safely reinitialize a list
        /// </summary>
        /// <param name="tempList">the list to be reinitialized</param>
        public static void ReinitializeList(List<int> tempList)
        {
            // Zeroes every entry in place. Count and Capacity stay as they were, so an empty list
            // is left untouched.
            for (int i = 0; i < tempList.Count; ++i)
            {
                tempList[i] = 0;
            }
        }

        /// <summary>
        /// helper function to safely resize a list and call TrimExcess on it to save space.
        /// set it to a certain quantity when done.
        /// </summary>
        /// <param name="size">the desired capacity of the list</param>
        /// <param name="list">the current list</param>
        /// <param name="init">default everything in the list to zeroes or chuck the existing ones?</param>
        public static void ComputeNewFreqIndexListSize(int size, bool init, List<int> list)
        {
            // Locks on the list object itself, so this only excludes other code that locks on the
            // same list instance. When size is above Count, every entry ends as 0 and Count equals
            // size. When size is below Count, the tail is cut, the kept entries are zeroed only if
            // init is true, and capacity may be trimmed. An equal size changes nothing.
            lock (list)
            {
                // cap is the requested element count, not a List capacity.
                int cap = size;
                List<int> temp = list;
                // Example: [5, 6, 7] with size 5 becomes [0, 0, 0, 0, 0]; init is not consulted in
                // this branch.
                if (cap > temp.Count)
                {
                    // The list is zeroed and grown to the requested size.
                    int len = (cap - temp.Count);
                    // we should reinitialize the positional values only if init is true. rest everything must be reinitialized to zero.
                    for (int i = 0; i < temp.Count; ++i)
                    {
                        temp[i] = 0;
                    }
                    // Appends len zeros so Count reaches exactly size.
                    for (int i = 0; i < len; ++i)
                    {
                        temp.Add(0);
                    }
                }
                else if (cap < temp.Count)
                {
                    // A negative size also makes cap smaller than Count, and RemoveRange then
                    // throws ArgumentOutOfRangeException for the negative start index.
                    int len = temp.Count - cap;
                    int st = cap;
                    // Removes everything from index size onward. Example: [5, 6, 7] with size 2
                    // and init false becomes [5, 6].
                    temp.RemoveRange(st, len);

                    // Only here does init matter: true zeroes the kept prefix, and false keeps its
                    // old values.
                    if (init == true)
                    {
                        for (int i = 0; i < temp.Count; ++i)
                        {
                            temp[i] = 0;
                        }
                    }

                    // HelperFunctions.CallTrimExcess decides whether the list is compacted. When
                    // it returns true, TrimExcess runs and Capacity is then set to Count, because
                    // TrimExcess on its own leaves the capacity alone when the list is already
                    // nearly full.
                    if (VallaLio.Impl.HelperFunctions.CallTrimExcess<int>(temp) == true)
                    {
                        temp.TrimExcess();
                        temp.Capacity = temp.Count;
                    }
                }
            }
        }

        /// <summary>
        /// helper function to safely resize a list and call TrimExcess on it to save space.
        /// set it to a certain quantity when done. PositionalList.
        /// </summary>
        /// <param name="size">the desired capacity of the list</param>
        /// <param name="list">the current list</param>
        public static void ComputeNewFreqListSize(int size, List<double> list)
        {
            // Delegates with 0.0 as the padding value.
            ComputeNewFreqListSize(size, list, 0.0);
        }

        /// <summary>
        /// helper function to safely resize a list and call TrimExcess on it to save space.
        /// set it to a certain quantity when done. PositionalList.
        /// </summary>
        /// <param name="size">the desired capacity of the list</param>
        /// <param name="list">the current list</param>
        /// <param name="dftVal">the default value to use to pad within the list</param>
        public static void ComputeNewFreqListSize(int size, List<double> list, double dftVal)
        {
            // Same locking and size rules as ComputeNewFreqIndexListSize, but for double entries
            // and with a chosen pad value. Growing writes dftVal into every existing entry and
            // into every new one. Example: [1.5, 2.5] with size 4 and dftVal 9 becomes [9, 9, 9,
            // 9].
            lock (list)
            {
                int cap = size;
                List<double> temp = list;
                if (cap > temp.Count)
                {
                    int len = (cap - temp.Count);
                    for (int i = 0; i < temp.Count; ++i)
                    {
                        temp[i] = dftVal;
                    }
                    for (int i = 0; i < len; ++i)
                    {
                        temp.Add(dftVal);
                    }
                }
                // This is a separate if, not an else-if. After the grow branch Count already
                // equals cap, so only a list that started longer than size enters here.
                if (cap < temp.Count)
                {
                    int len = temp.Count - cap;
                    int st = cap;
                    // Cuts the tail from index size onward; a negative size throws here.
                    temp.RemoveRange(st, len);

                    // After a shrink, every kept entry is set to 0.
                    for (int i = 0; i < temp.Count; ++i)
                    {
                        temp[i] = 0;
                    }
                    // Capacity is compacted to Count only when HelperFunctions.CallTrimExcess
                    // returns true.
                    if (VallaLio.Impl.HelperFunctions.CallTrimExcess<double>(temp) == true)
                    {
                        temp.TrimExcess();
                        temp.Capacity = temp.Count;
                    }
                }
            }
        }

        /// <summary> Returns the DSP model</summary>
        /// <param name="mod">The model</param>
        /// <returns>The DSP Model</returns>
        public static DspConst.MODEL_TYPE GetDspModel(MTEnum.Model mod)
        {
            // Maps the middle-tier model to the DSP model. SelfCal and any unlisted model both
            // come out as EXT_DC_MODEL.
            DspConst.MODEL_TYPE dspModel = DspConst.MODEL_TYPE.EXT_DC_MODEL;

            switch (mod)
            {
                case MTEnum.Model.Lucretia:
                    dspModel = DspConst.MODEL_TYPE.MBLUCRETIA_MODEL;
                    break;
                case MTEnum.Model.Krakatoa:
                    dspModel = DspConst.MODEL_TYPE.KRAKATOA_MODEL;
                    break;
                case MTEnum.Model.Drancy:
                    dspModel = DspConst.MODEL_TYPE.DRANCY_MODEL;
                    break;
                case MTEnum.Model.SelfCal:
                    dspModel = DspConst.MODEL_TYPE.EXT_DC_MODEL;
                    break;
                default:
                    break;
            }
            return (dspModel);
        }

        /// <summary>Returns the DSP ALC step corresponding to the middle tier enumeration</summary>
        /// <param name="type">The alc sequence type enum</param>
        /// <returns> The DSP ACL Step type </returns>
        public static DspConst.ALC_STEP_TYPE GetDSPAlcStep(ALCSequenceType type)
        {
            // Both GetDSPAlcStep overloads use one mapping. CalibratePower and any unlisted value
            // both yield BUILD_ALC_COEFFS, so the result alone cannot tell them apart.
            DspConst.ALC_STEP_TYPE dspALC_Step = DspConst.ALC_STEP_TYPE.BUILD_ALC_COEFFS;
            switch (type)
            {
                case ALCSequenceType.CalibratePower:
                    dspALC_Step = DspConst.ALC_STEP_TYPE.BUILD_ALC_COEFFS;
                    break;
                case ALCSequenceType.Read:
                    dspALC_Step = DspConst.ALC_STEP_TYPE.COLLECT_POWER_SENSOR_READINGS;
                    break;
                case ALCSequenceType.SaveTable:
                    dspALC_Step = DspConst.ALC_STEP_TYPE.SAVE_ALC_COEFFS;
                    break;
                case ALCSequenceType.Restore:
                    dspALC_Step = DspConst.ALC_STEP_TYPE.APPLY_COEFFS;
                    break;
                default:
                    break;
            }

            return dspALC_Step;
        }

        /// <summary>Returns the DSP ALC step corresponding to the middle tier enumeration</summary>
        /// <param name="type">The alc sequence type enum</param>
        /// <returns>The DSP ACL Step type</returns>
        public static DspConst.ALC_STEP_TYPE GetDSPAlcStep(ALCPartialType type)
        {
            // Same four-way mapping as the ALCSequenceType overload, applied to ALCPartialType.
            DspConst.ALC_STEP_TYPE dspALC_Step = DspConst.ALC_STEP_TYPE.BUILD_ALC_COEFFS;
            switch (type)
            {
                case ALCPartialType.CalibratePower:
                    dspALC_Step = DspConst.ALC_STEP_TYPE.BUILD_ALC_COEFFS;
                    break;
                case ALCPartialType.Read:
                    dspALC_Step = DspConst.ALC_STEP_TYPE.COLLECT_POWER_SENSOR_READINGS;
                    break;
                case ALCPartialType.SaveTable:
                    dspALC_Step = DspConst.ALC_STEP_TYPE.SAVE_ALC_COEFFS;
                    break;
                case ALCPartialType.Restore:
                    dspALC_Step = DspConst.ALC_STEP_TYPE.APPLY_COEFFS;
                    break;
                default:
                    break;
            }

            return dspALC_Step;
        }

        /// <summary>Converts the DSP sweep to MT sweep</summary>
        /// <param name="s">The DSP sweep type</param>
        /// <returns>The MiddleTier sweep type</returns>
        public static MTEnum.MeasureSweep ConvertDspSweepToMT(DspConst.SWEEP_NUM_TYPE s)
        {
            // Maps the sixteen DSP sweep slots one-to-one onto Sweep0 to Sweep15. A value outside
            // SWP_NUM_0 to SWP_NUM_15 falls through the switch and returns Sweep0.
            // TranslationTableWithExtTestSet uses this to tag a response with the slot it was
            // written to.
            MTEnum.MeasureSweep sw = MTEnum.MeasureSweep.Sweep0;
            switch (s)
            {
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_0:
                    sw = MeasureSweep.Sweep0;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_1:
                    sw = MeasureSweep.Sweep1;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_2:
                    sw = MeasureSweep.Sweep2;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_3:
                    sw = MeasureSweep.Sweep3;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_4:
                    sw = MeasureSweep.Sweep4;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_5:
                    sw = MeasureSweep.Sweep5;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_6:
                    sw = MTEnum.MeasureSweep.Sweep6;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_7:
                    sw = MTEnum.MeasureSweep.Sweep7;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_8:
                    sw = MTEnum.MeasureSweep.Sweep8;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_9:
                    sw = MTEnum.MeasureSweep.Sweep9;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_10:
                    sw = MTEnum.MeasureSweep.Sweep10;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_11:
                    sw = MTEnum.MeasureSweep.Sweep11;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_12:
                    sw = MTEnum.MeasureSweep.Sweep12;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_13:
                    sw = MTEnum.MeasureSweep.Sweep13;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_14:
                    sw = MTEnum.MeasureSweep.Sweep14;
                    break;
                case DspConst.SWEEP_NUM_TYPE.SWP_NUM_15:
                    sw = MTEnum.MeasureSweep.Sweep15;
                    break;
            }
            return sw;
        }

        /// <summary>Converts the middle tier port number to DSP port number</summary>
        /// <param name="port">The port number enum</param>
        /// <returns>The DSP port number</returns>
        public static DspConst.PORT_NUM_TYPE GetDSPPort(MTEnum.PortNumberEnum port)
        {
            // PORT_1 to PORT_4 map to DSP ports A to D in order; any other port value keeps the
            // initial A.
            DspConst.PORT_NUM_TYPE dspPort = DspConst.PORT_NUM_TYPE.A;
            switch (port)
            {
                case MTEnum.PortNumberEnum.PORT_1:
                    dspPort = DspConst.PORT_NUM_TYPE.A;
                    break;
                case MTEnum.PortNumberEnum.PORT_2:
                    dspPort = DspConst.PORT_NUM_TYPE.B;
                    break;
                case MTEnum.PortNumberEnum.PORT_3:
                    dspPort = DspConst.PORT_NUM_TYPE.C;
                    break;
                case MTEnum.PortNumberEnum.PORT_4:
                    dspPort = DspConst.PORT_NUM_TYPE.D;
                    break;
            }

            return dspPort;
        }

        /// <summary>Gets the numeric count for a channel type</summary>
        /// <param name="channelNum">The channel number enum</param>
        /// <returns> The DSP channel number </returns>
        public static DspConst.CHANNEL_TYPE GetDSPChannel(MTEnum.ChannelEnum channelNum)
        {
            // Only CHANNEL_1 is listed, and the starting value is also CHANNEL_1, so every input
            // returns CHANNEL_1.
            DspConst.CHANNEL_TYPE dspChanNum = DspConst.CHANNEL_TYPE.CHANNEL_1;

            switch (channelNum)
            {
                case MTEnum.ChannelEnum.CHANNEL_1:
                    dspChanNum = DspConst.CHANNEL_TYPE.CHANNEL_1;
                    break;
            }

            return dspChanNum;
        }

        /// <summary>Returns a middle tier ExtSrcEnum type from the given DSP EXTERNAL_SRCS</summary>
        /// <param name="srcNum">The EXTERNAL_SRCS enum</param>
        /// <returns>The external source enum</returns>
        public static MTEnum.ExtSrcEnum GetMTExtSrcEnum(DspConst.EXTERNAL_SRCS srcNum)
        {
            // SRCA to SRCD map to SrcA to SrcD. GetDSPExtSrcEnum below is the exact inverse, so a
            // round trip returns the starting value for these four. Unlisted values give SrcA.
            MTEnum.ExtSrcEnum srcVal = MTEnum.ExtSrcEnum.SrcA;
            switch (srcNum)
            {
                case DspConst.EXTERNAL_SRCS.SRCA:
                    srcVal = MTEnum.ExtSrcEnum.SrcA;
                    break;
                case DspConst.EXTERNAL_SRCS.SRCB:
                    srcVal = MTEnum.ExtSrcEnum.SrcB;
                    break;
                case DspConst.EXTERNAL_SRCS.SRCC:
                    srcVal = MTEnum.ExtSrcEnum.SrcC;
                    break;
                case DspConst.EXTERNAL_SRCS.SRCD:
                    srcVal = MTEnum.ExtSrcEnum.SrcD;
                    break;
            }

            return srcVal;
        }

        /// <summary>Returns a DSP EXTERNAL_SRCS type from the given middle tier ExtSrcEnum</summary>
        /// <param name="srcNum">The external source</param>
        /// <returns>The equivalent DSP EXTERNAL_SRCS</returns>
        public static DspConst.EXTERNAL_SRCS GetDSPExtSrcEnum(MTEnum.ExtSrcEnum srcNum)
        {
            // Inverse of GetMTExtSrcEnum; unlisted values give SRCA.
            DspConst.EXTERNAL_SRCS srcVal = DspConst.EXTERNAL_SRCS.SRCA;
            switch (srcNum)
            {
                case MTEnum.ExtSrcEnum.SrcA:
                    srcVal = DspConst.EXTERNAL_SRCS.SRCA;
                    break;
                case MTEnum.ExtSrcEnum.SrcB:
                    srcVal = DspConst.EXTERNAL_SRCS.SRCB;
                    break;
                case MTEnum.ExtSrcEnum.SrcC:
                    srcVal = DspConst.EXTERNAL_SRCS.SRCC;
                    break;
                case MTEnum.ExtSrcEnum.SrcD:
                    srcVal = DspConst.EXTERNAL_SRCS.SRCD;
                    break;
            }

            return srcVal;
        }

        /// <summary>Returns a middle tier DisplayInfo type from the given DSP DIF_INFO_DISPLAY_ID</summary>
        /// <param name="id">The DIF_INFO_DISPLAY_ID type to test</param>
        /// <returns>Returns a middle tier DisplayInfo type</returns>
        public static MTEnum.DisplayInfoType GetMTDisplayInfo(DspConst.DIF_INFO_DISPLAY_ID id)
        {
            // Channels 1 and 2 both give RP, channel 3 gives DC and channel 4 gives SP. Any other
            // id keeps DC, the same result as channel 3.
            MTEnum.DisplayInfoType dspInfoType = MTEnum.DisplayInfoType.DC;
            switch (id)
            {
                case DspConst.DIF_INFO_DISPLAY_ID.DIF_INFO_DISP_CHAN3:
                    dspInfoType = MTEnum.DisplayInfoType.DC;
                    break;
                case DspConst.DIF_INFO_DISPLAY_ID.DIF_INFO_DISP_CHAN1:
                case DspConst.DIF_INFO_DISPLAY_ID.DIF_INFO_DISP_CHAN2:
                    dspInfoType = MTEnum.DisplayInfoType.RP;
                    break;
                case DspConst.DIF_INFO_DISPLAY_ID.DIF_INFO_DISP_CHAN4:
                    dspInfoType = MTEnum.DisplayInfoType.SP;
                    break;
            }
            return dspInfoType;
        }

        /// <summary>Returns the DSP TBS_MODE type for the given middle tier TroubleShootingMode type</summary>
        /// <param name="mode">The TroubleShootingMode type</param>
        /// <returns>The DSP TBS_MODE type</returns>
        public static DspConst.TBS_MODE GetDSPTBSMode(MTEnum.TroubleShootingMode mode)
        {
            // Each TroubleShootingMode maps to the DSP TBS_MODE of the same name. An unlisted mode
            // keeps WRITE_B_RF_LOGIC_CONTROL_SWITCH_ALIAS, which is also the result of that mode's
            // own case, so an unmapped mode cannot be told apart from the return value.
            DspConst.TBS_MODE dspTBSMode = DspConst.TBS_MODE.WRITE_B_RF_LOGIC_CONTROL_SWITCH_ALIAS;

            switch (mode)
            {
                case TroubleShootingMode.Read_A_RF_Frontend_ALC_Strobe_Switch:
                    dspTBSMode = DspConst.TBS_MODE.READ_A_RF_FRONTEND_ALC_STROBE_SWITCH;
                    break;
                case TroubleShootingMode.Write_A_RF_Logic_Control_Switch:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_A_RF_LOGIC_CONTROL_SWITCH;
                    break;
                case TroubleShootingMode.Read_A_RF_Frontend_ALC_Strobe_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.READ_A_RF_FRONTEND_ALC_STROBE_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Write_A_RF_Logic_Control_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_A_RF_LOGIC_CONTROL_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Read_Lo2_Frontend_ALC_Strobe_Switch:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO2_FRONTEND_ALC_STROBE_SWITCH;
                    break;
                case TroubleShootingMode.Write_Lo2_Logic_Control_Switch:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO2_LOGIC_CONTROL_SWITCH;
                    break;
                case TroubleShootingMode.Read_Lo2_Frontend_ALC_Strobe_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO2_FRONTEND_ALC_STROBE_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Write_Lo2_Logic_Control_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO2_LOGIC_CONTROL_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Read_B_RF_Frontend_ALC_Strobe_Switch:
                    dspTBSMode = DspConst.TBS_MODE.READ_B_RF_FRONTEND_ALC_STROBE_SWITCH;
                    break;
                case TroubleShootingMode.Write_B_RF_Logic_Control_Switch:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_B_RF_LOGIC_CONTROL_SWITCH;
                    break;
                case TroubleShootingMode.Read_B_RF_Frontend_ALC_Strobe_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.READ_B_RF_FRONTEND_ALC_STROBE_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Write_B_RF_Logic_Control_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_B_RF_LOGIC_CONTROL_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Read_C_RF_Frontend_ALC_Strobe_Switch:
                    dspTBSMode = DspConst.TBS_MODE.READ_C_RF_FRONTEND_ALC_STROBE_SWITCH;
                    break;
                case TroubleShootingMode.Write_C_RF_Logic_Control_Switch:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_C_RF_LOGIC_CONTROL_SWITCH;
                    break;
                case TroubleShootingMode.Read_C_RF_Frontend_ALC_Strobe_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.READ_C_RF_FRONTEND_ALC_STROBE_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Write_C_RF_Logic_Control_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_C_RF_LOGIC_CONTROL_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Read_Lo1_Frontend_ALC_Strobe_Switch:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO1_FRONTEND_ALC_STROBE_SWITCH;
                    break;
                case TroubleShootingMode.Write_Lo1_Logic_Control_Switch:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO1_LOGIC_CONTROL_SWITCH;
                    break;
                case TroubleShootingMode.Read_Lo1_Frontend_ALC_Strobe_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO1_FRONTEND_ALC_STROBE_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Write_Lo1_Logic_Control_Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO1_LOGIC_CONTROL_SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Read_Lo1_Frontend_ALC_Level_DAC__Switch:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO1_FRONTEND_ALC_LEVEL_DAC__SWITCH;
                    break;
                case TroubleShootingMode.Write_Lo1_Frontend_ALC_Level_DAC__Switch:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO1_FRONTEND_ALC_LEVEL_DAC__SWITCH;
                    break;
                case TroubleShootingMode.Read_Lo1_Frontend_ALC_Level_DAC__Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO1_FRONTEND_ALC_LEVEL_DAC__SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Write_Lo1_Frontend_ALC_Level_DAC__Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO1_FRONTEND_ALC_LEVEL_DAC__SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Read_Lo2_Frontend_ALC_Level_DAC__Switch:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO2_FRONTEND_ALC_LEVEL_DAC__SWITCH;
                    break;
                case TroubleShootingMode.Write_Lo2_Frontend_ALC_Level_DAC__Switch:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO2_FRONTEND_ALC_LEVEL_DAC__SWITCH;
                    break;
                case TroubleShootingMode.Read_Lo2_Frontend_ALC_Level_DAC__Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO2_FRONTEND_ALC_LEVEL_DAC__SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Write_Lo2_Frontend_ALC_Level_DAC__Switch_Alias:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO2_FRONTEND_ALC_LEVEL_DAC__SWITCH_ALIAS;
                    break;
                case TroubleShootingMode.Read_Back_Edge_Occurred_Flags:
                    dspTBSMode = DspConst.TBS_MODE.READ_BACK_EDGE_OCCURRED_FLAGS;
                    break;
                case TroubleShootingMode.Reset_Counter_With_Sec_Periodic_Event:
                    dspTBSMode = DspConst.TBS_MODE.RESET_COUNTER_WITH_SEC_PERIODIC_EVENT;
                    break;
                case TroubleShootingMode.Read_Input_Port_HMC_Logic_Control_Value:
                    dspTBSMode = DspConst.TBS_MODE.READ_INPUT_PORT_HMC_LOGIC_CONTROL_VALUE;
                    break;
                case TroubleShootingMode.Read_Input_Port_Value:
                    dspTBSMode = DspConst.TBS_MODE.READ_INPUT_PORT_VALUE;
                    break;
                case TroubleShootingMode.Perform_Reset:
                    dspTBSMode = DspConst.TBS_MODE.PERFORM_RESET;
                    break;
                case TroubleShootingMode.Perform_Reset_All:
                    dspTBSMode = DspConst.TBS_MODE.PERFORM_RESET_ALL;
                    break;
                case TroubleShootingMode.Rx_Loop_Through_Test:
                    dspTBSMode = DspConst.TBS_MODE.RX_LOOP_THROUGH_TEST;
                    break;
                case TroubleShootingMode.Tx_Loop_Through_Test:
                    dspTBSMode = DspConst.TBS_MODE.TX_LOOP_THROUGH_TEST;
                    break;
                case TroubleShootingMode.Set_Guarded_Truck_Test_Volatile:
                    dspTBSMode = DspConst.TBS_MODE.SET_GUARDED_TRUCK_TEST_VOLATILE;
                    break;
                case TroubleShootingMode.Set_Guarded_Truck_Test_Non_Volatile:
                    dspTBSMode = DspConst.TBS_MODE.SET_GUARDED_TRUCK_TEST_NON_VOLATILE;
                    break;
                case TroubleShootingMode.FPGA_Fail_Test:
                    dspTBSMode = DspConst.TBS_MODE.FPGA_FAIL_TEST;
                    break;
                case TroubleShootingMode.FLEX_FPGA_Register_Monitoring:
                    dspTBSMode = DspConst.TBS_MODE.FLEX_FPGA_REGISTER_MONITORING;
                    break;
                case TroubleShootingMode.Read_Sampler_Temperature:
                    dspTBSMode = DspConst.TBS_MODE.READ_SAMPLER_TEMPERATURE;
                    break;
                case TroubleShootingMode.Read_LO_Frontend_ALC_PSD:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO_FRONTEND_ALC_PSD;
                    break;
                case TroubleShootingMode.Write_LO_Frontend_ALC_PSD:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO_FRONTEND_ALC_PSD;
                    break;
                case TroubleShootingMode.Read_LO_Frontend_Voltage_Status:
                    dspTBSMode = DspConst.TBS_MODE.READ_LO_FRONTEND_VOLTAGE_STATUS;
                    break;
                case TroubleShootingMode.Write_LO_Frontend_Voltage_Status:
                    dspTBSMode = DspConst.TBS_MODE.WRITE_LO_FRONTEND_VOLTAGE_STATUS;
                    break;
                case TroubleShootingMode.Get_DSP_Version:
                    dspTBSMode = DspConst.TBS_MODE.GET_DSP_VERSION;
                    break;
                case TroubleShootingMode.Get_Last_Reset_Type:
                    dspTBSMode = DspConst.TBS_MODE.GET_LAST_RESET_TYPE;
                    break;

                default:
                    break;
            }
            return (dspTBSMode);
        }

        /// <summary>Gets the DSP rf band switch type</summary>
        /// <param name="type">The rf band switch type</param>
        /// <returns>The DSP version of the switch type</returns>
        public static DspConst.RF_BANDSWITCH_TYPE GetDSPRFBandswitchType(RFBandSwitchTypeEnum type)
        {
            // The four band-switch modes map by name; an unlisted value stays SWITCH_AUTO, the
            // same as Auto.
            DspConst.RF_BANDSWITCH_TYPE rfBandSwitchType = DspConst.RF_BANDSWITCH_TYPE.SWITCH_AUTO;
            switch (type)
            {
                case RFBandSwitchTypeEnum.Auto:
                    rfBandSwitchType = DspConst.RF_BANDSWITCH_TYPE.SWITCH_AUTO;
                    break;
                case RFBandSwitchTypeEnum.ForceHigh:
                    rfBandSwitchType = DspConst.RF_BANDSWITCH_TYPE.SWITCH_FORCE_HIGH_BAND;
                    break;
                case RFBandSwitchTypeEnum.ForceLow:
                    rfBandSwitchType = DspConst.RF_BANDSWITCH_TYPE.SWITCH_FORCE_LOW_BAND;
                    break;
                case RFBandSwitchTypeEnum.Muted:
                    rfBandSwitchType = DspConst.RF_BANDSWITCH_TYPE.SWITCH_MUTED;
                    break;
            }

            return rfBandSwitchType;
        }

        /// <summary>Returns the DSP TBS READ/WRITE Latch address value corresponding to the middle tier enumeration</summary>
        /// <param name="address">The read latch address</param>
        /// <returns> The DSP read latch address </returns>
        public static DspConst.TBS_READ_LATCH_ADDR_TYPE GetDSPTBSReadLatchAddress(ReadLatchAddressEnum address)
        {
            // Maps each read-latch name to a fixed DSP address. The address numbers do not follow
            // the order of the cases, so each pairing has to be read from the table itself.
            // Unlisted values give ADDR_0, the same as Undefine.
            DspConst.TBS_READ_LATCH_ADDR_TYPE dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_0;

            switch (address)
            {
                case ReadLatchAddressEnum.A_RF_FRONTEND:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_7;
                    break;
                case ReadLatchAddressEnum.Cal:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_1;
                    break;
                case ReadLatchAddressEnum.B_RF_FRONTEND:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_8;
                    break;
                case ReadLatchAddressEnum.Backplane:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_2;
                    break;
                case ReadLatchAddressEnum.Undefine:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_0;
                    break;
                case ReadLatchAddressEnum.LO2_FRONTEND:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_3;
                    break;
                case ReadLatchAddressEnum.LO1_FRONTEND:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_4;
                    break;
                case ReadLatchAddressEnum.LO2_ALC_POLARITY:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_5;
                    break;
                case ReadLatchAddressEnum.LO1_ALC_POLARITY:
                    dspReadLatchAddr = DspConst.TBS_READ_LATCH_ADDR_TYPE.ADDR_6;
                    break;

                default:
                    break;
            }
            return (dspReadLatchAddr);
        }

        /// <summary>Returns the DSP TBS READ/WRITE Latch address value corresponding to the middle tier enumeration</summary>
        /// <param name="address">The write latch address</param>
        /// <returns> The DSP write latch address </returns>
        public static DspConst.TBS_WRITE_LATCH_ADDR_TYPE GetDSPTBSWriteLatchAddress(WriteLatchAddressEnum address)
        {
            // Maps write-latch names to DSP addresses between ADDR_1 and ADDR_30 as listed. The
            // numbering does not follow case order; for example B_RF_AIR_RELAY is ADDR_2 while
            // B_RF_THRU_RELAY is ADDR_30. An unlisted value keeps ADDR_1, which is also the
            // address of A_RF_FRONTEND.
            DspConst.TBS_WRITE_LATCH_ADDR_TYPE dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_1;

            switch (address)
            {
                case WriteLatchAddressEnum.A_RF_FRONTEND_ALC_CHAN:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_11;
                    break;
                case WriteLatchAddressEnum.A_RF_FRONTEND_ATTEN1:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_12;
                    break;
                case WriteLatchAddressEnum.A_RF_FRONTEND_ATTEN2:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_13;
                    break;
                case WriteLatchAddressEnum.A_RF_FRONTEND_STROBE:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_14;
                    break;
                case WriteLatchAddressEnum.A_RF_AIR_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_15;
                    break;
                case WriteLatchAddressEnum.A_RF_THRU_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_16;
                    break;
                case WriteLatchAddressEnum.A_RF_FIXED_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_17;
                    break;
                case WriteLatchAddressEnum.A_RF_STEP_NETWORK_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_18;
                    break;
                case WriteLatchAddressEnum.A_RF_STEP_NETWORK_STROBE:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_19;
                    break;
                case WriteLatchAddressEnum.A_RF_FRONTEND:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_1;
                    break;
                case WriteLatchAddressEnum.LO2_FRONTEND_ALC_CHAN:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_20;
                    break;
                case WriteLatchAddressEnum.LO2_FRONTEND_ATTEN1:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_21;
                    break;
                case WriteLatchAddressEnum.LO2_FRONTEND_ATTEN2:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_22;
                    break;
                case WriteLatchAddressEnum.LO2_FRONTEND_STROBE:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_23;
                    break;
                case WriteLatchAddressEnum.LO2_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_24;
                    break;
                case WriteLatchAddressEnum.LO1_RF_AUX_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_25;
                    break;
                case WriteLatchAddressEnum.B_RF_FRONTEND_ALC_CHAN:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_26;
                    break;
                case WriteLatchAddressEnum.B_RF_FRONTEND_ATTEN1:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_27;
                    break;
                case WriteLatchAddressEnum.B_RF_FRONTEND_ATTEN2:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_28;
                    break;
                case WriteLatchAddressEnum.B_RF_FRONTEND_STROBE:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_29;
                    break;
                case WriteLatchAddressEnum.B_RF_AIR_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_2;
                    break;
                case WriteLatchAddressEnum.B_RF_THRU_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_30;
                    break;
                case WriteLatchAddressEnum.B_RF_FIXED_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_3;
                    break;
                case WriteLatchAddressEnum.B_RF_STEP_RELAY:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_4;
                    break;
                case WriteLatchAddressEnum.B_RF_STEP_STROBE:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_5;
                    break;
                case WriteLatchAddressEnum.B_RF_FRONTEND:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_6;
                    break;
                case WriteLatchAddressEnum.C_RF_FRONTEND_ALC_CHAN:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_7;
                    break;
                case WriteLatchAddressEnum.C_RF_FRONTEND_ATTEN1:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_8;
                    break;
                case WriteLatchAddressEnum.C_RF_FRONTEND_ATTEN2:
                    dspWriteLatchAddr = DspConst.TBS_WRITE_LATCH_ADDR_TYPE.ADDR_9;
                    break;

                default:
                    break;
            }
            return (dspWriteLatchAddr);
        }

        /// <summary>Returns a IF measurement bandwidth from DSP IF measurement bandwidth type</summary>
        /// <param name="type">The IF measurement bandwidth type</param>
        /// <returns>The dsp IF measurement bandwidth</returns>
        public static DspConst.IF_MEAS_BAND_TYPE GetDSPIFMeasBandType(IFMeasBandEnum type)
        {
            DspConst.IF_MEAS_BAND_TYPE ifMeasBandType = DspConst.IF_MEAS_BAND_TYPE.IF_MEAS_BAND_WIDE;
            switch (type)
            {
                case IFMeasBandEnum.WIDE:
                    ifMeasBandType = DspConst.IF_MEAS_BAND_TYPE.IF_MEAS_BAND_MEDI;
                    break;
                case IFMeasBandEnum.MEDI:
                    ifMeasBandType = DspConst.IF_MEAS_BAND_TYPE.IF_MEAS_BAND_WIDE;
                    break;
                case IFMeasBandEnum.NARROW:
                    ifMeasBandType = DspConst.IF_MEAS_BAND_TYPE.IF_MEAS_BAND_NARROW;
                    break;
                default:
                    // Unlisted values fall back to IF_MEAS_BAND_WIDE, the same value as the
                    // initialiser.
                    ifMeasBandType = DspConst.IF_MEAS_BAND_TYPE.IF_MEAS_BAND_WIDE;
                    break;
            }

            return ifMeasBandType;
        }

        /// <summary>Returns the DSP IF Analog Digital frequency type from the middle tier frequency type</summary>
        /// <param name="type">The IF Analog Digital frequency type</param>
        /// <returns>The DSP IF Analog Digital frequency type</returns>
        public static DspConst.IF_AD_FREQ_TYPE GetDSPIFAnalogDigitalFreqType(IFAnalogDigitalFreqEnum type)
        {
            // The six listed values map by name; unlisted values keep AUTO_35M35M, the same as
            // Auto35M35M.
            DspConst.IF_AD_FREQ_TYPE ifAnalogDigitalFreqType = DspConst.IF_AD_FREQ_TYPE.AUTO_35M35M;
            switch (type)
            {
                case IFAnalogDigitalFreqEnum.Auto50M50M:
                    ifAnalogDigitalFreqType = DspConst.IF_AD_FREQ_TYPE.AUTO_50M50M;
                    break;
                case IFAnalogDigitalFreqEnum.Auto70M35M:
                    ifAnalogDigitalFreqType = DspConst.IF_AD_FREQ_TYPE.AUTO_70M35M;
                    break;
                case IFAnalogDigitalFreqEnum.Auto70M70M:
                    ifAnalogDigitalFreqType = DspConst.IF_AD_FREQ_TYPE.AUTO_70M70M;
                    break;
                case IFAnalogDigitalFreqEnum.Auto35M35M:
                    ifAnalogDigitalFreqType = DspConst.IF_AD_FREQ_TYPE.AUTO_35M35M;
                    break;
                case IFAnalogDigitalFreqEnum.Fix70M35M:
                    ifAnalogDigitalFreqType = DspConst.IF_AD_FREQ_TYPE.FIX_70M35M;
                    break;
                case IFAnalogDigitalFreqEnum.Fix35M35M:
                    ifAnalogDigitalFreqType = DspConst.IF_AD_FREQ_TYPE.FIX_35M35M;
                    break;
                default:
                    break;
            }

            return ifAnalogDigitalFreqType;
        }

        /// <summary>Gets the corresponding DSP sweep delay type for a given middle tier sweep delay type</summary>
        /// <param name="type">The sweep delay type enum</param>
        /// <returns>The corresponding DSP sweep delay type</returns>
        public static DspConst.SWEEP_DELAY_TYPE GetDSPSweepDelayType(SweepDelayType type)
        {
            // Delay maps to DELAY_ONLY, Ramp to RAMP_ONLY and Delay_Ramp to DELAY_RAMP; None and
            // unlisted values give NONE.
            DspConst.SWEEP_DELAY_TYPE dspSweepType = DspConst.SWEEP_DELAY_TYPE.NONE;
            switch (type)
            {
                case SweepDelayType.None:
                    dspSweepType = DspConst.SWEEP_DELAY_TYPE.NONE;
                    break;
                case SweepDelayType.Delay_Ramp:
                    dspSweepType = DspConst.SWEEP_DELAY_TYPE.DELAY_RAMP;
                    break;
                case SweepDelayType.Delay:
                    dspSweepType = DspConst.SWEEP_DELAY_TYPE.DELAY_ONLY;
                    break;
                case SweepDelayType.Ramp:
                    dspSweepType = DspConst.SWEEP_DELAY_TYPE.RAMP_ONLY;
                    break;
                default:
                    dspSweepType = DspConst.SWEEP_DELAY_TYPE.NONE;
                    break;
            }

            return dspSweepType;
        }

        /// <summary>Gets the DSP IF bandwidth value for the corresponding Middle Tier IF BW enum type</summary>
        /// <param name="ifbw">The MT IFBWEnum type</param>
        /// <returns> The corresponding DSP IF BW value</returns>
        public static int GetDSPIFBW(IFBWEnum ifbw)
        {
            // Returns the bandwidth as a whole number of hertz. Each HzToN-kHz value is N times
            // 1000, HzTo1MHz is 1,000,000, and each plain HzN value is N. Example: HzTo70kHz gives
            // 70,000. An unlisted value returns 0.
            int retVal = 0;
            switch (ifbw)
            {
                case IFBWEnum.Hz100:
                    retVal = 100;
                    break;
                case IFBWEnum.HzTo100kHz:
                    retVal = 100 * 1000;
                    break;
                case IFBWEnum.Hz10:
                    retVal = 10;
                    break;
                case IFBWEnum.HzTo10kHz:
                    retVal = 10 * 1000;
                    break;
                case IFBWEnum.Hz1:
                    retVal = 1;
                    break;
                case IFBWEnum.HzTo1kHz:
                    retVal = 1 * 1000;
                    break;
                case IFBWEnum.HzTo1MHz:
                    // The largest value here, 1,000,000, fits well within an int.
                    retVal = 1 * 1000 * 1000;
                    break;
                case IFBWEnum.Hz700:
                    retVal = 700;
                    break;
                case IFBWEnum.HzTo700kHz:
                    retVal = 700 * 1000;
                    break;
                case IFBWEnum.Hz70:
                    retVal = 70;
                    break;
                case IFBWEnum.HzTo70kHz:
                    retVal = 70 * 1000;
                    break;
                case IFBWEnum.Hz7:
                    retVal = 7;
                    break;
                case IFBWEnum.HzTo7kHz:
                    retVal = 7 * 1000;
                    break;
                case IFBWEnum.Hz500:
                    retVal = 500;
                    break;
                case IFBWEnum.HzTo500kHz:
                    retVal = 500 * 1000;
                    break;
                case IFBWEnum.Hz50:
                    retVal = 50;
                    break;
                case IFBWEnum.HzTo50kHz:
                    retVal = 50 * 1000;
                    break;
                case IFBWEnum.Hz5:
                    retVal = 5;
                    break;
                case IFBWEnum.HzTo5kHz:
                    retVal = 5 * 1000;
                    break;
                case IFBWEnum.Hz300:
                    retVal = 300;
                    break;
                case IFBWEnum.HzTo300kHz:
                    retVal = 300 * 1000;
                    break;
                case IFBWEnum.Hz30:
                    retVal = 30;
                    break;
                case IFBWEnum.HzTo30kHz:
                    retVal = 30 * 1000;
                    break;
                case IFBWEnum.Hz3:
                    retVal = 3;
                    break;
                case IFBWEnum.HzTo3kHz:
                    retVal = 3 * 1000;
                    break;
            }
            return retVal;
        }

        /// <summary>Gets the DSP sweep type based on the middle tier sweep types</summary>
        /// <param name="type">The middle tier sweep type</param>
        /// <returns>The corresonding DSP sweep type</returns>
        public static DspConst.SWEEP_TYPE GetDSPSweepType(SweepTypeEnum type)
        {
            // The six sweep types map by name; unlisted values fall back to LINEAR_SWEEP.
            DspConst.SWEEP_TYPE sweepType = DspConst.SWEEP_TYPE.LINEAR_SWEEP;
            switch (type)
            {
                case SweepTypeEnum.Linear:
                    sweepType = DspConst.SWEEP_TYPE.LINEAR_SWEEP;
                    break;
                case SweepTypeEnum.Log:
                    sweepType = DspConst.SWEEP_TYPE.LOG_SWEEP;
                    break;
                case SweepTypeEnum.Power:
                    sweepType = DspConst.SWEEP_TYPE.POWER_SWEEP;
                    break;
                case SweepTypeEnum.List:
                    sweepType = DspConst.SWEEP_TYPE.LIST_SWEEP;
                    break;
                case SweepTypeEnum.Segmented:
                    sweepType = DspConst.SWEEP_TYPE.SEGMENTED_SWEEP;
                    break;
                case SweepTypeEnum.CW:
                    sweepType = DspConst.SWEEP_TYPE.CW_SWEEP;
                    break;
                default:
                    sweepType = DspConst.SWEEP_TYPE.LINEAR_SWEEP;
                    break;
            }
            return sweepType;
        }

        /// <summary>This function returns the different measurement parameters for a single sweep</summary>
        /// <param name="port">the port on which the measurement is being conducted</param>
        /// <param name="traces">list of traces</param>
        /// <param name="isTR">tells us whether the entire system is TR</param>
        /// <param name="rf">the point to the rf object</param>
        /// <returns>The dsp measurement parameter associated with this port and trace-collection.</returns>
        public static DspConst.MEAS_PARAM TranslationTable(PortNumberEnum port, ITraceCollection traces, bool isTR, IRFCalibrator rf)
        {
            // Builds one DSP measurement parameter for a single sweep on the given port. Every
            // displayed trace ORs its response mask for that port into bit, plus MFGC bits when
            // MFGC is on. Two bits are then cleared, calibration-applied bits are ORed in on TR
            // systems, and the first AllOn test that passes picks the result.
            UInt16 bit = 0;

            // Result when none of the tests below passes.
            DspConst.MEAS_PARAM ret = DspConst.MEAS_PARAM.S11_A;

            // Only the first NumberOfDisplayTrace entries are considered, and hidden ones among
            // them add nothing.
            for (int i = 0; i < traces.NumberOfDisplayTrace; i++)
            {
                if (traces[i].IsDisplay == true)
                {
                    Response resp = (Response)traces[i].Response;

                    // Mixed-mode responses keep one bit-field array per sweep. Only the first
                    // array is used in this single-sweep translation; it is the same array
                    // TranslationTableWithExtTestSet routes to its first sweep.
                    if (resp.ParamName == ResponseEnum.MixedMode)
                    {
                        // The port's numeric value indexes the bit-field array, so each PORT_n
                        // must correspond to a valid slot there.
                        bit |= ((MixedModeResponse)resp).BitFieldCollection[0][(int)port].Mask;
                    }
                    else
                    {
                        // Non-mixed responses contribute their single per-port mask. The driving
                        // port is not checked here, unlike in the external-test-set path, so every
                        // displayed response counts.
                        bit |= resp.BitField[(int)port].Mask;
                    }
                    // MFGC bits depend on the MFGC's own measurement parameter and are added only
                    // for a matching driving port; see CheckMFGCMeasurementParam.
                    if ((traces[i].MFGC != null) && (traces[i].MFGC.IsOn == true))
                    {

                        bit |= CheckMFGCMeasurementParam(traces[i].MFGC, port);
                    }
                }
            }

            // 0xFEFF has only bit 8 (value 256) cleared, so this AND drops that one bit and keeps
            // the other fifteen.
            bit &= 0xFEFF;    //remove bits for domain1 and domain2 as those are metatrace items, not separate measurements themselves.
            // 0xFDFF likewise drops only bit 9 (value 512). Both clears run before the calibration
            // bits are ORed in, so calibration bits in these two positions survive.
            bit &= 0xFDFF;    //remove width setting change measurement

            if (isTR == true)
            {
                // On transmission/reflection systems the bits of the active calibration are added.
                // CheckTRCalType returns 0 when CalStatus is false.
                bit |= CheckTRCalType(port, rf);
            }

            // The tests below run in a fixed order and the first one AllOn accepts wins, so
            // reordering them changes the parameter chosen for overlapping masks. For example, 51
            // is tried before 49 and 50. The ParamDefEnum tests come last, so they only decide
            // when none of the numeric values matched.
            ResponseTableBitField bf = new ResponseTableBitField(bit);

            if (bf.AllOn(51) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A;
            }
            else if (bf.AllOn(49) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A;
            }
            else if (bf.AllOn(50) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A;
            }
            else if (bf.AllOn(19) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A;
            }
            else if (bf.AllOn(35) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A;
            }
            else if (bf.AllOn(17) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A;
            }
            else if (bf.AllOn(33) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A;
            }
            else if (bf.AllOn(18) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A;
            }
            else if (bf.AllOn(34) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A;
            }
            else if (bf.AllOn(3) == true)    //a aux
            {
                ret = DspConst.MEAS_PARAM.BADIV_A; //aux a
            }
            else if (bf.AllOn(48) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A;
            }
            else if (bf.AllOn(ParamDefEnum.a) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A;
            }
            else if (bf.AllOn(ParamDefEnum.b_) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A;
            }
            else if (bf.AllOn(ParamDefEnum.a1) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A;
            }
            else if (bf.AllOn(ParamDefEnum.a2) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A;
            }
            else
            {
                ret = DspConst.MEAS_PARAM.S11_A;
            }

            return ret;
        }

        /// <summary>This funciton is used to return appropriate measParams for external testsets</summary>
        /// <param name="result">result the bitfield for a single response</param>
        /// <param name="port">trhe port on which measurements are being performed</param>
        /// <returns>The appropriate measurement parameter based on the measurements</returns>
        private static DspConst.MEAS_PARAM GetMeasParamWithExtTestSet(UInt16 result, PortNumberEnum port)
        {
            // Maps one sweep's combined 16-bit mask to a DSP parameter for systems with an
            // external test set. The tests form a single priority chain: the first AllOn that
            // passes decides, so values listed earlier shadow later ones that AllOn would also
            // accept. The port only matters in the branches that test it: 48, 65, 129, 80, 144,
            // 96, 160 and 192, and the ParamDefEnum a1, a2, b1 and b2 tests. In those branches
            // PORT_2 selects a different parameter from the other ports.
            DspConst.MEAS_PARAM ret = DspConst.MEAS_PARAM.S11_A;

            // Wraps the raw mask so the AllOn tests can be applied to it; the mask value itself is
            // not changed.
            ResponseTableBitField bf = new ResponseTableBitField(result);

            // The first six groups each map to the D1 to D6 variants of one parameter, in the
            // order the values are listed.
            if (bf.AllOn(53) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_D1;
            }
            else if (bf.AllOn(85) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_D2;
            }
            else if (bf.AllOn(149) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_D3;
            }
            else if (bf.AllOn(101) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_D4;
            }
            else if (bf.AllOn(165) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_D5;
            }
            else if (bf.AllOn(197) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_D6;
            }
            else if (bf.AllOn(57) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A_D1;
            }
            else if (bf.AllOn(89) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A_D2;
            }
            else if (bf.AllOn(153) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A_D3;
            }
            else if (bf.AllOn(105) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A_D4;
            }
            else if (bf.AllOn(169) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A_D5;
            }
            else if (bf.AllOn(201) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A_D6;
            }
            else if (bf.AllOn(54) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A_D1;
            }
            else if (bf.AllOn(86) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A_D2;
            }
            else if (bf.AllOn(150) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A_D3;
            }
            else if (bf.AllOn(102) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A_D4;
            }
            else if (bf.AllOn(166) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A_D5;
            }
            else if (bf.AllOn(198) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A_D6;
            }
            else if (bf.AllOn(58) == true)
            {
                ret = DspConst.MEAS_PARAM.AB_A_D1;
            }
            else if (bf.AllOn(90) == true)
            {
                ret = DspConst.MEAS_PARAM.AB_A_D2;
            }
            else if (bf.AllOn(154) == true)
            {
                ret = DspConst.MEAS_PARAM.AB_A_D3;
            }
            else if (bf.AllOn(106) == true)
            {
                ret = DspConst.MEAS_PARAM.AB_A_D4;
            }
            else if (bf.AllOn(170) == true)
            {
                ret = DspConst.MEAS_PARAM.AB_A_D5;
            }
            else if (bf.AllOn(202) == true)
            {
                ret = DspConst.MEAS_PARAM.AB_A_D6;
            }
            else if (bf.AllOn(49) == true)
            {
                ret = DspConst.MEAS_PARAM.S21_A_D1;
            }
            else if (bf.AllOn(81) == true)
            {
                ret = DspConst.MEAS_PARAM.S21_A_D2;
            }
            else if (bf.AllOn(145) == true)
            {
                ret = DspConst.MEAS_PARAM.S21_A_D3;
            }
            else if (bf.AllOn(97) == true)
            {
                ret = DspConst.MEAS_PARAM.S21_A_D4;
            }
            else if (bf.AllOn(161) == true)
            {
                ret = DspConst.MEAS_PARAM.S21_A_D5;
            }
            else if (bf.AllOn(193) == true)
            {
                ret = DspConst.MEAS_PARAM.S21_A_D6;
            }
            else if (bf.AllOn(50) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D1;
            }
            else if (bf.AllOn(82) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D2;
            }
            else if (bf.AllOn(146) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D3;
            }
            else if (bf.AllOn(98) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D4;
            }
            else if (bf.AllOn(162) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D5;
            }
            else if (bf.AllOn(194) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D6;
            }
            else if (bf.AllOn(52) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D1;
            }
            else if (bf.AllOn(84) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D2;
            }
            else if (bf.AllOn(148) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D3;
            }
            else if (bf.AllOn(100) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D4;
            }
            else if (bf.AllOn(164) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D5;
            }
            else if (bf.AllOn(196) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D6;
            }
            else if (bf.AllOn(56) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D1;
            }
            else if (bf.AllOn(88) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D2;
            }
            else if (bf.AllOn(152) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D3;
            }
            else if (bf.AllOn(104) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D4;
            }
            else if (bf.AllOn(168) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D5;
            }
            else if (bf.AllOn(200) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D6;
            }
            else if (bf.AllOn(3) == true)    //a aux
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_AUX; //aux a
            }
            else if (bf.AllOn(12) == true)
            {
                ret = DspConst.MEAS_PARAM.D1_AUX;
            }
            else if (bf.AllOn(17) == true)
            {
                if (port != PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D2;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D2;
                }
            }
            else if (bf.AllOn(33) == true)
            {
                if (port != PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D4;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D4;
                }
            }
            else if (bf.AllOn(18) == true)
            {
                if (port != PortNumberEnum.PORT_1)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D2;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D2;
                }
            }
            else if (bf.AllOn(34) == true)
            {
                if (port != PortNumberEnum.PORT_1)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D4;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D4;
                }
            }
            else if (bf.AllOn(3) == true)      //a aux
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_AUX;		//aux a
            }
            else if (bf.AllOn(48) == true)
            {
                // Example: a mask first accepted by the 48 test gives S12_A_D1 on PORT_2 and
                // S21_A_D1 on any other port.
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D1;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D1;
                }
            }
            else if (bf.AllOn(65) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D4;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D2;
                }
            }
            else if (bf.AllOn(129) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D5;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D3;
                }
            }
            else if (bf.AllOn(66) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D2;
            }
            else if (bf.AllOn(130) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D3;
            }
            else if (bf.AllOn(20) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D2;
            }
            else if (bf.AllOn(36) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D5;
            }
            else if (bf.AllOn(68) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D4;
            }
            else if (bf.AllOn(132) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D3;
            }
            else if (bf.AllOn(24) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D2;
            }
            else if (bf.AllOn(40) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D4;
            }
            else if (bf.AllOn(72) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D4;
            }
            else if (bf.AllOn(136) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D3;
            }
            else if (bf.AllOn(5) == true)
            {
                ret = DspConst.MEAS_PARAM.BADIV_A_D2;
            }
            else if (bf.AllOn(9) == true)
            {
                ret = DspConst.MEAS_PARAM.AD_A_D2;
            }
            else if (bf.AllOn(6) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A_D2;
            }
            else if (bf.AllOn(10) == true)
            {
                ret = DspConst.MEAS_PARAM.BD_A_D2;
            }
            else if (bf.AllOn(12) == true)
            {
                ret = DspConst.MEAS_PARAM.D1_AUX;
            }
            else if (bf.AllOn(80) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D2;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D2;
                }
            }
            else if (bf.AllOn(144) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D3;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D3;
                }
            }
            else if (bf.AllOn(96) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D4;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D4;
                }
            }
            else if (bf.AllOn(160) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D5;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D5;
                }
            }
            else if (bf.AllOn(192) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D6;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D6;
                }
            }
            else if (bf.AllOn(ParamDefEnum.a) == true)
            {
                ret = DspConst.MEAS_PARAM.S21_A_D2;
            }
            else if (bf.AllOn(ParamDefEnum.b_) == true)
            {
                ret = DspConst.MEAS_PARAM.S12_A_D2;
            }
            else if (bf.AllOn(ParamDefEnum.a1_b2) == true)
            {
                ret = DspConst.MEAS_PARAM.S22_A_D2;
            }
            else if (bf.AllOn(ParamDefEnum.a2_b1) == true)
            {
                ret = DspConst.MEAS_PARAM.S11_A_D3;
            }
            else if (bf.AllOn(ParamDefEnum.a1) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D2;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D2;
                }
            }
            else if (bf.AllOn(ParamDefEnum.a2) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D4;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D4;
                }
            }
            else if (bf.AllOn(ParamDefEnum.b1) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D2;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D2;
                }
            }
            else if (bf.AllOn(ParamDefEnum.b2) == true)
            {
                if (port == PortNumberEnum.PORT_2)
                {
                    ret = DspConst.MEAS_PARAM.S12_A_D3;
                }
                else
                {
                    ret = DspConst.MEAS_PARAM.S21_A_D3;
                }
            }
            else
            {
                // Result when none of the tests passes.
                ret = DspConst.MEAS_PARAM.S11_A;
            }

            return ret;
        }

        /// <summary>Checks whether a response takes part in the translation for the given port</summary>
        /// <param name="response">the response to check</param>
        /// <param name="p">the port being measured</param>
        /// <returns>true if the response is mixed mode or driven by the port</returns>
        public static bool CanIncludeInTranslation(Response response, PortNumberEnum p)
        {
            // Mixed-mode responses are always included, whatever port is being measured. Any other
            // response is included only when its DrivingPort equals p. Example: a response driven
            // by PORT_1 is included for PORT_1 and skipped for PORT_2.
            bool included = false;
            if (response.ParamName == ResponseEnum.MixedMode)
            {
                included = true;
            }
            else if (response.DrivingPort == p)
            {
                included = true;
            }
            return included;
        }
        /// <summary>
        /// this function is used to fill out the appropriate parameters for a param to be given to a given port, for a ext test-set.
        /// also takes calsweepmode into account. Use this only for special cases.
        /// </summary>
        /// <param name="port">port for which translation is being sought</param>
        /// <param name="rf">rfcalibrator</param>
        /// <param name="swp1">to be filled measurement parameter for sweep 1</param>
        /// <param name="swp2">to be filled measurement parameter for sweep 2</param>
        public static void TranslationTableWithExtTestSet(PortNumberEnum port, RFCalibrator rf,
            ref DspConst.MEAS_PARAM swp1, ref DspConst.MEAS_PARAM swp2)
        {
            // Both outputs are reset first, so any pairing not listed below returns S11_A for both
            // sweeps, whatever the caller passed in.
            swp1 = DspConst.MEAS_PARAM.S11_A;
            swp2 = DspConst.MEAS_PARAM.S11_A;

            // The result depends on which calibration path rf reports as currently measured and on
            // the port. Each listed pair writes a sweep 1 and a sweep 2 parameter from the same
            // D-variant: D2 for Thru13Port1RefPort3, D3 for Thru14Port1RefPort4, D4 for
            // Thru23Port2RefPort3 and D5 for Thru24Port2RefPort4. Thru12, Thru34 and any port not
            // listed under a path keep S11_A.
            switch (rf.CurrentMeasuredPort)
            {
                case CalPort.Thru13Port1RefPort3:
                    switch (port)
                    {
                        // Example: on the Thru13Port1RefPort3 path, PORT_1 gets S22_A_D2 and then
                        // BADIV_A_D2, while PORT_2 keeps S11_A for both.
                        case PortNumberEnum.PORT_1:
                            swp1 = DspConst.MEAS_PARAM.S22_A_D2;
                            swp2 = DspConst.MEAS_PARAM.BADIV_A_D2;
                            break;
                        case PortNumberEnum.PORT_2:
                            break;
                        case PortNumberEnum.PORT_3:
                            swp1 = DspConst.MEAS_PARAM.S21_A_D2;
                            swp2 = DspConst.MEAS_PARAM.BADIV_A_D2;
                            break;
                    }
                    break;
                case CalPort.Thru14Port1RefPort4:
                    switch (port)
                    {
                        case PortNumberEnum.PORT_1:
                            swp1 = DspConst.MEAS_PARAM.S11_A_D3;
                            swp2 = DspConst.MEAS_PARAM.AD_A_D3;
                            break;
                        case PortNumberEnum.PORT_4:
                            swp1 = DspConst.MEAS_PARAM.S21_A_D3;
                            swp2 = DspConst.MEAS_PARAM.AD_A_D3;
                            break;
                    }
                    break;
                case CalPort.Thru23Port2RefPort3:
                    switch (port)
                    {
                        case PortNumberEnum.PORT_2:
                            swp1 = DspConst.MEAS_PARAM.S22_A_D4;
                            swp2 = DspConst.MEAS_PARAM.BD_A_D4;
                            break;
                        case PortNumberEnum.PORT_3:
                            swp1 = DspConst.MEAS_PARAM.S12_A_D4;
                            swp2 = DspConst.MEAS_PARAM.BD_A_D4;
                            break;
                    }
                    break;
                case CalPort.Thru24Port2RefPort4:
                    switch (port)
                    {
                        case PortNumberEnum.PORT_2:
                            swp1 = DspConst.MEAS_PARAM.S11_A_D5;
                            swp2 = DspConst.MEAS_PARAM.AB_A_D5;
                            break;
                        case PortNumberEnum.PORT_3:
                            break;
                        case PortNumberEnum.PORT_4:
                            swp1 = DspConst.MEAS_PARAM.S12_A_D5;
                            swp2 = DspConst.MEAS_PARAM.AB_A_D5;
                            break;
                    }
                    break;
                case CalPort.Thru12Port1RefPort2:
                case CalPort.Thru34Port3RefPort4:
                    break;
                default:
                    break;
            }
        }

        /// <summary>checks whether a remote calibration is required for the current set of measurements</summary>
        /// <param name="port">the current measured port</param>
        /// <param name="traces">the current set of traces</param>
        /// <returns>Returns an indication of whether measurements on points are required on both sweeps or not.</returns>
        public static bool Sweep3AndSweep2Needed(PortNumberEnum port, ITraceCollection traces)
        {
            // Returns true as soon as one displayed response included for this port is assigned to
            // Sweep1 or Sweep2. As a side effect, every response visited has its SweepAssign reset
            // to SweepNone, hidden ones included.
            bool sw2n3Needed = false;
            for (int i = 0; i < traces.NumberOfDisplayTrace; i++)
            {
                Response resp = (Response)traces[i].Response;
                resp.SweepAssign = MeasureSweep.SweepNone;
                if (traces[i].IsDisplay == true && CanIncludeInTranslation(resp, port))
                {
                    // Sweep1 and Sweep2 are the only values that trigger the split; responses on
                    // Sweep0 or Sweep3 alone do not.
                    if (resp.MeasureSweep == MeasureSweep.Sweep2 || resp.MeasureSweep == MeasureSweep.Sweep1)
                    {
                        sw2n3Needed = true;
                        // Leaving at the first hit means later responses are not reset here;
                        // TranslationTableWithExtTestSet resets every response again in its own
                        // loop.
                        break;
                    }
                }
            }
            return sw2n3Needed;
        }

        /// <summary>checks whether the mixed mode responses need a second sweep for the current port</summary>
        /// <param name="port">the current measured port</param>
        /// <param name="traces">the current set of traces</param>
        /// <param name="rf">the rf calibrator</param>
        /// <returns>true if a second sweep is needed</returns>
        public static bool Sweep3AndSweep2NeededForMixedMode(PortNumberEnum port, ITraceCollection traces, IRFCalibrator rf)
        {
            // Looks only at displayed mixed-mode responses included for this port. Each one adds
            // its per-sweep masks, and the method returns true once the second-sweep mask is
            // non-zero.
            bool sw2n3Needed = false;

            UInt16 sweep1 = 0;
            UInt16 sweep2 = 0;

            for (int i = 0; i < traces.NumberOfDisplayTrace; i++)
            {
                Response resp = (Response)traces[i].Response;
                if (traces[i].IsDisplay == true && CanIncludeInTranslation(resp, port))
                {
                    if (resp.ParamName == ResponseEnum.MixedMode)
                    {
                        // When a MixedModeTwoPort calibration exists and CalStatus is true, the
                        // scan stops at the first mixed-mode response and the result stays false,
                        // so no second sweep is requested for mixed mode.
                        if ((rf.ExistingCal.CalType == CalType.MixedModeTwoPort) && rf.CalStatus == true)
                        {
                            break;
                        }

                        // Index 0 of BitFieldCollection is the first-sweep array and index 1 the
                        // second, the same split TranslationTableWithExtTestSet uses.
                        sweep1 |= ((MixedModeResponse)resp).BitFieldCollection[0][(int)port].Mask;
                        sweep2 |= ((MixedModeResponse)resp).BitFieldCollection[1][(int)port].Mask;
                        if (sweep2 != 0)
                        {
                            sw2n3Needed = true;
                            break;
                        }
                    }
                }
            }
            return sw2n3Needed;
        }

        /// <summary>Gets the appropriate measurement parameters for sweeps with external testsets</summary>
        /// <param name="port">The port number</param>
        /// <param name="traces">The trace collection</param>
        /// <param name="isTR">Whether this system is transmission/reflection</param>
        /// <param name="rf">RF calibrator object</param>
        /// <param name="paramTable">MeasParam Collection (out-parameter)</param>
        public static void TranslationTableWithExtTestSet(PortNumberEnum port, ITraceCollection traces, bool isTR, IRFCalibrator rf, IDSPMeasParamCollection paramTable)
        {
            // Fills the DSP parameter table for one port on an external-test-set system. Each
            // write stores at paramTable.Index and then advances Index by one. A call therefore
            // appends one entry per special-combo response plus zero, one or two combined sweep
            // entries, starting from whatever Index the caller set.
            UInt16 swp1 = 0;
            UInt16 swp2 = 0;

            bool sw2n3Needed = false;
            bool sw2NeededForMixedModeNow = false;

            // Computed before the main loop because it decides whether ordinary responses are
            // split across two sweeps; it also resets SweepAssign on the responses it visits.
            sw2n3Needed = Sweep3AndSweep2Needed(port, traces);

            // The explicit cast throws InvalidCastException if rf is not an RFCalibrator. The
            // concrete type is needed for the second-stage state flags and for the ref overload.
            RFCalibrator rfc = (RFCalibrator)rf;
            sw2NeededForMixedModeNow = Sweep3AndSweep2NeededForMixedMode(port, traces, rf);

            // During the second stage of an RF calibration measurement in two-measurement mode,
            // the trace contents are ignored: the fixed pair from the ref overload fills the table
            // and the method returns. These two writes go to SWP_NUM_0 and SWP_NUM_1 directly,
            // while Index is still advanced by two from wherever it was.
            if (rfc.InSecondStageMeasurement == true && rfc.InRFCalMeasurementState == true &&
                rfc.CommonRFAccess.InTwoMeasurementsMode)
            {
                // These starting values are overwritten by the callee, which resets both outputs
                // before its lookup.
                DspConst.MEAS_PARAM swp1temp = DspConst.MEAS_PARAM.S21_A_D1;
                DspConst.MEAS_PARAM swp2temp = DspConst.MEAS_PARAM.S21_A_D1;
                TranslationTableWithExtTestSet(port, rfc, ref swp1temp, ref swp2temp);

                paramTable[DspConst.SWEEP_NUM_TYPE.SWP_NUM_0] = swp1temp;
                paramTable.Index = (DspConst.SWEEP_NUM_TYPE)((int)paramTable.Index + 1);
                paramTable[DspConst.SWEEP_NUM_TYPE.SWP_NUM_1] = swp2temp;
                paramTable.Index = (DspConst.SWEEP_NUM_TYPE)((int)paramTable.Index + 1);

                return;
            }

            for (int i = 0; i < traces.NumberOfDisplayTrace; i++)       // iterate over all traces to see what the sweep2/sweep3 requirements are
            {
                Response resp = (Response)traces[i].Response;
                resp.SweepAssign = MeasureSweep.SweepNone;				// each response will be tagged 'None'
                if (traces[i].IsDisplay == true && CanIncludeInTranslation(resp, port))
                {
                    // A special-combo response gets a slot of its own, built from its own mask.
                    // continue then skips the mixed-mode, split and MFGC handling for this
                    // response.
                    if (resp.IsSpecialCombo() == true)
                    {
                        paramTable[paramTable.Index] = GetMeasParamWithExtTestSet(resp.BitField[(int)port].Mask, port);
                        // The slot index is read before it is advanced, so SweepAssign names the
                        // slot this response was written to.
                        resp.SweepAssign = ConvertDspSweepToMT(paramTable.Index);
                        paramTable.Index = (DspConst.SWEEP_NUM_TYPE)((int)paramTable.Index + 1);

                        continue;
                    }

                    if (resp.ParamName == ResponseEnum.MixedMode)
                    {
                        // Mixed-mode masks are added only while no MixedModeTwoPort calibration is
                        // active; with one active, these responses add no measurement bits here.
                        if (rf.ExistingCal.CalType != CalType.MixedModeTwoPort || rf.CalStatus == false)
                        {
                            swp1 |= ((MixedModeResponse)resp).BitFieldCollection[0][(int)port].Mask;
                            swp2 |= ((MixedModeResponse)resp).BitFieldCollection[1][(int)port].Mask;
                        }
                    }
                    else if (sw2n3Needed == true || sw2NeededForMixedModeNow == true)
                    {
                        // In split mode, Sweep0 and Sweep2 responses feed the first combined mask
                        // and Sweep1 and Sweep3 responses feed the second. A response with any
                        // other MeasureSweep value adds nothing.
                        if(resp.MeasureSweep == MeasureSweep.Sweep0 || resp.MeasureSweep == MeasureSweep.Sweep2)
                        {
                            swp1 |= resp.BitField[(int)port].Mask;
                        }
                        else if(resp.MeasureSweep == MeasureSweep.Sweep1 || resp.MeasureSweep == MeasureSweep.Sweep3)
                        {
                            swp2 |= resp.BitField[(int)port].Mask;
                        }
                    }
                    else
                    {
                        // Without a split, all response bits go to the first mask. The second mask
                        // can still receive MFGC or calibration bits.
                        swp1 |= resp.BitField[(int)port].Mask;
                    }

					//MFGC
                    if ((traces[i].MFGC != null) && (traces[i].MFGC.IsOn == true))
                    {
                        // MFGC bits follow the response's sweep alone, whether or not a split is
                        // in effect.
                        if (resp.MeasureSweep == MeasureSweep.Sweep0 || resp.MeasureSweep == MeasureSweep.Sweep2)
                        {
                            swp1 |= CheckMFGCMeasurementParamWithExtTestSet(traces[i].MFGC, port);
                        }
                        else if (resp.MeasureSweep == MeasureSweep.Sweep1 || resp.MeasureSweep == MeasureSweep.Sweep3)
                        {
                            swp2 |= CheckMFGCMeasurementParamWithExtTestSet(traces[i].MFGC, port);
                        }
                    }
                }
            }

			//clear out the extraneous bits
            swp1 &= 0xFEFF;
            // Together with the AND above, both masks lose bit 8 (0x0100) and bit 9 (0x0200), as
            // in TranslationTable; the other fourteen bits pass through.
            swp1 &= 0xFDFF;
            swp2 &= 0xFEFF;
            swp2 &= 0xFDFF;

			//additional calibration applied params
            UInt16 swp1S = 0;   // calibration applied params
            UInt16 swp2S = 0;
            if (isTR == true)
            {
                // Calibration bits come per sweep from CheckTRCalTypeWithExtTestSet, which zeroes
                // both outputs before deciding; non-TR systems add nothing.
                CheckTRCalTypeWithExtTestSet(port, rf, ref swp1S, ref swp2S);
            }
            swp1 |= swp1S;
            swp2 |= swp2S;

            // A sweep whose final mask is 0 gets no entry, so Index only moves for sweeps that
            // measure something. Example: a non-zero swp1 and a zero swp2 write one entry and
            // advance Index by one.
            if (swp1 != 0)
            {
                paramTable[paramTable.Index] = GetMeasParamWithExtTestSet(swp1, port);
                // No bound is checked here; the int-to-enum cast accepts values past SWP_NUM_15.
                paramTable.Index = (DspConst.SWEEP_NUM_TYPE)((int)paramTable.Index + 1);
            }
            if (swp2 != 0)
            {
                paramTable[paramTable.Index] = GetMeasParamWithExtTestSet(swp2, port);
                paramTable.Index = (DspConst.SWEEP_NUM_TYPE)((int)paramTable.Index + 1);
            }
        }

        /// <summary>This funciton is used to return the appropriate measParam for sampler bounce measurements</summary>
        /// <param name="port">the port for which DSP measurement needs to be taken</param>
        /// <param name="traces">Collection of traces</param>
        /// <param name="isTR">indicates whether system is TR</param>
        /// <param name="rf">The rf calibrator</param>
        /// <param name="swp1">DSP measurement parameter for sweep1</param>
        /// <param name="swp2">DSP measurement parameter for sweep2</param>
        public static void TranslationTableWithSamplerBounce(PortNumberEnum port, ITraceCollection traces, bool isTR, IRFCalibrator rf,
            ref DspConst.MEAS_PARAM swp1, ref DspConst.MEAS_PARAM swp2)
        {
            // Collects the displayed traces' masks for this port into three groups by
            // MeasureSweep: Sweep0 into sw1, Sweep1 into sw2 and SweepNone into result. Other
            // sweep values add nothing. CanIncludeInTranslation is not applied, so every displayed
            // response counts whatever its driving port.
            UInt16 sw1 = 0;
            UInt16 sw2 = 0;
            UInt16 result = 0;

            for (int i = 0; i < traces.NumberOfDisplayTrace; i++)
            {
                if (traces[i].IsDisplay == true)
                {
                    Response resp = (Response)traces[i].Response;
                    if (resp.MeasureSweep == MeasureSweep.Sweep0)
                    {
                        sw1 |= resp.BitField[(int)port].Mask;
                    }
                    else if (resp.MeasureSweep == MeasureSweep.Sweep1)
                    {
                        sw2 |= resp.BitField[(int)port].Mask;
                    }
                    else if (resp.MeasureSweep == MeasureSweep.SweepNone)
                    {
                        result = (UInt16)(result | resp.BitField[(int)port].Mask);
                    }

                    // MFGC bits go into the same group as their response. This path uses the plain
                    // CheckMFGCMeasurementParam table, not the external-test-set one.
                    if ((traces[i].MFGC != null) && (traces[i].MFGC.IsOn == true))
                    {
                        if (resp.MeasureSweep == MeasureSweep.Sweep0)
                        {
                            sw1 = (UInt16)(sw1 | CheckMFGCMeasurementParam(traces[i].MFGC, port));
                        }
                        else if (resp.MeasureSweep == MeasureSweep.Sweep1)
                        {
                            sw2 = (UInt16)(sw2 | CheckMFGCMeasurementParam(traces[i].MFGC, port));
                        }
                        else if (resp.MeasureSweep == MeasureSweep.SweepNone)
                        {
                            result = (UInt16)(result | CheckMFGCMeasurementParam(traces[i].MFGC, port));
                        }
                    }
                }
            }

			//clear out the extraneous bits
            sw1 &= 0xFEFF;
            sw1 &= 0xFDFF;
            sw2 &= 0xFEFF;
            sw2 &= 0xFDFF;
            result &= 0xFEFF;
            // All three masks lose bits 8 and 9 before any calibration bits are added.
            result &= 0xFDFF;

			//additional calibration applied params
            UInt16 calSwp1 = 0;    // calibration applied params
            UInt16 calSwp2 = 0;
            if (isTR == true)
            {
                // Per-sweep calibration bits from the existing calibration; both stay 0 on non-TR
                // systems.
                CheckTRCalTypeWithSamplerBounce(port, rf, ref calSwp1, ref calSwp2);
            }

            sw1 |= calSwp1;
            sw2 |= calSwp2;

            // Unassigned bits join whichever sweep is in use. If sw1 is still 0 after the
            // calibration bits are added, they go to sweep 2; otherwise they go to sweep 1.
            // Example: only SweepNone traces and no calibration send everything to sweep 2, and
            // swp1 is then translated from an empty mask.
            if (sw1 == 0)
            {
                sw2 |= result;
            }
            else
            {
                sw1 |= result;
            }

            ResponseTableBitField bf1 = new ResponseTableBitField(sw1);
            // Each sweep is translated separately, and its sweep tag selects the FP1 or FP2
            // variant.
            swp1 = GetAppropriateDSPMeasParamWithSamplerBounce(bf1, MeasureSweep.Sweep0);
            ResponseTableBitField bf2 = new ResponseTableBitField(sw2);
            swp2 = GetAppropriateDSPMeasParamWithSamplerBounce(bf2, MeasureSweep.Sweep1);
        }

        /// <summary>This function is used to get the appropriate translation wrt the sweep</summary>
        /// <param name="bitField">the bit field representation for the sweep</param>
        /// <param name="swp">the sweep for which translation is being found</param>
        /// <returns>The appropriate DSP measurement parameter</returns>
        private static DspConst.MEAS_PARAM GetAppropriateDSPMeasParamWithSamplerBounce(ResponseTableBitField bitField, MeasureSweep swp)
        {
            // Walks the same ordered tests as TranslationTable, but returns the FP1 form for
            // Sweep0 and the FP2 form for Sweep1. Some tests belong to one sweep only and yield
            // S11_A for the other. For example, a mask first accepted by 19 gives BADIV_A_FP1 on
            // Sweep0 but S11_A on Sweep1, while 35 is the reverse. Any swp other than Sweep0 or
            // Sweep1 returns S11_A.
            DspConst.MEAS_PARAM ret = DspConst.MEAS_PARAM.S11_A;

            if (bitField.AllOn(51) == true)
            {					//BADIV
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.BADIV_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.BADIV_A_FP2;
                }
            }
            else if (bitField.AllOn(49) == true)
            {					//AD
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP2;
                }
            }
            else if (bitField.AllOn(50) == true)
            {					//BD
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.BD_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.BD_A_FP2;
                }
            }
            else if (bitField.AllOn(19) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.BADIV_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
            }
            else if (bitField.AllOn(35) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.BADIV_A_FP2;
                }
            }
            else if (bitField.AllOn(17) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
            }
            else if (bitField.AllOn(33) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP2;
                }
            }
            else if (bitField.AllOn(18) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.BD_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
            }
            else if (bitField.AllOn(34) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.BD_A_FP2;
                }
            }
            else if (bitField.AllOn(3) == true)
            {								//aux a2
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.BADIV_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
            }
            else if (bitField.AllOn(48) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP2;
                }
            }
            else if (bitField.AllOn(ParamDefEnum.a) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
            }
            else if (bitField.AllOn(ParamDefEnum.b_) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.BD_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
            }
            else if (bitField.AllOn(ParamDefEnum.a1) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP1;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
            }
            else if (bitField.AllOn(ParamDefEnum.a2) == true)
            {
                if (swp == MeasureSweep.Sweep0)
                {
                    ret = DspConst.MEAS_PARAM.S11_A;
                }
                else if (swp == MeasureSweep.Sweep1)
                {
                    ret = DspConst.MEAS_PARAM.AD_A_FP2;
                }
            }
            else if (swp == MeasureSweep.Sweep0)
            {
                // When no test passes, both sweeps get S11_A.
                ret = DspConst.MEAS_PARAM.S11_A;
            }
            else if (swp == MeasureSweep.Sweep1)
            {
                ret = DspConst.MEAS_PARAM.S11_A;
            }
            return ret;
        }

        /// <summary>This function is used to determine what bits are appropriate based on the calibration that
        /// has already been done for this particular port</summary>
        /// <param name="port">the port on which transmission/reflection measurements are being done</param>
        /// <param name="rf">rf calibration data</param>
        /// <param name="swp1">the bit for sweep1</param>
        /// <param name="swp2">the bit for sweep2</param>
        private static void CheckTRCalTypeWithSamplerBounce(PortNumberEnum port, IRFCalibrator rf, ref UInt16 swp1, ref UInt16 swp2)
        {
            // Both outputs are zeroed first, so any cal type, port or state not handled below
            // yields 0 and 0.
            swp1 = 0;
            swp2 = 0;
            // Nothing is added unless a calibration is on. With the flexible calibration off, the
            // existing cal type picks fixed per-port masks; otherwise the flexible calibration
            // supplies them if it has any terms applied.
            if (rf.CalStatus == true)
            {
                if (rf.FlexibleCal.FlexCalIsOn == false)
                {
                    switch (rf.ExistingCal.CalType)
                    {
                        case CalType.OnePortS11:
                            // Example: OnePortS11 on PORT_1 gives swp1 = 17 and swp2 = 33; ports
                            // other than 1 and 2 keep 0.
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 = 17;
                                swp2 = 33;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 = 18;
                                swp2 = 34;
                            }
                            break;
                        case CalType.TwoPortS11inS22outCoupler:
                        // The two coupler types share one rule.
                        case CalType.TwoPortS22inS11outCoupler:
                            {
                                CalPort cp;
                                // Only the port named by the calibration's port selection gets
                                // bits: OnePort1 sets sweep 1 for PORT_1, and OnePort2 sets sweep
                                // 2 for PORT_2.
                                switch (cp = rf.ExistingCal.PortSelection)
                                {
                                    case CalPort.OnePort1:
                                        if (port == PortNumberEnum.PORT_1)
                                        {
                                            swp1 = 0x11;
                                            swp2 = 0;
                                        }
                                        break;
                                    case CalPort.OnePort2:
                                        if (port == PortNumberEnum.PORT_2)
                                        {
                                            swp1 = 0;
                                            swp2 = 0x22;
                                        }
                                        break;
                                }
                            }
                            break;
                        case CalType.TwoPortS11inS11outCoupler:
                            {
                                // Each port is checked against the calibration's used-port set.
                                // Because port can match only one of the tests, at most one pair
                                // is assigned. Odd ports fill sweep 1 and even ports fill sweep 2.
                                ICalPortUsed used = rf.ExistingCal.IsPortUsedInCal;
                                if (used[PortNumberEnum.PORT_1] && (port == PortNumberEnum.PORT_1))
                                {
                                    swp1 = 0x11;
                                    swp2 = 0;
                                }
                                if (used[PortNumberEnum.PORT_2] && (port == PortNumberEnum.PORT_2))
                                {
                                    swp1 = 0;
                                    swp2 = 0x22;
                                }
                                if (used[PortNumberEnum.PORT_3] && (port == PortNumberEnum.PORT_3))
                                {
                                    swp1 = 0x44;
                                    swp2 = 0;
                                }
                                if (used[PortNumberEnum.PORT_4] && (port == PortNumberEnum.PORT_4))
                                {
                                    swp1 = 0;
                                    swp2 = 0x88;
                                }
                            }
                            break;
                        case CalType.MixedModeTwoPort:
                            // Mixed-mode calibration gives each of ports 1 to 4 a pair of masks,
                            // one per sweep.
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 = 0x51;
                                swp2 = 0xA1;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 = 0x52;
                                swp2 = 0xA2;
                            }
                            else if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 = 0x54;
                                swp2 = 0xA4;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 = 0x58;
                                swp2 = 0xA8;
                            }
                            break;
                        // OneDomain only sets bits for PORT_1, and TwoDomain only for PORT_2.
                        case CalType.OneDomain:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 = 0x11;
                                swp2 = 0x21;
                            }
                            break;
                        case CalType.TwoDomain:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 = 0x12;
                                swp2 = 0x22;
                            }
                            break;
                        case CalType.OneDomainS11openS21thru:
                            // The remaining domain and two-port types each set one sweep per
                            // listed port and leave the other sweep at its zeroed value.
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp2 = 0x21;
                                swp1 = 0;
                            }
                            break;
                        case CalType.TwoDomainS11openS12thru:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 = 0x12;
                            }
                            break;
                        case CalType.OneDomainS11shortS21reverse:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp2 = 0x21;
                            }
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 = 0x12;
                            }
                            break;
                        case CalType.TwoPortS11open:
                        case CalType.TwoPortS11thru:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 = 0x11;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp2 = 0x22;
                            }
                            break;
                    }
                }
                else if (rf.FlexibleCal.AnyTermsApplied() == true)
                {
                    ((VallaLio.Impl.PostProcessing.Calibration.FlexCal)rf.FlexibleCal).GetBitsAppliedWithSamplerBounce(port, ref swp1, ref swp2);
                }
            }
        }

        /// <summary>This function matches the appropriate bit to the calibration selection made by the gui.
        /// Specifically this is used when there are two ports measured in transmission mode</summary>
        /// <param name="swp1">The bit that is being tested and appropriately orred with the port selection</param>
        /// <param name="port">which port we want to know the bit-field of</param>
        /// <param name="p">Port selection for this calibration</param>
        /// <param name="t">the type with which we are applying calibration-term to this port</param>
        private static void GetAppropriateTransBitForTwoPorts(ref UInt16 swp1, PortNumberEnum port, TransmissionPort p, TFRCalType t)
        {
            // ORs a transmission-calibration mask into swp1 for the given port pair and TFR cal
            // type. Forward adds the mask of whichever end of the pair port is, Reverse only the
            // lower-numbered end, and ReflectReverse only the higher-numbered end; a port outside
            // the pair adds nothing. Because it ORs, calling it for several used subsets
            // accumulates their bits. Example: X23 with Forward adds 0x42 on PORT_2 and 0x24 on
            // PORT_3.
            switch (p)
            {
                case TransmissionPort.X12:           //thru12
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x21;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x12;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x21;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x12;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X13:   //thru13
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x41;
                            }
                            else if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x14;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x41;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x14;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X14:   //thru14
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x81;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x18;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x81;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x18;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X23:   //thru23
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x24;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x42;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x42;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x24;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X24:   //thru24
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x28;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x82;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x82;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x28;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X34:   //thru34
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x84;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x48;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x84;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x48;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>This function matches the appropriate bit to the measurement selection made by the gui,
        /// in the presence of a test_set.
        /// Specifically this is used when there are two ports measured in transmission mode.</summary>
        /// <param name="swp1">The bit that is being tested and appropriately orred with the port selection for sweep1</param>
        /// <param name="swp2">The bit that is being tested and appropriately orred with the port selection for sweep2</param>
        /// <param name="port">which port we want to know the bit-field of</param>
        /// <param name="p">Port selection for this calibration</param>
        /// <param name="t">the type with which we are applying calibration-term to this port</param>
        private static void GetAppropriateTransBitForTwoPortsWExtTestSet(ref UInt16 swp1, ref UInt16 swp2, PortNumberEnum port, TransmissionPort p, TFRCalType t)
        {
            // Uses the same mask for each pair, type and port as
            // GetAppropriateTransBitForTwoPorts, and the same Forward/Reverse/ReflectReverse rule;
            // it only decides which sweep mask receives the bits. X13 always writes sweep 1 and
            // X24 always writes sweep 2. For the other pairs the two ends go to different sweeps;
            // for example, X12 sends PORT_1's 0x21 to swp2 and PORT_2's 0x12 to swp1.
            switch (p)
            {
                case TransmissionPort.X12:           //thru12
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp2 |= 0x21;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x12;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp2 |= 0x21;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x12;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X13:   //thru13
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x41;
                            }
                            else if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x14;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x41;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x14;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X14:   //thru14
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp2 |= 0x81;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x18;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp2 |= 0x81;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x18;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X23:   //thru23
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp2 |= 0x24;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x42;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x42;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp2 |= 0x24;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X24:   //thru24
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp2 |= 0x28;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp2 |= 0x82;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp2 |= 0x82;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp2 |= 0x28;
                            }
                            break;
                    }
                    break;

                case TransmissionPort.X34:   //thru34
                    switch (t)
                    {
                        case TFRCalType.Forward:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp2 |= 0x84;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x48;
                            }
                            break;
                        case TFRCalType.Reverse:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp2 |= 0x84;
                            }
                            break;
                        case TFRCalType.ReflectReverse:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x48;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>This function matches the appropriate bit to the calibration selection made by the gui.
        /// specifically this is used when there are two ports measured in reflection mode.</summary>
        /// <param name="swp1">The bit that is being tested and appropriately orred with the port selection</param>
        /// <param name="port">which port we want to know the bit-field of</param>
        /// <param name="p">Port selection for this calibration</param>
        /// <param name="type">the type with which we are applying calibration-term to this port</param>
        private static void GetAppropriateBitForTwoPorts(ref UInt16 swp1, PortNumberEnum port, TransmissionPort p, TwoPortCalType type)
        {
            // ORs a reflection-calibration mask into swp1 for the port pair and two-port cal type.
            // S11inS11out covers both ends of the pair, S11inS21out only the lower-numbered end,
            // and S22inS12out only the higher-numbered end. Example: X14 with S11inS11out adds
            // 0x91 on PORT_1 and 0x98 on PORT_4.
            switch (p)
            {
                case TransmissionPort.X12:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x31;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x32;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x31;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x32;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X13:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x51;
                            }
                            else if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x54;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x51;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x54;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X14:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x91;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x98;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x91;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x98;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X23:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x62;
                            }
                            else if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x64;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x62;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x64;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X24:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0xA2;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0xA8;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0xA2;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0xA8;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X34:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0xC4;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0xC8;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0xC4;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0xC8;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>This function matches the appropriate bit to the calibration selection made by the gui.
        /// specifically this is used when there are two ports measured in reflection mode.</summary>
        /// <param name="swp1">The bit that is being tested and appropriately orred with the port selection.</param>
        /// <param name="swp2">The bit that is being tested and appropriately orred with the port selection in sweep 2.</param>
        /// <param name="port">which port we want to know the bit-field of</param>
        /// <param name="p">Port selection for this calibration</param>
        /// <param name="type">the type with which we are applying calibration-term to this port</param>
        private static void GetAppropriateBitForTwoPortsWExtTestSet(ref UInt16 swp1, ref UInt16 swp2, PortNumberEnum port, TransmissionPort p, TwoPortCalType type)
        {
            // Same end-selection rule as GetAppropriateBitForTwoPorts, but each hit may set both
            // sweep masks, and the masks differ from that method's. X12, X14, X23 and X34 write
            // both sweeps, X13 writes only sweep 1, and X24 writes only sweep 2. Example: X12 with
            // S11inS11out on PORT_2 adds 0x12 to swp1 and 0x22 to swp2.
            switch (p)
            {
                case TransmissionPort.X12:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x11;
                                swp2 |= 0x21;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x12;
                                swp2 |= 0x22;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x11;
                                swp2 |= 0x21;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x12;
                                swp2 |= 0x22;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X13:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x51;
                            }
                            else if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x54;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x51;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x54;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X14:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x11;
                                swp2 |= 0x81;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x18;
                                swp2 |= 0x88;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x11;
                                swp2 |= 0x81;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x18;
                                swp2 |= 0x88;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X23:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp2 |= 0x22;
                                swp1 |= 0x42;
                            }
                            else if (port == PortNumberEnum.PORT_3)
                            {
                                swp2 |= 0x24;
                                swp1 |= 0x44;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp2 |= 0x22;
                                swp1 |= 0x42;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp2 |= 0x24;
                                swp1 |= 0x44;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X24:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp2 |= 0xA2;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp2 |= 0xA8;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_2)
                            {
                                swp2 |= 0xA2;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp2 |= 0xA8;
                            }
                            break;
                    }
                    break;
                case TransmissionPort.X34:
                    switch (type)
                    {
                        case TwoPortCalType.S11inS11out:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x44;
                                swp2 |= 0x84;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x48;
                                swp2 |= 0x88;
                            }
                            break;
                        case TwoPortCalType.S11inS21out:
                            if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x44;
                                swp2 |= 0x84;
                            }
                            break;
                        case TwoPortCalType.S22inS12out:
                            if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x48;
                                swp2 |= 0x88;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>checks if we have a calibration and only applies those parameters</summary>
        /// <param name="port">tells us which port the bit-field is constructed for</param>
        /// <param name="rf">rf calibration</param>
        /// <param name="swp1">the calibration bits for sweep1</param>
        /// <param name="swp2">the calibration bits for sweep2</param>
        private static void CheckTRCalTypeWithExtTestSet(PortNumberEnum port, IRFCalibrator rf, ref UInt16 swp1, ref UInt16 swp2)
        {
            // Both outputs start at 0, so unhandled cal types and ports add nothing.
            swp1 = 0;
            swp2 = 0;
            if (rf.CalStatus == true)
            {
                if (rf.FlexibleCal.FlexCalIsOn == false)
                {
                    switch (rf.ExistingCal.CalType)
                    {
                        case CalType.OnePortS11:
                        case CalType.OneDomain:
                        case CalType.TwoDomain:
                        case CalType.TwoDomainS21forward:
                            // The subset-based types always apply subset 0, and add subset 1 only
                            // when it is marked used. Results are ORed, so two subsets touching
                            // the same port combine their bits.
                            ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet subSet =
                                rf.ExistingCal.TwoPortSubSets[CalNum.CalNum_0];
                            TransmissionPort p = subSet.PortSelection;
                            GetAppropriateBitForTwoPortsWExtTestSet(ref swp1, ref swp2, port, p, subSet.CalType);

                            subSet = rf.ExistingCal.TwoPortSubSets[CalNum.CalNum_1];
                            if (subSet.IsUsed == false)
                            {
                                break;
                            }
                            p = subSet.PortSelection;
                            GetAppropriateBitForTwoPortsWExtTestSet(ref swp1, ref swp2, port, p, subSet.CalType);
                            break;
                        case CalType.TwoPortS11thru:
                        case CalType.TwoPortThru:
                        case CalType.TwoPortS11open:
                        case CalType.TwoPortS11inS11outCoupler:
                        case CalType.TwoPortS11inS22outCoupler:
                        case CalType.TwoPortS22inS11outCoupler:
                            // Unlike the subset case, these assign rather than OR. Odd ports fill
                            // sweep 1 and even ports fill sweep 2, and only a port the calibration
                            // used gets bits.
                            ICalPortUsed used = rf.ExistingCal.IsPortUsedInCal;
                            if (used[PortNumberEnum.PORT_1] && port == PortNumberEnum.PORT_1)
                            {
                                swp1 = 0x11;
                                swp2 = 0;
                            }
                            if (used[PortNumberEnum.PORT_2] && port == PortNumberEnum.PORT_2)
                            {
                                swp1 = 0;
                                swp2 = 0x22;
                            }
                            if (used[PortNumberEnum.PORT_3] && port == PortNumberEnum.PORT_3)
                            {
                                swp1 = 0x44;
                                swp2 = 0;
                            }
                            if (used[PortNumberEnum.PORT_4] && port == PortNumberEnum.PORT_4)
                            {
                                swp1 = 0;
                                swp2 = 0x88;
                            }
                            break;
                        case CalType.TwoPortSOLT2:
                            // SOLT2 looks at the three-port selection; a port outside the chosen
                            // three, or an unlisted selection, keeps 0 and 0. Example:
                            // ThreePort124 on PORT_4 gives 0x18 and 0xA8.
                            switch (rf.ExistingCal.PortSelection)
                            {
                                case CalPort.ThreePort123:
                                    if (port == PortNumberEnum.PORT_1)
                                    {
                                        swp1 = 0x51;
                                        swp2 = 0x21;
                                    }
                                    else if (port == PortNumberEnum.PORT_2)
                                    {
                                        swp1 = 0x52;
                                        swp2 = 0x22;
                                    }
                                    else if (port == PortNumberEnum.PORT_3)
                                    {
                                        swp1 = 0x54;
                                        swp2 = 0x24;
                                    }
                                    break;
                                case CalPort.ThreePort124:
                                    if (port == PortNumberEnum.PORT_1)
                                    {
                                        swp1 = 0x11;
                                        swp2 = 0xA1;
                                    }
                                    else if (port == PortNumberEnum.PORT_2)
                                    {
                                        swp1 = 0x12;
                                        swp2 = 0xA2;
                                    }
                                    else if (port == PortNumberEnum.PORT_4)
                                    {
                                        swp1 = 0x18;
                                        swp2 = 0xA8;
                                    }
                                    break;
                                case CalPort.ThreePort134:
                                    if (port == PortNumberEnum.PORT_1)
                                    {
                                        swp1 = 0x51;
                                        swp2 = 0x81;
                                    }
                                    else if (port == PortNumberEnum.PORT_4)
                                    {
                                        swp1 = 0x58;
                                        swp2 = 0x88;
                                    }
                                    else if (port == PortNumberEnum.PORT_3)
                                    {
                                        swp1 = 0x54;
                                        swp2 = 0x84;
                                    }
                                    break;
                                case CalPort.ThreePort234:
                                    if (port == PortNumberEnum.PORT_2)
                                    {
                                        swp1 = 0x42;
                                        swp2 = 0xA2;
                                    }
                                    else if (port == PortNumberEnum.PORT_4)
                                    {
                                        swp1 = 0x48;
                                        swp2 = 0xA8;
                                    }
                                    else if (port == PortNumberEnum.PORT_3)
                                    {
                                        swp1 = 0xC4;
                                        swp2 = 0x24;
                                    }
                                    break;
                            }
                            break;
                        case CalType.MixedModeTwoPort:
                            // Same per-port pairs as the mixed-mode case in
                            // CheckTRCalTypeWithSamplerBounce.
                            if (port == PortNumberEnum.PORT_1)
                            {
                                swp1 = 0x51;
                                swp2 = 0xA1;
                            }
                            else if (port == PortNumberEnum.PORT_2)
                            {
                                swp1 = 0x52;
                                swp2 = 0xA2;
                            }
                            else if (port == PortNumberEnum.PORT_3)
                            {
                                swp1 = 0x54;
                                swp2 = 0xA4;
                            }
                            else if (port == PortNumberEnum.PORT_4)
                            {
                                swp1 = 0x58;
                                swp2 = 0xA8;
                            }
                            break;
                        case CalType.OneDomainS11openS21thru:
                        case CalType.TwoDomainS11openS12thru:
                        case CalType.OneDomainS11shortS21reverse:
                        case CalType.FullTwoPort:
                            // Every used TFR subset in the collection contributes. Enumeration
                            // order does not change the result, because the helper only ORs.
                            TransmissionPort tp = TransmissionPort.X12;
                            foreach (KeyValuePair<TransmissionPort, ObneTec.PostProcessing.Calibration.ITFRCalSubSet>
                                keyValuePair in rf.ExistingCal.TFRCalSubSets.Collection)
                            {
                                if (keyValuePair.Value.IsUsed == true)
                                {
                                    tp = keyValuePair.Key;
                                    GetAppropriateTransBitForTwoPortsWExtTestSet(ref swp1, ref swp2, port,
                                        tp, keyValuePair.Value.CalType);
                                }
                            }
                            break;
                    }
                }
                else if (rf.FlexibleCal.AnyTermsApplied() == true)
                {
                    ((VallaLio.Impl.PostProcessing.Calibration.FlexCal)rf.FlexibleCal).GetBitsAppliedWithSamplerBounce(port, ref swp1, ref swp2);
                }
            }
        }

        /// <summary>This function determines the appropriate output configuration to be sent to the board based on the calibration
        /// that has been done</summary>
        /// <param name="port">the current port being measured</param>
        /// <param name="rf">rf calibration object</param>
        /// <returns>Returns the bit value for calibration applied.</returns>
        private static UInt16 CheckTRCalType(PortNumberEnum port, IRFCalibrator rf)
        {
            // Single-sweep counterpart of CheckTRCalTypeWithExtTestSet. It returns one mask of
            // calibration-applied bits for the port, or 0 when CalStatus is false or the cal type
            // is not listed.
            UInt16 swp1 = 0;
            if (rf.CalStatus == true)
            {
                // A null FlexibleCal counts as off. Because this test short-circuits, the else-if
                // below is only reached with a non-null flexible calibration.
                if (rf.FlexibleCal == null || rf.FlexibleCal.FlexCalIsOn == false)
                {
                    switch (rf.ExistingCal.CalType)
                    {
                        case CalType.OnePortS11:
                        case CalType.OneDomain:
                        case CalType.TwoDomain:
                            // Subset 0 always applies; subset 1 is ORed on top only when IsUsed is
                            // true.
                            ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet subSet =
                                rf.ExistingCal.TwoPortSubSets[CalNum.CalNum_0];
                            TransmissionPort p = subSet.PortSelection;
                            GetAppropriateBitForTwoPorts(ref swp1, port, p, subSet.CalType);

                            subSet = rf.ExistingCal.TwoPortSubSets[CalNum.CalNum_1];
                            if (subSet.IsUsed == false)
                            {
                                break;
                            }
                            p = subSet.PortSelection;
                            GetAppropriateBitForTwoPorts(ref swp1, port, p, subSet.CalType);
                            break;
                        case CalType.TwoPortS11thru:
                        case CalType.TwoPortThru:
                        case CalType.TwoPortS11open:
                        case CalType.TwoPortS11inS11outCoupler:
                        case CalType.TwoPortS11inS22outCoupler:
                        case CalType.TwoPortS22inS11outCoupler:
                            // Each used port ORs its own mask, but with port fixed at most one
                            // applies: 0x11, 0x22, 0x44 or 0x88 for ports 1 to 4.
                            ICalPortUsed used = rf.ExistingCal.IsPortUsedInCal;
                            if (used[PortNumberEnum.PORT_1] && port == PortNumberEnum.PORT_1)
                            {
                                swp1 |= 0x11;
                            }
                            if (used[PortNumberEnum.PORT_2] && port == PortNumberEnum.PORT_2)
                            {
                                swp1 |= 0x22;
                            }
                            if (used[PortNumberEnum.PORT_3] && port == PortNumberEnum.PORT_3)
                            {
                                swp1 |= 0x44;
                            }
                            if (used[PortNumberEnum.PORT_4] && port == PortNumberEnum.PORT_4)
                            {
                                swp1 |= 0x88;
                            }
                            break;
                        case CalType.OneDomainS11openS21thru:
                        case CalType.TwoDomainS11openS12thru:
                        case CalType.OneDomainS11shortS21reverse:
                        case CalType.FullTwoPort:
                            // ORs in the bits of every used TFR subset.
                            TransmissionPort tp = TransmissionPort.X12;
                            foreach (KeyValuePair<TransmissionPort, ObneTec.PostProcessing.Calibration.ITFRCalSubSet>
                                keyValuePair in rf.ExistingCal.TFRCalSubSets.Collection)
                            {
                                if (keyValuePair.Value.IsUsed == true)
                                {
                                    tp = keyValuePair.Key;
                                    GetAppropriateTransBitForTwoPorts(ref swp1, port, tp, keyValuePair.Value.CalType);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (rf.FlexibleCal.AnyTermsApplied() == true)
                {
                    // The flexible calibration is cast to the concrete FlexCal to ask for its
                    // applied bits; the cast throws InvalidCastException if a different
                    // implementation is installed.
                    swp1 |= ((VallaLio.Impl.PostProcessing.Calibration.FlexCal)rf.FlexibleCal).GetBitsApplied(port);
                }
            }

            return (swp1);
        }

        /// <summary>This function checks if the MFGC is on and block out the bits appropriately. </summary>
        /// <param name="mfgc">point to the mfgc</param>
        /// <param name="drivingPort">the current port being driven by</param>
        /// <returns>The bits corresponding to the mfgc measurements.</returns>
        private static UInt16 CheckMFGCMeasurementParam(IMFGC mfgc, PortNumberEnum drivingPort)
        {
            // Adds MFGC bits only when the MFGC's measurement matches the driving port: S11 and
            // S21 on PORT_1, S22 and S12 on PORT_2. Any other combination returns 0. Example: an
            // MFGC measuring S21 while PORT_2 drives gives 0.
            UInt16 retval = 0;

            switch (mfgc.MeasurementParam)
            {
                case ResponseEnum.S11:
                    if (drivingPort == PortNumberEnum.PORT_1)
                    {
                        retval |= 0x11;
                    }
                    break;
                case ResponseEnum.S22:
                    if (drivingPort == PortNumberEnum.PORT_2)
                    {
                        retval |= 0x12;
                    }
                    break;
                case ResponseEnum.S21:
                    if (drivingPort == PortNumberEnum.PORT_1)
                    {
                        retval |= 0x21;
                    }
                    break;
                case ResponseEnum.S12:
                    if (drivingPort == PortNumberEnum.PORT_2)
                    {
                        retval |= 0x22;
                    }
                    break;
            }

            return retval;
        }

        /// <summary>This function checks if the MFGC is on and block out the bits appropriately. this is used in conjunction with external testsets</summary>
        /// <param name="mfgc">point to the mfgc</param>
        /// <param name="drivingPort">the current port being driven by</param>
        /// <returns>The bits corresponding to the mfgc measurements with external test sets</returns>
        private static UInt16 CheckMFGCMeasurementParamWithExtTestSet(IMFGC mfgc, PortNumberEnum drivingPort)
        {
            // External-test-set version with a wider table. Besides the four two-port S-parameters
            // it covers S31 and S32 on PORT_3, S41 and S42 on PORT_4, A1 to A4 on their own ports,
            // and B3 and B4. Two wave-parameter responses share the S11 and S22 masks. A
            // mismatched port or an unlisted parameter gives 0.
            UInt16 retval = 0;

            switch (mfgc.MeasurementParam)
            {
                case ResponseEnum.S11:
                case ResponseEnum.WaveParaOverTermFet:
                    if (drivingPort == PortNumberEnum.PORT_1)
                    {
                        retval |= 0x51;
                    }
                    break;
                case ResponseEnum.S22:
                case ResponseEnum.WaveParaOverDUT:
                    if (drivingPort == PortNumberEnum.PORT_2)
                    {
                        retval |= 0x52;
                    }
                    break;
                case ResponseEnum.S21:
                    if (drivingPort == PortNumberEnum.PORT_1)
                    {
                        retval |= 0x61;
                    }
                    break;
                case ResponseEnum.S12:
                    if (drivingPort == PortNumberEnum.PORT_2)
                    {
                        retval |= 0x62;
                    }
                    break;
                case ResponseEnum.S31:
                case ResponseEnum.S32:
                    if (drivingPort == PortNumberEnum.PORT_3)
                    {
                        retval |= 0x54;
                    }
                    break;
                case ResponseEnum.S41:
                case ResponseEnum.S42:
                    if (drivingPort == PortNumberEnum.PORT_4)
                    {
                        retval |= 0x58;
                    }
                    break;
                case ResponseEnum.A1:
                    if (drivingPort == PortNumberEnum.PORT_1)
                    {
                        retval |= 0x91;
                    }
                    break;
                case ResponseEnum.A2:
                    if (drivingPort == PortNumberEnum.PORT_2)
                    {
                        retval |= 0x92;
                    }
                    break;
                case ResponseEnum.A3:
                    if (drivingPort == PortNumberEnum.PORT_3)
                    {
                        retval |= 0x94;
                    }
                    break;
                case ResponseEnum.A4:
                    if (drivingPort == PortNumberEnum.PORT_4)
                    {
                        retval |= 0x98;
                    }
                    break;
                case ResponseEnum.B3:
                    if (drivingPort == PortNumberEnum.PORT_3)
                    {
                        retval |= 0x64;
                    }
                    break;
                case ResponseEnum.B4:
                    if (drivingPort == PortNumberEnum.PORT_4)
                    {
                        retval |= 0x68;
                    }
                    break;
            }

            return retval;
        }

        /// <summary>Computes the DSP Direct_Converter (DC) type based on the port number and trace collection</summary>
        /// <param name="port">The port number</param>
        /// <param name="traces">Trace collection</param>
        /// <returns>The corresponding DSP DC Type</returns>
        public static DspConst.DC_TYPE TranslationDCTable(PortNumberEnum port, ITraceCollection traces)
        {
            // Sets aOn if any displayed response for this port has any a_aux bit, and bOn likewise
            // for b_aux. It returns AB_AUX when both are set, A_AUX or B_AUX when only one is, and
            // NONE when neither is.
            bool aOn = false;
            bool bOn = false;

            for (int i = 0; i < traces.NumberOfDisplayTrace; i++)
            {
                if (traces[i].IsDisplay == true)
                {
                    Response resp = (Response)traces[i].Response;
                    if (resp.BitField[(int)port].AnyOn(ParamDefEnum.a_aux) == true)
                    {
                        aOn = true;
                    }
                    if (resp.BitField[(int)port].AnyOn(ParamDefEnum.b_aux) == true)
                    {
                        bOn = true;
                    }
                }
            }

            if (aOn == true)
            {
                if (bOn == true)
                {
                    return DspConst.DC_TYPE.DC_TYPE_AB_AUX;
                }
            }

            if (aOn == true)
            {
                return DspConst.DC_TYPE.DC_TYPE_A_AUX;
            }
            else if (bOn == true)
            {
                return DspConst.DC_TYPE.DC_TYPE_B_AUX;
            }

            return DspConst.DC_TYPE.DC_TYPE_NONE;
        }

        /// <summary>Returns the middle tier power meter type based on the selected DSP Power type</summary>
        /// <param name="type">The dsp power meter type</param>
        /// <returns>The corresponding middle tier power meter type</returns>
        public static PowerMeterTypeEnum GetAppropMTPowerMeterType(DspConst.POWER_METER_TYPE type)
        {
            // Maps the DSP power meter to the middle-tier one; unlisted values give SENSOR1.
            PowerMeterTypeEnum retType = PowerMeterTypeEnum.SENSOR1;
            switch (type)
            {
                case DspConst.POWER_METER_TYPE.SENSOR_1:
                    retType = PowerMeterTypeEnum.SENSOR1;
                    break;
                case DspConst.POWER_METER_TYPE.SENSOR_2:
                    retType = PowerMeterTypeEnum.SENSOR2;
                    break;
                case DspConst.POWER_METER_TYPE.INTERNAL:
                    retType = PowerMeterTypeEnum.INTERNAL;
                    break;
            }

            return retType;
        }

        /// <summary>This function is used to find the step size for a range with increasing power based on the number of steps allowed and the minimum levels we can actually change the power. </summary>
        /// <param name="strtPwr">The starting excitation power</param>
        /// <param name="stpPwr">The stopping excitation power</param>
        /// <param name="maxSteps">The maximum number of steps allowed</param>
        /// <param name="numSteps">The number of steps generated overall</param>
        /// <param name="stepSize">The step size for the average power</param>
        private static void FindStepSizeWIncreasingPower(float strtPwr, float stpPwr, int maxSteps, ref int numSteps, ref float stepSize)
        {
            // Picks a power step and point count for a rising range. The range is split into
            // maxSteps, the step is raised to at least 0.01, and the step count is the rounded
            // range divided by the step, possibly adjusted by one. Finally one is added so the
            // count is of points. Example: -10 to 0 with maxSteps 4 gives stepSize 2.5 and
            // numSteps 5.
            float range = stpPwr - strtPwr;
            float pFloor = 0.01f;        //power floor is 0.01 dbm as is the minimum step size

            // With maxSteps 0 the float division gives an infinite step; the count then rounds to
            // 0 and ends as 1.
            stepSize = range / maxSteps;	// 4 may not be the number of steps, it may be lesser/greater

            if (stepSize < pFloor)						// stepSize cannot be lesser, ~0.01, so the number of steps may change.
            {
                // Forcing the floor means fewer steps than maxSteps. Example: -1 to 0 with
                // maxSteps 200 gives a raw 0.005, raised to 0.01, and 100 steps, that is 101
                // points.
                stepSize = pFloor;
            }
            else
            {
                double times = stepSize / pFloor;	// number of factors of pFloor
                if (System.Math.Floor(times) < stepSize / pFloor && (strtPwr + stepSize * System.Math.Floor(times) <= stpPwr - pFloor))
                {						// if a smaller multiple found
                    times += 1;						// that other multiple of powFloor
                }
            }

            double temporaryStorage = range / stepSize;				// sometimes this is not integral, whell, if it's 3.9999 it will mess up the numSteps by being
            // Math.Round defaults to rounding halves to the even neighbour, so an exact .5 gives 2
            // for 2.5 and 4 for 3.5.
            numSteps = (int)System.Math.Round(temporaryStorage);					// loaded with a lesser value.
            // An extra step is tried only when range/step exceeds the step by more than 0.1 and
            // the last point would still sit at least one floor below the stop. If maxSteps is
            // already reached, one step is dropped and the step grows by the floor instead.
            if (((range / stepSize - stepSize) > 0.1) && (strtPwr + stepSize * numSteps <= stpPwr - pFloor))
            {	// if sum would still be less than stop power
                if (numSteps < maxSteps)
                {				// if we are allowed to increase steps
                    numSteps += 1;
                }
                else
                {						// we're not allowed to increase steps
                    numSteps -= 1;					// decrease step then
                    stepSize += pFloor;					// add powFloor to the step size to balance.
                }
            }
            ++numSteps;							// this is because the bits for points is from 0 - (n - 1)
        }

        /// <summary>This function is used to find the step size based on the range, number of steps and the minimum allowable frequency</summary>
        /// <param name="strtFreq">Starting frequency</param>
        /// <param name="stpFreq">Stop frequency</param>
        /// <param name="maxSteps">max allowed steps</param>
        /// <param name="numSteps">number of steps available to us</param>
        /// <param name="stepSize">step size</param>
        /// <param name="minStep">minimum step size allowed</param>
        private static void FindStepSizeWIncreasingFreq(double strtFreq, double stpFreq, int maxSteps, ref int numSteps, ref double stepSize, double minStep)
        {
            // Same algorithm as FindStepSizeWIncreasingPower in double precision, with the floor
            // passed in as minStep. Example with minStep 10: 0 to 100 with maxSteps 4 gives
            // stepSize 25 and numSteps 5. For 0 to 20 with maxSteps 4, the raw step of 5 is raised
            // to 10 and numSteps is 3.
            double range = stpFreq - strtFreq;
            double fFloor = minStep;     // frequency floor, the minimum step size allowed

            stepSize = (range / maxSteps);	// 4 may not be the number of steps, it may be lesser/greater

            if (stepSize < fFloor)						// stepSize cannot be lesser, so the number of steps may change.
            {
                stepSize = fFloor;
            }
            else
            {
                double times = stepSize / fFloor;	// number of factors of fFloor
                if (System.Math.Floor(times) < stepSize / fFloor && (strtFreq + stepSize * System.Math.Floor(times)) <= (stpFreq - fFloor))
                {						// if a smaller multiple found
                    times++;						// that other multiple of powFloor
                }
            }

            double temporaryStorage = (range / stepSize);				// sometimes this is not integral, whell, if it's 3.9999 it will mess up the numSteps by being
            // Rounding example: 0 to 25 with maxSteps 4 and minStep 10 raises the step to 10,
            // 25/10 = 2.5 rounds to the even 2, and the final increment gives 3 points.
            numSteps = (int)System.Math.Round(temporaryStorage);						// loaded with a lesser value.
            if (((range / stepSize) - stepSize > 0.1) && ((strtFreq + stepSize * numSteps) <= (stpFreq - fFloor)))
            {	// if sum would still be less than stop power
                if (numSteps < maxSteps)
                {				// if we are allowed to increase steps
                    numSteps++;
                }
                else
                {						// we're not allowed to increase steps
                    numSteps--;						// decrease step then
                    stepSize += fFloor;					// add powFloor to the step size to balance.
                }
            }

            ++numSteps;							// this is because the bits for points is from 0 - (n - 1)
        }


        /// <summary>find the stepsize based on the closest step available from our allowable limts and the start and stops that are input.</summary>
        /// <param name="strtFreq">Starting freq</param>
        /// <param name="stpFreq">Stop freq</param>
        /// <param name="maxSteps">Max steps allowed</param>
        /// <param name="numSteps">Number of steps computed</param>
        /// <param name="stepSize">Step size</param>
        public static void FindStepSize(double strtFreq, double stpFreq, int maxSteps, ref int numSteps, ref double stepSize)
        {
            // Orders the two values so the worker always sees a rising range, and uses a minimum
            // step of 10. Equal start and stop give stepSize 10 and numSteps 1.
            if (strtFreq < stpFreq)
            {
                FindStepSizeWIncreasingFreq(strtFreq, stpFreq, maxSteps, ref numSteps, ref stepSize, 10);
            }
            else
            {
                FindStepSizeWIncreasingFreq(stpFreq, strtFreq, maxSteps, ref numSteps, ref stepSize, 10);
            }
        }

        /// <summary>find the stepsize in a krakatoa system based on the closest step available from our allowable limts and the start and stops that are input.</summary>
        /// <param name="strtFreq">Starting freq</param>
        /// <param name="stpFreq">Stop freq</param>
        /// <param name="maxSteps">Max steps allowed</param>
        /// <param name="numSteps">Number of steps computed</param>
        /// <param name="stepSize">Step size</param>
        public static void FindStepSizeKrakatoa(double strtFreq, double stpFreq, int maxSteps,
            ref int numSteps, ref double stepSize)
        {
            // Same as FindStepSize but with a minimum step of 1, so finer steps survive. Example:
            // 0 to 30 with maxSteps 4 keeps a step of 7.5 and 5 points, where FindStepSize would
            // raise the step to 10.
            if (strtFreq < stpFreq)
            {
                FindStepSizeWIncreasingFreq(strtFreq, stpFreq, maxSteps, ref numSteps, ref stepSize, 1);
            }
            else
            {
                FindStepSizeWIncreasingFreq(stpFreq, strtFreq, maxSteps, ref numSteps, ref stepSize, 1);
            }
        }

        /// <summary>This function is used to find the step size for a range with increasing power based on the number of steps allowed and the minimum levels we can actually change the power. </summary>
        /// <param name="strtPwr">tells us what the starting power is</param>
        /// <param name="stpPwr">tells us what the stopping power is</param>
        /// <param name="maxSteps">maximum number of steps allowed</param>
        /// <param name="numSteps">number of steps allowed</param>
        /// <param name="stepSize">the step size</param>
        public static void FindStepSize(float strtPwr, float stpPwr, int maxSteps, ref int numSteps, ref float stepSize)
        {
            // Only a rising power range is handled. When strtPwr is not below stpPwr neither ref
            // output is written, so the caller's values stand.
            if (strtPwr < stpPwr)
            {
                FindStepSizeWIncreasingPower(strtPwr, stpPwr, maxSteps, ref numSteps, ref stepSize);
            }
        }

        /// <summary>Find the step size for a logarithmic range based on the number of steps allowed</summary>
        /// <param name="strtFreq">the start frequency</param>
        /// <param name="stpFreq">the stop frequency</param>
        /// <param name="maxSteps">the maximum steps allowed</param>
        /// <param name="numSteps">the number of steps allowed</param>
        /// <param name="stepSize">the step size to be used</param>
        public static void FindLogStepSize(double strtFreq, double stpFreq, int maxSteps, ref int numSteps, ref double stepSize)
        {
            // The step is the base-10 log span divided by maxSteps. Example: 1e6 to 1e9 with
            // maxSteps 3 gives 1.0, which CalculateLogPositionalList turns into 1e6, 1e7, 1e8 and
            // 1e9.
            double o = CenterSpace.NMath.Core.NMathFunctions.Log10(stpFreq);
            double s = CenterSpace.NMath.Core.NMathFunctions.Log10(strtFreq);
            double diff = o - s;
            stepSize = diff / maxSteps;
        }

        /// <summary>find the closest value of an index from a sorted list of index values.
        /// returns -1 if no closest value is found.
        /// </summary>
        /// <param name="proposedValue"></param>
        /// <param name="positonalList"></param>
        /// <param name="maxIndex"></param>
        /// <returns>index of closest value, minus 1. ie. 0-7 means 1-8. -1 means error.</returns>
        public static int FindClosestIndexValue(int proposedValue, List<int> positonalList, int maxIndex)
        {
            // Returns the index of the entry nearest proposedValue in an ascending list ended by a
            // -1 sentinel. The scan stops at the sentinel or at listCount, and a binary search
            // looks for an exact hit. On a miss, the two neighbours low and high left by the
            // search are compared, with ties going to low, the larger entry. Example: [10, 20, 30,
            // -1] gives 1 for 24, 2 for 25, 0 for 5 and 2 for 40.
            int retVal = 0;
            int high;
            int low;
            int from;
            int to;
            try
            {
                // from stays 0, so the final subtraction does not change the result.
                from = 0;
                low = 0;
                to = 0;
                high = 0;
                bool canDo = true;
                int listCount = positonalList.Count;

                // A positive maxIndex replaces Count as the scan limit, so it can cut the search
                // short. A maxIndex larger than Count, with no sentinel before Count, makes the
                // indexer throw.
                if (0 < maxIndex)
                {
                    listCount = maxIndex;
                }

                // to ends as the count of entries before the -1 sentinel or the limit, whichever
                // comes first.
                while (to < listCount && positonalList[to] != -1)
                {
                    to++;
                }

                high = to - 1;

                while (low <= high)
                {
                    int middle = (low + high) / 2;
                    if (proposedValue < positonalList[middle])
                    {
                        high = middle - 1;
                    }
                    else if (proposedValue > positonalList[middle])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = middle;
                        break;
                    }
                }

                if (canDo == true)
                {
                    // After a miss the search leaves high = low - 1. A high below 0 means the
                    // value is under every entry, and a low past the end means it is over every
                    // entry; both are clamped so the two reads below stay in range.
                    if (high < from)
                    {
                        high = from;
                    }
                    // With no entries before the sentinel, to is 0, so low becomes -1 here; the
                    // read below then throws ArgumentOutOfRangeException, which the catch passes
                    // on to the caller.
                    if (low > to - 1)
                    {
                        low = to - 1;
                    }

                    // s is how far the upper neighbour lies above the value and t how far the
                    // lower one lies below it. When clamping made both point at the same end, the
                    // comparison still picks that end.
                    int s = positonalList[low] - proposedValue;
                    int t = proposedValue - positonalList[high];

                    if (s <= t)
                    {
                        retVal = low;
                    }
                    else
                    {
                        retVal = high;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            } return retVal - from;
        }

        /// <summary>find the closest value of an index from a sorted list of index values.
        /// returns -1 if no closest value is found.
        /// </summary>
        /// <param name="proposedValue"></param>
        /// <param name="positonalList"></param>
        /// <param name="maxIndex"></param>
        /// <returns>index of closest value, minus 1. ie. 0-7 means 1-8. -1 means error.</returns>
        public static int FindClosestPositionalValue(float proposedValue, List<float> positonalList, int maxIndex)
        {
            // Same search as FindClosestIndexValue, for a float list ended by 9999f, the sentinel
            // CalculatePositionalList writes for float lists. Example: [-10, -7.5, -5, -2.5, 0,
            // 9999] gives 1 for -8, and gives 2 for -6.25, a tie resolved towards the larger
            // entry.
            int retVal = 0;
            int high;
            int low;
            int from;
            int to;
            try
            {
                from = 0;
                low = 0;
                to = 0;
                high = 0;
                bool canDo = true;
                int listCount = positonalList.Count;

                if (0 < maxIndex)
                {
                    listCount = maxIndex;
                }

                // The float list is scanned for 9999f; a list without that value is bounded only
                // by listCount.
                while (to < listCount && positonalList[to] != 9999f)
                {
                    to++;
                }

                high = to - 1;

                while (low <= high)
                {
                    int middle = (low + high) / 2;
                    if (proposedValue < positonalList[middle])
                    {
                        high = middle - 1;
                    }
                    else if (proposedValue > positonalList[middle])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = middle;
                        break;
                    }
                }

                if (canDo == true)
                {
                    if (high < from)
                    {
                        high = from;
                    }
                    if (low > to - 1)
                    {
                        low = to - 1;
                    }

                    // Ties, where s equals t, resolve to low, the larger value.
                    float s = positonalList[low] - proposedValue;
                    float t = proposedValue - positonalList[high];

                    if (s <= t)
                    {
                        retVal = low;
                    }
                    else
                    {
                        retVal = high;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            } return retVal - from;
        }

        /// <summary>find the closest value of an index from a sorted list of index values.
        ///					returns -1 if no closest value is found.
        /// </summary>
        /// <param name="proposedValue"></param>
        /// <param name="positonalList"></param>
        /// <param name="maxIndex"></param>
        /// <returns>index of closest value, minus 1. ie. 0-7 means 1-8. -1 means error.</returns>
        public static int FindClosestPositionalValue(double proposedValue, List<double> positonalList, int maxIndex)
        {
            // Double-precision twin of the float overload. The end marker here is -1d, the
            // sentinel CalculatePositionalList and CalculateSelfTestFrequencyList write for double
            // lists.
            int retVal = 0;
            int high;
            int low;
            int from;
            int to;
            try
            {
                from = 0;
                low = 0;
                to = 0;
                high = 0;
                bool canDo = true;
                int listCount = positonalList.Count;

                if (0 < maxIndex)
                {
                    listCount = maxIndex;
                }

                // The exact comparison with -1d matches because the sentinel is stored as that
                // literal value.
                while (to < listCount && positonalList[to] != -1d)
                {
                    to++;
                }

                high = to - 1;

                while (low <= high)
                {
                    int middle = (low + high) / 2;
                    if (proposedValue < positonalList[middle])
                    {
                        high = middle - 1;
                    }
                    else if (proposedValue > positonalList[middle])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = middle;
                        break;
                    }
                }

                if (canDo == true)
                {
                    if (high < from)
                    {
                        high = from;
                    }
                    if (low > to - 1)
                    {
                        low = to - 1;
                    }

                    double s = positonalList[low] - proposedValue;
                    double t = proposedValue - positonalList[high];

                    if (s <= t)
                    {
                        retVal = low;
                    }
                    else
                    {
                        retVal = high;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            } return retVal - from;
        }

        /// <summary>find the closest value of an index from a sorted list of index values. uses a start index
        /// returns -1 if no closest value is found.
        /// </summary>
        /// <param name="proposedValue"></param>
        /// <param name="positonalList"></param>
        /// <param name="startIndex"></param>
        /// <param name="maxIndex"></param>
        /// <returns>index of closest value, minus 1. ie. 0-7 means 1-8. -1 means error.</returns>
        public static int FindClosestPositionalValue(float proposedValue, List<float> positonalList, int startIndex, int maxIndex)
        {
            // Restricts the search to entries from startIndex up to the sentinel or listCount;
            // both low and the scan cursor start at startIndex. listCount here is an absolute end
            // position, not a count from startIndex, so GenerateNormalPowerList passes last + 1 to
            // keep the entry at last in range. The returned index counts from the start of the
            // whole list.
            int retVal = 0;
            int high;
            int low;
            int from;
            int to;
            try
            {
                from = 0;
                // low and to start together. If startIndex is already at or past the limit, to
                // stays there and the search loop is skipped.
                low = to = startIndex;
                high = 0;
                bool canDo = true;
                int listCount = positonalList.Count;

                if (0 < maxIndex)
                {
                    listCount = maxIndex;
                }

                while (to < listCount && positonalList[to] != 9999f)
                {
                    to++;
                }

                high = to - 1;

                while (low <= high)
                {
                    int middle = (low + high) / 2;
                    if (proposedValue < positonalList[middle])
                    {
                        high = middle - 1;
                    }
                    else if (proposedValue > positonalList[middle])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = middle;
                        break;
                    }
                }

                if (canDo == true)
                {
                    if (high < from)
                    {
                        high = from;
                    }
                    if (low > to - 1)
                    {
                        low = to - 1;
                    }

                    float s = positonalList[low] - proposedValue;
                    float t = proposedValue - positonalList[high];

                    if (s <= t)
                    {
                        retVal = low;
                    }
                    else
                    {
                        retVal = high;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            } return retVal - from;
        }

        /// <summary>find the closest value of an index from a sorted list of index values. uses a start index
        ///					returns -1 if no closest value is found.</summary>
        /// <param name="proposedValue"></param>
        /// <param name="positonalList"></param>
        /// <param name="startIndex"></param>
        /// <param name="maxIndex"></param>
        /// <returns>index of closest value, minus 1. ie. 0-7 means 1-8. -1 means error.</returns>
        public static int FindClosestPositionalValue(double proposedValue, List<double> positonalList, int startIndex, int maxIndex)
        {
            // Double twin of the start-index overload, ended by -1d.
            int retVal = 0;
            int high;
            int low;
            int from;
            int to;
            try
            {
                from = 0;
                low = to = startIndex;
                high = 0;
                bool canDo = true;
                int listCount = positonalList.Count;

                if (0 < maxIndex)
                {
                    listCount = maxIndex;
                }

                while (to < listCount && positonalList[to] != -1d)
                {
                    to++;
                }

                high = to - 1;

                while (low <= high)
                {
                    int middle = (low + high) / 2;
                    if (proposedValue < positonalList[middle])
                    {
                        high = middle - 1;
                    }
                    else if (proposedValue > positonalList[middle])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = middle;
                        break;
                    }
                }

                if (canDo == true)
                {
                    if (high < from)
                    {
                        high = from;
                    }
                    if (low > to - 1)
                    {
                        low = to - 1;
                    }

                    double s = positonalList[low] - proposedValue;
                    double t = proposedValue - positonalList[high];

                    if (s <= t)
                    {
                        retVal = low;
                    }
                    else
                    {
                        retVal = high;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            } return retVal - from;
        }

        /// <summary>find the closest value from a list of values.</summary>
        /// <param name="proposedVal"></param>
        /// <param name="cw_mode"></param>
        /// <param name="freqIndexMode"></param>
        /// <param name="dataList"></param>
        /// <param name="indexList"></param>
        /// <returns>The closest index</returns>
        public static int FindClosestValue(float proposedVal, bool cw_mode, bool freqIndexMode, List<float> dataList, List<int> indexList)
        {
            // Finds the entry nearest proposedVal in one of two ways. In CW mode, dataList itself
            // is searched up to its 9999f sentinel and the position is returned at once.
            // Otherwise, indexList, ended by -1, holds ascending positions into dataList, and the
            // search runs over dataList through it. retVal is then the dataList position and
            // retIdx the position within indexList, and freqIndexMode chooses which one is
            // returned.
            int retVal = 0;
            int retIdx = 0;
            int from = 0;
            int to = 0;
            int high = 0;
            int low = 0;

            if (cw_mode == true)
            {
                bool canDo = true;

                // The pre-increment starts the scan at index 1, so index 0 is never tested as the
                // sentinel. A list with no 9999f entry runs off the end and throws.
                while (dataList[++to] != 9999f)
                {
                    ;
                }
                high = to - 1;

                while (low <= high)
                {
                    // Shifting the non-negative sum right by one halves it, the same as dividing
                    // by 2.
                    int middle = (low + high) >> 1;
                    if (proposedVal < dataList[middle])
                    {
                        high = middle - 1;
                    }
                    else if (proposedVal > dataList[middle])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = middle;
                        break;
                    }
                }
                if (canDo == true)
                {
                    if (high < from)
                    {
                        high = from;
                    }
                    if (low > (to - 1))
                    {
                        low = to - 1;
                    }

                    float s = dataList[low] - proposedVal;
                    float t = proposedVal - dataList[high];
                    if (s <= t)
                    {
                        retVal = low;
                    }
                    else
                    {
                        retVal = high;
                    }
                }
                // CW mode returns here, so the code after the else branch applies only to the
                // indexed search.
                return retVal - from;
            }
            else
            {
                bool canDo = true;

                // Same pre-increment scan over indexList, stopping at its -1 terminator.
                while (indexList[++to] != -1)
                {
                    ;
                }
                high = to - 1;

                while (low <= high)
                {
                    int middle = (low + high) >> 1;
                    // Each comparison reads dataList at the position stored in indexList; from is
                    // 0, so nothing is added.
                    if (proposedVal < dataList[indexList[middle] + from])
                    {
                        high = middle - 1;
                    }
                    else if (proposedVal > dataList[indexList[middle] + from])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = indexList[middle];
                        retIdx = middle - from;
                        break;
                    }
                }
                if (canDo == true)
                {
                    if (high < from)
                    {
                        high = from;
                    }
                    if (low > (to - 1))
                    {
                        low = to - 1;
                    }

                    // Ties again go to low, the larger value.
                    if ((dataList[indexList[low] + from] - proposedVal) <=
                        (proposedVal - dataList[indexList[high] + from]))
                    {
                        retVal = indexList[low];
                        retIdx = low - from;
                    }
                    else
                    {
                        retVal = indexList[high];
                        retIdx = high - from;
                    }
                }
            }

            //Find the frequency being searched and return the 1st index having the same frequency
            float frq = dataList[retVal];
            int temp = retVal;
            if (temp > 0)
            {
                while (dataList[temp - 1] == frq)
                {
                    temp--;
                    if (temp == 0)
                    {
                        break;
                    }
                }
            }

            if (freqIndexMode == true)
            {
                return retIdx;
            }
            else
            {
                return retVal;
            }
        }

        /// <summary>find the closest frequency in Hz, from a list of frequencies.</summary>
        /// <param name="proposedVal"></param>
        /// <param name="dataList"></param>
        /// <param name="indexList"></param>
        /// <param name="cw_mode"></param>
        /// <param name="freqIndexMode"></param>
        /// <returns>The closest index</returns>
        public static int FindClosestValue(double proposedVal, bool cw_mode, bool freqIndexMode, List<double> dataList, List<int> indexList)
        {
            // Double twin of the float FindClosestValue, with -1d as the CW-mode sentinel. In the
            // indexed path it adds one step: the dataList position is moved back to the first of a
            // run of equal values.
            int retVal = 0;
            int retIdx = 0;
            int from = 0;
            int to = 0;
            int high = 0;
            int low = 0;

            if (cw_mode == true)
            {
                bool canDo = true;
                // Needs a -1d entry at index 1 or later; without one the scan throws.
                while (dataList[++to] != -1d)
                {
                    ;
                }

                high = to - 1;

                while (low <= high)
                {
                    int middle = (low + high) >> 1;
                    if (proposedVal < dataList[middle])
                    {
                        high = middle - 1;
                    }
                    else if (proposedVal > dataList[middle])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = middle;
                        break;
                    }
                }
                if (canDo == true)
                {
                    if (high < from)
                    {
                        high = from;
                    }
                    if (low > (to - 1))
                    {
                        low = to - 1;
                    }
                    double s = dataList[low] - proposedVal;
                    double t = proposedVal - dataList[high];
                    if (s <= t)
                    {
                        retVal = low;
                    }
                    else
                    {
                        retVal = high;
                    }
                }
                return retVal - from;
            }
            else
            {
                bool canDo = true;
                while (indexList[++to] != -1)
                {
                    ;
                }
                high = to - 1;

                while (low <= high)
                {
                    int middle = (low + high) >> 1;
                    if (proposedVal < dataList[indexList[middle] + from])
                    {
                        high = middle - 1;
                    }
                    else if (proposedVal > dataList[indexList[middle] + from])
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        canDo = false;
                        retVal = indexList[middle];
                        retIdx = middle - from;
                        break;
                    }
                }
                if (canDo == true)
                {
                    if (high < from)
                    {
                        high = from;
                    }
                    if (low > (to - 1))
                    {
                        low = to - 1;
                    }
                    if ((dataList[indexList[low] + from] - proposedVal) <=
                        (proposedVal - dataList[indexList[high] + from]))
                    {
                        retVal = indexList[low];
                        retIdx = low - from;
                    }
                    else
                    {
                        retVal = indexList[high];
                        retIdx = high - from;
                    }
                }
            }
            //Find the frequency being searched and return the 1st index having the same frequency
            double frq = dataList[retVal];
            // Walks back while the previous entry equals frq. Example: data [1, 2, 2, 3] with a
            // match at position 2 ends at position 1. retIdx is not moved, so freqIndexMode
            // results are unaffected.
            int temp = retVal;
            if (temp > 0)
            {
                // The temp == 0 check below stops the walk before it would read index -1.
                while (dataList[temp - 1] == frq)
                {
                    temp--;
                    if (temp == 0)
                        break;
                }
            }
            if (retVal != temp)
            {
                retVal = temp;
            }

            if (freqIndexMode == true)
            {
                return retIdx;
            }
            else
            {
                return retVal;
            }
        }



        /// <summary>Generate normal power list</summary>
        /// <param name="numPoints">tells us how many points we need</param>
        /// <param name="totalPoints">tells us how many points overall must be present in the array being built</param>
        /// <param name="strtRange">tells us the starting range</param>
        /// <param name="stpRange">tells us the stopping range</param>
        /// <param name="stepSize">tells us the stepping to be applied.</param>
        /// <param name="dataList">the data list that is going to be computed</param>
        public static void CalculatePositionalList(int numPoints, int totalPoints,
              float strtRange, float stpRange, float stepSize, List<float> dataList)
        {
            // Fills dataList with totalPoints values from strtRange, rising by stepSize and
            // clamped to stpRange. It then forces the last point to exactly stpRange and writes
            // the 9999f sentinel at index totalPoints, so the list needs at least totalPoints + 1
            // entries beforehand. When totalPoints exceeds numPoints, each value is repeated in
            // blocks of ceil(totalPoints / numPoints) entries.
            int i;
            float rng = strtRange;
            double pointsPerStep = (double)totalPoints / (double)numPoints;
            // Example: numPoints 3 and totalPoints 7 give 2.33 points per step, so counter is 3.
            int counter = (int)Math.Ceiling(pointsPerStep);

            // One point per step. With numPoints 5, totalPoints 5, start -10, stop 0 and step 2.5,
            // the list becomes -10, -7.5, -5, -2.5, 0.
            if (counter <= 1)
            {				                       // just add as many steps as the total number
                for (i = 0; i < numPoints; i++)
                {
                    dataList[i] = rng;
                    rng += stepSize;
                    // Values up to 0.00001 above stpRange are left alone; only larger overshoots
                    // are clamped.
                    if (rng > (stpRange + 0.00001))				// we must contain the sweep parameters
                    {
                        rng = stpRange;
                    }
                }
            }
            else
            {
                //the thing to do here is to find the number of points and the number of step patterns here.
                //the number of blocks is the number of blocks for the same freq for example.
                int blocks = (int)Math.Ceiling((double)totalPoints / (double)counter);
                int tmp = 0;

                // Example with counter 3 and totalPoints 7: blocks is 3. Block 0 fills positions 0
                // to 2 and block 1 fills 3 to 5. Block 2 is cut to an empty range by the clamp
                // below, which leaves position 6 for the final stop value.
                for (int x = 0; x < blocks; ++x)
                {
                    if (tmp > totalPoints)
                    {
                        break;
                    }

                    int inf = x * counter;
                    int sup = (x + 1) * counter;
                    // sup is clamped to totalPoints - 1, never to totalPoints, so the last slot is
                    // left for the stop value written after the loop.
                    if (sup >= totalPoints)
                    {
                        sup = totalPoints - 1;
                    }

                    for (i = inf; i < sup; i++)
                    {
                        dataList[tmp] = rng;
                        ++tmp;
                    }

                    rng += stepSize;
                    if (rng > (stpRange + 0.00001))				// we must contain the sweep parameters
                    {
                        rng = stpRange;
                    }
                }
            }
            // RemoveAt followed by Insert at the same position replaces that entry and leaves
            // Count unchanged. The last point becomes exactly stpRange even if the stepping fell
            // short of it; a single point keeps strtRange.
            if (totalPoints > 1)
            {
                dataList.RemoveAt(totalPoints - 1);
                dataList.Insert(totalPoints - 1, stpRange);
            }
            // The 9999f sentinel tells FindClosestPositionalValue and the CW search in
            // FindClosestValue where the data ends. It overwrites whatever was at index
            // totalPoints, and the indexer throws if the list is not that long.
            dataList[totalPoints] = 9999f;
        }

        /// <summary>Default frequencies used in self test</summary>
        /// <param name="dataList">DataList (out)</param>
        public static void CalculateSelfTestFrequencyList(List<double> dataList)
        {
            // Replaces the list contents with the fixed self-test frequencies in their stored
            // order, and ends the list with -1d, the double-list sentinel the search and index
            // routines expect.
            dataList.Clear();
            double aa;
            foreach (double frequency in SelfTestFrequencies.Frequencies)
            {
                aa = (double)frequency;
                dataList.Add(aa);
            }

            dataList.Add(-1d);
        }

        /// <summary>Generate positional list with a starting index</summary>
        /// <param name="numPoints">number of points</param>
        /// <param name="totalPoints">total points</param>
        /// <param name="strtRange">starting freq</param>
        /// <param name="stpRange">Stop freq</param>
        /// <param name="stepSize">step size</param>
        /// <param name="dataList">the datalist in question</param>
        /// <param name="strtIndex">the first index to use to generate this position index list</param>
        public static void CalculatePositionalListWithStrIndex(int numPoints, int totalPoints,
              double strtRange, double stpRange, double stepSize, List<double> dataList, int strtIndex)
        {
            // Writes numPoints values into positions strtIndex to strtIndex + numPoints - 1,
            // rising by stepSize and clamped to stpRange, then forces the last of them to exactly
            // stpRange. Entries outside that window are not touched, and no sentinel is written
            // here.
            int i;
            double rng = strtRange;

            // n is an absolute end position. Example: strtIndex 10 and numPoints 5 fill positions
            // 10 to 14, and position 14 is then set to stpRange.
            int n = numPoints + strtIndex;
            for (i = strtIndex; i < n; i++)
            {
                dataList[i] = rng;
                rng += stepSize;

				// The margin here is 0.1, not the float list's 0.00001, so values up to 0.1 above
				// stpRange are kept.
				if (rng > stpRange + 0.1)	// we must not exceed the stop range
				{
					rng = stpRange;
				}
            }

            // The check is on n, not numPoints, so even a single point placed after position 0 is
            // replaced by stpRange.
            if (n > 1)
			{
				dataList.RemoveAt(n - 1);
				dataList.Insert(n - 1, stpRange);
			}
		}

        /// <summary>Calculate the positional list</summary>
        /// <param name="numPoints">number of points</param>
        /// <param name="totalPoints">total number of points</param>
        /// <param name="strtRange">start</param>
        /// <param name="stpRange">stop</param>
        /// <param name="stepSize">step size</param>
        /// <param name="dataList">the data list</param>
        public static void CalculatePositionalList(int numPoints, int totalPoints,
              double strtRange, double stpRange, double stepSize, List<double> dataList)
        {
            // Double version of CalculatePositionalList, with the same block layout and final stop
            // value, a 0.1 clamp margin, and -1d as the sentinel at index totalPoints.
            int i;
            double rng = strtRange;
            double pointsPerStep = (double)totalPoints / (double)numPoints;
            int counter = (int)Math.Ceiling(pointsPerStep);

            if (counter <= 1)
            {				                       // just add as many steps as the total number
                // Example: numPoints 5, totalPoints 5, 0 to 100 with step 25 gives 0, 25, 50, 75,
                // 100, followed by -1.
                for (i = 0; i < numPoints; i++)
                {
                    dataList[i] = rng;
                    rng += stepSize;
					if (rng > stpRange + 0.1)	// we must contain the sweep parameters
					{
						rng = stpRange;
					}
                }
            }
            else
            {
                //the thing to do here is to find the number of points and the number of step patterns here.
                //the number of blocks is the number of blocks for the same freq for example.
                int blocks = (int)Math.Ceiling((double)totalPoints / (double)counter);
                int tmp = 0;

                for (int x = 0; x < blocks; ++x)
                {
                    if (tmp > totalPoints)
                    {
                        break;
                    }

                    int inf = x * counter;
                    int sup = (x + 1) * counter;
                    if (sup >= totalPoints)
                    {
                        sup = totalPoints - 1;
                    }

                    // tmp advances in step with i, so each block writes counter copies of the same
                    // value.
                    for (i = inf; i < sup; i++)
                    {
                        dataList[tmp] = rng;
                        tmp++;
                    }

                    rng += stepSize;
					if (rng > stpRange + 0.1)	// we must contain the sweep parameters
					{
						rng = stpRange;
					}
                }
            }
            if (totalPoints > 1)
            {
                dataList.RemoveAt(totalPoints - 1);
                dataList.Insert(totalPoints - 1, stpRange);
            }
            // The -1d sentinel marks the end for the double searches and for CalculateFreqIndex in
            // CW mode.
            dataList[totalPoints] = -1d;
        }

        /// <summary>Generate log positional list</summary>
        /// <param name="numPoints">number of points</param>
        /// <param name="totalPoints">total points</param>
        /// <param name="strtRange">starting range</param>
        /// <param name="stpRange">stopping range</param>
        /// <param name="logStepSize">the step size in log-scale</param>
        /// <param name="dataList">the data list</param>
        public static void CalculateLogPositionalList(int numPoints, int totalPoints,
              double strtRange, double stpRange, double logStepSize, List<double> dataList)
        {
            // Like CalculatePositionalList, but the k-th distinct value is strtRange times 10 to
            // the power k times logStepSize instead of a linear step. logStepSize is therefore a
            // base-10 exponent step, such as the one FindLogStepSize returns.
            int i;
            double rng = strtRange;
            double pointsPerStep = (double)totalPoints / (double)numPoints;
            int counter = (int)Math.Ceiling(pointsPerStep);

            if (counter <= 1)
            {

                for (i = 0; i < numPoints; i++)
                {                                    // just add as many steps as the total number
                    // Each value is computed from the start value rather than by repeated
                    // multiplication, so rounding does not build up along the list.
                    rng = strtRange * System.Math.Pow(10, (i * logStepSize));
					if (rng > stpRange + 0.1)
					{
						rng = stpRange;			// we must not exceed stpRange.
					}
                    dataList[i] = rng;
                }
            }
            else
            {
                //the thing to do here is to find the number of points and the number of step patterns here.
                //the number of blocks is the number of blocks for the same freq for example.
                int blocks = (int)Math.Ceiling((double)totalPoints / (double)counter);
                int tmp = 0;

                for (int x = 0; x < blocks; ++x)
                {
                    if (tmp > totalPoints)
                    {
                        break;
                    }

                    int inf = x * counter;
                    int sup = (x + 1) * counter;
                    if (sup >= totalPoints)
                    {
                        sup = totalPoints - 1;
                    }

                    for (i = inf; i < sup; i++)
                    {
                        dataList[tmp] = rng;
                        tmp++;
                    }

                    // The next block's value is strtRange·10^((x+1)·logStepSize), one log step
                    // per block.
                    rng = strtRange * System.Math.Pow(10, ((x + 1) * logStepSize));
					if (rng > stpRange + 0.1)
					{
						rng = stpRange;			// we must not exceed stpRange.
					}
                }
            }
            // As in the linear lists, the last point is forced to stpRange, which also absorbs any
            // rounding in the power computation.
            if (totalPoints > 1)
            {
                dataList.RemoveAt(totalPoints - 1);
                dataList.Insert(totalPoints - 1, stpRange);
            }
            // -1d marks the end for the double searches.
            dataList[totalPoints] = -1d;
        }

        /// <summary> Generate the power indexes</summary>
        /// <param name="numPoints">number of points</param>
        /// <param name="dataList">the power data list</param>
        /// <param name="dataIndex">the power index list to be computed</param>
        /// <param name="cwMode">tells us whether we are in CW mode or not</param>
        /// <param name="cwFrequency">power to be used in CW mode</param>
        public static void CalculatePwrIndex(int numPoints, List<float> dataList, List<int> dataIndex, bool cwMode, float cwFrequency)
        {
            // Builds the point-to-power index list, ended by -1 at index numPoints. Normally index
            // i points at power i. In CW mode every point points at the single entry closest to
            // cwFrequency, found by searching dataList up to its 9999f sentinel, so
            // CalculatePositionalList must run first.
            int i;
            if (cwMode == false)
            {
                for (i = 0; i < numPoints; i++)
                {
                    dataIndex[i] = i;
                }
            }
            else
            {
                // cw_mode true makes FindClosestValue search dataList directly and return the
                // position at once, so dataIndex is not read there.
                int closestIndex = ActionHelper.FindClosestValue(cwFrequency, true, false, dataList, dataIndex);
                for (i = 0; i < numPoints; i++)
                {
                    dataIndex[i] = closestIndex;
                }
            }
            // dataIndex needs at least numPoints + 1 entries; the -1 marks its end for the indexed
            // search in FindClosestValue.
            dataIndex[numPoints] = -1;
        }

        /// <summary>Calculate frequency index</summary>
        /// <param name="numPoints">number of points</param>
        /// <param name="dataFreq">The Data frequency list</param>
        /// <param name="freqIndex">The frequency index</param>
        /// <param name="cwMode">Whether we are in the CW mode</param>
        /// <param name="cwFrequency">The CW frequency</param>
        public static void CalculateFreqIndex(int numPoints, List<double> dataFreq, List<int> freqIndex, bool cwMode, double cwFrequency)
        {
            // Frequency twin of CalculatePwrIndex. It writes identity indexes normally; in CW mode
            // every point gets the position closest to cwFrequency, and dataFreq must already end
            // with -1d.
            int i;
            if (cwMode == false)
            {
                for (i = 0; i < numPoints; i++)
                {
                    freqIndex[i] = i;
                }
            }
            else
            {
                int closestIndex = ActionHelper.FindClosestValue(cwFrequency, true, false, dataFreq, freqIndex);
                for (i = 0; i < numPoints; i++)
                {
                    freqIndex[i] = closestIndex;
                }
            }
            // Terminator for the indexed search in FindClosestValue.
            freqIndex[numPoints] = -1;
        }

        /// <summary>Calculate freqindexwith with a starting index</summary>
        /// <param name="numPoints">the number of points</param>
        /// <param name="dataFreq">the data frequency list</param>
        /// <param name="freqIndex">the frequency index that will be calculated</param>
        /// <param name="strtIdx">the first index to be used to calculate the index on</param>
        public static void CalculateFreqIndexWithStrtIndex(int numPoints, List<double> dataFreq, List<int> freqIndex, int strtIdx)
        {
            // Sets identity indexes from strtIdx up to numPoints - 1; numPoints is an absolute end
            // here, and entries below strtIdx keep their values. Example: strtIdx 3 and numPoints
            // 6 set positions 3, 4 and 5 to 3, 4 and 5, and position 6 to -1.
            for (int i = strtIdx; i < numPoints; i++)
            {
                freqIndex[i] = i;
            }
            freqIndex[numPoints] = -1;
        }

        /// <summary>This function is used to calculate the number of points to be collected from the dsp using the if-bw, avg and points</summary>
        /// <param name="ifbw">the ifbw to be used</param>
        /// <param name="avg">the avgs to be used</param>
        /// <param name="points">the number of points used to this calibration</param>
        /// <returns>The number of points to collect to optimize collection time with calibration</returns>
        private static int CalculatePointsToCollectInternal(IFBWEnum ifbw, int avg, int points)
        {
            // Returns a count between 1 and 50: the wait time of 3 divided by a per-bandwidth
            // factor and then by avg. The factor rises as the bandwidth narrows, so narrower
            // bandwidths and more averages give smaller counts.
            double nVal;
            double tmp = 0;
			double WaitTime = 3;	// ms
			long pts;

			pts = points;

			nVal = pts;
			if (nVal < 15)
				nVal = 15;

            // Factors by bandwidth run from 0.06 for the widest group up to 1000 for the Hz1 to
            // Hz7 group; an unlisted value leaves tmp at 0.
            switch (ifbw)
            {
                case IFBWEnum.HzTo300kHz:
                case IFBWEnum.HzTo1MHz:
                case IFBWEnum.HzTo500kHz:
                case IFBWEnum.HzTo700kHz:
                    tmp = 0.06;
                    break;
                case IFBWEnum.HzTo100kHz:
                    tmp = 0.075;
                    break;
                case IFBWEnum.HzTo70kHz:
                    tmp = 0.09;
                    break;
                case IFBWEnum.HzTo50kHz:
                    tmp = 0.11;
                    break;
                case IFBWEnum.HzTo30kHz:
                    tmp = 0.14;
                    break;
                case IFBWEnum.HzTo10kHz:
                    tmp = 0.2;
                    break;
                case IFBWEnum.HzTo7kHz:
                    tmp = 0.3;
                    break;
                case IFBWEnum.HzTo5kHz:
                    tmp = 0.5;
                    break;
                case IFBWEnum.HzTo3kHz:
                    tmp = 0.7;
                    break;
                case IFBWEnum.HzTo1kHz:
                    tmp = 1;
                    break;
                case IFBWEnum.Hz100:
                case IFBWEnum.Hz300:
                case IFBWEnum.Hz500:
                case IFBWEnum.Hz700:
                    tmp = 10;
                    break;
                case IFBWEnum.Hz10:
                case IFBWEnum.Hz30:
                case IFBWEnum.Hz50:
                case IFBWEnum.Hz70:
                    tmp = 100;
                    break;
                case IFBWEnum.Hz1:
                case IFBWEnum.Hz3:
                case IFBWEnum.Hz5:
                case IFBWEnum.Hz7:
                    tmp = 1000;
                    break;
            }

			// Examples with HzTo5kHz: avg 1 gives 3 / 0.5 = 6, and avg 4 gives 1.5, which the int
			// cast truncates to 1. HzTo1kHz with avg 1 gives 3, Hz1 gives 0.003, raised to 1, and
			// HzTo1MHz reaches the cap of 50. A tmp or avg of 0 makes the double division
			// infinite, which the upper clamp turns into 50.
			nVal = WaitTime / tmp / avg;
			if (nVal < 1.0)
				nVal = 1.0;
			else if (nVal > 50)
				nVal = 50;

			return (int)nVal;
        }

        /// <summary>This function is used to calculate the number of points to be collected from the dsp using the if-bw, avg and points</summary>
        /// <param name="ifbw">the ifbw to be used</param>
        /// <param name="avg">the avgs to be used</param>
        /// <param name="points">the number of points used to this calibration</param>
        /// <returns>The number of points to collect to optimize collection time with calibration</returns>
        public static int CalcPointsToCollect(IFBWEnum ifbw, int avg, int points)
        {
            return 8;			// this is for getting calibration data
        }

        /// <summary>This function is used to calculate the number of points to be collected from the dsp using the if-bw, avg and points. this is used for krakatoa systems</summary>
        /// <param name="ifbw">the ifbw to be used</param>
        /// <param name="avg">the avgs to be used</param>
        /// <param name="points">the number of points used to this calibration</param>
        /// <returns>The number of points to collect to optimize collection time with calibration</returns>
        public static int CalcPointsToCollectKrakatoa(IFBWEnum ifbw, int avg, int points)
        {
            // Krakatoa systems get the bandwidth-dependent count from
            // CalculatePointsToCollectInternal.
            return CalculatePointsToCollectInternal(ifbw, avg, points);
        }

        /// <summary>This function is used to find the dsp power meter channel type based on the top level's understanding of the power meter channel</summary>
        /// <param name="type">the dsp power meter channel</param>
        /// <param name="band">the low high cal band</param>
        /// <returns>The power meter channel  used to recognize the dsp power meter</returns>
        public static DspConst.POWER_METER_CHANNEL_TYPE GetDSPPowerMeterChannelType(PowerMeterChannel type, LowHighCalBand band)
        {
            // Channel A picks sensor 1 and channel B sensor 2. HighBand picks the HIGH variant and
            // any other band the LOW one. An unlisted channel returns HIGH_SENSOR_1.
            DspConst.POWER_METER_CHANNEL_TYPE retVal = DspConst.POWER_METER_CHANNEL_TYPE.HIGH_SENSOR_1;
            switch (type)
            {
                case PowerMeterChannel.A:
                    {
                        if (band == LowHighCalBand.HighBand)
                        {
                            retVal = DspConst.POWER_METER_CHANNEL_TYPE.HIGH_SENSOR_1;
                        }
                        else
                        {
                            retVal = DspConst.POWER_METER_CHANNEL_TYPE.LOW_SENSOR_1;
                        }
                    }
                    break;
                case PowerMeterChannel.B:
                    {
                        if (band == LowHighCalBand.HighBand)
                        {
                            retVal = DspConst.POWER_METER_CHANNEL_TYPE.HIGH_SENSOR_2;
                        }
                        else
                        {
                            retVal = DspConst.POWER_METER_CHANNEL_TYPE.LOW_SENSOR_2;
                        }
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>This dfunction is used to find the dsp power meter channel type based on the top-level's understanding of the power meter channel</summary>
        /// <param name="type">the dsp power meter channel</param>
        /// <param name="band">the low high cal band</param>
        /// <returns>The power meter channel  used to recognize the dsp power meter</returns>
        public static DspConst.LO_CAL_POWER_METER_CHANNEL_TYPE GetDSPLOCalPowerMeterChannelType(PowerMeterChannel type, LowHighCalBand band)
        {
            // LO calibration variant. For A the test is HighBand and for B it is LowBand, so a
            // band value other than these two gives LO_LOW_SENSOR_1 on A but LO_HIGH_SENSOR_2 on
            // B. An unlisted channel returns LO_LOW_SENSOR_1.
            DspConst.LO_CAL_POWER_METER_CHANNEL_TYPE retVal = DspConst.LO_CAL_POWER_METER_CHANNEL_TYPE.LO_LOW_SENSOR_1;
            switch (type)
            {
                case PowerMeterChannel.A:
                    {
                        if (band == LowHighCalBand.HighBand)
                        {
                            retVal = DspConst.LO_CAL_POWER_METER_CHANNEL_TYPE.LO_HIGH_SENSOR_1;
                        }
                        else
                        {
                            retVal = DspConst.LO_CAL_POWER_METER_CHANNEL_TYPE.LO_LOW_SENSOR_1;
                        }
                    }
                    break;
                case PowerMeterChannel.B:
                    {
                        if (band == LowHighCalBand.LowBand)
                        {
                            retVal = DspConst.LO_CAL_POWER_METER_CHANNEL_TYPE.LO_LOW_SENSOR_2;
                        }
                        else
                        {
                            retVal = DspConst.LO_CAL_POWER_METER_CHANNEL_TYPE.LO_HIGH_SENSOR_2;
                        }
                    }
                    break;
            }
            return retVal;
        }



        /// <summary>copy one vector into another, starting at 0. be careful not to go past the array ends</summary>
        /// <param name="To"></param>
        /// <param name="from"></param>
        public static void CopyList<T>(List<T> To, List<T> from)
        {
            // Copies element by element over the shorter of the two lengths. To is never resized,
            // and any extra elements in To keep their values. Example: a To of 5 entries and a
            // from of 3 overwrite only the first three entries of To. For reference types the
            // references are copied, not the objects.
            int num = To.Count;
            if (To.Count > from.Count)
            {
                num = from.Count;
            }
            for (int i = 0; i < num; ++i)
            {
                To[i] = from[i];
            }
        }

        /// <summary>copy one vector into another. be careful not to go past the array ends.
        /// can be used in synchronization.</summary>
        /// <param name="To"></param>
        /// <param name="from"></param>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        public static void CopyList<T>(List<T> To, List<T> from, int start, int stop)
        {
            // Copies positions start to stop - 1. Only an empty To is guarded, so any other
            // out-of-range position in either list throws ArgumentOutOfRangeException. A stop at
            // or below start copies nothing.
            if (To.Count == 0)
            {
                return;
            }
            for (int i = start; i < stop; ++i)
            {
                To[i] = from[i];
            }
        }

        /// <summary>assignment for float complexes</summary>
        /// <param name="to"></param>
        /// <param name="from"></param>
        public static void AssignFloatComplex(ref FloatComplex to, FloatComplex from)
        {
            // The FloatComplex is rebuilt from its real and imaginary parts and assigned through
            // the ref parameter.
            to = new FloatComplex(from.Real, from.Imag);
        }

        /// <summary>assignment for a range of float complexes</summary>
        /// <param name="to"></param>
        /// <param name="from"></param>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        public static void AssignFloatComplex(List<FloatComplex> to, List<FloatComplex> from, int start, int stop)
        {
            // Unlike CopyList, stop is inclusive here, so start 0 and stop 3 copy four entries.
            // Both lists must already hold index stop.
            for (int i = start; i <= stop; ++i)
            {
                to[i] = new FloatComplex(from[i].Real, from[i].Imag);
            }
        }

        /// <summary>This function can be used to check whether valid hardware calibration exists</summary>
        /// <param name="state">the state in questions</param>
        /// <returns>A boolean indicating whether valid calibration state exists or not</returns>
        internal static bool CheckIfValidHardwareCalState(ObneTec.MTEnum.SystemStateEnum state)
        {
            // True only for the four listed states; every other state returns false.
            bool retVal = false;
            switch (state)
            {
                case ObneTec.MTEnum.SystemStateEnum.CalculateCoefficients:
                case ObneTec.MTEnum.SystemStateEnum.CalibratePowerSensors:
                case ObneTec.MTEnum.SystemStateEnum.InteractiveCalculateCoefficients:
                case ObneTec.MTEnum.SystemStateEnum.ReadBackEdgeOccurred:
                    retVal = true;
                    break;
            }
            return retVal;
        }

        /// <summary>this function is used to generate the power list and the power indexes.</summary>
        /// <param name="numPoints"></param>
        /// <param name="startPower"></param>
        /// <param name="stopPower"></param>
        /// <param name="isSinglePowerOn"></param>
        /// <param name="singlePower"></param>
        /// <param name="pwrList"></param>
        public static void GenerateNormalPowerList(int numPoints, float startPower, float stopPower,
                    bool isSinglePowerOn, float singlePower, ref List<float> pwrList)
        {
            // Builds a power list of numPoints values from startPower to stopPower, snaps
            // singlePower to the nearest list value, and builds an index list for it. The order
            // matters: the step is found first, then the lists are sized and the values written
            // with their 9999f sentinel. Only after that can the closest-value searches and
            // CalculatePwrIndex run.
            int rPoints = numPoints;
            int uPoints = numPoints;
            float stPwr = startPower;
            float stopPwr = stopPower;

            List<int> pwrIndex = new List<int>();

            // numPoints - 1 steps separate numPoints points. Example: 5 points from -10 to 0 ask
            // for 4 steps and get stepSize 2.5, with step set to 5 points. With a single point and
            // a rising range, this asks for 0 steps, which yields an infinite step and a count of
            // 1, so the list holds just the start value.
            int deeps = rPoints - 1;
            // step and stepSp keep these starting values when startPower is not below stopPower,
            // because FindStepSize then writes neither.
            int step = numPoints;

            float stepSp = 1;

            ActionHelper.FindStepSize(stPwr, stopPwr, deeps, ref step, ref stepSp);

            // numPoints + 1 entries leave room for the sentinel CalculatePositionalList writes at
            // index numPoints.
            HelperFunctions.ComputeNewListSize(numPoints + 1, pwrList, 1);
            HelperFunctions.ComputeNewListSize(numPoints + 1, pwrIndex, 0);

            bool notRedundant = true;
			if (isSinglePowerOn == true)
			{
				// In single-power mode, a list that already starts at startPower and has stopPower
				// at position numPoints - 1 is left as it is instead of being rebuilt.
				if ( (stPwr == pwrList[0]) && (stopPwr == pwrList[uPoints - 1]) )
				{
					notRedundant = false;
				}
			}
			if (notRedundant == true)
			{
					ActionHelper.CalculatePositionalList(step, uPoints, stPwr, stopPwr, stepSp, pwrList);
			}

            try
            {
                // first and last are the positions nearest the start and stop powers. The single
                // power is then searched only between them, with last + 1 as the exclusive end,
                // and is replaced by the nearest list value.
                int first = ActionHelper.FindClosestPositionalValue(stPwr, pwrList, uPoints);
                int last = ActionHelper.FindClosestPositionalValue(stopPwr, pwrList, uPoints);
                float test = pwrList[ActionHelper.FindClosestPositionalValue(singlePower, pwrList, first, last + 1)];
                if (test != singlePower)
                {
					singlePower = test;
                }
            }
            catch (Exception e)
            {
                // Any exception from the searches, such as a list with no entries before its
                // sentinel, is logged, and singlePower keeps its value.
                MtELWrapper.WriteErrorToEventLog("Exception caught in GeneratePowerList.", e);
            }
            //-->update the index for the powerPoints!!!
            ActionHelper.CalculatePwrIndex(numPoints, pwrList, pwrIndex, isSinglePowerOn, singlePower);
        }
    }
}
