using System;
using System.Collections.Generic;
using ObneTec.PostProcessing.Calibration;
using System.Runtime.Serialization;
using ObneTec.MTEnum;
using Rendalor.Calibration;
using ObneTec;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// This class represents a configuration for a Sliding Short SLOT Calibration. 
    /// </summary>
    [Serializable()]
    class RFCalSSLT : RFCalBase, ISSLTCal
    {
        #region Private Fields

        /// <summary>
        /// Coax and microstrip ids are kept per port so that switching line type back and forth
        /// restores each port's last connector of that kind.
        /// </summary>
        ISSLTCalPortCollection portConnectors;
        CalKitConst.SSLTWaveGuideKitId waveGuideKitId;
        CalKitConst.SSLTConnectorId[] coaxConnectorId;
        CalKitConst.SSLTConnectorId[] microstripConnectorId;

        #endregion // Private Fields

        #region Construction/Initialization/Cleanup
        
        public RFCalSSLT(int maxPorts, IICommonRFCalParamAccess commonStruct)
            : base(commonStruct)
        {
            // Assigned before CreateInitObjects so the port collection exists before any connector
            // swap can run through UpdateConnectors.
            PortConnectors = new SSLTCalPortCollection(maxPorts, commonStruct);
            ResponseCalType = ResponseCalType.ResponseIsolation;
            CreateInitObjects(maxPorts);
        }

        /// <summary>
        /// This function will initialize the objects used in RFCalSSLT.
        /// </summary>
        private void CreateInitObjects(int maxPorts)
        {
            // The completion table is sized from the ports available with an external test set,
            // while the connector arrays use maxPorts; the two counts can differ.
            int numPorts = CommonRFStructures.ChannelComponents.SysControl.Configuration.MaxPortsAvailableWithExtTestSetIntVal;

            //Create the dictionary that keeps track of which CalMeasurement we have completed.
            CreateMeasurementCompletedTable(numPorts);

            //create and initialize connector arrays
            coaxConnectorId = new CalKitConst.SSLTConnectorId[maxPorts];
            // Every port starts as N50 coax with MICROSTRIP as its microstrip fallback until the
            // user picks otherwise.
            microstripConnectorId = new CalKitConst.SSLTConnectorId[maxPorts];
            for (int i = 0; i < maxPorts; i++)
            {
                coaxConnectorId[i] = CalKitConst.SSLTConnectorId.N50;
                microstripConnectorId[i] = CalKitConst.SSLTConnectorId.MICROSTRIP;
            }
        }
        #endregion // Construction/Initialization/Cleanup

        #region ISerializable Members
        
        // The special constructor is used to deserialize values.
        protected RFCalSSLT(SerializationInfo info, StreamingContext context)
            :
            base(info, context)
        {
            try
            {
                // The four field names must match those written in GetObjectData; renaming one
                // breaks reading previously saved calibrations.
                portConnectors = (ISSLTCalPortCollection)info.GetValue("PortConnectors", typeof(ISSLTCalPortCollection));

                waveGuideKitId = (CalKitConst.SSLTWaveGuideKitId)info.GetValue("WaveGuideKitId", typeof(CalKitConst.SSLTWaveGuideKitId));
                
                coaxConnectorId = (CalKitConst.SSLTConnectorId[])info.GetValue
                        ("CoaxConnector", typeof(CalKitConst.SSLTConnectorId[]));

                microstripConnectorId = (CalKitConst.SSLTConnectorId[])info.GetValue
                        ("MicrostripConnector", typeof(CalKitConst.SSLTConnectorId[]));               
            }
            catch
            {
                throw;
            }
        }
        //The GetObjectData will be called (following the call to GetType) to serialize the designated object.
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
            catch
            {
                throw;
            }
        }
        #endregion // ISerializable Members

        #region Implementation of RFCalBase
        
        /// <summary>
        /// Nulls the port collection and connector arrays, so any later UpdateConnectors or
        /// CalKitDataIn call on this object will throw.
        /// </summary>
        internal override void CleanUpObjects()
        {
            try
            {
                base.CleanUpObjects();
                portConnectors = null;
                coaxConnectorId = null;
                microstripConnectorId = null;
            }
            catch (Exception e)
            {
                // Failures during cleanup are logged and swallowed so teardown continues.
                MtELWrapper.WriteErrorToEventLog("Exception caught in CleanUp() of RFCalAC.cs.", e);
            }
        }
        #endregion //Implementation of RFCalBase

        #region ISSLTCal Members

        /// <summary>
        /// Reads and writes the same field as PortConnectors; both names expose one collection.
        /// </summary>
        public ISSLTCalPortCollection PortsConnector
        {
            get { return portConnectors; }
            set { portConnectors = value; }
        }

        #endregion

        #region IRFCalBase Members

        public override CalMethod CalMethod
        {
            get { return CalMethod.SSLT; }
        }

        
        /// <summary>
        /// The setter stores the new line type in the base and then reconciles connectors against
        /// it.
        /// </summary>
        public override LineType LineType
        {
            get
            {
                return base.LineType;
            }
            set
            {
                base.LineType = value;
                UpdateConnectors(base.LineType);
            }
        }

        #endregion

        #region ISSLTCal Members

        /// <summary>
        /// Reads the Kit data (script)
        /// Returns a ISSLTWaveGuideKit with the data.
        /// </summary>
        public ISSLTWaveGuideKit WaveGuideParams
        {
            get
            {
                // Looks up the kit by the current WaveGuideKitId, so the id must name an entry in
                // KitAccess.SSLTWaveGuideKits.
                return KitAccess.SSLTWaveGuideKits[WaveGuideKitId];
            }
        }

        public ISSLTCalPortCollection PortConnectors
        {
            get { return portConnectors; }
            set { portConnectors = value; }
        }

        public CalKitConst.SSLTWaveGuideKitId WaveGuideKitId
        {
            get { return waveGuideKitId; }
            set { waveGuideKitId = value; }
        }

        #endregion

        #region Measurament Functions
        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>
        public override void MeasureOffsetShort1(PortNumberEnum port)
        {
            base.MeasureOffsetShort1(port);
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>       
        public override void MeasureOffsetShort2(PortNumberEnum port)
        {
            base.MeasureOffsetShort2(port);
        }

        /// <summary>
        /// The third offset short is not available in SSLT cal.
        /// </summary>
        public override void MeasureOffsetShort3(PortNumberEnum port)
        {
            // SSLT uses only two offset shorts; callers must not request a third.
            throw new Exception("The method or operation is not implemented for SSLT cal.");
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>     
        public override void MeasureLoad(PortNumberEnum port)
        {
            base.MeasureLoad(port);
        }

        /// <summary>
        /// Only a single fixed load is measured, so the second and third load steps are rejected.
        /// </summary>
        public override void MeasureLoad2(PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SSLT cal.");
        }

        public override void MeasureLoad3(PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SSLT cal.");
        }


        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>     
        public override void MeasureSlidingLoad1(PortNumberEnum port)
        {
            base.MeasureSlidingLoad1(port);
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>
        /// <param name="port"></param>
        public override void MeasureSlidingLoad2(PortNumberEnum port)
        {
            base.MeasureSlidingLoad2(port);
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>
        public override void MeasureSlidingLoad3(PortNumberEnum port)
        {
            base.MeasureSlidingLoad3(port);
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>
        /// <param name="port"></param>
        public override void MeasureSlidingLoad4(PortNumberEnum port)
        {
            base.MeasureSlidingLoad4(port);
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>
        /// <param name="port"></param>
        public override void MeasureSlidingLoad5(PortNumberEnum port)
        {
            base.MeasureSlidingLoad5(port);
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>
        public override void MeasureSlidingLoad6(PortNumberEnum port)
        {
            base.MeasureSlidingLoad6(port);
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>
        public override void MeasureIsolation(TransmissionPort port)
        {
            base.MeasureIsolation(port);
        }

        /// <summary>
        /// SSLT replaces the open and flush short with two offset shorts, so these standards are
        /// rejected.
        /// </summary>
        public override void MeasureOpen(PortNumberEnum port)
        {
            throw new System.Exception("The method or operation is not implemented for SSLT cal.");
        }

        public override void MeasureShort(PortNumberEnum port)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This function checks to see if the measurements have been made
        /// then it propigates the state accordingly.
        /// </summary>
        /// <param name="port"></param>
        public override void MeasureTransmission(TransmissionPort port)
        {
            // if UseReciprocal is true for this transmission port, 
            if (TransmissionPorts[port].UseReciprocal && ReciprocalAllow(CalType))
            {
                // measure reciprocal transmission for that port, and return.
                base.MeasureRecip(port);
                // When the reciprocal path is allowed and selected for this port, the reciprocal
                // measurement replaces the normal transmission measurement rather than adding to
                // it.
                return;
            }
            // if reciprocal is false, call base.MeasureTransmission(port) and return()
            base.MeasureTransmission(port);
        }

        /// <summary>
        /// Only one thru measurement per port is supported; extra transmission steps throw.
        /// </summary>
        public override void MeasureTransmission2(TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SSLT cal.");
        }

        public override void MeasureTransmission3(TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SSLT cal.");
        }

        public override void MeasureTransmission4(TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SSLT cal.");
        }

        /// <summary>
        /// The line and match device standards belong to other methods and always throw here.
        /// </summary>
        public override void MeasureDevice1Line(TransmissionPort port)
        {
            throw new Exception("MeasureDevice1Line is not available in SSLT cal.");
        }

        public override void MeasureDevice2Line(TransmissionPort port)
        {
            throw new Exception("MeasureDevice2Line is not available in SSLT cal.");
        }

        public override void MeasureDevice3Line(TransmissionPort port)
        {
            throw new Exception("MeasureDevice3Line is not available in SSLT cal.");
        }

        public override void MeasureDevice4Line(TransmissionPort port)
        {
            throw new Exception("MeasureDevice4Line is not available in SSLT cal.");
        }

        public override void MeasureDevice1Match(PortNumberEnum port)
        {
            throw new Exception("MeasureDevice1Match is not available in SSLT cal.");
        }

        public override void MeasureDevice2Match(PortNumberEnum port)
        {
            throw new Exception("MeasureDevice2Match is not available in SSLT cal.");
        }

        public override void MeasureDevice3Match(PortNumberEnum port)
        {
            throw new Exception("MeasureDevice3Match is not available in SSLT cal.");
        }

        public override void MeasureDevice4Match(PortNumberEnum port)
        {
            throw new Exception("MeasureDevice4Match is not available in SSLT cal.");
        }

        #endregion // Measurament Functions

        #region Helper Functions
        /// <summary>
        /// This function will create a new MeasurementComplete dictionary.
        /// </summary>
        /// <param name="numPorts">The number of ports on this instrument.</param>
        public override void CreateMeasurementCompletedTable(int numPorts)
        {
            // The initial capacity of 10 is only a hint; twelve measurement kinds are added, and
            // the list includes Device1 to Device3 line and Device1 and Device2 match entries
            // although their measure methods throw in this class.
            MeasurementsCompleted = new Dictionary<CalMeasurementType, ICalMeasurementCollection>(10);
            MeasurementsCompleted.Add(CalMeasurementType.MeasSRaw, new CalMeasurementCollection(CalMeasurementType.MeasSRaw, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasERaw, new CalMeasurementCollection(CalMeasurementType.MeasERaw, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasXRaw, new CalMeasurementCollection(CalMeasurementType.MeasXRaw, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasIsoRaw, new CalMeasurementCollection(CalMeasurementType.MeasIsoRaw, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasDevice1Line, new CalMeasurementCollection(CalMeasurementType.MeasDevice1Line, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasDevice1Match, new CalMeasurementCollection(CalMeasurementType.MeasDevice1Match, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasDevice2Line, new CalMeasurementCollection(CalMeasurementType.MeasDevice2Line, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasDevice2Match, new CalMeasurementCollection(CalMeasurementType.MeasDevice2Match, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasDevice3Line, new CalMeasurementCollection(CalMeasurementType.MeasDevice3Line, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasRRaw, new CalMeasurementCollection(CalMeasurementType.MeasRRaw, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasTRaw, new CalMeasurementCollection(CalMeasurementType.MeasTRaw, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.MeasLRaw, new CalMeasurementCollection(CalMeasurementType.MeasLRaw, numPorts));
        }

        /// <summary>
        /// This function will set the proper kit values to perform the Sliding Load
        /// cal method for the given cal kit. It is assumed that the kit has been selected
        /// before calling this function.
        /// </summary>
        /// <param name="cal"></param>
        public override void SetSlidingLoad(BaseCal cal)
        {
            // The flag is reset before each port so one port's sliding load never carries over to
            // the next.
            bool returnVal = false;

            // Ports 1 and 2 are always configured; a port whose load type is anything other than
            // SlidingLoad is sent false.
            if (CommonRFStructures.LoadTypeCollection.GetAppropriateLoadTypeGivenPort(PortNumberEnum.Port1) == LoadType.SlidingLoad)
                returnVal = true;

            cal.setSlidingLoad(CalPort.PortOne, returnVal);

            returnVal = false;
            if (CommonRFStructures.LoadTypeCollection.GetAppropriateLoadTypeGivenPort(PortNumberEnum.Port2) == LoadType.SlidingLoad)
                returnVal = true;

            cal.setSlidingLoad(CalPort.PortTwo, returnVal);

            //If there is External Test Set connected...
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                returnVal = false;
                if (CommonRFStructures.LoadTypeCollection.GetAppropriateLoadTypeGivenPort(PortNumberEnum.Port3) == LoadType.SlidingLoad)
                    returnVal = true;

                cal.setSlidingLoad(CalPort.PortThree, returnVal);

                returnVal = false;
                if (CommonRFStructures.LoadTypeCollection.GetAppropriateLoadTypeGivenPort(PortNumberEnum.Port4) == LoadType.SlidingLoad)
                    returnVal = true;

                cal.setSlidingLoad(CalPort.PortFour, returnVal);
            }
        }

        //This function will actually set the cal kit values.
        public override void SetupCalKit(BaseCal cal)
        {
            //All the shorts and loads are the same for all the cal kits.
            base.SetupCalKit(cal);

            //This function tells the cal program to treat the load match as a sliding load.
            //so that the cal program will accept the sliding load measurements
            SetSlidingLoad(cal);
 
            // Reflection-only types get one-port setup, thru/reflect/line types get TFR setup, and
            // all others, including unknown ones, fall back to the two-port kit.
            switch (MainCalType)
            {
                case CalType.CALTYPE_T_OPEN:
                case CalType.CALTYPE_T_NOCAL:
                case CalType.CALTYPE_T_SHORT:
                    SetupOnePortCalKit(cal);
                    break;
                case CalType.CALTYPE_T_SOLT:
                case CalType.CALTYPE_T_OSLT:
                case CalType.CALTYPE_T_OSSLT:
                case CalType.CALTYPE_T_SSLT:
                case CalType.CALTYPE_T_OSSLTTHRU:
                    
                    SetupTwoPortCalKit(cal);               
 
                    break;
                case CalType.CALTYPE_T_THRU:
                case CalType.CALTYPE_T_REFLECTION:
                case CalType.CALTYPE_T_TRL:
                    SetupTwoPortTFR(cal);
                    break;

                default:
                    SetupTwoPortCalKit(cal);
                    break;
            }
        }

        //Sets up the cal kit for the given port.
        public override void CalKitDataIn(BaseCal cal, CalPort calPort, PortNumberEnum port)
        {
            // Fetched before the line-type check, so the port must have a connector even in
            // waveguide mode.
            ISSLTRefModel connectorModel = PortConnectors[port].Connector.ConnectorInfo;

            //For the offset shorts we just add the corresponding lengths from the waveguide data
            //to the connectors
            if (LineType == LineType.WaveGuide)
            {
                // In waveguide mode only lengths, the load's inductance and resistance, and the
                // sliding-load start frequency are sent; the connector's reference model is not
                // used.
                cal.CalKitDataIn(StdType.OffsetShortOne, StdParam.Length, calPort, WaveGuideParams.Short1OffsetLength);
                cal.CalKitDataIn(StdType.OffsetShortTwo, StdParam.Length, calPort, WaveGuideParams.Short2OffsetLength);
                cal.CalKitDataIn(StdType.Load, StdParam.Length, calPort, ((ICalModel)WaveGuideParams.LoadModel).Length);
                cal.CalKitDataIn(StdType.Load, StdParam.Inductance0, calPort, WaveGuideParams.LoadModel.Inductance);
                cal.CalKitDataIn(StdType.Load, StdParam.Resistance, calPort, WaveGuideParams.LoadModel.Resistance);

                //Here we set the minimum frequency of application of the sliding load
                cal.CalKitDataIn(StdType.Load, StdParam.SlidingFreqMin, calPort, WaveGuideParams.SlidingLoadMinFreq);
                return;
            }

            //Otherwise the shorts come from the connector's reference model
            ISSSTRefModel shortsRefModel = (ISSSTRefModel)connectorModel;
            cal.CalKitDataIn(StdType.OffsetShortOne, StdParam.Length, calPort, ((ICalModel)shortsRefModel.ShortsModel[0]).Length);
            cal.CalKitDataIn(StdType.OffsetShortOne, StdParam.Inductance0, calPort, shortsRefModel.ShortsModel[0].Inductance0);
            cal.CalKitDataIn(StdType.OffsetShortOne, StdParam.Inductance1, calPort, shortsRefModel.ShortsModel[0].Inductance1);
            cal.CalKitDataIn(StdType.OffsetShortOne, StdParam.Inductance2, calPort, shortsRefModel.ShortsModel[0].Inductance2);
            cal.CalKitDataIn(StdType.OffsetShortOne, StdParam.Inductance3, calPort, shortsRefModel.ShortsModel[0].Inductance3);
            cal.CalKitDataIn(StdType.OffsetShortTwo, StdParam.Length, calPort, ((ICalModel)shortsRefModel.ShortsModel[1]).Length);
            cal.CalKitDataIn(StdType.OffsetShortTwo, StdParam.Inductance0, calPort, shortsRefModel.ShortsModel[1].Inductance0);
            cal.CalKitDataIn(StdType.OffsetShortTwo, StdParam.Inductance1, calPort, shortsRefModel.ShortsModel[1].Inductance1);
            cal.CalKitDataIn(StdType.OffsetShortTwo, StdParam.Inductance2, calPort, shortsRefModel.ShortsModel[1].Inductance2);
            cal.CalKitDataIn(StdType.OffsetShortTwo, StdParam.Inductance3, calPort, shortsRefModel.ShortsModel[1].Inductance3);

            //Use the load model that is selected for this port
            ILoadModel loadModel;
            // Any selection other than Load1 uses LoadModel2.
            if (PortConnectors[port].LoadSelection == LoadSelection.Load1)
                loadModel = connectorModel.LoadModel1;
            else
                loadModel = connectorModel.LoadModel2;

            // The Length property is read through ICalModel while the other load values come from
            // ILoadModel directly.
            cal.CalKitDataIn(StdType.Load, StdParam.Length, calPort, ((ICalModel)loadModel).Length);
            cal.CalKitDataIn(StdType.Load, StdParam.Length1, calPort, loadModel.Length1);
            cal.CalKitDataIn(StdType.Load, StdParam.Length2, calPort, loadModel.Length2);
            cal.CalKitDataIn(StdType.Load, StdParam.Length3, calPort, loadModel.Length3);
            cal.CalKitDataIn(StdType.Load, StdParam.Capacitance0, calPort, loadModel.Capacitance);
            cal.CalKitDataIn(StdType.Load, StdParam.Capacitance1, calPort, loadModel.Capacitance1);
            cal.CalKitDataIn(StdType.Load, StdParam.Capacitance2, calPort, loadModel.Capacitance2);
            cal.CalKitDataIn(StdType.Load, StdParam.Capacitance3, calPort, loadModel.Capacitance3);
            cal.CalKitDataIn(StdType.Load, StdParam.Inductance0, calPort, loadModel.Inductance0);
            cal.CalKitDataIn(StdType.Load, StdParam.Inductance1, calPort, loadModel.Inductance1);
            cal.CalKitDataIn(StdType.Load, StdParam.Inductance2, calPort, loadModel.Inductance2);
            cal.CalKitDataIn(StdType.Load, StdParam.Inductance3, calPort, loadModel.Inductance3);
            cal.CalKitDataIn(StdType.Load, StdParam.LineImpedance, calPort, loadModel.LineImped);
            cal.CalKitDataIn(StdType.Load, StdParam.Resistance, calPort, loadModel.Resistance);

            //Here we set the minimum frequency of application of the sliding load
            cal.CalKitDataIn(StdType.Load, StdParam.SlidingFreqMin, calPort, connectorModel.SlidingLoadMinFreq);
        }

        /// <summary>
        /// This function updates where each connector is located (because the wave guide setting
        /// makes the connector to wave guide and wave guide to coax cal because the offset shorts
        /// are measured at port1 and port2 interfaces.
        /// This doesn't result in the correct calibration unless we convert the coax connector to
        /// waveguide.
        /// </summary>
        /// <param name="type"></param>
        public override void UpdateConnectors(LineType type)
        {
            // Waveguide leaves connectors untouched; for N50, NormFreq and Microstrip each port is
            // moved to, or remembered under, the matching connector family.
            if (type != LineType.WaveGuide)
            {
                int i = 0;
                // The counter pairs the enumeration order of PortConnectors with the array index,
                // so the collection must enumerate in port order and hold no more than maxPorts
                // entries.
                foreach (ISSLTCalPort port in PortConnectors)
                {
                    if (type == LineType.N50 || type == LineType.NormFreq)
                    {
                        // Connector ids at or above MICROSTRIP count as microstrip; ids below it
                        // count as coax. Reordering the enum breaks this split.
                        if (port.Connector.ConnectorType >= CalKitConst.SSLTConnectorId.MICROSTRIP)
                        {
                            // The current microstrip choice is saved before the port is switched
                            // back to its remembered coax connector.
                            microstripConnectorId[i] = port.Connector.ConnectorType;
                            port.Connector.ConnectorType = coaxConnectorId[i];
                        }
                        else
                        {
                            // The port is already coax, so only its choice is recorded for the
                            // next swap.
                            coaxConnectorId[i] = port.Connector.ConnectorType;
                        }
                    }
                    else if (type == LineType.Microstrip)
                    {
                        if (port.Connector.ConnectorType < CalKitConst.SSLTConnectorId.MICROSTRIP)
                        {
                            // The current coax choice is saved before switching the port to its
                            // remembered microstrip connector.
                            coaxConnectorId[i] = port.Connector.ConnectorType;
                            port.Connector.ConnectorType = microstripConnectorId[i];
                        }
                        else
                        {
                            microstripConnectorId[i] = port.Connector.ConnectorType;
                        }
                    }
                    i++;
                }
            }
        }
 
        /// <summary>
        /// Check to see if we have the appropriate measurements to set the Mainctype accordingly.
        /// </summary>
        public override CalType CheckAppropriateCalType()
        {
            // remember what the cal type was when we started this function 
            // so that we can determine whether a cal method change has really occurred.
            CalType oldCalType = CalType;
            // The cal type is always returned unchanged; SSLT never derives a different type from
            // the completed measurements.
            return oldCalType;
        }

        /// <summary>
        /// Sets up the microstrip line characteristics (if applicable for the calkit).
        /// </summary>
        /// <param name="cal"></param>
        public override void SetupMicrostripParameter(BaseCal cal)
        {
            // Sends all five microstrip line values to the engine under the Microstrip line type.
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.lineEffectiveDielectric, MicrostripParams.EffectiveDielectric);
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.lineStripWidth, MicrostripParams.StripWidth);
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.lineSubstrateDielectric, MicrostripParams.SubstrateDielectric);
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.lineSubstrateThickness, MicrostripParams.SubstrateThickness);
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.lineImpedance, MicrostripParams.Impedance);

        }
        /// <summary>
        /// Sets up the waveguide line characteristics (if applicable for the calkit).
        /// </summary>
        public override void SetupWaiveGuideParameter(BaseCal cal)
        {
            // Only the dielectric and cut-off frequency of the selected waveguide kit are sent.
            cal.CalKitDataIn(LineType.WaveGuide, LineTypeParameters.lineDielectric, WaveGuideParams.Dieletric);
            cal.CalKitDataIn(LineType.WaveGuide, LineTypeParameters.lineCutOffFreq, WaveGuideParams.CutOffFreq);
        }

        #endregion
    }
}
