using System;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
	/// <summary>
	/// Mixed-mode response on a trace. The response type chooses one of four port setups held in
	/// portSettings, and that setup supplies the label, the port pairs and the single-ended ports.
	/// Numerator, Denominator, DrivingPort and Label ignore writes, so ResponseType and SetType are
	/// the only ways to change what is measured.
	/// </summary>
	[Serializable]
	internal class MixedModeResponse :
		Response, IMixedModeResponse, IResponse, IResponseSetting, System.Runtime.Serialization.ISerializable
	{

		#region Member data

		private IMixedModePortSettings             portSettings;
		/// <summary>
		/// The constructor overwrites this value from the external test-set state: SDD1 when the
		/// test set is on, SDD when it is off.
		/// </summary>
		private MixedModeEnum                      responseType = MixedModeEnum.SDD1;
		private ResponseTableBitFieldCollection    bitFieldCollection = new ResponseTableBitFieldCollection();
		/// <summary>
		/// Bit fields for the second sweep, added to bitFieldCollection after BitField. The
		/// collection index follows the MeasureSweep value, so sweep 1 maps to BitField and sweep 2
		/// maps to this array.
		/// </summary>
		private ResponseTableBitField[ ]           bitFieldSwp2;
		/// <summary>
		/// Every getter of Pair1, Pair2, SingleEndedPort1, SingleEndedPort2, Type and PortLabel
		/// reads this field without a null check. SetActiveSetup must therefore have run, and
		/// responseType must match one of its cases.
		/// </summary>
		private IMixedModePortSetup                activeSetup;

		public event EventHandler<OneParamEventArg<MixedModeEnum>>       ResponseTypeChangedEvent;

		#endregion Member data

		#region Private methods

		/// <summary>
		/// Private deserialization constructor to allow the
		/// formatter.Deserialize() to retrieve data from the list box
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		private MixedModeResponse (System.Runtime.Serialization.SerializationInfo info,
										  System.Runtime.Serialization.StreamingContext context)
		{
			// Errors are swallowed, so a failed read leaves the remaining fields at their
			// defaults. activeSetup is not stored and is not rebuilt here, so the setup getters
			// cannot be used until ResponseType or SetActiveSetup runs again.
			try {
				BitField          = ( ResponseTableBitField[ ] )  info.GetValue("BitField", BitField.GetType());
				paramName         = ( ResponseEnum )              info.GetValue("ParamName", paramName.GetType());
				chanNum           = ( ChannelEnum )               info.GetValue("ChanNum", chanNum.GetType());
				// The value is read back as the concrete MixedModePortSetups type.
				// InitializeFromClone and SetToDefaults depend on this, because they cast
				// portSettings to that class.
				portSettings      = ( MixedModePortSetups )       info.GetValue("PortSettings", typeof(MixedModePortSetups));
				responseType      = ( MixedModeEnum )             info.GetValue("ResponseType", typeof(MixedModeEnum));
			}
			catch (Exception) {
			}
		}	// private MixedModeResponse (...)

		#endregion Private methods

		#region Internal methods

		/// <summary>
		/// Part of ISerialization.
		/// Saves the member data required to completely recreate the
		/// object in a deserialization constructor.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		void System.Runtime.Serialization.ISerializable.GetObjectData (System.Runtime.Serialization.SerializationInfo info,
																					      System.Runtime.Serialization.StreamingContext context)
		{
			// The keys must match the ones read in the deserialization constructor. Renaming a key
			// breaks restoring previously saved data.
			try {
				info.AddValue("BitField", BitField);
				info.AddValue("ParamName", ParamName);
				info.AddValue("ChanNum", chanNum);
				info.AddValue("PortSettings", portSettings);
				info.AddValue("ResponseType", responseType);
			}
			catch (Exception) {
			}
		}	// private void System.Runtime.Serialization.ISerializable.GetObjectData (...)

		/// <summary>
		/// Copies the port-setup values first and only then sets ResponseType. The type must be
		/// validated and applied against setups that already hold the copied values. Any failure is
		/// logged and not rethrown, which can leave a partial copy.
		/// </summary>
		internal void InitializeFromClone (IMixedModeResponse clone)
		{
			try {
				( ( MixedModePortSetups ) portSettings ).InitializeFromClone( ( ( MixedModeResponse ) clone ).PortSettings );
				ResponseType = clone.ResponseType;
			}
			catch (Exception e) {
				MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of MixedModeResponse.", e);
			}
		}	// internal void InitializeFromClone (...

		/// <summary>
		/// Resets the port setups before the type so that SetActiveSetup picks up the default setup
		/// objects. Failures are logged and not rethrown.
		/// </summary>
		internal void SetToDefaults ()
		{
			try {
				( ( MixedModePortSetups ) portSettings ).SetToDefaults();
				// SDD1 goes through the ResponseType setter, so it becomes SDD when the external
				// test set is off. If that changes the value, the setter's mismatch path can raise
				// Not_Available, which is then caught and logged here.
				ResponseType = MixedModeEnum.SDD1;
			}
			catch (Exception e) {
				MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefaults of MixedModeResponse.", e);
			}
		}	// SetToDefaults ()

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="chanNum"></param>
		/// <param name="parentTrace"></param>
		/// <param name="chComponent"></param>
		public MixedModeResponse ( ChannelEnum chanNum, ITrace parentTrace, IIApplicationAccessPoint chComponent )
			: base(chComponent)
		{
			numerator      = ParamDefEnum.Undefined;
			denominator    = ParamDefEnum.Undefined;
			drivingPort    = PortNumberEnum.Undefined;
			paramName      = ResponseEnum.Mixed;
			// Sized 4. The loop below runs up to MaxPortsAvailableWithExtTestSetIntVal, so that
			// count must not exceed 4, or indexing the array throws.
			bitFieldSwp2   = new ResponseTableBitField[ 4 ];

			// bitFieldSwp2 has to be initialize in order to call ResponseType = ...
			// ResponseType = ... call SetActiveSetup() and it uses bitFieldSwp2;
			// SetBitField() called inside SetActiveSetup() which uses bitFieldSwp2 before it is initialized.
			// bitFieldCollection not ready because BitField needs to be initialize also but that would require
			// the bitFieldCollection.BitList being called.  The confusing near catch 22 :) 
			ISystemConfiguration sysConfig = chComponent.SysControl.Configuration;
			for ( int i=0; i < sysConfig.MaxPortsAvailableWithExtTestSetIntVal; i++ ) {
				// ClearField is called on an element of the array in place. If
				// ResponseTableBitField is a struct, this works because array elements are
				// modified directly, without a copy.
				bitFieldSwp2[i].ClearField();
			}
			// resume process
			BitField[0].ClearField();
			BitField[1].ClearField();

			// swp1
			bitFieldCollection.BitList.Add(BitField);
			// swp2
			bitFieldCollection.BitList.Add(bitFieldSwp2);

			// The field is set directly, not through ResponseType. That avoids validation, the
			// change event and the action flags while the object is still being built.
			if ( sysConfig.IsExternalPortsTestSetOn ) {
				responseType = MixedModeEnum.SDD1;
			}
			else {
				responseType = MixedModeEnum.SDD;
			}
			label = "Mixed-Mode";
			this.chanNum = chanNum;
			// portSettings must exist before SetActiveSetup, because every case in that switch
			// dereferences it.
			portSettings = new MixedModePortSetups(parentTrace);
			SetActiveSetup();

		}	// public MixedModeResponse (...)

		#endregion Internal methods

		#region Overrides

		public override ParamDefEnum Numerator
		{
			get
			{
				return numerator;
			}
			set
			{
				// This type of response is essentially read-only.  The set is done
				// by supplying one of the MixedModeEnum types to the class.
				// There is no need to do anything here.
			}
		}	// public override ParamDefEnum Numerator

		public override ParamDefEnum Denominator
		{
			get
			{
				return denominator;
			}
			set
			{
				// This type of response is essentially read-only.  The set is done
				// by supplying one of the MixedModeEnum types to the class.
				// There is no need to do anything here.
			}
		}	// public override ParamDefEnum Denominator

		public override PortNumberEnum DrivingPort
		{
			get
			{
				return drivingPort;
			}
			set
			{
				// This type of response is essentially read-only.  The set is done
				// by supplying one of the MixedModeEnum types to the class.
				// There is no need to do anything here.
			}
		}	// public override PortNumberEnum DrivingPort

		internal ResponseTableBitFieldCollection BitFieldCollection
		{
			get
			{
				return bitFieldCollection;
			}
			set
			{
				bitFieldCollection = value;
			}
		}	// internal ResponseTableBitFieldCollection BitFieldCollection

		internal void SetBitField ( PortNumberEnum drivingPort, UInt16 mask, MeasureSweep swp )
		{
			// ORs the mask into the existing one. Bits accumulate until ClearAllBitField clears
			// them. The sweep and port enum values are used directly as indexes into the
			// collection and its arrays.
			bitFieldCollection[(int)swp][(int)drivingPort].Mask |= mask;
		}	// internal void SetBitField (...)

		public override void CalculateResponse ()
		{
			// no need to do anything here as Response Table Handler knows
			// to take the 4 ports needed to constitute this measurement.
		}	// public override void CalculateResponse ()

		public override void CalculateResponseWAveraging ()
		{
			// no need to do anything here as Response Table Handler knows
			// to take the 4 ports needed to constitute this measurement.
		}	// public override void CalculateResponseWAveraging ()

		public override string Label
		{
			get
			{
				return label;
			}
			set
			{
				// This type of response is essentially read-only.  The set is done
				// by supplying one of the MixedModeEnum types to the class.
				// There is no need to do anything here.
			}
		}	// public override string Label
		#endregion Overrides

		#region IMixedModeResponse

		public MixedModeType Type
		{
			get
			{
				// Throws NullReferenceException if activeSetup was never assigned, for example on
				// an object that was only deserialized.
				return activeSetup.Type;
			}
		}	// public MixedModeType Type

		internal IMixedModePortSettings PortSettings
		{
			get
			{
				return portSettings;
			}
			set
			{
				portSettings = value;
			}
		}	// internal IMixedModePortSettings PortSettings

        /// <summary>
        /// Set activeSetup object to use for get/set/query and label value.
        /// This method is called in two places:
        /// (a) SetToDefaults - At the startup of the application... the creation of all Response objects.
        /// (b) ResponseType - In response to a change in the Response Type either by the user (GUI or API)
        /// or by restoring from a setup file.
        /// In either case, responseType will reflect the response type that was to apply.
        /// </summary>
        private void SetActiveSetup()
        {
            // Maps the type to its display label and its port setup. The label drops the 1 and 2
            // suffix, so SDD, SDD1 and SDD2 all show "SDD". A type with no case leaves label and
            // activeSetup unchanged.
            switch (responseType)
            {
                #region Type 0 of 3 - 2 Differential Port Pairs With One Differential Port Pair In-Use

                case MixedModeEnum.SD1C1:
                    label = "SD1C1";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SD1C2:
                    label = "SD1C2";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SD1D1:
                    label = "SD1D1";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SD1D2:
                    label = "SD1D2";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SD2C1:
                    label = "SD2C1";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SD2C2:
                    label = "SD2C2";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SD2D1:
                    label = "SD2D1";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SD2D2:
                    label = "SD2D2";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SC1C1:
                    label = "SC1C1";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SC1C2:
                    label = "SC1C2";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SC1D1:
                    label = "SC1D1";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SC1D2:
                    label = "SC1D2";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SC2C1:
                    label = "SC2C1";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SC2C2:
                    label = "SC2C2";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SC2D1:
                    label = "SC2D1";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                case MixedModeEnum.SC2D2:
                    label = "SC2D2";
                    activeSetup = portSettings.TwoDifferentialSetup;
                    break;
                #endregion Type 0 of 3 - 2 Differential Port Pairs With One Differential Port Pair In-Use

                #region Type 1 of 3 - Differential & 1 Single Ended Port With One Differential Port Pair
                case MixedModeEnum.SCC1:
                    label = "SCC";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;
                case MixedModeEnum.SCD1:
                    label = "SCD";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;
                case MixedModeEnum.SCX:
                    label = "SCX";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;
                case MixedModeEnum.SDC1:
                    label = "SDC";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;
                case MixedModeEnum.SDD1:
                    label = "SDD";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;
                case MixedModeEnum.SDX:
                    label = "SDX";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;
                case MixedModeEnum.SXC:
                    label = "SXC";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;
                case MixedModeEnum.SXD:
                    label = "SXD";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;
                case MixedModeEnum.SXX:
                    label = "SXX";
                    activeSetup = portSettings.OneDiffOneSingletonSetup;
                    break;

                #endregion Type 1 of 3 - Differential & 1 Single Ended Port With One Differential Port Pair

                #region Type 2 of 3 - Differential & 2 Single Ended Port With One Differential Port Pair

                case MixedModeEnum.SCC2:
                    label = "SCC";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SCD2:
                    label = "SCD";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SCX2:
                    label = "SCX";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SCY2:
                    label = "SCY";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SDC2:
                    label = "SDC";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SDD2:
                    label = "SDD";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SDX2:
                    label = "SDX";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SDY2:
                    label = "SDY";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SXD2:
                    label = "SXD";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SXX2:
                    label = "SXX";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SXC2:
                    label = "SXC";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SXY2:
                    label = "SXY";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SYC2:
                    label = "SYC";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SYD2:
                    label = "SYD";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SYX2:
                    label = "SYX";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;
                case MixedModeEnum.SYY2:
                    label = "SYY";
                    activeSetup = portSettings.OneDiffTwoSingletonsSetup;
                    break;

                #endregion Type 2 of 3 - Differential & 2 Single Ended Port With One Differential Port Pair

                #region Type 3 of 3 - One Differential Port Pair

                case MixedModeEnum.SCC:
                    label = "SCC";
                    activeSetup = portSettings.OneDifferentialSetup;
                    break;
                case MixedModeEnum.SCD:
                    label = "SCD";
                    activeSetup = portSettings.OneDifferentialSetup;
                    break;
                case MixedModeEnum.SDC:
                    label = "SDC";
                    activeSetup = portSettings.OneDifferentialSetup;
                    break;
                case MixedModeEnum.SDD:
                    label = "SDD";
                    activeSetup = portSettings.OneDifferentialSetup;
                    break;

                #endregion Type 3 of 3 - One Differential Port Pair
            }

            // During initialization the type is not pushed into the setup. Afterward the active
            // setup always receives the current type, which keeps its stored ResponseType in step
            // for SetType to read back.
            if (!SysCtrl.InitializationPhase)
            {
                ((IIMixedModePortSetup)activeSetup).SetResponseType(responseType);
            }
        }	// private void SetActiveSetup ()

        /// <summary>
        /// This validates the response type that is given.  While the external ports test set is
        /// enabled, SDD, SDC, SCD and SCC of the single differential pair setup are mapped to their
        /// counterparts with one single-ended port; all other types are kept.  While it is disabled,
        /// only SDD, SDC, SCD and SCC of the single differential pair setup are valid; their
        /// counterparts with single-ended ports are mapped back to them and any other type
        /// becomes SDD.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private MixedModeEnum ValidateResponseType(MixedModeEnum type)
        {
            // Mapping rules. Test set on: SDD becomes SDD1, SDC becomes SDC1, SCD becomes SCD1,
            // SCC becomes SCC1, and anything else passes through. Test set off: the suffixed forms
            // lose their suffix (SDD2 becomes SDD), the four plain forms stay, and anything else
            // becomes SDD.
            MixedModeEnum retType;

            if ( SysCtrl.Configuration.IsExternalPortsTestSetOn ) {
                switch (type) {
					case MixedModeEnum.SCD:
						retType = MixedModeEnum.SCD1;
                        break;

					case MixedModeEnum.SDD:
						retType = MixedModeEnum.SDD1;
                        break;

					case MixedModeEnum.SDC:
						retType = MixedModeEnum.SDC1;
                        break;

                    case MixedModeEnum.SCC:
						retType = MixedModeEnum.SCC1;
                        break;

                    default:
                        retType = type;
                        break;
                }
            }
            else    // external port test set is off
            {
                switch (type)
                {
                    case MixedModeEnum.SDD:
					case MixedModeEnum.SDC:
					case MixedModeEnum.SCD:
					case MixedModeEnum.SCC:
                        retType = type;
                        break;    
                    case MixedModeEnum.SDD1:
                    case MixedModeEnum.SDD2:
                        retType = MixedModeEnum.SDD;
                        break;
                    case MixedModeEnum.SDC1:
                    case MixedModeEnum.SDC2:
                        retType = MixedModeEnum.SDC;
                        break;
                    case MixedModeEnum.SCD1:
                    case MixedModeEnum.SCD2:
                        retType = MixedModeEnum.SCD;
                        break;
                    case MixedModeEnum.SCC1:
                    case MixedModeEnum.SCC2:
                        retType = MixedModeEnum.SCC;
                        break;
                    default:
                        retType = MixedModeEnum.SDD;
                        break;
                }   // switch (type)
            }   // else external port test set is off

            return retType;
        }   // private MixedModeEnum ValidateResponseType(MixedModeEnum type)

		#endregion IMixedModeResponse

		#region IMixedModeResponse extenders

		/// <summary>
		/// This selects the response type being used for the S Parameter measurement.
		/// </summary>
		public MixedModeEnum ResponseType
		{
			get
			{
				return responseType;
			}
			set
			{
                try
                {
                    // Validation can replace the requested value. For example, with the test set
                    // off, SD1D2 becomes SDD.
                    MixedModeEnum validatedResponseType = ValidateResponseType(value);


                    // The setup is switched only when the effective type changes. Setting the
                    // current value again still reaches the finally block, which raises the event
                    // and marks settings as changed.
                    if (validatedResponseType != responseType)
                    {
                        responseType = validatedResponseType;
                        SetActiveSetup();

                        // A replaced value is reported as an error, but only after the substitute
                        // has been applied. The caller gets Not_Available while the object has
                        // already moved to the substituted type. During a recall the substitution
                        // is accepted silently.
                        if (validatedResponseType != value)
                        {
                            //recall an instrument setup created with the TwoDifferentialSetup mode in ATE 
                            //should be just ignored
                            if (!((SystemControl)SysCtrl).InRecallState)
                            {
                                throw new VNAArgumentException(ExceptionEnum.Not_Available,
                                                                "ResponseType set is not available with current configuration.",
                                                                "Not Available.");
                            }
                        }
                    }
                }
                catch(VNAArgumentException inner)
                {
                    //OK to throw the exception outside - no event logging
                    throw inner;
                }
                catch (Exception inner)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in ResponseType of MixedModeResponse.", inner);
                }
                finally
                {
                    // Runs even on failure, so listeners always get the type that is now in
                    // effect, which may differ from the value requested.
                    if ( ResponseTypeChangedEvent != null )
                    {
                        ResponseTypeChangedEvent(this, new OneParamEventArg<MixedModeEnum>(responseType));
                    }
                    
					// The DSP measurement translation config is flagged on every set, whether or
					// not the type changed.
					ActionClass.ActionFlag.SetOn(VallaLio.Impl.ActionClass.ActionBitField.Flag.DSPChannelMeasTranslationConfig);
                    ActionClass.SettingChanges();
                }
            }   // set
        }   // public MixedModeEnum ResponseType

		/// <summary>
		/// This returns which port pair (of type PortPairEnum) is being used to make
		/// the first measurement.  For instance, when ResponseType is SXC, and if the return
		/// value of this method is equal to PortPairEnum.PortPair3, then Port3 is combined
		/// with Port4 (which is the C port) to make the first measurement in the pair.
		/// </summary>
		public MixedModePortPairEnum Pair1
		{
			get
			{
				return activeSetup.Pair1;

			}   // get
		}	// public MixedModePortPairEnum Pair1

		/// <summary>
		/// This returns the second port pair (of type PortPairEnum) used for the S Parameter
		/// measurement when the setup with two differential port pairs is active.
		/// For other setups, it returns PortPairEnum.Undefined.
		/// </summary>
		public MixedModePortPairEnum Pair2
		{
			get
			{
			    // Only the setup with two differential pairs has a second pair. Every other setup
			    // reports Undefined.
			    if ( activeSetup.Type == MixedModeType.TwoDifferentialPortPairs) {
				    return portSettings.TwoDifferentialSetup.Pair2;
			    }

			    return MixedModePortPairEnum.Undefined;
			}   // get
		}	// public MixedModePortPairEnum Pair2

		/// <summary>
		/// This returns which of the single-ended ports (of type SingleEndedPortEnum) is being used
		/// for the C port of the S-Parameter mixed mode response type.  For instance, if the return
		/// value of this method is equal to SingleEndedPortEnum.Port3, then Port3 is the C port for
		/// the S-parameter result.
		/// </summary>
		public MixedModeSingleEndedPortEnum SingleEndedPort1
		{
			get
			{
                MixedModeSingleEndedPortEnum retValue = MixedModeSingleEndedPortEnum.Undefined;
                switch (activeSetup.Type) {
                    case MixedModeType.TwoDifferentialPortPairs:
                    case MixedModeType.OneDifferentialPortPair:
                        retValue = MixedModeSingleEndedPortEnum.Undefined;
                        break;
                    case MixedModeType.OneDifferentialPortAndOneSingleton:
                        retValue = portSettings.OneDiffOneSingletonSetup.SingleEndedPort1;
                        break;
                    case MixedModeType.OneDifferentialPortAndTwoSingletons:
                        retValue = portSettings.OneDiffTwoSingletonsSetup.SingleEndedPort1;
                        break;
                }   // switch (activeSetup.Type)
                return retValue;
			}   // get
		}	// public MixedModeSingleEndedPortEnum SingleEndedPort1

		/// <summary>
		/// Returns the port assignment representing the port measured in the second measurement
		/// of the mixed mode response.  In the first measurement, there is always a pair of
		/// singled-ended ports assigned to one of the ports in the port pair assignment defined
		/// as by the MixedModeResponseSetup.Pair1 class.  Only the setup with one differential
		/// port pair and two single-ended ports has a second single-ended port; for all other
		/// setups this property returns Undefined.
		/// </summary>
		public MixedModeSingleEndedPortEnum SingleEndedPort2
		{
			get
			{
                MixedModeSingleEndedPortEnum retValue = MixedModeSingleEndedPortEnum.Undefined;
                switch (activeSetup.Type) {
                    case MixedModeType.TwoDifferentialPortPairs:
                    case MixedModeType.OneDifferentialPortAndOneSingleton:
                    case MixedModeType.OneDifferentialPortPair:
                        retValue = MixedModeSingleEndedPortEnum.Undefined;
                        break;
					case MixedModeType.OneDifferentialPortAndTwoSingletons:
						retValue = portSettings.OneDiffTwoSingletonsSetup.SingleEndedPort2;
                        break;
                }   // switch (activeSetup.Type)
                return retValue;
			}   // get
		}	// public MixedModeSingleEndedPortEnum SingleEndedPort2

		public string PortLabel
		{
			get
			{
				return activeSetup.PortLabel;
			}
		}   // public string PortLabel
		#endregion IMixedModeResponse extenders


        #region IIResponse extenders

        internal override bool IsSpecialCombo()
        {
            return false;
        }


        #endregion IIResponse extenders

        internal void ClearAllBitField()
        {
            // Clears both sweeps up to the configured port count. The null check covers objects
            // built without the public constructor, such as deserialized ones, where bitFieldSwp2
            // is never allocated.
            for (int i = 0; i < SysCtrl.Configuration.MaxPortsAvailableWithExtTestSetIntVal; i++)
            {
                BitField[i].ClearField();
                if (bitFieldSwp2 != null)
                {
                    bitFieldSwp2[i].ClearField();
                }
            }
        }   // internal void ClearAllBitField()


        /// <summary>
        /// returns the system's external port test set setting
        /// </summary>
        private bool IsExternalPortsTestSetOn
        {
            get
            {
                return SysConfig.IsExternalPortsTestSetOn;
            }
        } // private bool IsExternalPortsTestSetOn

        /// <summary>
        /// Required by the MT API.  This function sets the Mixed mode Mtype.  It will take care of
        /// making sure the "underlying" MixedModeResponseType is the valid type (for the particular
        /// mixed mode type is set -- convention) as well as how the application and/or driver will
        /// treat the ports for the two measurements required for each mixed-mode s-parameter.
        /// </summary>
        /// <param name="type"></param>
        public void SetType(MixedModeType type)
        {
            try
            {
                // The external test set decides the allowed setup. When it is off, only
                // OneDifferentialPortPair is allowed; when it is on, only the other three are.
                // Each case reapplies the type last stored in that setup. A MixedModeType value
                // without a case does nothing.
                switch (type)
                {
                    case MixedModeType.OneDifferentialPortPair:
                        if (IsExternalPortsTestSetOn)
                        {
                            // Rejected before anything changes, so the response type stays as it
                            // was.
                            throw new VNAArgumentException(ExceptionEnum.Invalid_Argument, "Invalid selection.", "Not Allowed.");
                        }
                        this.ResponseType = portSettings.OneDifferentialSetup.ResponseType;
                        break;
                    case MixedModeType.OneDifferentialPortAndOneSingleton:
                        if (IsExternalPortsTestSetOn == false)
                        {
                            throw new VNAArgumentException(ExceptionEnum.Invalid_Argument, "Invalid selection.", "Not Allowed.");
                        }
                        this.ResponseType = portSettings.OneDiffOneSingletonSetup.ResponseType;
                        break;
                    case MixedModeType.OneDifferentialPortAndTwoSingletons:
                        if (!(IsExternalPortsTestSetOn))
                        {
                            throw new VNAArgumentException(ExceptionEnum.Invalid_Argument, "Invalid selection.", "Not Allowed.");
                        }
                        this.ResponseType = portSettings.OneDiffTwoSingletonsSetup.ResponseType;
                        break;
                    case MixedModeType.TwoDifferentialPortPairs:
                        if (IsExternalPortsTestSetOn == false)
                        {
                            throw new VNAArgumentException(ExceptionEnum.Invalid_Argument, "Invalid selection.", "Not Allowed.");
                        }
                        this.ResponseType = portSettings.TwoDifferentialSetup.ResponseType;
                        break;
                }   // switch (type)
            }
            catch (VNAArgumentException)
            {
                //no event logging for customer invalid argument exception
                throw;
            }
        }   // public void SetType(MixedModeType type)
    }   // class MixedModeResponse
}   // namespace VallaLio.Impl
