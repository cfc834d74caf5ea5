using System;
using System.Collections.Generic;

using VallaLio.Impl.PostProcessing.Calibration;
using ObneTec;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;

namespace VallaLio.Impl.PostProcessing
{
    internal partial class RFCalibrator
    {
        #region Events

        /// <summary>
        /// Raised when recalling a cal forces the channel onto the cal's sweep type.
        /// </summary>
        public event EventHandler<ThreeParamEventArgs<bool>> PowerSweepTypeSwitch;

        #endregion

        #region Thru paths

        /// <summary>
        /// The six thru paths in bit order: 12, 13, 14, 23, 24 and 34.
        /// </summary>
        private static readonly TransmissionPort[] thruPaths =
        {
            TransmissionPort.twelve, TransmissionPort.thirteen, TransmissionPort.fourteen,
            TransmissionPort.twentythree, TransmissionPort.twentyfour, TransmissionPort.thirtyfour
        };

        /// <summary>
        /// Bit position (0 to 5) of the path between two ports, or -1 when they form no path.
        /// Without the multiport test set the 12 path is the only one.
        /// </summary>
        private int GetThruPathIndex(PortNumberEnum first, PortNumberEnum second)
        {
            int x = Math.Min((int)first, (int)second);
            int y = Math.Max((int)first, (int)second);
            if (x < 0 || y > 3 || x == y)
            {
                return SysConfig.IsExternalPortsTestSetOn ? -1 : 0;
            }
            if (x == 0)
            {
                return y - 1;
            }
            return x == 1 ? y + 1 : 5;
        }

        /// <summary>
        /// Bit position of a transmission port's path.
        /// </summary>
        private int GetThruPathIndex(TransmissionPort port)
        {
            PortNumberEnum first = PortNumberEnum.Undefined;
            PortNumberEnum second = PortNumberEnum.Undefined;
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref first, ref second, port);
            return GetThruPathIndex(first, second);
        }

        /// <summary>
        /// Bit position of a cal port pair's path.
        /// </summary>
        private int GetThruPathIndex(CalPort port)
        {
            PortNumberEnum first = PortNumberEnum.Undefined;
            PortNumberEnum second = PortNumberEnum.Undefined;
            HelperFunctions.GetPortEnumPairFromCalPort(ref first, ref second, port);
            return GetThruPathIndex(first, second);
        }

        /// <summary>
        /// True when the path's thru model asks for a reciprocal thru; a path without a model
        /// counts as reciprocal.
        /// </summary>
        private bool IsThruPathReciprocal(int path)
        {
            IThruRecipModel model;
            if (TransmissionPorts.TryGetValue(thruPaths[path], out model))
            {
                return model.UseReciprocal;
            }
            return true;
        }

        /// <summary>
        /// The reciprocal or thru-only bit of a path, as its thru model asks, or the other one.
        /// </summary>
        private CalTransMeasurementBitField.Flag GetThruBit(int path, bool other)
        {
            if (path < 0)
            {
                return CalTransMeasurementBitField.Flag.Clear;
            }
            bool recip = IsThruPathReciprocal(path) != other;
            ulong first = recip ? (ulong)CalTransMeasurementBitField.Flag.ThruRecip12 : (ulong)CalTransMeasurementBitField.Flag.ThruOnly12;
            return (CalTransMeasurementBitField.Flag)(first << path);
        }

        #endregion

        #region Bits of one measurement

        /// <summary>
        /// Thru bit a transmission measurement on the given port sets.
        /// </summary>
        private CalTransMeasurementBitField.Flag DetermineThruRecipBitToSet(TransmissionPort port)
        {
            return GetThruBit(GetThruPathIndex(port), false);
        }

        /// <summary>
        /// Thru bit a transmission measurement on the given cal port pair sets.
        /// </summary>
        private CalTransMeasurementBitField.Flag DetermineThruRecipBitToSet(CalPort port)
        {
            return GetThruBit(GetThruPathIndex(port), false);
        }

        /// <summary>
        /// The other thru bit of the current measured path, cleared when its thru is done.
        /// </summary>
        private CalTransMeasurementBitField.Flag DetermineThruRecipBitToSetOff()
        {
            return GetThruBit(GetThruPathIndex(CurrentMeasuredPort), true);
        }

        /// <summary>
        /// Isolation bit of a transmission port's path.
        /// </summary>
        private CalTransMeasurementBitField.Flag DeterminIsolBitToSet(TransmissionPort port)
        {
            int path = GetThruPathIndex(port);
            if (path < 0)
            {
                return CalTransMeasurementBitField.Flag.Clear;
            }
            return (CalTransMeasurementBitField.Flag)((ulong)CalTransMeasurementBitField.Flag.Isol12 << path);
        }

        /// <summary>
        /// Bit a reflection or LRX measurement on the given port sets.
        /// </summary>
        private CalMeasurementBitField.Flag DetermineBitToSet(CalMeasurementType type, PortNumberEnum port)
        {
            return DetermineBitToSet(type, (int)port);
        }

        /// <summary>
        /// Bit a measurement on the given cal port sets; a port pair's bit lies on its first port.
        /// </summary>
        private CalMeasurementBitField.Flag DetermineBitToSet(CalMeasurementType type, CalPort port)
        {
            PortNumberEnum first = PortNumberEnum.Undefined;
            PortNumberEnum second = PortNumberEnum.Undefined;
            HelperFunctions.GetPortEnumPairFromCalPort(ref first, ref second, port);
            return DetermineBitToSet(type, first == PortNumberEnum.Undefined ? (int)port : (int)first);
        }

        /// <summary>
        /// Bit of a measurement type on a port index. Open and short count as the LRX open-like
        /// and short-like reflects where the port needs those instead.
        /// </summary>
        private CalMeasurementBitField.Flag DetermineBitToSet(CalMeasurementType type, int port)
        {
            CalMeasurementBitField needed = (port >= 0 && port < measurementNeededBitField.Count) ? measurementNeededBitField[port] : null;
            CalMeasurementBitField done = (port >= 0 && port < measurementCompleteBitField.Count) ? measurementCompleteBitField[port] : null;
            switch (type)
            {
                case CalMeasurementType.Open:
                case CalMeasurementType.OPEN:
                    return ReflectBit(needed, CalMeasurementBitField.Flag.Open, CalMeasurementBitField.Flag.OpenLike);
                case CalMeasurementType.Short:
                    return ReflectBit(needed, CalMeasurementBitField.Flag.Short1, CalMeasurementBitField.Flag.ShortLike);
                case CalMeasurementType.OffsetShort1:
                    return CalMeasurementBitField.Flag.Short1;
                case CalMeasurementType.OffsetShort2:
                    return CalMeasurementBitField.Flag.Short2;
                case CalMeasurementType.OffsetShort3:
                    return CalMeasurementBitField.Flag.Short3;
                case CalMeasurementType.Load:
                case CalMeasurementType.LOAD:
                    return CalMeasurementBitField.Flag.Load;
                case CalMeasurementType.SlidingLoad1:
                    return CalMeasurementBitField.Flag.SlidingL1;
                case CalMeasurementType.SlidingLoad2:
                    return CalMeasurementBitField.Flag.SlidingL2;
                case CalMeasurementType.SlidingLoad3:
                    return CalMeasurementBitField.Flag.SlidingL3;
                case CalMeasurementType.SlidingLoad4:
                    return CalMeasurementBitField.Flag.SlidingL4;
                case CalMeasurementType.SlidingLoad5:
                    return CalMeasurementBitField.Flag.SlidingL5;
                case CalMeasurementType.SlidingLoad6:
                    return CalMeasurementBitField.Flag.SlidingL6;
                case CalMeasurementType.LRXOpen:
                    return CalMeasurementBitField.Flag.OpenLike;
                case CalMeasurementType.LRXShort:
                    return CalMeasurementBitField.Flag.ShortLike;
                case CalMeasurementType.Device1Line:
                    return CalMeasurementBitField.Flag.Device1Line;
                case CalMeasurementType.Device2Line:
                    return CalMeasurementBitField.Flag.Device2Line;
                case CalMeasurementType.Device3Line:
                    return CalMeasurementBitField.Flag.Device3Line;
                case CalMeasurementType.Device4Line:
                    return CalMeasurementBitField.Flag.Device4Line;
                case CalMeasurementType.Device1Match:
                    return CalMeasurementBitField.Flag.Device1Match;
                case CalMeasurementType.Device2Match:
                    return CalMeasurementBitField.Flag.Device2Match;
                case CalMeasurementType.Device3Match:
                    return CalMeasurementBitField.Flag.Device3Match;
                case CalMeasurementType.Device4Match:
                    return CalMeasurementBitField.Flag.Device4Match;
                case CalMeasurementType.Line:
                    return NextDeviceBit(needed, done, CalMeasurementBitField.Flag.Device1Line);
                case CalMeasurementType.LRXMatch:
                    return NextDeviceBit(needed, done, CalMeasurementBitField.Flag.Device1Match);
                default:
                    return CalMeasurementBitField.Flag.Clear;
            }
        }

        /// <summary>
        /// The plain reflect bit, or its LRX form when the port needs only that.
        /// </summary>
        private static CalMeasurementBitField.Flag ReflectBit(CalMeasurementBitField needed, CalMeasurementBitField.Flag plain, CalMeasurementBitField.Flag lrx)
        {
            if (needed != null && !needed.AnyOn(plain) && needed.AnyOn(lrx))
            {
                return lrx;
            }
            return plain;
        }

        /// <summary>
        /// First of the four device line (or match) bits the port needs and has not done yet;
        /// device 1 when none is left.
        /// </summary>
        private static CalMeasurementBitField.Flag NextDeviceBit(CalMeasurementBitField needed, CalMeasurementBitField done, CalMeasurementBitField.Flag device1)
        {
            for (int device = 0; device < 4; device++)
            {
                CalMeasurementBitField.Flag bit = (CalMeasurementBitField.Flag)((ulong)device1 << device);
                if (needed != null && needed.AnyOn(bit) && (done == null || !done.AnyOn(bit)))
                {
                    return bit;
                }
            }
            return device1;
        }

        /// <summary>
        /// Bits a reflection response standard of the given kind needs on its port.
        /// </summary>
        private CalMeasurementBitField.Flag GetProperResponseBit(ResponseCalType type)
        {
            switch (type)
            {
                case ResponseCalType.ResponseCalTypeSOL:
                    return CalMeasurementBitField.Flag.SOLXFixLoad;
                case ResponseCalType.Both:
                    return CalMeasurementBitField.Flag.Open | CalMeasurementBitField.Flag.Short1;
                case ResponseCalType.RESP_SSST:
                    return CalMeasurementBitField.Flag.SSST;
                default:
                    return CalMeasurementBitField.Flag.Clear;
            }
        }

        #endregion

        #region Needed bits of a cal

        /// <summary>
        /// Adds the thru bit of every path the cal includes; without the multiport test set only
        /// the 12 path.
        /// </summary>
        private void SetTransmissionNeededBits()
        {
            if (!SysConfig.IsExternalPortsTestSetOn)
            {
                transMeasurementNeededBitField[0].SetOn(GetThruBit(0, false));
                return;
            }
            foreach (KeyValuePair<TransmissionPort, IThruRecipModel> path in TransmissionPorts)
            {
                if (path.Value.IsIncluded)
                {
                    transMeasurementNeededBitField[0].SetOn(DetermineThruRecipBitToSet(path.Key));
                }
            }
        }

        /// <summary>
        /// Adds the thru bit of one path.
        /// </summary>
        private void SetTransmissionNeededBits(TransmissionPort port)
        {
            transMeasurementNeededBitField[0].SetOn(DetermineThruRecipBitToSet(port));
        }

        /// <summary>
        /// SOLX load bits of a port: the fixed load, or the sliding loads with or without the
        /// fixed load below the sliding load's lowest frequency.
        /// </summary>
        private CalMeasurementBitField.Flag GetSOLXLoadBits(int port, CalNum loadSetup)
        {
            if (LoadTypeCollection[loadSetup].LoadType == LoadType.Fixed)
            {
                return CalMeasurementBitField.Flag.SOLXFixLoad;
            }
            double startFreq = ChannelComponents.FrequencyList[ChannelComponents.FrequencyIndexes[0]];
            if (solxCal.PortConnectors[(PortNumberEnum)port].CheckIfLoadReqdInSlidingLoad(startFreq))
            {
                return CalMeasurementBitField.Flag.SOLXSlidingWLoad;
            }
            return CalMeasurementBitField.Flag.SOLXSliding;
        }

        /// <summary>
        /// Sets the SOLX reflect bits of one port pair: on the second port for SOLR, on both
        /// ports for RRSL, on the first port otherwise.
        /// </summary>
        private void SetNeededBitsSOLXForTwoPortCal(ITwoPortCalSubSet cal)
        {
            PortNumberEnum portOne = PortNumberEnum.PortA;
            PortNumberEnum portTwo = PortNumberEnum.PortB;
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portOne, ref portTwo, cal.PortSelection);

            int reflOne = cal.CalType == TwoPortCalType.SOLR ? (int)portTwo : (int)portOne;
            measurementNeededBitField[reflOne].SetOn(GetSOLXLoadBits(reflOne, cal.CalNum));
            if (cal.CalType == TwoPortCalType.RRSL)
            {
                measurementNeededBitField[(int)portTwo].SetOn(GetSOLXLoadBits((int)portTwo, cal.CalNum));
            }
        }

        /// <summary>
        /// Works out the per-port and transmission bits of a SOLX calibration of the given type;
        /// the case grouping mirrors SetNeededBitsSSLT, and the thru response (Response) needs the
        /// thru only. Any exception is logged.
        /// </summary>
        private void SetNeededBitsSOLX(CalType type)
        {
            try
            {
                List<int> portList = CommonRFAccess.GetPortLists();
                measurementNeededBitField.ClearAllFields();
                transMeasurementNeededBitField.ClearAllFields();

                switch (type)
                {
                    case CalType.RRRR:
                    case CalType.RRRT:
                    case CalType.TTTT:
                        foreach (int portNumber in portList)
                        {
                            if (!HelperFunctions.IsPortValid((PortNumberEnum)portNumber))
                            {
                                break;
                            }
                            measurementNeededBitField[portNumber].SetOn(GetSOLXLoadBits(portNumber, (CalNum)portNumber));
                        }
                        break;
                    case CalType.SOLT:
                    case CalType.SOLR:
                    case CalType.SOTL:
                    case CalType.SOLX:
                        SetTransmissionNeededBits();
                        SetNeededBitsSOLXForTwoPortCal(TwoPortCalSubSet[0]);
                        if (TwoPortCalSubSet[CalNum.CalNumB].IsUsed)
                        {
                            SetNeededBitsSOLXForTwoPortCal(TwoPortCalSubSet[CalNum.CalNumB]);
                        }
                        break;
                    case CalType.RRSR:
                    case CalType.RRST:
                    case CalType.TTST:
                        foreach (int portNumber in portList)
                        {
                            if (!HelperFunctions.IsPortValid((PortNumberEnum)portNumber))
                            {
                                break;
                            }
                            if (IsPortUsedInCal[(PortNumberEnum)portNumber])
                            {
                                measurementNeededBitField[portNumber].SetOn(GetProperResponseBit(solxCal.PortConnectors[(PortNumberEnum)portNumber].ResponseType));
                            }
                        }
                        break;
                    case CalType.TRLL:
                    case CalType.TRLM:
                    case CalType.TRLT:
                    case CalType.TRLX:
                    case CalType.Response:
                        SetTransmissionNeededBits();
                        break;
                    case CalType.RRSS:
                    case CalType.RRXX:
                        foreach (int portNumber in portList)
                        {
                            if (HelperFunctions.IsPortValid((PortNumberEnum)portNumber))
                            {
                                measurementNeededBitField[portNumber].SetOn(GetSOLXLoadBits(portNumber, (CalNum)0));
                            }
                        }
                        SetTransmissionNeededBits();
                        break;
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in RFCalibrator SetNeededBitsSOLX. ", e);
            }
        }

        #endregion
    }
}
