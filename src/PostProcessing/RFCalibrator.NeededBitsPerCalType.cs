/*
 * Works out which calibration measurements are needed for each port before a calibration runs, and
 * records them as flags in measurementNeededBitField, which is indexed by port number, and in
 * transMeasurementNeededBitField. Each calibration family has its own entry method:
 * SetNeededBitsSSLT, SetNeededBitsSSST, SetNeededBitsLRX and SetNeededBitsAC. Each one picks flags
 * from the overall CalType and passes two-port subsets to per-pair helpers. The SSLT, SSST and LRX
 * entry methods clear both bit fields first. SetNeededBitsAC clears only selected ports.
 * Exceptions are written to the event log and not rethrown, so a failure can leave the fields
 * partly set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;


using VallaLio.Impl.PostProcessing.Calibration;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing {
    internal partial class RFCalibrator : PostProcessingControlBase, ISerializable, IRFCalibrator, IIPostProcessingControl, IIRFCalibratorCalAction, IDisposable {                        

#region calculate number of measurements needed for each calibration type.

        /// <summary>
        /// THis method sets up the CalMeasBitField for the SSLT calibration.
        /// </summary>
        /// <param name="cal"></param>
        private void SetNeededBitsSSLTForTwoPortCal(ITwoPortCalSubSet cal) {
            
            // Works on one port pair of a two-port subset. Reflection flags go on the pair's first
            // port, and RRSL subsets also flag the second port. A fixed load needs only the load
            // measurement. A sliding load needs either the sliding measurement or the
            // sliding-with-load measurement.
            TransmissionPort calPortSelection = cal.PortSelection;
                                    
            PortNumberEnum portOne = PortNumberEnum.PortA;
            PortNumberEnum portTwo = PortNumberEnum.PortB;
            
            // Resolves the subset's TransmissionPort into concrete port enums through the ref
            // parameters. The PortA/PortB initial values are only what the helper receives.
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portOne, ref portTwo, calPortSelection);

            int reflOne = (int)portOne;
            int reflTwo = (int)portTwo;

            // if cal type is SOLR
            if (cal.CalType == TwoPortCalType.SOLR) {
                // For SOLR the reflection standards are measured on the second port of the pair.
                // For example, a pair resolved to (PortA, PortB) puts its flags on PortB.
                reflOne = (int)portTwo;
            }

            // The load type is looked up by the subset's CalNum, not by port, so both ports of an
            // RRSL pair follow the same fixed/sliding choice.
            if (LoadTypeCollection[cal.CalNum].LoadType == LoadType.Fixed) {
                // load only
                measurementNeededBitField[reflOne].SetOn(CalMeasurementBitField.Flag.SSLTFixLoad);
                
                if (cal.CalType == TwoPortCalType.RRSL) {
                    measurementNeededBitField[reflTwo].SetOn(CalMeasurementBitField.Flag.SSLTFixLoad);
                }
            }
            else {

                // these can both be neccessary, if the start freq != Fload then 
                // we'll need the load measurement to do the noise tagging.
               
                double meanFreq = ChannelComponents.FrequencyList[ChannelComponents.FrequencyIndexes[0]];

                // The check uses the frequency at the first entry of FrequencyIndexes, with the
                // connector of the reflection port. Exactly one of SSLTSlidingWLoad and
                // SSLTSliding is set for that port.
                if (ssltCal.PortConnectors[(PortNumberEnum)reflOne].CheckIfLoadReqdInSlidingLoad(meanFreq)) {
                    measurementNeededBitField[reflOne].SetOn(CalMeasurementBitField.Flag.SSLTSlidingWLoad);
                }
                else {
                    measurementNeededBitField[reflOne].SetOn(CalMeasurementBitField.Flag.SSLTSliding);
                }

                // The second port is only flagged for RRSL, and it uses its own connector for the
                // load check.
                if (cal.CalType == TwoPortCalType.RRSL) {
                    if (ssltCal.PortConnectors[(PortNumberEnum)reflTwo].CheckIfLoadReqdInSlidingLoad(meanFreq)) {
                        measurementNeededBitField[reflTwo].SetOn(CalMeasurementBitField.Flag.SSLTSlidingWLoad);
                    }
                    else {
                        measurementNeededBitField[reflTwo].SetOn(CalMeasurementBitField.Flag.SSLTSliding);
                    }    
                }               
            }
        }

        /// <summary>
        /// Sets the needed bits for a sliding-load (SSLT) calibration of the given overall CalType.
        /// Per-port types flag every valid port. SOL-style types work per port pair and add
        /// transmission bits. Response types flag only the ports used in the calibration. TRL types
        /// need only transmission bits. CalTypes not listed in the switch leave both fields
        /// cleared.
        /// </summary>
        private void SetNeededBitsSSLT(CalType type) {

            try {
                // just for conveniance.
                PortNumberEnum portX = CommonRFAccess.PortX;
                PortNumberEnum portY = CommonRFAccess.PortY;
                PortNumberEnum portZ = CommonRFAccess.PortZ;
                PortNumberEnum portA = CommonRFAccess.PortA;

                // The switch cases iterate this port list in its own order.
                System.Collections.Generic.List<int> portList = CommonRFAccess.GetPortLists();

                // clear all the bit fields that we will be setting in a moment.
                measurementNeededBitField.ClearAllFields();
                // Both fields are cleared before any case runs, so bits left over from an earlier
                // CalType cannot remain.
                transMeasurementNeededBitField.ClearAllFields();
                
                // loop through the necessary port numbers.
                switch (type) {
                
                    case CalType.RRRR:
                    case CalType.RRRT:
                    case CalType.TTTT :
                        foreach (int portNumber in portList) {
                            // An invalid port ends the loop, so no port after it in the list is
                            // flagged.
                            if (HelperFunctions.IsPortValid((PortNumberEnum)portNumber) == false) {
                                break;
                            }

                            // Here the load type is looked up by casting the port number to
                            // CalNum, so each port has its own fixed or sliding setting.
                            if (LoadTypeCollection[(CalNum)portNumber].LoadType == LoadType.Fixed) {
                                measurementNeededBitField[portNumber].SetOn(CalMeasurementBitField.Flag.SSLTFixLoad);
                            }
                            else {
                                double meanFreq = ChannelComponents.FrequencyList[ChannelComponents.FrequencyIndexes[0]];
                                if (ssltCal.PortConnectors[(PortNumberEnum)portNumber].CheckIfLoadReqdInSlidingLoad(meanFreq)) {
                                    measurementNeededBitField[portNumber].SetOn(CalMeasurementBitField.Flag.SSLTSlidingWLoad);
                                }
                                else {
                                    measurementNeededBitField[portNumber].SetOn(CalMeasurementBitField.Flag.SSLTSliding);
                                }
                            }
                        }
                        break;      
                    case CalType.SOLT:
                    case CalType.SOLR:
                    case CalType.SOTL:
                    case CalType.SOLX:
                        // Transmission bits are set before the reflection bits. The two-port
                        // helper only touches measurementNeededBitField, so it does not undo them.
                        SetTransmissionNeededBits();

                        // deal with first port pair.
                        SetNeededBitsSSLTForTwoPortCal(TwoPortCalSubSet[0]);

                        // Subset 0 is always processed. The CalNumB subset is processed only when
                        // it is marked as used.
                        if (TwoPortCalSubSet[CalNum.CalNumB].IsUsed) {
                            // now deal with second port pair.
                            SetNeededBitsSSLTForTwoPortCal(TwoPortCalSubSet[CalNum.CalNumB]);                            
                        }
                        break;
                    case CalType.RRSR :
                    case CalType.RRST :
                    case CalType.TTST :
                        foreach (int portNumber in portList) {
                            if (HelperFunctions.IsPortValid((PortNumberEnum)portNumber) == false) {
                                break;
                            }

                            // Only ports marked in IsPortUsedInCal get a bit. The flag comes from
                            // GetProperResponseBit for that port's SSLT connector response type.
                            if (IsPortUsedInCal[(PortNumberEnum)portNumber] == true) {
                                measurementNeededBitField[portNumber].SetOn(GetProperResponseBit(ssltCal.PortConnectors[(PortNumberEnum)portNumber].ResponseType));
                            }
                        }
                        break;
                    case CalType.TRLL:
                    case CalType.TRLM:
                    case CalType.TRLT:
                    case CalType.TRLX:
                        // TRL-style types need no per-port reflection measurements here.
                        SetTransmissionNeededBits();
                        break;
                    case CalType.RRSS:
                    case CalType.RRXX :                                                                                                                                                                                                                                                                         
                        foreach (int portNumber in portList) {
                            // Unlike the other loops, an invalid port is skipped here and later
                            // ports are still checked.
                            if (HelperFunctions.IsPortValid((PortNumberEnum)portNumber)) {
                                if (LoadTypeCollection[(CalNum)0].LoadType == LoadType.Fixed) { // must use consistent sliding/fixed load setup across all ports.
                                    measurementNeededBitField[portNumber].SetOn(CalMeasurementBitField.Flag.SSLTFixLoad);
                                }
                                else {
                                    double meanFreq = ChannelComponents.FrequencyList[ChannelComponents.FrequencyIndexes[0]];
                                    if (ssltCal.PortConnectors[(PortNumberEnum)portNumber].CheckIfLoadReqdInSlidingLoad(meanFreq)) {
                                        measurementNeededBitField[portNumber].SetOn(CalMeasurementBitField.Flag.SSLTSlidingWLoad);
                                    }
                                    else {
                                        measurementNeededBitField[portNumber].SetOn(CalMeasurementBitField.Flag.SSLTSliding);
                                    }
                                }
                            }
                        }
                        // Transmission bits for RRSS/RRXX are added after all ports have their
                        // reflection bits.
                        SetTransmissionNeededBits();
                        break;
                }                 
            }
            catch (Exception e) {
                // The exception is only logged. Bits set before the failure stay set, and the
                // caller is not told.
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator SetNeededBitsSSLT. ", e);
            }            
        }

        /// <summary>
        /// This method sets up the CalMeasBitField for the SSST calibration of one port pair.
        /// </summary>
        /// <param name="cal"></param>
        private void SetNeededBitsSSSTForTwoPortCal(ITwoPortCalSubSet cal) {
            
            // Same port resolution as the SSLT pair helper, but every reflection port just gets
            // the single SSST flag, whatever the load type.
            TransmissionPort calPortSelection = cal.PortSelection;
                                        
            PortNumberEnum portOne = PortNumberEnum.PortA;
            PortNumberEnum portTwo = PortNumberEnum.PortB;
                
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portOne,ref portTwo,calPortSelection);

            int reflOne = (int)portOne;
            int reflTwo = (int)portTwo;
            
            // if cal type is SOLR
            if (cal.CalType == TwoPortCalType.SOLR) {
                // For SOLR the flag moves to the second port of the pair, as in the SSLT helper.
                reflOne = (int)portTwo;
            }
                            
            measurementNeededBitField[reflOne].SetOn(CalMeasurementBitField.Flag.SSST);

            // RRSL pairs need the SSST measurement on both ports.
            if (cal.CalType == TwoPortCalType.RRSL) {
                measurementNeededBitField[reflTwo].SetOn(CalMeasurementBitField.Flag.SSST);
            }
                
        }

        /// <summary>
        /// The SSST counterpart of SetNeededBitsSSLT, with the same case groups and port-loop
        /// rules. Load type plays no part here: ports that need reflection get the SSST flag, and
        /// response types use the SSST connectors.
        /// </summary>
        private void SetNeededBitsSSST(CalType type) {

            try {
                // just for conveniance.
                PortNumberEnum portX = CommonRFAccess.PortX;
                PortNumberEnum portY = CommonRFAccess.PortY;
                PortNumberEnum portZ = CommonRFAccess.PortZ;
                PortNumberEnum portA = CommonRFAccess.PortA;

                System.Collections.Generic.List<int> portList = CommonRFAccess.GetPortLists();

                // clear all the bit fields that we will be setting in a moment.
                measurementNeededBitField.ClearAllFields();
                // Both fields are cleared first, so only the bits chosen below remain.
                transMeasurementNeededBitField.ClearAllFields();

                // loop through the necessary port numbers.
                switch (type) {

                    case CalType.RRRR:
                    case CalType.RRRT:
                    case CalType.TTTT :
                        foreach (int portNumber in portList) {
                            // An invalid port stops the loop, so later ports in the list get no
                            // SSST bit.
                            if (HelperFunctions.IsPortValid((PortNumberEnum)portNumber) == false) {
                                break;
                            }
                            measurementNeededBitField[portNumber].SetOn(CalMeasurementBitField.Flag.SSST);
                        }
                        break;
                    case CalType.SOLT:
                    case CalType.SOLR:
                    case CalType.SOTL:
                    case CalType.SOLX:
                        // Transmission bits first, then subset 0, then the CalNumB subset only if
                        // it is used.
                        SetTransmissionNeededBits();
                        // deal with first port pair.
                        SetNeededBitsSSSTForTwoPortCal(TwoPortCalSubSet[0]);

                        if (TwoPortCalSubSet[CalNum.CalNumB].IsUsed) {
                            // now deal with second port pair.
                            SetNeededBitsSSSTForTwoPortCal(TwoPortCalSubSet[CalNum.CalNumB]);
                        }
                        break;
                    case CalType.RRSR :
                    case CalType.RRST :
                    case CalType.TTST :
                        foreach (int portNumber in portList) {
                            if (HelperFunctions.IsPortValid((PortNumberEnum)portNumber) == false) {
                                break;
                            }

                            if (IsPortUsedInCal[(PortNumberEnum)portNumber] == true) {
                                // The response flag here comes from the ssstCal connector, not the
                                // ssltCal connector used in the SSLT version.
                                measurementNeededBitField[portNumber].SetOn(GetProperResponseBit(ssstCal.PortConnectors[(PortNumberEnum)portNumber].ResponseType));
                            }                            
                        }
                        break;
                    case CalType.TRLL:
                    case CalType.TRLM:
                    case CalType.TRLT:
                    case CalType.TRLX:
                        SetTransmissionNeededBits();
                        break;
                    case CalType.RRSS :
                    case CalType.RRXX :                                                                                                                                                                                                 
                        foreach (int portNumber in portList) {
                            // Invalid ports are skipped rather than ending the loop.
                            if (HelperFunctions.IsPortValid((PortNumberEnum)portNumber)) {
                                measurementNeededBitField[portNumber].SetOn(CalMeasurementBitField.Flag.SSST);                                
                            }
                        } 
                        SetTransmissionNeededBits();
                        break;
                 }
            }
            catch (Exception e) {
                // Logged only. A partly built set of bits stays in place.
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator SetNeededBitsSSST. ", e);
            }
        }

        /// <summary>
        /// This algorithm makes the determination of which of the three ports in a three port 
        /// setup is used as the common port in a two LRL cal.
        /// </summary>
        /// <param name="calA"></param>
        /// <param name="calB"></param>
        /// <returns></returns>
        private PortNumberEnum GetThreePortTwoLRLSharedPorts(TransmissionPort calA, TransmissionPort calB) {
            // PortA is the result when neither port of calA appears in calB, and also when an
            // exception is caught.
            PortNumberEnum ret = PortNumberEnum.PortA;
            try {
                // clac a's port
                PortNumberEnum a = PortNumberEnum.PortA;
                PortNumberEnum b = PortNumberEnum.PortB;
                // a and b become the two ports of calA's transmission selection.
                HelperFunctions.GetPortEnumPairFromTransmissionPort(ref a, ref b, calA);
                
                PortNumberEnum c = PortNumberEnum.PortA;
                PortNumberEnum d = PortNumberEnum.PortC;
                // c and d become the two ports of calB's selection. Their initial values are only
                // what the helper receives.
                HelperFunctions.GetPortEnumPairFromTransmissionPort(ref c, ref d, calB);
                
                // is calA'c a port the common port ...if so return it.
                if (a == c || a == d) {
                    // Example: calA resolves to (PortA, PortB) and calB to (PortB, PortC). Then a
                    // = PortA matches neither c nor d, and the next test finds b = PortB and
                    // returns it.
                    ret = a;
                }
                // if not then return calAs b port as it is guranteed, in a three port cal to be the common port if calA's b port is not.
                else if (b == c || b == d) {
                    ret = b;
                }
            }
            catch (Exception ee) {
                // The error is logged and the default PortA is returned.
                MtELWrapper.WriteErrorToEventLog("Exception caught in GetThreePortTwoLRLSharedPorts.", ee );
            }
            return ret;
        }


        /// <summary>
        /// Sets the LRX bits for one subset. Device 1 and 2 bits are always set. Reflection bits
        /// come from band 1, unless the two bands use different reflection types. Device 3 and 4
        /// bits are set only when the subset has more than one band.
        /// </summary>
        private void SetNeededBitsLRXTwoPort(ILRXSubSet cal) {

            ILRXSubSetCollection lrxSubSet = LRXParams.LRXSubSetCollections;
            
            // get the port.
            
            TransmissionPort calPortSelection = cal.PortSelection;

            // A commonPort of -1 means no shared port. It only changes in the three-port two-LRL
            // case, and then the reflection helper gets the extra argument.
            int commonPort = -1;
            if (cal.CalNum == CalNum.CalNumB) {
                if (CalType == CalType.LRLR) {
                    if (lrxSubSet.ThreePortCalType == LRXThreePortCalType.TwoLRLCal) {
                        // overwrite the cal port selection with the secon TRL's port.
                        // calculate which of three port users is the common shared port.
                        calPortSelection = lrxSubSet.CalBPortForThreePortTwoLRL;
                        // The CalNumB subset's own selection is replaced with the collection's
                        // CalBPortForThreePortTwoLRL. The shared port is then found by comparing
                        // it with subset A's selection.
                        commonPort = (int)GetThreePortTwoLRLSharedPorts(lrxSubSet[CalNum.CalNumA].PortSelection, calPortSelection);
                    }
                }
            }

            PortNumberEnum portOne = PortNumberEnum.PortA;
            PortNumberEnum portTwo = PortNumberEnum.PortB;

            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portOne, ref portTwo, calPortSelection);

            int port1 = (int)portOne;
            int port2 = (int)portTwo;

            // The device helpers get the resolved port numbers, which may come from the replaced
            // selection.
            SetLRXDevice1BitNeeded(port1, port2, cal);
            SetLRXDevice2BitNeeded(port1, port2, cal);

            // With one band, only the band-1 reflection setup is used, and device 3 and 4 bits are
            // not touched.
            if (cal.NumBands == 1) {
                if (commonPort >= 0) {
                    SetLRXReflectBitNeededUsingBnd1(port1, port2, cal, commonPort);
                        
                }
                else {
                    SetLRXReflectBitNeededUsingBnd1(port1, port2, cal);
                }
            }
            else {
                // If both bands use the same reflection type, the band-1 helper covers both.
                // Otherwise the fixed OpenLike/ShortLike pair on both ports is set below.
                if (cal.Band1ReflectionTypeToUse == cal.Band2ReflectionTypeToUse) {
                    if (commonPort >= 0) {
                        SetLRXReflectBitNeededUsingBnd1(port1, port2,cal, commonPort );
                    }
                    else {
                        SetLRXReflectBitNeededUsingBnd1(port1, port2, cal);
                    }
                }
                else {
                    // special case of 1-2-port subband refl type where ref is for some 
                    // unforseen reason used in two different ways in the same band.

                    measurementNeededBitField[port1].SetOn(CalMeasurementBitField.Flag.OpenLike);
                    measurementNeededBitField[port2].SetOn(CalMeasurementBitField.Flag.OpenLike);

                    measurementNeededBitField[port1].SetOn(CalMeasurementBitField.Flag.ShortLike);
                    measurementNeededBitField[port2].SetOn(CalMeasurementBitField.Flag.ShortLike);
                }
                            
                // Device 3 and 4 bits are only considered for multi-band subsets, and only after
                // the reflection bits are set.
                SetLRXDevice3BitNeeded(port1, port2, cal);
                SetLRXDevice4BitNeeded(port1, port2, cal);
            }
        }

               
        /// <summary>
        /// Determines which measurements need to be taken to carry out the LRX Cal Setup.
        /// </summary>
        /// <param name="type"></param>
        private void SetNeededBitsLRX(CalType type) {

            try {

                // Both fields are cleared here, which the per-subset helper and the device helpers
                // rely on, since they only switch individual flags on or off.
                measurementNeededBitField.ClearAllFields();
                transMeasurementNeededBitField.ClearAllFields();
                // Subset A is processed in every case that does work below. The variable is then
                // reused for subset B.
                ILRXSubSet lrxSubSet = LRXParams.LRXSubSetCollections[CalNum.CalNumA];

                switch (type) {
                    case CalType.LRRM:
                    case CalType.LRLM:
                        SetNeededBitsLRXTwoPort(lrxSubSet);
                        lrxSubSet = LRXParams.LRXSubSetCollections[CalNum.CalNumB];
                        // For LRRM and LRLM the second subset is optional and is skipped when it
                        // is not used.
                        if (lrxSubSet.IsUsed != false) {
                            SetNeededBitsLRXTwoPort(lrxSubSet);
                        }
                        break;
                    case CalType.LRLX:
                        // LRLX processes subset B without checking IsUsed, and adds transmission
                        // bits.
                        SetNeededBitsLRXTwoPort(lrxSubSet);
                        lrxSubSet = LRXParams.LRXSubSetCollections[CalNum.CalNumB];
                        SetNeededBitsLRXTwoPort(lrxSubSet);
                        SetTransmissionNeededBits();
                        break;
                    case CalType.LRLR:
                        SetNeededBitsLRXTwoPort(lrxSubSet);
                        lrxSubSet = LRXParams.LRXSubSetCollections[CalNum.CalNumB];
                        // For LRLR, a three-port two-LRL setup treats subset B as a full second
                        // LRL. That path replaces B's port selection and finds the shared port.
                        if (LRXParams.LRXSubSetCollections.ThreePortCalType == LRXThreePortCalType.TwoLRLCal) {
                            SetNeededBitsLRXTwoPort(lrxSubSet);
                        }
                        else {
                            // Otherwise the third port is a single-ended singleton. It gets one
                            // reflection flag: Short1 by default, or Open when the singleton
                            // reflect type is R_Open.
                            PortNumberEnum reflectOn = LRXParams.LRXSubSetCollections.ThreePortSingleEndedPort;
                            VallaLio.Impl.PostProcessing.Calibration.CalMeasurementBitField.Flag flag = CalMeasurementBitField.Flag.Short1;
                            if (LRXParams.LRXSubSetCollections.SingletonSetup.ReflectType == LRXSingletonReflectType.R_Open) {
                                flag = CalMeasurementBitField.Flag.Open;
                            }

                            measurementNeededBitField[(int)reflectOn].SetOn(flag); 
                            // Transmission bits are set only for the singleton's thru port, using
                            // the overload that takes a port.
                            SetTransmissionNeededBits(LRXParams.LRXSubSetCollections.ThreePortSingletonThruPort);
                        }                        
                        break;
                    // LRRX, LRXX and any other type leave both fields cleared.
                    case CalType.LRRX:
                        break;
                    case CalType.LRXX:
                        break;
                    default:
                        break;                                        
                }
            }
            catch (Exception e) {
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator SetNeededBitsLRX. ", e);
            }
        }

        /// <summary>
        /// Determines which measurements need to be taken to carry out the AutoCalibration Cal Setup.
        /// </summary>
        /// <param name="type"></param>
        private void SetNeededBitsAC(CalType type) {

            try {
                // The ports are read from CommonRFAccess PortX and PortY, with no port-pair
                // resolution as in the other families.
                int portOne = (int)CommonRFAccess.PortX;
                int portTwo = (int)CommonRFAccess.PortY;

                // Unlike the other entry methods, this one does not clear all fields. Only the
                // port fields picked by these two checks are cleared.
                if (CommonRFAccess.PortY != PortNumberEnum.PortE && CommonRFAccess.PortY != PortNumberEnum.PortD) {
                    // then we have only one port being calibrated.
                    measurementNeededBitField[portTwo].ClearField();
                }

                if (CommonRFAccess.PortX != PortNumberEnum.PortE && CommonRFAccess.PortX != PortNumberEnum.PortD) {
                    // then we have only one port being calibrated.
                    measurementNeededBitField[portOne].ClearField();
                }

                // Every AC case that sets bits uses the same SOLXFixLoad flag. Cases differ only
                // in which of the two ports get it.
                switch (type) {
                    case CalType.ARRR:
                    case CalType.AXXX:
                        // ARRR and AXXX flag only the first port.
                        measurementNeededBitField[portOne].SetOn(CalMeasurementBitField.Flag.SOLXFixLoad);
                        break;
                    case CalType.ASOL:
                    case CalType.ASOT:
                    // SOLX also appears among the SSLT/SSST types. Reaching this method with it
                    // flags both ports.
                    case CalType.SOLX:
                        measurementNeededBitField[portOne].SetOn(CalMeasurementBitField.Flag.SOLXFixLoad);
                        measurementNeededBitField[portTwo].SetOn(CalMeasurementBitField.Flag.SOLXFixLoad);
                        break;
                    // ATTX flags the first port, and ATXT flags the second.
                    case CalType.ATTX:
                        measurementNeededBitField[portOne].SetOn(CalMeasurementBitField.Flag.SOLXFixLoad);
                        break;
                    case CalType.ATXT:
                        measurementNeededBitField[portTwo].SetOn(CalMeasurementBitField.Flag.SOLXFixLoad);
                        break;
                    // The ATR* types and any unlisted type add no bits.
                    case CalType.ATRL:
                        break;
                    case CalType.ATRM:
                        break;
                    case CalType.ATRT:
                        break;
                    case CalType.ATXR:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e) {
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator SetNeededBitsAC. ", e);
            }
        }
           
#region SetNeededBitsLRX private methods.
        /// <summary>
        /// Sets the Device3 line and match measurement needed bits for the given port pair,
        /// depending on the type of the third LRX device.
        /// </summary>
        /// <param name="portX"></param>
        /// <param name="portY"></param>
        /// <param name="subSet"></param>
        private void SetLRXDevice3BitNeeded(int portX, int portY, ILRXSubSet subSet) {
            // The Device3 flags are driven by the device stored at DeviceNum2 in the subset.
            ILRXDevice device = subSet.LRXDevice[LRXDevicesNum.DeviceNum2];
            switch (device.Type) {

                // For a line, only portX carries the Device3Line flag. portY's flag and both match
                // flags are switched off, so earlier calls cannot leave stale bits.
                case LRXDeviceType.Line:
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device3Line);
                    
                    measurementNeededBitField[portX].SetOn(CalMeasurementBitField.Flag.Device3Line);

                    measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device3Match);                    
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device3Match);
                    break;
                case LRXDeviceType.Match:
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device3Line);
                    measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device3Line);
                    // If band 2 uses the same reflection type, the match is needed on one port
                    // only. Otherwise both ports get the match flag.
                    if (subSet.Band2ReflectionTypeToUse == LRXReflectionTypeUse.SAME_REFLECTION_TYPE) {
                            // MatchOnPort2 puts the flag on portX and clears portY. Any other
                            // match use does the reverse.
                            if (device.MatchModel.MatchUseInALRM == LRXMatchType.MatchOnPort2) {
                                measurementNeededBitField[portX].SetOn(CalMeasurementBitField.Flag.Device3Match);                        
                                measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device3Match);
                            }
                            else {                        
                                measurementNeededBitField[portY].SetOn(CalMeasurementBitField.Flag.Device3Match);                        
                                measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device3Match);
                            }
                    }
                    else {
                        measurementNeededBitField[portX].SetOn(CalMeasurementBitField.Flag.Device3Match);                        
                        measurementNeededBitField[portY].SetOn(CalMeasurementBitField.Flag.Device3Match);
                                                
                    }

                    break;
                // Thru and generic reflect devices need no Device3 measurement, so all four
                // Device3 line and match bits are cleared.
                case LRXDeviceType.ThruDevice:
                case LRXDeviceType.GenericReflectDevice:
                    // don't need anything clear the lines and match bits to make sure.
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device3Line);
                    measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device3Line);

                    measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device3Match);
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device3Match);

                    break;
                // Other device types leave the Device3 bits as they were.
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the Device4 line and match measurement needed bits for the given port pair,
        /// depending on the type of the fourth LRX device.
        /// </summary>
        /// <param name="portX"></param>
        /// <param name="portY"></param>
        /// <param name="subSet"></param>
        private void SetLRXDevice4BitNeeded(int portX, int portY, ILRXSubSet subSet) {
            // The Device4 flags are driven by the device stored at DeviceNum3. The logic mirrors
            // SetLRXDevice3BitNeeded with the Device4 flags.
            ILRXDevice device = subSet.LRXDevice[LRXDevicesNum.DeviceNum3];

            switch (device.Type) {

                // For a line, only portX carries Device4Line, and both Device4Match flags are
                // cleared.
                case LRXDeviceType.Line:
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device4Line);

                    measurementNeededBitField[portX].SetOn(CalMeasurementBitField.Flag.Device4Line);

                    measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device4Match);
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device4Match);
                    break;
                case LRXDeviceType.Match:
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device4Line);
                    measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device4Line);
                    // With the same band-2 reflection type, one port gets the match flag, chosen
                    // by MatchUseInALRM. MatchOnPort2 selects portX.
                    if (subSet.Band2ReflectionTypeToUse == LRXReflectionTypeUse.SAME_REFLECTION_TYPE) {
                        if (device.MatchModel.MatchUseInALRM == LRXMatchType.MatchOnPort2) {
                            measurementNeededBitField[portX].SetOn(CalMeasurementBitField.Flag.Device4Match);
                            measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device4Match);
                        }
                        else {
                            measurementNeededBitField[portY].SetOn(CalMeasurementBitField.Flag.Device4Match);
                            measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device4Match);
                        }
                    }
                    else {
                        // Different reflection types in band 2 need the match measured on both
                        // ports.
                        measurementNeededBitField[portX].SetOn(CalMeasurementBitField.Flag.Device4Match);
                        measurementNeededBitField[portY].SetOn(CalMeasurementBitField.Flag.Device4Match);

                    }

                    break;
                // Thru and generic reflect devices clear all Device4 bits. Unlisted types leave
                // them unchanged.
                case LRXDeviceType.ThruDevice:
                case LRXDeviceType.GenericReflectDevice:
                    // don't need anything clear the lines and match bits to make sure.
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device4Line);
                    measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device4Line);

                    measurementNeededBitField[portX].SetOff(CalMeasurementBitField.Flag.Device4Match);
                    measurementNeededBitField[portY].SetOff(CalMeasurementBitField.Flag.Device4Match);

                    break;
                default:
                    break;
            }
        }
#endregion
#endregion
    }
}
