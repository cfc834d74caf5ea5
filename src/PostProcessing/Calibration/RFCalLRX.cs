/*
 * Configures and feeds an LRX calibration whose settings live in two sub-sets, Cal A and Cal B,
 * held in the sub-set collection `coll`. The setup properties (bands, break point, reference
 * plane, reflect types, devices) read and write Cal A and raise change events. SetupCalKit pushes
 * line, load, reflect, break-point and reference-plane data for Cal A into a BaseCal, then for Cal
 * B according to CalType. A two-stage ALRM flow follows. Stage one runs SetupCalKit and
 * PerformCal_Part_1, then copies the solved match values into Cal A's CalculatedMatches. Stage two
 * writes those values back as LoadDevice4/LoadDevice5 data and runs PerformCal_Part_2, so the
 * stages must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Remoting;

using ObneTec;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;


using Rendalor.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
	/// <summary>
	/// Because the class implements ISerializable, the serializer builds instances through the
	/// protected SerializationInfo constructor and saves them through GetObjectData rather than
	/// copying fields. The Serializable attribute is still needed for that path to be allowed.
	/// </summary>
	[Serializable]
	internal class RFCalLRX : RFCalBase, ILRXCal, ISerializable, IDeserializationCallback
    {

        #region Events
        /// <summary>
        /// The setup-change events carry a ThreeParamEventArgs holding the new value read back from
        /// Cal A, plus the channel number and application name taken from ActionClass.
        /// </summary>
        public event EventHandler BreakPointFreqChangedEvent;
        /// <summary>
        /// NumBandChangedEvent is raised on every assignment to NumBands, including one that leaves
        /// the band count unchanged.
        /// </summary>
        public event EventHandler NumBandChangedEvent;
        public event EventHandler ReflectPlaneLocationChangedEvent;
        public event EventHandler Bnd1ReflectionTypeToUseChangedEvent;
        public event EventHandler Bnd2ReflectionTypeToUseChangedEvent;
        // ALRM
        public event EventHandler ALRMStage1CompleteEvent;
        /// <summary>
        /// The name is used as it stands; ProcessCalCompleteForTwoStageALRM raises it after
        /// PerformCal_Part_2.
        /// </summary>
        public event EventHandler ARLMStage2CompleteEvent;
        #endregion


        #region PRIVATE MEMBERS

        /// <summary>
        /// These private setup fields are written by the deserialization constructor and read by
        /// GetObjectData. The public properties of similar names go through Cal A instead.
        /// </summary>
        private short numBands = 1;
        private double breakPointFrequency = 3000000000;
		/// <summary>
		/// The reference plane defaults to Center until deserialization replaces it.
		/// </summary>
		private LRXRefPlaneLocation refPlaneLocation = LRXRefPlaneLocation.Center;
        private LRXReflectionTypeUse bnd1ReflectionTypeToUse;
        private LRXReflectionTypeUse bnd2ReflectionTypeToUse;
        private  ILRXDeviceCollection devices;	
        private  ILRXReflectDeviceCollection reflectComponent;
        /// <summary>
        /// This field is not read or written anywhere in this class; CalculatedMatches goes through
        /// Cal A.
        /// </summary>
        private IDictionary<BandNum, IALRMCalculatedMatch> calculatedMatches;

		#endregion


        #region INTERNAL MEMBERS

        // this member maintains two cal sets and is accesyet via a proxy object
        // that will route calls to either Cal A or Cal B.
        private ILRXSubSetCollection coll;

		#endregion


        #region CONSTRUCTORS

        /// <summary>
        /// The sub-set collection must exist before anything touches Cal A, because every Cal
        /// A–backed property indexes `coll`.
        /// </summary>
        public RFCalLRX(int maxPorts, IICommonRFCalParamAccess commonStruct)
            : base(commonStruct)
        {
            //Create the subSet collection.
            coll = new LRXSubSetCollection(maxPorts, CalNum.Cal_B, commonStruct);
            // The completed-measurement table is sized from the configuration's port count, not
            // from the maxPorts argument. This needs CommonRFStructures already set by the base
            // constructor.
            int numPorts = CommonRFStructures.ChannelComponents.SysControl.Configuration.MaxPortsAvailableWithExtTestSetIntVal;
            // Calling the override here creates the thirteen LRX measurement collections,
            // replacing whatever MeasurementsCompleted held.
            CreateMeasurementCompletedTable(numPorts);

        }

        //De-serialization ctor
        protected RFCalLRX(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Each key read here must match the name written in GetObjectData. GetValue throws
            // SerializationException for a missing key, and the outer catch rethrows it unchanged,
            // so one missing setup entry fails the whole object.
            try
            {
                // GetInt16 matches the short numBands written by AddValue.
                this.numBands = info.GetInt16("NumBands");
                bnd1ReflectionTypeToUse =
                    (LRXReflectionTypeUse)info.GetValue("Bnd1ReflectionType", typeof(LRXReflectionTypeUse));
                bnd2ReflectionTypeToUse =
                    (LRXReflectionTypeUse)info.GetValue("Bnd2ReflectionType", typeof(LRXReflectionTypeUse));
                this.breakPointFrequency = info.GetDouble("BreakPointFreq");
                // The device and reflect collections are restored into the private fields, not
                // into Cal A. The properties read Cal A through `coll`.
                devices = (ILRXDeviceCollection)info.GetValue("Devices", typeof(ILRXDeviceCollection));
                reflectComponent = (ILRXReflectDeviceCollection)info.GetValue("ReflectComponent", typeof(ILRXReflectDeviceCollection));
                this.refPlaneLocation = (LRXRefPlaneLocation)info.GetValue("RefPlaneLocation", typeof(LRXRefPlaneLocation));
                
                // Coll is read in its own try so a stream without that entry still loads. In that
                // case `coll` stays null, and CalA, NumBands and every other Cal A accessor throw
                // until it is set.
                try
                {
                    coll = (ILRXSubSetCollection)info.GetValue("Coll", typeof(ILRXSubSetCollection));
                }
                catch(Exception)
                {
                }

            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Gets object info for the object that needs to be serialized.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is added first, then this class's keys. The key names must stay in
            // step with the deserialization constructor. AddValue throws if a name is added twice,
            // including a name the base class already used.
            try
            {
                base.GetObjectData(info, context);
                info.AddValue("NumBands", numBands);
                info.AddValue("Bnd1ReflectionType", bnd1ReflectionTypeToUse);
                info.AddValue("Bnd2ReflectionType", bnd2ReflectionTypeToUse);
                info.AddValue("BreakPointFreq", breakPointFrequency);
                info.AddValue("Devices", devices);
                info.AddValue("ReflectComponent", reflectComponent);
                info.AddValue("RefPlaneLocation", refPlaneLocation);
                // Coll is added in its own try so a failure to store the sub-set collection drops
                // only that entry and the rest of the object still serializes.
                try
                {
                    info.AddValue("Coll", coll);
                }
                catch(Exception)
                {
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion


        #region PUBLIC METHODS

        /// <summary>
        /// Serializer will call this after deserialization.
        /// </summary>
        public void OnDeserialization(object sender)
        {
        }

        #endregion


        #region INTERNAL METHODS

        /// <summary>
        /// Base cleanup runs first, then the sub-set collection's own cleanup, and only then is the
        /// reference dropped. The cast needs the concrete LRXSubSetCollection type. Any exception
        /// is written to the event log and swallowed, so callers never see a cleanup failure.
        /// </summary>
        internal override void CleanUpObjects()
        {
            try
            {
                base.CleanUpObjects();

                ((LRXSubSetCollection)this.LRXSubSetCollections).CleanUpObjects();
                // After this, LRXSubSetCollections returns null, so CalA and the setup properties
                // that read it throw if used again.
                coll = null;
            }
            catch (Exception e)
            {			
                MtELWrapper.WriteErrorToEventLog("Exception caught in CleanUp() of RFCalAC.cs.", e);
            }

        }
        #endregion


        #region PROPERTY OVERLOADS

        /// <summary>
        /// Overridden so that a new common structure also reaches the sub-set collection as its
        /// Parent, keeping Cal A and Cal B on the same structure as this object.
        /// </summary>
        public override IICommonRFCalParamAccess CommonRFStructures
        {
            get
            {
                return base.CommonRFStructures;
            }
            set
            {
                base.CommonRFStructures = value;
                // `coll` can be null here, for example after CleanUpObjects or after a
                // deserialization that found no Coll entry, so the Parent update is skipped then.
                if (this.LRXSubSetCollections != null)
                {
                    ((LRXSubSetCollection)this.LRXSubSetCollections).Parent = value;
                }
            }
        }
        
        #endregion


        #region ICAL METHODS

        public override CalMethod CalMethod
        {
            // The method is fixed for this class regardless of how many bands or sub-sets are set
            // up.
            get { return CalMethod.Cal_LRX; }
        }
        /// <summary>
        /// These overrides only forward to the base class. They mark which measurement calls LRX
        /// supports; the numbered variants further down throw instead.
        /// </summary>
        public override void MeasureLoad(PortNumberEnum port)
        {
            base.MeasureLoad(port);
        }
        //Not supported
        public override void MeasureLoad2(PortNumberEnum port)
        {
            // The second and third load measurements have no LRX meaning. They throw a plain
            // Exception, so callers must not route them here.
            throw new Exception("The method or operation is not implemented for LRX cal.");
        }
        public override void MeasureLoad3(PortNumberEnum port)
        {
            throw new Exception("The method or operation is not implemented for LRX cal.");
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
        public override void MeasureTransmission(TransmissionPort port)
        {
            // The reciprocal measurement is taken only when the port pair asks for it and the
            // current CalType allows it. For example, UseReciprocal set but ReciprocalAllow false
            // still takes an ordinary transmission measurement.
            if (TransmissionPorts[port].UseReciprocal == true
                && ReciprocalAllow(CalType))
            {
                base.MeasureRecip(port);
            }
            else
            {
                base.MeasureTransmission(port);
            }
        }
        //Not supported
        public override void MeasureTransmission2(TransmissionPort port)
        {
            // The numbered transmission variants are rejected the same way as the extra load
            // variants, with a plain Exception.
            throw new Exception("The method or operation is not implemented for LRX cal.");
        }
        public override void MeasureTransmission3(TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for LRX cal.");
        }
        public override void MeasureTransmission4(TransmissionPort port)
        {
            throw new Exception("The method or operation is not implemented for LRX cal.");
        }
        
		/// <summary>
		/// The device line and match measurements forward unchanged. Their completion is tracked
		/// under the Device1Line to Device4Match entries of MeasurementsCompleted.
		/// </summary>
		public override void MeasureDevice1Line(TransmissionPort port)
		{
            base.MeasureDevice1Line(port);
		}
		public override void MeasureDevice2Line(TransmissionPort port)
		{
            base.MeasureDevice2Line(port);
		}
		public override void MeasureDevice3Line(TransmissionPort port)
		{
            base.MeasureDevice3Line(port);
		}
		public override void MeasureDevice4Line(TransmissionPort port)
		{
            base.MeasureDevice4Line(port);
		}

		public override void MeasureDevice1Match(PortNumberEnum port)
		{
            base.MeasureDevice1Match(port);
		}
		public override void MeasureDevice2Match(PortNumberEnum port)
		{
            base.MeasureDevice2Match(port);
		}
		public override void MeasureDevice3Match(PortNumberEnum port)
		{
            base.MeasureDevice3Match(port);
		}
		public override void MeasureDevice4Match(PortNumberEnum port)
		{
            base.MeasureDevice4Match(port);
		}

		#endregion


		#region CAL SETUP


		internal IIRFCalibratorCalAction CalActions
		{
			// Calibration action flags are shared through the common structure, not held by this
			// object.
			get { return this.CommonRFStructures.CalActions; }
		}

        private ILRXSubSet CalA
        {
            // Every Cal A–backed property goes through here. It throws NullReferenceException
            // while `coll` is null.
            get { return LRXSubSetCollections[CalNum.Cal_A]; }
        }

        public short NumBands
        {
            get 
            {
                // The band count is read from Cal A, not from the private numBands field.
                return CalA.NumBands;
            }
            set
            {
                //Check for duplicate assignment.
                if (CalA.NumBands != value)
                {
                    // Only a real change marks the configuration as changed. The flag has to be
                    // set before CheckNeededAction runs so that the check sees it.
                    CalA.NumBands = value;
                    CalActions.CalActionNeeded.SetOn(CalActionBitField.ActionFlag.CalConfigChanged);
                    CalActions.CheckNeededAction();
                }
                // The event is outside the change check, so listeners hear about repeated
                // assignments of the same value too.
                if (NumBandChangedEvent != null)
                {
                    NumBandChangedEvent(this, new ThreeParamEventArgs<int>(CalA.NumBands, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }

            }
        }

        public double BreakPointFrequency
		{
            get 
            {
                return CalA.BreakPointFrequency; 
            }
            set 
            {
                // Unlike NumBands, the break point is stored without a duplicate check and without
                // raising CalConfigChanged.
                CalA.BreakPointFrequency = value;
                if (BreakPointFreqChangedEvent != null)
                {
                    // The value sent is read back through the getter, so listeners see what Cal A
                    // holds after the assignment.
                    BreakPointFreqChangedEvent(this, new ThreeParamEventArgs<double>(this.BreakPointFrequency, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }


        /// <summary>
        /// The capacity of 11 is only a starting size; the dictionary grows as the thirteen entries
        /// are added. Each entry tracks one measurement kind across numPorts ports. Adding a key
        /// twice would throw ArgumentException.
        /// </summary>
        public override void CreateMeasurementCompletedTable(int numPorts)
		{
			//Setup the completed measurement table
			MeasurementsCompleted =
				new Dictionary<CalMeasurementType, ICalMeasurementCollection>(11);
			// Four match and four line device entries cover the two-band case, where devices 1 to
			// 4 are all in use. A single-band setup only fills devices 1 and 2 through the
			// measurement calls.
			MeasurementsCompleted.Add(CalMeasurementType.Device1Match,
				new CalMeasurementCollection(CalMeasurementType.Device1Match, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Device2Match,
				new CalMeasurementCollection(CalMeasurementType.Device2Match, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Device3Match,
				new CalMeasurementCollection(CalMeasurementType.Device3Match, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Device4Match,
				new CalMeasurementCollection(CalMeasurementType.Device4Match, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Device1Line,
				new CalMeasurementCollection(CalMeasurementType.Device1Line, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Device2Line,
				new CalMeasurementCollection(CalMeasurementType.Device2Line, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Device3Line,
				new CalMeasurementCollection(CalMeasurementType.Device3Line, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Device4Line,
				new CalMeasurementCollection(CalMeasurementType.Device4Line, numPorts));

			//Similar to 4-port SRC
			MeasurementsCompleted.Add(CalMeasurementType.Open,
				new CalMeasurementCollection(CalMeasurementType.Open, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Short,
				new CalMeasurementCollection(CalMeasurementType.Short, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Isolation,
				new CalMeasurementCollection(CalMeasurementType.Isolation, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Transmission,
				new CalMeasurementCollection(CalMeasurementType.Transmission, numPorts));
			MeasurementsCompleted.Add(CalMeasurementType.Reciprocal,
				new CalMeasurementCollection(CalMeasurementType.Transmission, numPorts));
		}

		/// <summary>
		/// The order matters. The base kit setup runs first, then SetupTwoPortCalKit writes the
		/// device and reflect standards, then the per-port switches are set: band-1 and band-2
		/// short use, per-band methods, break point and reference plane. Cal A always gets these.
		/// Cal B gets them only in the cases chosen below, and MTL types also get the thru kit.
		/// </summary>
		public override void SetupCalKit(Rendalor.Calibration.BaseCal cal)
		{
			base.SetupCalKit(cal);
			SetupTwoPortCalKit(cal);
            ILRXSubSet curSubSet = LRXSubSetCollections[CalNum.Cal_A];
            // The Cal A port comes from its transmission-port selection. The same conversion is
            // repeated for addPortMethod below and gives the same CalPort.
            CalPort calPort = HelperFunctions.ConvertTransmissionPortToCalPort(curSubSet.PortSelection);
            //Alternate Reflect Method
            if (curSubSet.Band1ReflectionTypeToUse == LRXReflectionTypeUse.Short)
            {
                // Any band-1 reflection type other than Short turns short use off. Only Short
                // counts as short here.
                cal.UseShort_Port(calPort, true);
            }
            else
            {
                cal.UseShort_Port(calPort, false);
            }
            if (curSubSet.Band2ReflectionTypeToUse == LRXReflectionTypeUse.Short)
            {
                // Band 2 has its own switch (UseShort2_Port), so the two bands can use different
                // reflect standards.
                cal.UseShort2_Port(calPort, true);
            }
            else
            {
                cal.UseShort2_Port(calPort, false);
            }
            cal.addPortMethod(HelperFunctions.ConvertTransmissionPortToCalPort(curSubSet.PortSelection),
                curSubSet.Band1CalMethod);
            cal.addPortMethod2(HelperFunctions.ConvertTransmissionPortToCalPort(curSubSet.PortSelection),
                curSubSet.Band2CalMethod);

			// A single-band sub-set sends a break point of 0.0. Any other band count sends the
			// stored frequency. For example, NumBands 1 gives 0.0 even if BreakPointFrequency is
			// set, while NumBands 2 with a stored 3000000000 sends 3000000000.
			if (curSubSet.NumBands == 1)
			{
				cal.BreakPoint_Port(calPort, 0.0);
			}
			else
			{
				cal.BreakPoint_Port(calPort, curSubSet.BreakPointFrequency);
			}
			cal.RefPlane_Port(calPort, curSubSet.RefPlaneLocation);

            // In the three-port type, Cal B is applied without checking IsUsed. Its port comes
            // from CalBPortForThreePortTwoLRL, not from Cal B's own PortSelection.
            if (CalType == CalType.FourPortCalTypeThreePort)
            {
                // Two-LRL three-port setups repeat the Cal A steps for Cal B. The other three-port
                // layout gets its thru standard from the base class instead.
                if (LRXSubSetCollections.ThreePortCalType == LRXThreePortCalType.ThreePortTwoLRL)
                {
                    curSubSet = LRXSubSetCollections[CalNum.Cal_B];
                    // The port is taken from the collection's dedicated two-LRL port. The
                    // addPortMethod calls below convert that same port again.
                    calPort = HelperFunctions.ConvertTransmissionPortToCalPort(LRXSubSetCollections.CalBPortForThreePortTwoLRL);
                    if (curSubSet.Band1ReflectionTypeToUse == LRXReflectionTypeUse.Short)
                    {
                        cal.UseShort_Port(calPort, true);
                    }
                    else
                    {
                        cal.UseShort_Port(calPort, false);
                    }
                    if (curSubSet.Band2ReflectionTypeToUse == LRXReflectionTypeUse.Short)
                    {
                        cal.UseShort2_Port(calPort, true);
                    }
                    else
                    {
                        cal.UseShort2_Port(calPort, false);
                    }

                    cal.addPortMethod(HelperFunctions.ConvertTransmissionPortToCalPort(LRXSubSetCollections.CalBPortForThreePortTwoLRL),
                        curSubSet.Band1CalMethod);
                    cal.addPortMethod2(HelperFunctions.ConvertTransmissionPortToCalPort(LRXSubSetCollections.CalBPortForThreePortTwoLRL),
                        curSubSet.Band2CalMethod);

                    // Same break-point rule as Cal A: 0.0 for one band, the stored frequency
                    // otherwise.
                    if (curSubSet.NumBands == 1)
                    {
                        cal.BreakPoint_Port(calPort, 0.0);
                    }
                    else
                    {
                        cal.BreakPoint_Port(calPort, curSubSet.BreakPointFrequency);
                    }
                    cal.RefPlane_Port(calPort, curSubSet.RefPlaneLocation);
                }
                else
                {
                    //When LRX4Port(CalTypeID = 13), we have to get the connectors too from CalKitPage
                    base.CheckAndSetThruCalKit(cal);
                }
            }
            else
            {
                // Outside the three-port type, Cal B is optional and is written only when IsUsed
                // is set. An unused Cal B leaves the BaseCal with Cal A's ports only.
                curSubSet = LRXSubSetCollections[CalNum.Cal_B];
                calPort = HelperFunctions.ConvertTransmissionPortToCalPort(curSubSet.PortSelection);
                // IsUsed gates all of Cal B's per-port settings here, matching the gate in
                // SetupTwoPortCalKit, so kit data and port switches stay consistent.
                if (curSubSet.IsUsed)
                {

                    if (curSubSet.Band1ReflectionTypeToUse == LRXReflectionTypeUse.Short)
                    {
                        cal.UseShort_Port(calPort, true);
                    }
                    else
                    {
                        cal.UseShort_Port(calPort, false);
                    }
                    if (curSubSet.Band2ReflectionTypeToUse == LRXReflectionTypeUse.Short)
                    {
                        cal.UseShort2_Port(calPort, true);
                    }
                    else
                    {
                        cal.UseShort2_Port(calPort, false);
                    }

                    cal.addPortMethod(HelperFunctions.ConvertTransmissionPortToCalPort(curSubSet.PortSelection),
                        curSubSet.Band1CalMethod);
                    cal.addPortMethod2(HelperFunctions.ConvertTransmissionPortToCalPort(curSubSet.PortSelection),
                        curSubSet.Band2CalMethod);

                    if (curSubSet.NumBands == 1)
                    {
                        cal.BreakPoint_Port(calPort, 0.0);
                    }
                    else
                    {
                        cal.BreakPoint_Port(calPort, curSubSet.BreakPointFrequency);
                    }
                    cal.RefPlane_Port(calPort, curSubSet.RefPlaneLocation);
                }
            }

            // MTL is not the three-port type, so it has already passed through the Cal B branch
            // above. It then gets the thru kit in addition.
            if (this.CalType == CalType.FourPortCalTypeMTL)
            {
                base.CheckAndSetThruCalKit(cal);
            }
		}

        /// <summary>
        /// Writes the standards' kit values. Cal A always goes first. Cal B follows on the two-LRL
        /// port in the two-LRL three-port case, or on its own port when IsUsed. Any other
        /// three-port layout writes the singleton standards instead of Cal B.
        /// </summary>
        public override void SetupTwoPortCalKit(Rendalor.Calibration.BaseCal cal)
        {
            ILRXSubSet curSubSet = LRXSubSetCollections[CalNum.Cal_A];
            CalKitDataIn(cal, curSubSet, curSubSet.PortSelection);
            curSubSet = LRXSubSetCollections[CalNum.Cal_B];
            if (this.CalType == CalType.FourPortCalTypeThreePort)
            {
                if (LRXSubSetCollections.ThreePortCalType == LRXThreePortCalType.ThreePortTwoLRL)
                {
                    CalKitDataIn(cal, curSubSet, LRXSubSetCollections.CalBPortForThreePortTwoLRL);
                }
                else
                {
                    // The singleton path replaces Cal B's device data entirely. It writes one
                    // reflect standard and a thru for the single-ended port.
                    this.CalKitDataInForSingleton(cal);
                    return;
                }
            }
            else
            {
                if (curSubSet.IsUsed)
                {
                    CalKitDataIn(cal, curSubSet, curSubSet.PortSelection);
                }
            }
        }

        /// <summary>
        /// This is "INTERNAL CAL ACCESS" method 
        /// need for each Cal SubSets
        /// </summary>
        public void CalKitDataIn(Rendalor.Calibration.BaseCal cal, ILRXSubSet calIn, TransmissionPort portSelection)
        {
            // Standard slots are numbered by position in the loop, not by device kind. The index
            // starts at 0 and rises once per device, so the device at position n feeds
            // LineDevice1+n or LoadDevice1+n.
            ILRXDevice curDevice = null;
            int index = 0;
            // set to the maximum scenario
            LRXDevicesNum end = LRXDevicesNum.Device2;
            // Line standards are addressed by the transmission pair as a whole, while loads and
            // reflects below are addressed per single port.
            CalPort linePort = HelperFunctions.ConvertTransmissionPortToCalPort(portSelection);

            // Only a band count of exactly 2 extends the loop to four devices. One band, or any
            // other value, walks Device1 and Device2. For example, two bands give positions 0 to 3
            // and slots LineDevice1 to LineDevice4 or LoadDevice1 to LoadDevice4.
            if (calIn.NumBands == 2)
            {
                end = LRXDevicesNum.Device4;
            }
            // Init the port stuff
            PortNumberEnum portX = PortNumberEnum.PortX;
            PortNumberEnum portY = PortNumberEnum.PortY;
            // The helper takes both port values by ref and sets them to the two single ports that
            // make up the selected transmission pair. They are used for the load and reflect data.
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portX, ref portY, portSelection);
            CalPort calPortX = HelperFunctions.ConvertPortNumToCalPort(portX);
            CalPort calPortY = HelperFunctions.ConvertPortNumToCalPort(portY);
            //Cal all the devices one at a time
            for (LRXDevicesNum loop = LRXDevicesNum.Device1; loop <= end; loop ++)
            {
                // The loop steps the enum with ++ and compares with <=, so it relies on Device1 to
                // Device4 being consecutive values. Every device in that range must be present in
                // the collection.
                curDevice = calIn.LRXDevice[loop];
                if (curDevice.Type == LRXDeviceType.CalibrationLine)
                {
                    // The enum arithmetic relies on LineDevice1 to LineDevice4 being consecutive.
                    // Each line gets length, loss constant and reference frequency on the pair's
                    // port.
                    cal.CalKitDataIn(
                        (StdType)(StdType.LineDevice1 + index),
                        StdParam.Length,
                        linePort,
                        curDevice.LineModel.Length);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LineDevice1 + index),
                        StdParam.LineLossConstant,
                        linePort,
                        curDevice.LineModel.LineLoss);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LineDevice1 + index),
                        StdParam.ReferenceFrequency,
                        linePort,
                        curDevice.LineModel.RefFrequency);
                }
                else if (curDevice.Type == LRXDeviceType.LongThru)
                {
                    // A long thru always fills LineDevice2, whatever its loop position. Its
                    // length, loss and reference frequency are copied from Device1's line model,
                    // not from the thru device itself.
                    cal.CalKitDataIn(
                        StdType.LineDevice2,
                        StdParam.Length,
                        linePort,
                        calIn.LRXDevice[LRXDevicesNum.Device1].LineModel.Length);
                    cal.CalKitDataIn(
                        StdType.LineDevice2,
                        StdParam.LineLossConstant,
                        linePort,
                        calIn.LRXDevice[LRXDevicesNum.Device1].LineModel.LineLoss);
                    cal.CalKitDataIn(
                        StdType.LineDevice2,
                        StdParam.ReferenceFrequency,
                        linePort,
                        calIn.LRXDevice[LRXDevicesNum.Device1].LineModel.RefFrequency);
                }
                else if (curDevice.Type == LRXDeviceType.ShortThru)
                {
                    // A short thru writes only a length into LineDevice2, taken from Device2's
                    // line model. Loss and reference frequency are not sent.
                    cal.CalKitDataIn(
                        StdType.LineDevice2,
                        StdParam.Length,
                        linePort,
                        calIn.LRXDevice[LRXDevicesNum.Device2].LineModel.Length);
                }
                else
                {
                    //MatchX
                    CalPort currentCalPort = calPortX;
                    // Any device that is neither a line nor a thru is treated as a match. Its load
                    // model for the pair's first port is written, then the same eight parameters
                    // are written for the second port under the same LoadDevice slot.
                    ILoadModel currentLoad = curDevice.MatchModel.Matches[portX];
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.Length,
                        currentCalPort,
                        currentLoad.Length);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.C0,
                        currentCalPort,
                        currentLoad.Capacitance);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.L0,
                        currentCalPort,
                        currentLoad.Inductance0);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.L1,
                        currentCalPort,
                        currentLoad.Inductance1);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.L2,
                        currentCalPort,
                        currentLoad.Inductance2);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.L3,
                        currentCalPort,
                        currentLoad.Inductance3);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.Impedance,
                        currentCalPort,
                        currentLoad.LineImped);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.Resistance,
                        currentCalPort,
                        currentLoad.Resistance);
                    //MatchY
                    currentCalPort = calPortY;
                    // The second port's load model is looked up by the other port of the pair.
                    // Both ports share slot LoadDevice1 plus index and are told apart only by
                    // CalPort.
                    currentLoad = curDevice.MatchModel.Matches[portY];
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.Length,
                        currentCalPort,
                        currentLoad.Length);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.C0,
                        currentCalPort,
                        currentLoad.Capacitance);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.L0,
                        currentCalPort,
                        currentLoad.Inductance0);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.L1,
                        currentCalPort,
                        currentLoad.Inductance1);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.L2,
                        currentCalPort,
                        currentLoad.Inductance2);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.L3,
                        currentCalPort,
                        currentLoad.Inductance3);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.Impedance,
                        currentCalPort,
                        currentLoad.LineImped);
                    cal.CalKitDataIn(
                        (StdType)(StdType.LoadDevice1 + index),
                        StdParam.Resistance,
                        currentCalPort,
                        currentLoad.Resistance);
                }
                // The index rises for every device, including thrus. A thru at position 1
                // therefore still moves the next device to slot 3.
                index++;
            }
            //Reflections
            cal.CalKitDataIn(
                StdType.ReflectOpen,
                StdParam.Length,
                calPortX,
                calIn.ReflectComponent.OpenLike.OffsetLength);
            // Reflects send only offset lengths. The open-like and short-like offsets are sent on
            // both ports of the pair, whichever reflect type the bands use.
            cal.CalKitDataIn(
                StdType.ReflectShort,
                StdParam.Length,
                calPortX,
                calIn.ReflectComponent.ShortLike.OffsetLength);
            cal.CalKitDataIn(
                StdType.ReflectOpen,
                StdParam.Length,
                calPortY,
                calIn.ReflectComponent.OpenLike.OffsetLength);
            cal.CalKitDataIn(
                StdType.ReflectShort,
                StdParam.Length,
                calPortY,
                calIn.ReflectComponent.ShortLike.OffsetLength);

        }

        /// <summary>
        /// The singleton path serves three-port setups that are not two-LRL. It writes one reflect
        /// standard on the single-ended port, then a thru on the collection's singleton thru pair.
        /// </summary>
        private void CalKitDataInForSingleton(Rendalor.Calibration.BaseCal cal)
        {
            //Load one
            CalPort calPort = HelperFunctions.ConvertPortNumToCalPort(LRXSubSetCollections.ThreePortSingleEndedPort);
            // Both reflect models are fetched up front, but only the one matching ReflectType is
            // written.
            IShortModel shortModel = LRXSubSetCollections.SingletonSetup.ShortModel;
            IOpenModel openModel = LRXSubSetCollections.SingletonSetup.OpenModel;
            // A Short reflect sends its length and inductances L0 to L3. Any other reflect type is
            // treated as an open and sends its length and capacitances C0 to C3.
            if (LRXSubSetCollections.SingletonSetup.ReflectType == LRXSingletonReflectType.Short)
            {
                cal.CalKitDataIn(
                StdType.ReflectShort,
                StdParam.Length,
                calPort,
                shortModel.Length);
                cal.CalKitDataIn(
                    StdType.ReflectShort,
                    StdParam.L0,
                    calPort,
                    shortModel.Inductance0);
                cal.CalKitDataIn(
                    StdType.ReflectShort,
                    StdParam.L1,
                    calPort,
                    shortModel.Inductance1);
                cal.CalKitDataIn(
                    StdType.ReflectShort,
                    StdParam.L2,
                    calPort,
                    shortModel.Inductance2);
                cal.CalKitDataIn(
                    StdType.ReflectShort,
                    StdParam.L3,
                    calPort,
                    shortModel.Inductance3);
            }
            else
            {
                cal.CalKitDataIn(
                StdType.ReflectOpen,
                StdParam.Length,
                calPort,
                openModel.Length);
                cal.CalKitDataIn(
                    StdType.ReflectOpen,
                    StdParam.C0,
                    calPort,
                    openModel.Capacitance0);
                cal.CalKitDataIn(
                    StdType.ReflectOpen,
                    StdParam.C1,
                    calPort,
                    openModel.Capacitance1);
                cal.CalKitDataIn(
                    StdType.ReflectOpen,
                    StdParam.C2,
                    calPort,
                    openModel.Capacitance2);
                cal.CalKitDataIn(
                    StdType.ReflectOpen,
                    StdParam.C3,
                    calPort,
                    openModel.Capacitance3);
            }
            // The thru kit is set last, on the pair chosen for the singleton, using the base
            // class's thru setup.
            TransmissionPort portSelection = LRXSubSetCollections.ThreePortSingletonThruPort;
            this.SetupThruCalKit(cal, HelperFunctions.ConvertTransmissionPortToCalPort(portSelection), portSelection);
        }
		/// <summary>
		/// This overload works from Cal A through this object's NumBands, LRXDevice and
		/// ReflectComponent. Its ports come from CommonRFStructures.PortX and PortY rather than
		/// from its calPort and port arguments.
		/// </summary>
		public override void CalKitDataIn(Rendalor.Calibration.BaseCal cal, CalPort calPort, PortNumberEnum port)
		{
			ILRXDevice curDevice = null;
			int index = 0;
            // set to the maximum scenario
            LRXDevicesNum end = LRXDevicesNum.Device2;

            // As in the sub-set overload, exactly two bands walk Device1 to Device4, and any other
            // count stops at Device2.
            if(this.NumBands == 2)
            {
                end = LRXDevicesNum.Device4;
            }

			//Cal all the devices one at a time
			for (LRXDevicesNum loop = LRXDevicesNum.Device1; loop <= end; loop ++)
			{
                curDevice = this.LRXDevice[loop];
				if (curDevice.Type == LRXDeviceType.CalibrationLine)
				{
					// Line standards go to CalPort.Undefined here, where the sub-set overload uses
					// the pair's port.
					cal.CalKitDataIn(
						(StdType)(StdType.LineDevice1 + index),
						StdParam.Length,
						CalPort.Undefined,
						curDevice.LineModel.Length);
					cal.CalKitDataIn(
						(StdType)(StdType.LineDevice1 + index),
						StdParam.LineLossConstant,
						CalPort.Undefined,
						curDevice.LineModel.LineLoss);
					cal.CalKitDataIn(
						(StdType)(StdType.LineDevice1 + index),
						StdParam.ReferenceFrequency,
						CalPort.Undefined,
						curDevice.LineModel.RefFrequency);
				}
                else if (curDevice.Type == LRXDeviceType.LongThru)
                {
                    // The thru handling matches the sub-set overload. A long thru copies Device1's
                    // line model into LineDevice2, and a short thru sends only Device2's length.
                    cal.CalKitDataIn(
                        StdType.LineDevice2,
                        StdParam.Length,
                        CalPort.Undefined,
                        this.LRXDevice[LRXDevicesNum.Device1].LineModel.Length);
                    cal.CalKitDataIn(
                        StdType.LineDevice2,
                        StdParam.LineLossConstant,
                        CalPort.Undefined,
                        this.LRXDevice[LRXDevicesNum.Device1].LineModel.LineLoss);
                    cal.CalKitDataIn(
                        StdType.LineDevice2,
                        StdParam.ReferenceFrequency,
                        CalPort.Undefined,
                        this.LRXDevice[LRXDevicesNum.Device1].LineModel.RefFrequency);
                }
				else if (curDevice.Type == LRXDeviceType.ShortThru)
				{
					cal.CalKitDataIn(
						StdType.LineDevice2,
						StdParam.Length,
						CalPort.Undefined,
						this.LRXDevice[LRXDevicesNum.Device2].LineModel.Length);
				}
				else
				{
					//MatchX
                    CalPort calPortX = HelperFunctions.ConvertPortNumToCalPort(CommonRFStructures.PortX);
					CalPort currentCalPort = calPortX;
					// The X-port and Y-port loads are looked up with the common structure's port
					// numbers. The match model must hold entries for exactly those ports.
					ILoadModel currentLoad = curDevice.MatchModel.Matches[CommonRFStructures.PortX];
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.Length,
						currentCalPort,
						currentLoad.Length);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.C0,
						currentCalPort,
						currentLoad.Capacitance);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.L0,
						currentCalPort,
						currentLoad.Inductance0);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.L1,
						currentCalPort,
						currentLoad.Inductance1);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.L2,
						currentCalPort,
						currentLoad.Inductance2);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.L3,
						currentCalPort,
						currentLoad.Inductance3);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.Impedance,
						currentCalPort,
						currentLoad.LineImped);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.Resistance,
						currentCalPort,
						currentLoad.Resistance);

					//MatchY
                    CalPort calPortY = HelperFunctions.ConvertPortNumToCalPort(CommonRFStructures.PortY);
					currentCalPort = calPortY;
					currentLoad = curDevice.MatchModel.Matches[CommonRFStructures.PortY];
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.Length,
						currentCalPort,
						currentLoad.Length);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.C0,
						currentCalPort,
						currentLoad.Capacitance);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.L0,
						currentCalPort,
						currentLoad.Inductance0);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.L1,
						currentCalPort,
						currentLoad.Inductance1);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.L2,
						currentCalPort,
						currentLoad.Inductance2);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.L3,
						currentCalPort,
						currentLoad.Inductance3);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.Impedance,
						currentCalPort,
						currentLoad.LineImped);
					cal.CalKitDataIn(
						(StdType)(StdType.LoadDevice1 + index),
						StdParam.Resistance,
						currentCalPort,
						currentLoad.Resistance);
				}
				// One slot per loop position, so the LoadDevice and LineDevice numbering follows
				// the position as in the sub-set overload.
				index++;
			}

			//Reflections
            CalPort calPortX2 = HelperFunctions.ConvertPortNumToCalPort(CommonRFStructures.PortX);
            CalPort calPortY2 = HelperFunctions.ConvertPortNumToCalPort(CommonRFStructures.PortY);
			cal.CalKitDataIn(
				StdType.ReflectOpen,
				StdParam.Length,
				calPortX2,
                ReflectComponent.OpenLike.OffsetLength);
			cal.CalKitDataIn(
				StdType.ReflectShort,
				StdParam.Length,
				calPortX2,
                ReflectComponent.ShortLike.OffsetLength);
			cal.CalKitDataIn(
				StdType.ReflectOpen,
				StdParam.Length,
				calPortY2,
                ReflectComponent.OpenLike.OffsetLength);
			cal.CalKitDataIn(
				StdType.ReflectShort,
				StdParam.Length,
				calPortY2,
                ReflectComponent.ShortLike.OffsetLength);
		}
        /// <summary>
        /// LRX keeps its own line and match models, so a connector line-type change updates nothing
        /// here.
        /// </summary>
        public override void UpdateConnectors(LineType type) { /*no op for LRX*/ }
        public override CalType CheckAppropriateCalType()
        {
            // No other calibration type is proposed; the current CalType is returned as is.
            CalType ret = this.CalType;
            return ret;
        }
		public override void SetupMicrostripParameter(Rendalor.Calibration.BaseCal cal)
		{
			// Five microstrip line parameters are written from MicrostripParams. They apply to the
			// line type as a whole, not to a port.
			cal.CalKitDataIn(
				LineType.Microstrip,
				LineTypeParameters.EffectiveDielectric,
				this.MicrostripParams.EffectiveDielectric);
			cal.CalKitDataIn(
				LineType.Microstrip,
				LineTypeParameters.StripWidth,
				this.MicrostripParams.StripWidth);
			cal.CalKitDataIn(
				LineType.Microstrip,
				LineTypeParameters.SubstrateDielectric,
				this.MicrostripParams.SubstrateDielectric);
			cal.CalKitDataIn(
				LineType.Microstrip,
				LineTypeParameters.SubstrateThickness,
				this.MicrostripParams.SubstrateThickness);
			cal.CalKitDataIn(
				LineType.Microstrip,
				LineTypeParameters.Impedance,
				this.MicrostripParams.Impedance);
		}

        public ILRXWaveGuideKit WaveGuideParams
        {
            get
            {
                // Looks up the user-defined waveguide kit. The `as` cast gives null if that entry
                // is not an ILRXWaveGuideKit, and the setup below would then throw
                // NullReferenceException.
                return this.KitAccess.LRXWaveGuideKits[CalKitConst.LRXWaveGuideKitId.UserDefinedWave] as ILRXWaveGuideKit;
            }
        }
		public override void SetupWaiveGuideParameter(Rendalor.Calibration.BaseCal cal)
		{
			// Only the dielectric and the cutoff frequency are sent for waveguide lines.
			cal.CalKitDataIn(
				LineType.Waveguide,
				LineTypeParameters.Dielectric,
				this.WaveGuideParams.Dieletric);
			cal.CalKitDataIn(
				LineType.Waveguide,
				LineTypeParameters.CutoffFrequency,
				this.WaveGuideParams.CutOffFreq);
		}

		public ILRXDeviceCollection LRXDevice
		{
			// Device and reflect collections are read through Cal A, not from the private fields
			// restored by deserialization.
			get { return this.CalA.LRXDevice; }
		}

		public ILRXReflectDeviceCollection ReflectComponent
		{
			get { return this.CalA.ReflectComponent; }
		}

        public LRXRefPlaneLocation RefPlaneLocation
        {
            get 
            {
                return CalA.RefPlaneLocation; 
            }
            set 
            { 
                // The value is stored in Cal A before the event. There is no duplicate check and
                // no CalConfigChanged flag, unlike NumBands.
                CalA.RefPlaneLocation = value;
                if (ReflectPlaneLocationChangedEvent != null)
                {
                    ReflectPlaneLocationChangedEvent(this, new ThreeParamEventArgs<LRXRefPlaneLocation>(this.RefPlaneLocation, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }

            }
        }

        public LRXReflectionTypeUse Band1ReflectionTypeToUse
        {
            get { return CalA.Band1ReflectionTypeToUse; }
            set 
            {
                // Band-1 reflection type is stored in Cal A, where SetupCalKit later reads it to
                // choose UseShort_Port on or off.
                CalA.Band1ReflectionTypeToUse = value;
                if (Bnd1ReflectionTypeToUseChangedEvent != null)
                {
                    Bnd1ReflectionTypeToUseChangedEvent(this, new ThreeParamEventArgs<LRXReflectionTypeUse>(this.Band1ReflectionTypeToUse, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }

            }
        }
        public LRXReflectionTypeUse Band2ReflectionTypeToUse
        {
            get { return CalA.Band2ReflectionTypeToUse; }
            set 
            {
                // Band-2 reflection type is stored in Cal A and drives UseShort2_Port in
                // SetupCalKit.
                CalA.Band2ReflectionTypeToUse = value;
                if (Bnd2ReflectionTypeToUseChangedEvent != null)
                {
                    Bnd2ReflectionTypeToUseChangedEvent(this, new ThreeParamEventArgs<LRXReflectionTypeUse>(this.Band2ReflectionTypeToUse, this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }

            }
        }

        // ALRM
        public IDictionary<BandNum, IALRMCalculatedMatch> CalculatedMatches
        {
            // The getter returns Cal A's dictionary itself, so the ALRM stage writes go straight
            // into Cal A.
            get { return this.CalA.CalculatedMatches; }
            internal set 
            {
                // The setter needs the concrete LRXSubSet type and throws InvalidCastException for
                // another implementation. A null Cal A makes the assignment a no-op. A null `coll`
                // still throws inside the CalA getter.
                if (this.CalA != null)
                {
                    ((LRXSubSet)this.CalA).CalculatedMatches = value;
                }
            }
        }

        public void ProcessFirstStageForTwoStageALRM()
        {
            try
            {
                // Runs only when the calibrator reports that ALRM matches must be calculated.
                // Otherwise it does nothing and raises no event.
                if (this.IsALRMStage() == true)
                {
                    // The kit must be fully set up before part one of the calculation. Part one's
                    // per-port results are read immediately afterwards.
                    this.SetupCalKit(this.BaseCal);
                    this.BaseCal.PerformCal_Part_1();
                    ILRXSubSet curSubSet = this.CalA;
                    PortNumberEnum portX = PortNumberEnum.PortX;
                    PortNumberEnum portY = PortNumberEnum.PortY;
                    // The solved values are read per single port of Cal A's pair. They are stored
                    // under Port1_1stParam for the first port and Port2_2ndParam for the second.
                    HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portX, ref portY, curSubSet.PortSelection);
                    CalPort calPortX = HelperFunctions.ConvertPortNumToCalPort(portX);
                    CalPort calPortY = HelperFunctions.ConvertPortNumToCalPort(portY);
                    //BX
                    this.CalculatedMatches[BandNum.One].MatchModels[PortNumberEnum.Port1_1stParam].Inductance0 = this.BaseCal.getIndZALRM(calPortX, BandNum.One);
                    this.CalculatedMatches[BandNum.One].MatchModels[PortNumberEnum.Port2_2ndParam].Inductance0 = this.BaseCal.getIndZALRM(calPortY, BandNum.One);
                    this.CalculatedMatches[BandNum.One].MatchModels[PortNumberEnum.Port1_1stParam].Length = this.BaseCal.getLengthZALRM(calPortX, BandNum.One);
                    this.CalculatedMatches[BandNum.One].MatchModels[PortNumberEnum.Port2_2ndParam].Length = this.BaseCal.getLengthZALRM(calPortY, BandNum.One);
                    this.CalculatedMatches[BandNum.One].MatchModels[PortNumberEnum.Port1_1stParam].LineImped = this.BaseCal.getLINEIMPALRM(calPortX, BandNum.One);
                    this.CalculatedMatches[BandNum.One].MatchModels[PortNumberEnum.Port2_2ndParam].LineImped = this.BaseCal.getLINEIMPALRM(calPortY, BandNum.One);
                    // NumALRMBands is summed over Cal A and, when counted, Cal B. For example, one
                    // band on Cal A plus one band on a used Cal B gives 2, so band Two is read for
                    // Cal A's ports here as well.
                    if (this.NumALRMBands > 1)
                    {
                        //AX
                        this.CalculatedMatches[BandNum.Two].MatchModels[PortNumberEnum.Port1_1stParam].Inductance0 = this.BaseCal.getIndZALRM(calPortX, BandNum.Two);
                        this.CalculatedMatches[BandNum.Two].MatchModels[PortNumberEnum.Port2_2ndParam].Inductance0 = this.BaseCal.getIndZALRM(calPortY, BandNum.Two);
                        this.CalculatedMatches[BandNum.Two].MatchModels[PortNumberEnum.Port1_1stParam].Length = this.BaseCal.getLengthZALRM(calPortX, BandNum.Two);
                        this.CalculatedMatches[BandNum.Two].MatchModels[PortNumberEnum.Port2_2ndParam].Length = this.BaseCal.getLengthZALRM(calPortY, BandNum.Two);
                        this.CalculatedMatches[BandNum.Two].MatchModels[PortNumberEnum.Port1_1stParam].LineImped = this.BaseCal.getLINEIMPALRM(calPortX, BandNum.Two);
                        this.CalculatedMatches[BandNum.Two].MatchModels[PortNumberEnum.Port2_2ndParam].LineImped = this.BaseCal.getLINEIMPALRM(calPortY, BandNum.Two);
                    }
                    // The stage-one event fires only after all the copied values are in place.
                    if (this.ALRMStage1CompleteEvent != null)
                    {
                        ALRMStage1CompleteEvent(this, null);

                    }
                }
            }
            catch (Exception e)
            {
                // Errors are written to the service log and then rethrown to the caller.
                MtELWrapper.WriteErrorToServiceLog("Exception caught in ProcessFirstStageForTwoStageALRM.", e);
                throw e;
            }
        }
        /// <summary>
        /// Writes the stage-one match values back into the BaseCal. Band one goes to LoadDevice4
        /// and band two to LoadDevice5, per port of each active sub-set. Cal B is chosen by the
        /// same three-port, two-LRL and IsUsed rules as SetupCalKit.
        /// </summary>
        public void CalKitDataInForTwoStageALRM(Rendalor.Calibration.BaseCal cal)
        {
            ILoadModelCollection currentLoads = null;
            ILRXSubSet calSetIn = this.CalA;
            //For band1.
            currentLoads = calSetIn.CalculatedMatches[BandNum.One].MatchModels;
            // Cal A's band-one matches go into LoadDevice4 on Cal A's own pair.
            CalKitDataInCalcMatches(cal, currentLoads, StdType.LoadDevice4, calSetIn.PortSelection);
            if (this.NumALRMBands > 1)
            {
                //For ban2.
                currentLoads = this.CalA.CalculatedMatches[BandNum.Two].MatchModels;
                CalKitDataInCalcMatches(cal, currentLoads, StdType.LoadDevice5, calSetIn.PortSelection);
            }

            if (this.CalType == CalType.FourPortCalTypeThreePort)
            {
                // Only the two-LRL three-port layout writes Cal B values. The singleton layout
                // adds nothing beyond Cal A.
                if (coll.ThreePortCalType == LRXThreePortCalType.ThreePortTwoLRL)
                {
                    calSetIn = coll[CalNum.Cal_B];
                    //For Cal Set 2.
                    //For band1.
                    currentLoads = calSetIn.CalculatedMatches[BandNum.One].MatchModels;
                    // Cal B's band-one matches reuse LoadDevice4, told apart from Cal A's by the
                    // ports of the two-LRL pair.
                    CalKitDataInCalcMatches(cal, currentLoads, StdType.LoadDevice4, LRXSubSetCollections.CalBPortForThreePortTwoLRL);
                    if (calSetIn.NumALRMBands > 1)
                    {
                        //For ban2.
                        currentLoads = this.CalA.CalculatedMatches[BandNum.Two].MatchModels;
                        CalKitDataInCalcMatches(cal, currentLoads, StdType.LoadDevice5, coll.CalBPortForThreePortTwoLRL);
                    }

                }
            }
            else
            {
                // Outside the three-port type, Cal B's matches are written only when it is in use,
                // on its own pair.
                calSetIn = coll[CalNum.Cal_B];
                if (calSetIn.IsUsed)
                {
                    //For Cal Set 2.
                    //For band1.
                    currentLoads = calSetIn.CalculatedMatches[BandNum.One].MatchModels;
                    CalKitDataInCalcMatches(cal, currentLoads, StdType.LoadDevice4, calSetIn.PortSelection);
                    if (calSetIn.NumALRMBands > 1)
                    {
                        //For ban2.
                        currentLoads = this.CalA.CalculatedMatches[BandNum.Two].MatchModels;
                        CalKitDataInCalcMatches(cal, currentLoads, StdType.LoadDevice5, calSetIn.PortSelection);
                    }
                }
            }
        }
        /// <summary>
        /// Writes one load slot from a two-entry load collection. Only length, L0 and line
        /// impedance are sent, which are the three values that stage one copies back.
        /// </summary>
        private void CalKitDataInCalcMatches(Rendalor.Calibration.BaseCal cal,
            ILoadModelCollection currentLoads,
            StdType deviceName,
            TransmissionPort p)
        {
            CalPort calPort = HelperFunctions.ConvertTransmissionPortToCalPort(p);
            // Init the port stuff
            PortNumberEnum portX = PortNumberEnum.PortX;
            PortNumberEnum portY = PortNumberEnum.PortY;
            HelperFunctions.GetPortEnumPairFromTransmissionPort(ref portX, ref portY, p);

            ILoadModel curLoad = null;
            // The loads are indexed by the pair's first and second port (positions 0 and 1). They
            // are then mapped to the real ports of the pair.
            curLoad = currentLoads[PortNumberEnum.Port1_1stParam];
            // The first entry lands on the pair's first single port.
            CalPort calPortX = HelperFunctions.ConvertPortNumToCalPort(portX);
            cal.CalKitDataIn(
                deviceName,
                StdParam.Length,
                calPortX,
                curLoad.Length);
            cal.CalKitDataIn(
                deviceName,
                StdParam.L0,
                calPortX,
                curLoad.Inductance0);
            cal.CalKitDataIn(
                deviceName,
                StdParam.Impedance,
                calPortX,
                curLoad.LineImped);

            curLoad = currentLoads[PortNumberEnum.Port2_2ndParam];
            // The second entry lands on the pair's second single port under the same slot.
            CalPort calPortY = HelperFunctions.ConvertPortNumToCalPort(portY);
            cal.CalKitDataIn(
                deviceName,
                StdParam.Length,
                calPortY,
                curLoad.Length);
            cal.CalKitDataIn(
                deviceName,
                StdParam.L0,
                calPortY,
                curLoad.Inductance0);
            cal.CalKitDataIn(
                deviceName,
                StdParam.Impedance,
                calPortY,
                curLoad.LineImped);
        }
        /// <summary>
        /// Stage two needs stage one to have filled CalculatedMatches. It writes those values and
        /// then runs part two on the same BaseCal, without calling SetupCalKit again.
        /// </summary>
        internal void ProcessCalCompleteForTwoStageALRM()
        {
            try
            {
                if (this.IsALRMStage() == true)
                {
                    CalKitDataInForTwoStageALRM(this.BaseCal);
                    // Part two runs only after every calculated match has been written, so the
                    // load data it reads is complete.
                    this.BaseCal.PerformCal_Part_2();
                    if (this.ARLMStage2CompleteEvent != null)
                    {
                        ARLMStage2CompleteEvent(this, null);
                    }
                }
            }
            catch (Exception e)
            {
                // As in stage one, the error is logged to the service log and rethrown.
                MtELWrapper.WriteErrorToServiceLog("Exception caught in ProcessCalCompleteForTwoStageALRM.", e);
                throw e;
            }
        }
        public bool IsALRMStage()
        {
            // Needs the channel's TrCalibrator to be an RFCalibrator. Another type throws
            // InvalidCastException here.
            if (((RFCalibrator)this.ChannelComponents.TrCalibrator).NeedToCalculateMatchesForALRM() == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private void OverrideCalculatedMatchValue()
        {

        }
        /// <summary>
        /// Counts ALRM bands over the active sub-sets. Cal A always counts. Cal B counts in the
        /// two-LRL three-port layout, or when IsUsed in any other type.
        /// </summary>
        public int NumALRMBands
        {
            get
            {
                // For example, Cal A with 2 bands and an unused Cal B outside the three-port type
                // gives 2. Adding a used Cal B with 1 band gives 3.
                int numBands = 0;
                // CalA
                numBands = this.LRXSubSetCollections[CalNum.Cal_A].NumALRMBands;
                if (this.CalType == CalType.FourPortCalTypeThreePort)
                {
                    if (this.LRXSubSetCollections.ThreePortCalType == LRXThreePortCalType.ThreePortTwoLRL)
                    {
                        // CalB
                        numBands += this.LRXSubSetCollections[CalNum.Cal_B].NumALRMBands;
                    }
                }
                else
                {
                    // CalB
                    if (this.LRXSubSetCollections[CalNum.Cal_B].IsUsed == true)
                    {
                        numBands += this.LRXSubSetCollections[CalNum.Cal_B].NumALRMBands;
                    }
                }

                return numBands;
            }
        }
        

        public ILRXSubSetCollection LRXSubSetCollections
        {
            get
            {
                // Returns the field directly, so it is null after CleanUpObjects or after a
                // deserialization without a Coll entry.
                return this.coll;
            }
        }
        #endregion
    }
}
