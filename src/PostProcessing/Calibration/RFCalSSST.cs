/*
 * Implements an SSST calibration for an RF channel on top of RFCalBase. It keeps a per-port
 * connector collection, a selected waveguide kit, and the last coax and last microstrip connector
 * chosen for each port, and it serializes all four alongside the base state. When the line type
 * changes, UpdateConnectors swaps each port's connector between its remembered coax choice and its
 * remembered microstrip choice. During kit setup, CalKitDataIn feeds the three offset-short
 * standards into a BaseCal: for waveguide lines it takes offset lengths from the waveguide kit,
 * and for other lines it takes delay plus inductance coefficients from each port's connector
 * model. Only the offset-short, isolation and transmission measurements run; every other
 * measurement override throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObneTec.PostProcessing.Calibration;
using ObneTec;
using Rendalor.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable]
    class RFCalSSST : RFCalBase, ISSSTCal
    {
        /// <summary>
        /// Per-port SSST connector settings. CalKitDataIn reads each port's connector model from
        /// here, and UpdateConnectors rewrites the connector types in enumeration order.
        /// </summary>
        private ISSSTCalPortCollection portConnectors;
        /// <summary>
        /// Selects the entry of KitAccess.SSSTWaveGuideKits that WaveGuideParams returns. It stays
        /// on the WR90 kit until it is set or deserialized.
        /// </summary>
        private CalKitConst.SSSTWaveGuideKitId waveGuideKitId = CalKitConst.SSSTWaveGuideKitId.WR90_8_12_GHz;
        /// <summary>
        /// Remembered coax connector for each port, indexed by the port's position in
        /// portConnectors, so switching back from microstrip can restore it.
        /// </summary>
        CalKitConst.SSSTConnectorId[] coaxConnectorId;
        /// <summary>
        /// Microstrip counterpart of coaxConnectorId, restored when the line type switches to
        /// Micro.
        /// </summary>
        CalKitConst.SSSTConnectorId[] microstripConnectorId;

        /// <summary>
        /// maxPorts sizes both the port collection and the two per-port connector arrays that
        /// UpdateConnectors indexes.
        /// </summary>
        public RFCalSSST(int maxPorts, IICommonRFCalParamAccess commonStruct)
            : base(commonStruct)
        {
            PortConnectors = new SSSTCalPortCollection(maxPorts, commonStruct);

            CreateInitObjects(maxPorts);
        }

        private void CreateInitObjects(int maxPorts)
        {
            // The measurement table is sized from the configured port count including an external
            // test set, not from maxPorts, which sizes only the connector arrays.
            int maxPortsWithExtTestSet = CommonRFStructures.ChannelComponents.SysControl.Configuration.MaxPortsAvailableWithExtTestSetIntVal;
            CreateMeasurementCompletedTable(maxPortsWithExtTestSet); // creates list for calMeasurement based on user Config

            ResponseCalType = MTEnum.ResponseCalType.RESP_SSST;
            // number of connectors supported in SSST
            coaxConnectorId = new CalKitConst.SSSTConnectorId[maxPorts];
            microstripConnectorId = new CalKitConst.SSSTConnectorId[maxPorts];
            // Every port starts with N-female as its coax choice and the generic microstrip
            // connector as its microstrip choice, so the first line-type switch has a value to
            // restore.
            for (int i = 0; i < maxPorts; i++)
            {
                coaxConnectorId[i] = CalKitConst.SSSTConnectorId.N_FEMALE_LOAD;
                microstripConnectorId[i] = CalKitConst.SSSTConnectorId.MICROSTRIP_CONNECTOR;
            }
        }

        /// <summary>
        /// Restores the state written by GetObjectData. The key strings must match exactly, because
        /// GetValue throws SerializationException when a name is absent. The arrays take whatever
        /// length was saved.
        /// </summary>
        protected RFCalSSST(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            try
            {
                portConnectors = (ISSSTCalPortCollection)info.GetValue("PortConnectors", typeof(ISSSTCalPortCollection));
                waveGuideKitId = (CalKitConst.SSSTWaveGuideKitId)info.GetValue("WaveGuideKitId", typeof(CalKitConst.SSSTWaveGuideKitId));
                coaxConnectorId = (CalKitConst.SSSTConnectorId[])info.GetValue("CoaxConnector", typeof(CalKitConst.SSSTConnectorId[]));
                microstripConnectorId = (CalKitConst.SSSTConnectorId[])info.GetValue("MicrostripConnector", typeof(CalKitConst.SSSTConnectorId[]));
            }
            catch { throw; }
        }

        /// <summary>
        /// Writes the base state first, then the four SSST fields. Renaming any key breaks reading
        /// calibrations saved earlier.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("PortConnectors", portConnectors);
                info.AddValue("WaveGuideKitId", waveGuideKitId);
                info.AddValue("CoaxConnector", coaxConnectorId);
                info.AddValue("MicrostripConnector", microstripConnectorId);
            }
            catch { throw; }
        }

        /// <summary>
        /// Releases base data first, then drops the references. After this, CalKitDataIn and
        /// UpdateConnectors would fail with NullReferenceException. Exceptions are logged rather
        /// than rethrown, so a failed cleanup does not reach the caller.
        /// </summary>
        internal override void CleanUpObjects()
        {
            try
            {
                base.CleanUpObjects();  // Dispose of base object data

                portConnectors = null;
                coaxConnectorId = null;
                microstripConnectorId = null;
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in CleanUp() of RFCalAC.cs.", e);
            }
        }

        public ISSSTCalPortCollection PortConnectors
        {
            get { return portConnectors; }
            set { portConnectors = value; }
        }

        public CalKitConst.SSSTWaveGuideKitId WaveGuideKitId
        {
            get { return waveGuideKitId; }
            set { waveGuideKitId = value; }
        }

        /// <summary>
        /// The lookup runs on each read, keyed by WaveGuideKitId. Changing the id therefore changes
        /// the kit used by CalKitDataIn and SetupWaiveGuideParameter immediately.
        /// </summary>
        public ISSSTWaveGuideKit WaveGuideParams
        {
            get { return KitAccess.SSSTWaveGuideKits[WaveGuideKitId]; }
        }

        public override MTEnum.CalMethod CalMethod { get { return MTEnum.CalMethod.SSST; } }

        /// <summary>
        /// The base value is stored before UpdateConnectors runs, and UpdateConnectors receives the
        /// new type directly, so port connectors follow every line type assignment.
        /// </summary>
        public override MTEnum.LineType LineType
        {
            get { return base.LineType; }
            set { base.LineType = value; UpdateConnectors(value); }
        }

        /// <summary>
        /// The three offset shorts, isolation and transmission are the measurements SSST performs.
        /// These overrides pass straight through to the base class.
        /// </summary>
        public override void MeasureOffsetShort1(MTEnum.PortNumberEnum port)
        {
            base.MeasureOffsetShort1(port);
        }

        public override void MeasureOffsetShort2(MTEnum.PortNumberEnum port)
        {
            base.MeasureOffsetShort2(port);
        }

        public override void MeasureOffsetShort3(MTEnum.PortNumberEnum port)
        {
            base.MeasureOffsetShort3(port);
        }

        /// <summary>
        /// Load, open, short, the extra transmission variants and the device line and match steps
        /// throw a plain Exception here, so callers must not route them to this class.
        /// </summary>
        public override void MeasureLoad(MTEnum.PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SSST cal.");
        }

        public override void MeasureLoad2(MTEnum.PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SSST cal.");
        }

        public override void MeasureLoad3(MTEnum.PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SSST cal.");
        }

        public override void MeasureIsolation(MTEnum.TransmissionPort port)
        {
            base.MeasureIsolation(port);
        }

        public override void MeasureOpen(MTEnum.PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SSST cal.");
        }

        public override void MeasureShort(MTEnum.PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SSST cal.");
        }

        /// <summary>
        /// Takes the reciprocal path only when both the port's UseReciprocal flag and
        /// ReciprocalAllow for the current CalType hold. In that case MeasureRecip runs and the
        /// normal transmission measurement is skipped.
        /// </summary>
        public override void MeasureTransmission(MTEnum.TransmissionPort port)
        {
            if (TransmissionPorts[port].UseReciprocal && ReciprocalAllow(CalType))
            {
                base.MeasureRecip(port);
                return;
            }
            base.MeasureTransmission(port);
        }

        public override void MeasureTransmission2(MTEnum.TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SSST cal.");
        }

        public override void MeasureTransmission3(MTEnum.TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SSST cal.");
        }

        public override void MeasureTransmission4(MTEnum.TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SSST cal.");
        }

        public override void MeasureDevice1Line(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureDevice1Line is not available in SSST cal.");
        }
        public override void MeasureDevice2Line(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureDevice2Line is not available in SSST cal.");
        }
        public override void MeasureDevice3Line(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureDevice3Line is not available in SSST cal.");
        }
        public override void MeasureDevice4Line(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureDevice4Line is not available in SSST cal.");
        }
        public override void MeasureDevice1Match(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureDevice1Match is not available in SSST cal.");
        }
        public override void MeasureDevice2Match(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureDevice2Match is not available in SSST cal.");
        }
        public override void MeasureDevice3Match(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureDevice3Match is not available in SSST cal.");
        }
        public override void MeasureDevice4Match(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureDevice4Match is not available in SSST cal.");
        }

        /// <summary>
        /// Builds a new dictionary on each call, so calling it again discards any recorded
        /// completions instead of throwing on duplicate keys. Each collection is sized to numPorts.
        /// </summary>
        public override void CreateMeasurementCompletedTable(int numPorts)
        {
            MeasurementsCompleted = new Dictionary<MTEnum.CalMeasurementType, ICalMeasurementCollection>(10);

            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.XTALK, new CalMeasurementCollection(MTEnum.CalMeasurementType.XTALK, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.SOLT, new CalMeasurementCollection(MTEnum.CalMeasurementType.SOLT, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.SOLR, new CalMeasurementCollection(MTEnum.CalMeasurementType.SOLR, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.TRANS, new CalMeasurementCollection(MTEnum.CalMeasurementType.TRANS, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.TRANS2, new CalMeasurementCollection(MTEnum.CalMeasurementType.TRANS2, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.TRANS3, new CalMeasurementCollection(MTEnum.CalMeasurementType.TRANS3, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.TRANS4, new CalMeasurementCollection(MTEnum.CalMeasurementType.TRANS4, numPorts));

            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.LOAD, new CalMeasurementCollection(MTEnum.CalMeasurementType.LOAD, numPorts));      // used for SOL cal singly
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.OPEN, new CalMeasurementCollection(MTEnum.CalMeasurementType.OPEN, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.SHORT_ALT1, new CalMeasurementCollection(MTEnum.CalMeasurementType.SHORT_ALT1, numPorts)); // New. Fixture short. Actually would be the same as load, but we need a differed slot.
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.SHORT_ALT2, new CalMeasurementCollection(MTEnum.CalMeasurementType.SHORT_ALT2, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.SHORT_ALT3, new CalMeasurementCollection(MTEnum.CalMeasurementType.SHORT_ALT3, numPorts));
        }

        /// <summary>
        /// portInfo is read before the switch, so even for waveguide lines portConnectors must hold
        /// an entry with a connector for this port.
        /// </summary>
        public override void CalKitDataIn(BaseCal cal, MTEnum.CalPort calPort, MTEnum.PortNumberEnum port)
        {
            ISSSTRefModel portInfo = portConnectors[port].Connector.ConnectorInfo;
            switch (LineType)
            {
                // Waveguide standards get only a delay, taken from the selected kit's three offset
                // lengths and identical for every port.
                case MTEnum.LineType.Waveguide:
                    cal.CalKitDataIn(MTEnum.StdType.External1, MTEnum.StdParam.Delay, calPort, WaveGuideParams.Short1OffsetLength);
                    cal.CalKitDataIn(MTEnum.StdType.External2, MTEnum.StdParam.Delay, calPort, WaveGuideParams.Short2OffsetLength);
                    cal.CalKitDataIn(MTEnum.StdType.External3, MTEnum.StdParam.Delay, calPort, WaveGuideParams.Short3OffsetLength);
                    break;
                // Every other line type uses the port's connector model. ShortsModel entries 0, 1
                // and 2 map to External1, External2 and External3, each with its length as delay
                // and four inductance coefficients. The model needs at least three entries, or
                // indexing throws.
                default:
                    cal.CalKitDataIn(MTEnum.StdType.External1, MTEnum.StdParam.Delay, calPort, portInfo.ShortsModel[0].Length); // "OPEN" position!
                    cal.CalKitDataIn(MTEnum.StdType.External1, MTEnum.StdParam.InD0, calPort, portInfo.ShortsModel[0].Inductance0);
                    cal.CalKitDataIn(MTEnum.StdType.External1, MTEnum.StdParam.InD1, calPort, portInfo.ShortsModel[0].Inductance1);
                    cal.CalKitDataIn(MTEnum.StdType.External1, MTEnum.StdParam.InD2, calPort, portInfo.ShortsModel[0].Inductance2);
                    cal.CalKitDataIn(MTEnum.StdType.External1, MTEnum.StdParam.InD3, calPort, portInfo.ShortsModel[0].Inductance3);

                    cal.CalKitDataIn(MTEnum.StdType.External2, MTEnum.StdParam.Delay, calPort, portInfo.ShortsModel[1].Length); // SHORT position
                    cal.CalKitDataIn(MTEnum.StdType.External2, MTEnum.StdParam.InD0, calPort, portInfo.ShortsModel[1].Inductance0);
                    cal.CalKitDataIn(MTEnum.StdType.External2, MTEnum.StdParam.InD1, calPort, portInfo.ShortsModel[1].Inductance1);
                    cal.CalKitDataIn(MTEnum.StdType.External2, MTEnum.StdParam.InD2, calPort, portInfo.ShortsModel[1].Inductance2);
                    cal.CalKitDataIn(MTEnum.StdType.External2, MTEnum.StdParam.InD3, calPort, portInfo.ShortsModel[1].Inductance3);

                    cal.CalKitDataIn(MTEnum.StdType.External3, MTEnum.StdParam.Delay, calPort, portInfo.ShortsModel[2].Length); // MATCH load position
                    cal.CalKitDataIn(MTEnum.StdType.External3, MTEnum.StdParam.InD0, calPort, portInfo.ShortsModel[2].Inductance0);
                    cal.CalKitDataIn(MTEnum.StdType.External3, MTEnum.StdParam.InD1, calPort, portInfo.ShortsModel[2].Inductance1);
                    cal.CalKitDataIn(MTEnum.StdType.External3, MTEnum.StdParam.InD2, calPort, portInfo.ShortsModel[2].Inductance2);
                    cal.CalKitDataIn(MTEnum.StdType.External3, MTEnum.StdParam.InD3, calPort, portInfo.ShortsModel[2].Inductance3);
                    break;
            }
        }

        /// <summary>
        /// Does nothing for waveguide. For coax or semi-rigid lines, a port whose connector id is
        /// at or above MICROSTRIP_CONNECTOR in enum order counts as microstrip: its id is saved and
        /// the port gets its last coax id back. An id below that value is just recorded as the
        /// current coax choice. Micro mirrors this.
        /// </summary>
        public override void UpdateConnectors(MTEnum.LineType type)
        {
            if (type != MTEnum.LineType.Waveguide)
            {
                // count is the port's position in enumeration order and indexes both arrays, so
                // more ports than array slots would throw IndexOutOfRangeException. Example: port
                // 0 is on N_FEMALE_LOAD and the line switches to Micro; coaxConnectorId[0] becomes
                // N_FEMALE_LOAD and the port gets microstripConnectorId[0]. Switching back to Coax
                // reverses this.
                Int32 count = 0;
                foreach (ISSSTCalPort sstPort in portConnectors)
                {
                    if (type == MTEnum.LineType.Coax || type == MTEnum.LineType.Semi)
                    {
                        if ((int)sstPort.Connector.ConnectorType >= (int)CalKitConst.SSSTConnectorId.MICROSTRIP_CONNECTOR)
                        {
                            microstripConnectorId[count] = sstPort.Connector.ConnectorType;
                            sstPort.Connector.ConnectorType = coaxConnectorId[count]; // last coax type
                        }
                        else
                            coaxConnectorId[count] = sstPort.Connector.ConnectorType;
                    }
                    else if (type == MTEnum.LineType.Micro)
                    {
                        if ((int)sstPort.Connector.ConnectorType < (int)CalKitConst.SSSTConnectorId.MICROSTRIP_CONNECTOR)
                        {
                            coaxConnectorId[count] = sstPort.Connector.ConnectorType;
                            sstPort.Connector.ConnectorType = microstripConnectorId[count];
                        }
                        else
                            microstripConnectorId[count] = sstPort.Connector.ConnectorType;
                    }

                    // Advanced for every port, including under line types other than coax,
                    // semi-rigid or micro where nothing changes, so positions stay aligned with
                    // the arrays.
                    count++;
                }
            }
        }

        /// <summary>
        /// Base setup and the sliding load always come first. The switch then adds one-port,
        /// two-port or TFR kit data depending on MainCalType, and any type not listed falls to the
        /// two-port setup.
        /// </summary>
        public override void SetupCalKit(BaseCal cal)
        {
            // sets tee, open, int loads
            base.SetupCalKit(cal);

            // matched load
            SetSlidingLoad(cal);

            switch (MainCalType)
            {
                case MTEnum.CalType.SOLT1:
                case MTEnum.CalType.SOLT2:
                case MTEnum.CalType.TRL2:
                case MTEnum.CalType.SSST:
                    SetupOnePortCalKit(cal);    // needed for 1-port accuracy
                    break;
                case MTEnum.CalType.TOSM1:
                case MTEnum.CalType.TOSM2:
                case MTEnum.CalType.OnePath:
                case MTEnum.CalType.UOSM1:
                case MTEnum.CalType.USLR:
                case MTEnum.CalType.TOSM3:
                    SetupTwoPortCalKit(cal);
                    break;
                case MTEnum.CalType.TOSM4:
                case MTEnum.CalType.USOLT:
                case MTEnum.CalType.TOSM5:
                    SetupTwoPortTFR(cal);
                    break;
                default: // SSST 2 port uses only OPEN SHORT and LOAD so does not require additional load
                    SetupTwoPortCalKit(cal);
                    break;
            }
        }

        /// <summary>
        /// Returns CalType unchanged; no adjustment is made for SSST.
        /// </summary>
        public override MTEnum.CalType CheckAppropriateCalType()
        {
            MTEnum.CalType calType = CalType;
            return calType;
        }

        /// <summary>
        /// Passes the five microstrip geometry and material values from MicrostripParams into the
        /// calibration under the Micro line type.
        /// </summary>
        public override void SetupMicrostripParameter(BaseCal cal)
        {
            cal.CalKitDataIn(MTEnum.LineType.Micro, MTEnum.LineTypeParameters.EfD, this.MicrostripParams.EffectiveDielectric);
            cal.CalKitDataIn(MTEnum.LineType.Micro, MTEnum.LineTypeParameters.Wth, this.MicrostripParams.StripWidth);
            cal.CalKitDataIn(MTEnum.LineType.Micro, MTEnum.LineTypeParameters.SuD, this.MicrostripParams.SubstrateDielectric);
            cal.CalKitDataIn(MTEnum.LineType.Micro, MTEnum.LineTypeParameters.SuP, this.MicrostripParams.SubstrateThickness);
            cal.CalKitDataIn(MTEnum.LineType.Micro, MTEnum.LineTypeParameters.Imp, this.MicrostripParams.Impedance);
        }

        /// <summary>
        /// Passes the dielectric and cutoff frequency of the kit chosen by WaveGuideKitId into the
        /// calibration under the Waveguide line type.
        /// </summary>
        public override void SetupWaiveGuideParameter(Rendalor.Calibration.BaseCal cal)
        {
            cal.CalKitDataIn(MTEnum.LineType.Waveguide, MTEnum.LineTypeParameters.DIE, this.WaveGuideParams.Dieletric);
            cal.CalKitDataIn(MTEnum.LineType.Waveguide, MTEnum.LineTypeParameters.CuF, this.WaveGuideParams.CutOffFreq);
        }
    }
}
