/*
 * Configures a self-calibration on top of RFCalBase: it keeps a per-port connector selection and a
 * waveguide kit id, and writes the short, open, load and thru standard definitions from these into
 * a BaseCal. SetupCalKit drives setup in a fixed order: the base setup first, then the
 * sliding-load flags per port, then a one-port, two-port, TFR or full-cal path chosen by
 * MainCalType. On channel 1 in the FactoryResponseRecip state, the two-port path uses factory
 * offset lengths and the Port12 thru instead. UpdateConnectors keeps portConnectors and the two
 * connector-id arrays in step when the line type changes. Measurement calls either go straight to
 * the base class or throw for steps this calibration does not offer.
 */
using System;
using System.Collections.Generic;
using Rendalor.Calibration;

using ObneTec;
using ObneTec.PostProcessing.Calibration;
using ObneTec.MTEnum;


using System.Runtime.Serialization;
using System.Runtime.InteropServices;


namespace VallaLio.Impl.PostProcessing.Calibration
{
    [Serializable] 
    class RFCalSolX :RFCalBase, ISolxCal 
    {
#region Data Members
        /// <summary>
        /// Per-port connector settings; CalKitDataIn reads each port's connector model and load
        /// selection from here.
        /// </summary>
        private ISOLXCalPortCollection portConnectors;
        /// <summary>
        /// Remembers the last coaxial connector id for each port, by the port's position in
        /// portConnectors, so UpdateConnectors can restore it when the line type goes back to
        /// coaxial or DC.
        /// </summary>
        private CalKitConst.SOLXConnectorId[] coaxConnectorId;
        /// <summary>
        /// Remembers the last microstrip connector id for each port, by the same position, for
        /// restoring when the line type changes to microstrip.
        /// </summary>
        private CalKitConst.SOLXConnectorId[] microstripConnectorId;
        /// <summary>
        /// Used only when no other value is assigned; the serialization constructor overwrites it
        /// with the stored value.
        /// </summary>
        private CalKitConst.SOLXWaveGuideKitId waveGuideKitId = CalKitConst.SOLXWaveGuideKitId.P260;

#endregion

#region Construct and Destruct
        /// <summary>
        /// The base constructor runs first, so CommonRFStructures, which CreateInitObjects reads,
        /// is already available from commonStruct when the body runs.
        /// </summary>
        public RFCalSolX( int maxPorts, IICommonRFCalParamAccess commonStruct )
        :base( commonStruct)
        {
            ResponseCalType =  ResponseCalType.Enhanced; 

            PortConnectors = new SOLXCalPortCollection( maxPorts, commonStruct );

            CreateInitObjects( maxPorts );
        }
#endregion

        void CreateInitObjects( int maxPorts )
        {
            // The measurement table is sized from the system's port count with the external test
            // set, not from maxPorts; only the connector arrays below use maxPorts.
            int maxToUse = CommonRFStructures.ChannelComponents.SysControl.Configuration.MaxPortsAvailableWithExtTestSetIntVal;
            CreateMeasurementCompletedTable( maxToUse );

            coaxConnectorId = new CalKitConst.SOLXConnectorId[maxPorts];
            microstripConnectorId = new CalKitConst.SOLXConnectorId[maxPorts];

            // Every port starts with SMA as its remembered coax id and Microstrip_FWM as its
            // remembered microstrip id, so the first line-type switch in UpdateConnectors always
            // has a value to swap in.
            for( int i=0; i<maxPorts; i++ )
            {
                coaxConnectorId[i] = CalKitConst.SOLXConnectorId.SMA;
                microstripConnectorId[i] = CalKitConst.SOLXConnectorId.Microstrip_FWM;
            }
        }


        /// <summary>
        /// Restores the four fields written by GetObjectData under the same keys; CreateInitObjects
        /// is not run, so the connector arrays come only from the stream. A missing key makes
        /// GetValue throw a SerializationException, which the catch passes on unchanged.
        /// </summary>
        protected RFCalSolX(SerializationInfo info, StreamingContext context)
        :base(info,context)
        {
            try
            {
                portConnectors = (ISOLXCalPortCollection) info.GetValue("PortConnectors", typeof(ISOLXCalPortCollection));
                waveGuideKitId = (CalKitConst.SOLXWaveGuideKitId) info.GetValue("WaveGuideKitId",typeof(CalKitConst.SOLXWaveGuideKitId));
                coaxConnectorId = (CalKitConst.SOLXConnectorId[])info.GetValue("CoaxConnector",typeof(CalKitConst.SOLXConnectorId[]));
                microstripConnectorId = (CalKitConst.SOLXConnectorId[])info.GetValue("MicrostripConnector",typeof(CalKitConst.SOLXConnectorId[]));
                
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the base data first, then the connector collection, the kit id and both
        /// connector-id arrays under the keys that the serialization constructor reads back.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("PortConnectors", portConnectors);
                info.AddValue("WaveGuideKitId",waveGuideKitId);
                info.AddValue("CoaxConnector",coaxConnectorId);
                info.AddValue("MicrostripConnector",microstripConnectorId);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Drops the connector collection and both arrays but keeps waveGuideKitId. Any exception
        /// is written to the event log instead of being rethrown. After this, calls that use
        /// portConnectors, such as CalKitDataIn or UpdateConnectors for a non-waveguide type, fail
        /// with a NullReferenceException.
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
            catch(Exception x)
            {
                MtELWrapper.WriteErrorToEventLog( "Exception caught in CleanUp() of RFCalAC.cs.", x );
            }
        }

#region Accessor
        public ISOLXCalPortCollection PortConnectors
        {
            get { return portConnectors; }
            set { portConnectors = value;}
        }

        /// <summary>
        /// Looked up in the kit table by the current WaveGuideKitId on every read, so changing the
        /// id takes effect on the next access.
        /// </summary>
        public ISOLXWaveGuideKit WaveGuideParams
        {
            get{ return KitAccess.SOLXWaveGuideKits[WaveGuideKitId];}
        }

        public CalKitConst.SOLXWaveGuideKitId WaveGuideKitId
        {
            get{return waveGuideKitId;}
            set{waveGuideKitId = value;}
        }

        public override CalMethod CalMethod
        {
            // Always reports SelfCal, whatever the cal type or line type.
            get{ return CalMethod.SelfCal; }
        }

        /// <summary>
        /// Because the setter calls UpdateConnectors, setting a non-waveguide line type after
        /// CleanUpObjects has cleared portConnectors throws in its foreach.
        /// </summary>
        public override LineType LineType
        {
            get
            {
                return base.LineType;
            }
            // The new value is stored in base.LineType and then passed to UpdateConnectors.
            set
            {
                base.LineType = value;
                UpdateConnectors(value); 
            }
        }

#endregion    

        /// <summary>
        /// Sends one port's standard definitions to cal; the StandardType slot of each standard
        /// gets that model's length value. The connector is read before the line-type test, so
        /// PortConnectors[port] has to resolve even for waveguide, which does not use it.
        /// </summary>
        public override void CalKitDataIn(BaseCal cal, CalPort calPort, PortNumberEnum port)
        {
            ISOLXRefModel connector = PortConnectors[port].Connector.ConnectorInfo;

            // Waveguide takes every value from the selected waveguide kit: the short sends only
            // its offset length, the open sends length and four capacitance terms, and the load
            // sends length, inductance and resistance.
            if(LineType == LineType.Waveguide)
            {
                cal.CalKitDataIn(StdType.Short, StdParam.StandardType, (CalPort)calPort, WaveGuideParams.Short1OffsetLength);
                cal.CalKitDataIn(StdType.Open, StdParam.StandardType, (CalPort)calPort, WaveGuideParams.OpenModel.Length);
                cal.CalKitDataIn(StdType.Open, StdParam.Capacitance0, (CalPort)calPort, WaveGuideParams.OpenModel.Capacitance0);
                cal.CalKitDataIn(StdType.Open, StdParam.Capacitance1,(CalPort)calPort, WaveGuideParams.OpenModel.Capacitance1);
                cal.CalKitDataIn(StdType.Open, StdParam.Capacitance2,(CalPort)calPort, WaveGuideParams.OpenModel.Capacitance2);
                cal.CalKitDataIn(StdType.Open, StdParam.Capacitance3,(CalPort)calPort, WaveGuideParams.OpenModel.Capacitance3);
                cal.CalKitDataIn(StdType.Load, StdParam.StandardType, (CalPort)calPort, WaveGuideParams.LoadModel.Length);
                cal.CalKitDataIn(StdType.Load, StdParam.Inductance,(CalPort)calPort, WaveGuideParams.LoadModel.Inductance);
                cal.CalKitDataIn(StdType.Load, StdParam.Resistance,(CalPort)calPort, WaveGuideParams.LoadModel.Resistance);
                // The load's cutoff-frequency slot gets the kit's minimum sliding-load frequency;
                // the coaxial branch does the same from the connector at the end.
                cal.CalKitDataIn(StdType.Load, StdParam.CutOffFrequency, calPort, WaveGuideParams.SlidingLoadMinFreq);
            }
            else
            {
                // Coaxial, DC and microstrip take their values from the port's own connector
                // model, and the short also gets four inductance terms and the short angle.
                cal.CalKitDataIn(StdType.Short, StdParam.StandardType, (CalPort)calPort, connector.ShortModel.Length);
                cal.CalKitDataIn(StdType.Short, StdParam.Inductance0,(CalPort)calPort, connector.ShortModel.Inductance0);
                cal.CalKitDataIn(StdType.Short, StdParam.Inductance1,(CalPort)calPort, connector.ShortModel.Inductance1);
                cal.CalKitDataIn(StdType.Short, StdParam.Inductance2,(CalPort)calPort, connector.ShortModel.Inductance2);
                cal.CalKitDataIn(StdType.Short, StdParam.Inductance3,(CalPort)calPort, connector.ShortModel.Inductance3);
                cal.CalKitDataIn(StdType.Short, StdParam.ShortAngle,calPort, connector.ShortAngle);
            
                cal.CalKitDataIn(StdType.Open, StdParam.StandardType, (CalPort)calPort, connector.OpenModel.Length);
                cal.CalKitDataIn(StdType.Open, StdParam.Capacitance0,(CalPort)calPort, connector.OpenModel.Capacitance0);
                cal.CalKitDataIn(StdType.Open, StdParam.Capacitance1,(CalPort)calPort, connector.OpenModel.Capacitance1);
                cal.CalKitDataIn(StdType.Open, StdParam.Capacitance2,(CalPort)calPort, connector.OpenModel.Capacitance2);
                cal.CalKitDataIn(StdType.Open, StdParam.Capacitance3,(CalPort)calPort, connector.OpenModel.Capacitance3);

                ILoadModel loadModel;
                // LoadTypeA picks LoadModel1; any other selection falls to LoadModel2.
                if( PortConnectors[port].LoadSelection == LoadSelection.LoadTypeA )
                    loadModel = connector.LoadModel1;
                else
                    loadModel = connector.LoadModel2; 

                cal.CalKitDataIn(StdType.Load, StdParam.StandardType, (CalPort)calPort, loadModel.Length);
                cal.CalKitDataIn(StdType.Load, StdParam.Length1, calPort, loadModel.Length1);
                cal.CalKitDataIn(StdType.Load, StdParam.Length2, calPort, loadModel.Length2);
                cal.CalKitDataIn(StdType.Load, StdParam.Length3, calPort, loadModel.Length3);
                cal.CalKitDataIn(StdType.Load, StdParam.Capacitance, (CalPort)calPort, loadModel.Capacitance);
                cal.CalKitDataIn(StdType.Load, StdParam.Capacitance1,(CalPort)calPort ,loadModel.Capacitance1 );
                cal.CalKitDataIn(StdType.Load, StdParam.Capacitance2, (CalPort)calPort, loadModel.Capacitance2);
                cal.CalKitDataIn(StdType.Load, StdParam.Capacitance3, (CalPort)calPort, loadModel.Capacitance3);
                cal.CalKitDataIn(StdType.Load, StdParam.Inductance0, (CalPort)calPort, loadModel.Inductance0);
                cal.CalKitDataIn(StdType.Load, StdParam.Inductance1, (CalPort)calPort, loadModel.Inductance1);
                cal.CalKitDataIn(StdType.Load, StdParam.Inductance2, (CalPort)calPort, loadModel.Inductance2);
                cal.CalKitDataIn(StdType.Load, StdParam.Inductance3, (CalPort)calPort, loadModel.Inductance3);
                cal.CalKitDataIn(StdType.Load, StdParam.LineImpedance, (CalPort)calPort, loadModel.LineImped);
                cal.CalKitDataIn(StdType.Load, StdParam.Resistance, (CalPort)calPort, loadModel.Resistance);
                cal.CalKitDataIn(StdType.Load, StdParam.CutOffFrequency, calPort, connector.SlidingLoadMinFreq);
            }
        }

        /// <summary>
        /// Resolved through ChannelComponents on every access, so it always reflects the current
        /// factory cal object.
        /// </summary>
        IFactoryRFCal FactoryRFCal
        {
            get
            {
                return ChannelComponents.SysControl.FactoryCal.RFCal; 
            }
        }
        ISystemControl SystemControl
        {
            get
            {
                return ChannelComponents.SysControl;
            }
        }

        /// <summary>
        /// In the factory path only the open and short offset lengths are sent for a port, taken
        /// from the factory response data for that port; no capacitance, inductance or load terms
        /// are sent.
        /// </summary>
        void CalKitDataInForFactoryCal( BaseCal cal, CalPort calPort, PortNumberEnum port )
        {
            cal.CalKitDataIn( StdType.Open, StdParam.StandardType, calPort, FactoryRFCal.ResponsePorts[port].OpenOffsetLength);
            cal.CalKitDataIn( StdType.Short, StdParam.StandardType, calPort, FactoryRFCal.ResponsePorts[port].ShortOffsetLength);
        }

        /// <summary>
        /// The Port12 thru definition is always used, whatever PortSelection holds, and the values
        /// are tagged with PortSelection cast to CalPort.
        /// </summary>
        void SetupFactoryCalThruCalKit( BaseCal cal)
        {
            // Defect2233962: In factory cal, solx did not provide the cal kit for thru reciprocal..
            // that is, in factory cal, thru reciprocal is measured, thus we need thru cal kit
            // there is no need for thru cal kit for both sides transmission normally.

            if ( RFCalibratorHelper.RequireThruRecip(CalType) ) 
            {
                cal.CalKitDataIn(StdType.Thru, StdParam.Length, (CalPort)PortSelection, FactoryRFCal.Thrus[ TransmissionPort.Port12 ].Length);
                cal.CalKitDataIn(StdType.Thru, StdParam.RefFrequency, (CalPort)PortSelection, FactoryRFCal.Thrus[ TransmissionPort.Port12 ].RefFrequency);
                cal.CalKitDataIn(StdType.Thru, StdParam.Impedance, (CalPort)PortSelection, FactoryRFCal.Thrus[ TransmissionPort.Port12 ].Impedance);
                cal.CalKitDataIn(StdType.Thru, StdParam.LineLoss, (CalPort)PortSelection, FactoryRFCal.Thrus[ TransmissionPort.Port12 ].LineLoss);
            }
        }

        /// <summary>
        /// True only when this is channel 1 and the system state is FactoryResponseRecip; every
        /// other combination returns false.
        /// </summary>
        bool FactoryCalInProgress()
        {
            bool  rev = false;
            //now in factory cal, this function is only applied in S1.
            if(ChannelComponents.ChanNum == ChannelEnum.Chan1 && SystemControl.SystemState == SystemStateEnum.FactoryResponseRecip )
            {
                rev = true;
            }
            return rev;
        }

        /// <summary>
        /// In the factory state the thru comes first, then ports 1 and 2, and the method returns
        /// without calling the base setup; otherwise only the base setup runs.
        /// </summary>
        public override void SetupTwoPortCalKit(BaseCal cal)
        {
            if ( FactoryCalInProgress() )
            {
                SetupFactoryCalThruCalKit(cal );
                CalKitDataInForFactoryCal( cal, CalPort.Port1, PortNumberEnum.Port1 );
                CalKitDataInForFactoryCal( cal, CalPort.Port2, PortNumberEnum.Port2 );
                return;
            }

            base.SetupTwoPortCalKit(cal);
        }
        /// <summary>
        /// Ports 1 and 2 always get a flag; ports 3 and 4 get one only when the external test set
        /// is on, and otherwise keep whatever cal already holds. A flag is true only when the
        /// port's load type is SlidingLoad; any other type sets it to false.
        /// </summary>
        public override void SetSlidingLoad(BaseCal cal)
        {
            bool bRet = false;
            if(CommonRFStructures.LoadTypeCollection.GetAppropriateLoadTypeGivenPort(PortNumberEnum.Port1) == LoadType.SlidingLoad)
            {
                bRet = true;
            }
            cal.setSlidingLoad(CalPort.Port1, bRet);

            bRet = false;
            if(CommonRFStructures.LoadTypeCollection.GetAppropriateLoadTypeGivenPort(PortNumberEnum.Port2) == LoadType.SlidingLoad)
            {
                bRet = true;
            }
            cal.setSlidingLoad(CalPort.Port2, bRet);

            if(SysConfig.IsExternalPortsTestSetOn)
            {
                bRet = false;
                if(CommonRFStructures.LoadTypeCollection.GetAppropriateLoadTypeGivenPort(PortNumberEnum.Port3) == LoadType.SlidingLoad)
                {
                    bRet = true;
                }
                cal.setSlidingLoad(CalPort.Port3, bRet);

                bRet = false;
                if(CommonRFStructures.LoadTypeCollection.GetAppropriateLoadTypeGivenPort(PortNumberEnum.Port4) == LoadType.SlidingLoad)
                {
                    bRet = true;
                }
                cal.setSlidingLoad(CalPort.Port4, bRet);
            }
        }

        /// <summary>
        /// The base setup and the sliding-load flags come before the type-specific setup, which
        /// then adds to what they have set.
        /// </summary>
        public override void SetupCalKit(BaseCal cal)
        {
            base.SetupCalKit(cal);

            SetSlidingLoad(cal);

            // The switch uses MainCalType, while the factory thru test in
            // SetupFactoryCalThruCalKit uses CalType. Any unlisted type takes the same two-port
            // path as the Response group.
            switch (MainCalType)
            {
                //Self Cal
                case CalType.FullPort1:
                case CalType.RL2Port1Open:
                case CalType.RL2Port1Short:
                case CalType.RL2Port2Open:
                case CalType.RL2Port2Short:
                case CalType.Recip:		
                    SetupOnePortCalKit(cal);
                    break;
                case CalType.Response:
                case CalType.Response_Isol:
                case CalType.Response_Recip:
                case CalType.MultiPort:
                    SetupTwoPortCalKit(cal);
                    break;
                // this system calibration should go to TFR option.
                case CalType.TransAcqNBAF:
                case CalType.TransAcqNBAR:
                case CalType.TransAcqNRPR:
                case CalType.FrequencyConv:
                    SetupTwoPortTFR(cal);
                    break;
                case CalType.FullTwoPort:
                case CalType.Trl:
                    SetupFullCalCalKit(cal);
                    break;
                default:
                    SetupTwoPortCalKit(cal);
                    break;
            }
	    
        }
        /// <summary>
        /// Replaces any existing table with twelve entries, one per measurement kind this
        /// calibration can record, each sized for numPorts ports. The capacity of 10 is only an
        /// initial size, and the dictionary grows to fit.
        /// </summary>
        public override void CreateMeasurementCompletedTable(int numPorts)
        {
            // The table has no entries for Load2, Load3, offset shorts, or line and match devices,
            // and the methods for those measurements throw below.
            MeasurementsCompleted = new Dictionary<CalMeasurementType, ICalMeasurementCollection>(10);

            MeasurementsCompleted.Add(CalMeasurementType.Isolation, new CalMeasurementCollection(CalMeasurementType.Isolation, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.Open, new CalMeasurementCollection(CalMeasurementType.Open, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.Load, new CalMeasurementCollection(CalMeasurementType.Load, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.SlidingLoad1, new CalMeasurementCollection(CalMeasurementType.SlidingLoad1, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.SlidingLoad2, new CalMeasurementCollection(CalMeasurementType.SlidingLoad2, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.SlidingLoad3, new CalMeasurementCollection(CalMeasurementType.SlidingLoad3, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.SlidingLoad4, new CalMeasurementCollection(CalMeasurementType.SlidingLoad4, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.SlidingLoad5, new CalMeasurementCollection(CalMeasurementType.SlidingLoad5, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.SlidingLoad6, new CalMeasurementCollection(CalMeasurementType.SlidingLoad6, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.Recip, new CalMeasurementCollection(CalMeasurementType.Recip, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.Short, new CalMeasurementCollection(CalMeasurementType.Short, numPorts));
            MeasurementsCompleted.Add(CalMeasurementType.Transmission, new CalMeasurementCollection(CalMeasurementType.Transmission, numPorts));
        }
        public override void MeasureLoad(PortNumberEnum port)
        {
            base.MeasureLoad(port);
        }

        /// <summary>
        /// Calling this throws a plain Exception, so a calibration sequence must not include this
        /// step for this cal type.
        /// </summary>
        public override void MeasureLoad2(PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SOLX cal.");
        }

        public override void MeasureLoad3(PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for SOLX cal.");
        }

        public override void MeasureIsolation(TransmissionPort port)
        {
            base.MeasureIsolation(port);
        }

        public override void MeasureOpen(PortNumberEnum port)
        {
            base.MeasureOpen(port);
        }

        public override void MeasureShort(PortNumberEnum port)
        {
            base.MeasureShort(port);
        }
        /// <summary>
        /// The reciprocal measurement is taken only when the port pair is set to use reciprocal and
        /// the current CalType allows it; if either test fails, a normal transmission is measured.
        /// </summary>
        public override void MeasureTransmission(TransmissionPort port)
        {
            if (TransmissionPorts[port].UseReciprocal && ReciprocalAllow(CalType))
            {
                base.MeasureRecip(port);
            }
            else
            {
                base.MeasureTransmission(port);
            }
        }

        /// <summary>
        /// As with the other unsupported steps, this throws a plain Exception without touching any
        /// measurement state.
        /// </summary>
        public override void MeasureTransmission2(TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SOLX cal.");
        }

        public override void MeasureTransmission3(TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SOLX cal.");
        }

        public override void MeasureTransmission4(TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for SOLX cal.");
        }

        /// <summary>
        /// Offset-short measurements are not available here; all three throw at once.
        /// </summary>
        public override void MeasureOffsetShort1(PortNumberEnum port)
        {
            throw new Exception("MeasureOffsetShort1 is not available in SOLX cal.");
        }

        public override void MeasureOffsetShort2(PortNumberEnum port)
        {
            throw new Exception("MeasureOffsetShort2 is not available in SOLX cal.");
        }
        public override void MeasureOffsetShort3(PortNumberEnum port)
        {
            throw new Exception("MeasureOffsetShort3 is not available in SOLX cal.");
        }

        public override void MeasureSlidingLoad1(PortNumberEnum port)
        {
            base.MeasureSlidingLoad1(port);
        }

        public override void MeasureSlidingLoad2(PortNumberEnum port)
        {
            base.MeasureSlidingLoad2(port);
        }

        public override void MeasureSlidingLoad3(PortNumberEnum port)
        {
            base.MeasureSlidingLoad3(port);
        }

        public override void MeasureSlidingLoad4(PortNumberEnum port)
        {
            base.MeasureSlidingLoad4(port);
        }

        public override void MeasureSlidingLoad5(PortNumberEnum port)
        {
            base.MeasureSlidingLoad5(port);
        }

        public override void MeasureSlidingLoad6(PortNumberEnum port)
        {
            base.MeasureSlidingLoad6(port);
        }

        /// <summary>
        /// Line and match device measurements are all rejected with an Exception naming the method.
        /// </summary>
        public override void MeasureDevice1Line(TransmissionPort port)
        {
            throw new Exception("MeasureDevice1Line is not available in SOLX cal.");
        }

        public override void MeasureDevice2Line(TransmissionPort port)
        {
            throw new Exception("MeasureDevice2Line is not available in SOLX cal.");
        }
        
        public override void MeasureDevice3Line(TransmissionPort port)
        {
            throw new Exception("MeasureDevice3Line is not available in SOLX cal.");
        }

        public override void MeasureDevice4Line(TransmissionPort port)
        {
            throw new Exception("MeasureDevice4Line is not available in SOLX cal.");
        }

        public override void MeasureDevice1Match(PortNumberEnum port)
        {
            throw new Exception("MeasureDevice1Match is not available in SOLX cal.");
        }

        public override void MeasureDevice2Match(PortNumberEnum port)
        {
            throw new Exception("MeasureDevice2Match is not available in SOLX cal.");
        }
        
        public override void MeasureDevice3Match(PortNumberEnum port)
        {
            throw new Exception("MeasureDevice3Match is not available in SOLX cal.");
        }

        public override void MeasureDevice4Match(PortNumberEnum port)
        {
            throw new Exception("MeasureDevice4Match is not available in SOLX cal.");
        }

        /// <summary>
        /// Waveguide does nothing. Coax ids are those whose enum value is at or below K50_Female,
        /// and anything higher counts as microstrip. Example: port i holds coax id C and the type
        /// becomes Microstrip, so C is saved in coaxConnectorId[i] and the port takes
        /// microstripConnectorId[i]; switching back to Coaxial saves the microstrip id and restores
        /// C. If the port already matches the new type, only the memory is refreshed.
        /// </summary>
        public override void UpdateConnectors(LineType type)
        {
            if (type != LineType.Waveguide)
            {
                // i follows the collection's enumeration order, so the collection must not yield
                // more ports than the arrays hold, or the array access throws
                // IndexOutOfRangeException.
                int i = 0;
                foreach (ISOLXCalPort port in portConnectors)
                {
                    if (type == LineType.Coaxial || type == LineType.DC)
                    {
                        if ((int)port.Connector.ConnectorType > (int)CalKitConst.SOLXConnectorId.K50_Female)
                        {
                            microstripConnectorId[i] = port.Connector.ConnectorType;
                            port.Connector.ConnectorType = coaxConnectorId[i];
                        }
                        else
                            coaxConnectorId[i] = port.Connector.ConnectorType;
                    }
                    else if (type == LineType.Microstrip)
                    {
                        if ((int)port.Connector.ConnectorType <= (int)CalKitConst.SOLXConnectorId.K50_Female)
                        {
                            coaxConnectorId[i] = port.Connector.ConnectorType;
                            port.Connector.ConnectorType = microstripConnectorId[i];
                        }
                        else
                            microstripConnectorId[i] = port.Connector.ConnectorType;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns the current CalType unchanged, with no check or adjustment.
        /// </summary>
        public override CalType CheckAppropriateCalType()
        {
            CalType calType = CalType;
            return calType;
        }

        /// <summary>
        /// Sends the five microstrip line parameters from MicrostripParams; unlike CalKitDataIn,
        /// these are not per port.
        /// </summary>
        public override void SetupMicrostripParameter(BaseCal cal)
        {
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.EffectiveDielectric, MicrostripParams.EffectiveDielectric);
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.StripWidth, MicrostripParams.StripWidth);
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.SubstrateDielectric, MicrostripParams.SubstrateDielectric);
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.SubstrateThickness, MicrostripParams.SubstrateThickness);
            cal.CalKitDataIn(LineType.Microstrip, LineTypeParameters.Impedance, MicrostripParams.Impedance);
        }
        /// <summary>
        /// Reads dielectric and cutoff through WaveGuideParams, so WaveGuideKitId has to name the
        /// intended kit before this runs.
        /// </summary>
        public override void SetupWaiveGuideParameter(BaseCal cal)
        {
                cal.CalKitDataIn(LineType.Waveguide, LineTypeParameters.Dielctric, WaveGuideParams.Dieletric);
                cal.CalKitDataIn(LineType.Waveguide, LineTypeParameters.CutOffFreq, WaveGuideParams.CutOffFreq);           
        }
    }

}
