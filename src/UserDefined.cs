/*
 * A ratio response whose numerator wave, denominator wave and driving port can change at run time.
 * Each change is checked against whether an external multiport test set is on. Every setter keeps
 * the driving port's bit field entry in step with the two chosen waves. In a finally block it then
 * sets a DSP action flag on M2180 or M2108 models, calls ActionClass.SettingChanges and fires its
 * change event. The calculations read the chosen waves through GetFloatData and write the ratio
 * into DataBuffer, with Nothing counting as one. IsSpecialCombo reports a matching A or B pair.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl {
	[Serializable]
	class UserDefined : Response, ISerializable {
		/// <summary>
		/// Reads the same six keys that GetObjectData below writes. Keys must match on both sides.
		/// </summary>
		UserDefined(SerializationInfo info, StreamingContext context) {
			BitField = (ResponseTableBitField[])info.GetValue("BitField", BitField.GetType());
			drivingPort = (PortNumberEnum)info.GetValue("DrivingPort", drivingPort.GetType());
			denominator = (ParamDefEnum)info.GetValue("Denominator", denominator.GetType());
			numerator = (ParamDefEnum)info.GetValue("Numerator", numerator.GetType());
			paramName = (ResponseEnum)info.GetValue("ParamName", paramName.GetType());
			chanNum = (ChannelEnum)info.GetValue("ChanNum", chanNum.GetType());
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("BitField", BitField);
			info.AddValue("DrivingPort", drivingPort);
			info.AddValue("Denominator", denominator);
			info.AddValue("Numerator", numerator);
			info.AddValue("ParamName", this.ParamName);
			info.AddValue("ChanNum", chanNum);
		}

		// response construction
		public override event EventHandler ResponseNumerEvent;
		/// <summary>
		/// Each event is raised from its setter's finally block. Listeners are therefore notified
		/// even when a change is rejected, and they receive the value then held.
		/// </summary>
		public override event EventHandler ResponseDenomEvent;
		public override event EventHandler ResponseDrivingPortEvent;

		/// <summary>
		/// The label is assigned through the property, which stores it in label.
		/// </summary>
		public UserDefined(ChannelEnum chanNum, IIApplicationAccessPoint accessPt)
			: base(accessPt) {
			numerator = ParamDefEnum.B1;
			denominator = ParamDefEnum.A1;
			drivingPort = PortNumberEnum.EPort1;
			paramName = ResponseEnum.UserDefined;
			BitField[0].ClearField(); //resets entire struct to off/unchecked
			BitField[1].ClearField();
			BitField[(int)drivingPort].SetOn(numerator);
			BitField[(int)drivingPort].SetOn(denominator);
			Label = "UserDefined";
			this.chanNum = chanNum;
		}

		public override ParamDefEnum Numerator {
			get { return this.numerator; }
			set {
				// Validation runs before any state change. A rejected value (A3, A4, B3 or B4 with
				// the test set off) leaves numerator and the bit field as they were. The finally
				// block still runs the action-flag step and SettingChanges, and it raises
				// ResponseNumerEvent with the old numerator before the exception reaches the
				// caller.
				try {
					if(ValidateDenominatorAndNumerator(value) == false) {
						throw new VNAArgumentException(ExceptionEnum.NotSupportedOrSpecialFormatException, "Invalid entry without multiport test set.", "Not Allowed.");

					}
					// need to check to see if we are changing.
					if(numerator == ParamDefEnum.Nothing) {
					}
					else {
						// The old bit is cleared only when the denominator uses a different wave.
						// With both set to A1, clearing it would drop the bit the denominator
						// still needs.
						if(numerator != denominator) {
							BitField[(int)drivingPort].SetOff(numerator);
						}
					}
					numerator = value;
					// Nothing has no bit, so choosing it only clears the previous one.
					if(value != ParamDefEnum.Nothing) {
						BitField[(int)drivingPort].SetOn(numerator);
					}
				}
				finally {
					// Only these two models get a DSP action flag. Every model still reaches
					// SettingChanges and the event.
					if(SysCtrl.NIVNAModel == NIVNAModel.M2180) {
						ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
					}
					else if(SysCtrl.NIVNAModel == NIVNAModel.M2108) {
						ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
					}
					ActionClass.SettingChanges();
					if(ResponseNumerEvent != null) {
						ResponseNumerEvent(this, new OneParamEventArg<ParamDefEnum>(numerator));
					}
				}
			}
		}




		/// <summary>
		/// Returns true unless the test set is off and val is A3, A4, B3 or B4. With the test set
		/// on, every value passes.
		/// </summary>
		bool ValidateDenominatorAndNumerator(ParamDefEnum val) {
			bool isValidate = true;
			if(SysConfig.IsExternalPortsTestSetOn == false) {  // no multiport test set
				switch(val) {
					case ParamDefEnum.A3:
					case ParamDefEnum.A4:
					case ParamDefEnum.B3:
					case ParamDefEnum.B4:
						isValidate = false;
						break;
				}
			}
			return isValidate;
		}


		public override ParamDefEnum Denominator {
			get { return this.denominator; }
			set {
				try {
					try {
						if(ValidateDenominatorAndNumerator(value) == false) {
							throw new VNAArgumentException(ExceptionEnum.NotSupportedOrSpecialFormatException, "Invalid entry without multiport test set.", "Not Allowed.");

						}
						// need to check to see if we are changing.
						if(denominator == ParamDefEnum.Nothing) {
						}
						else {
							// Mirrors the numerator rule: a bit still shared with the numerator is
							// kept.
							if(denominator != numerator) {
								BitField[(int)drivingPort].SetOff(denominator);
							}
						}
						denominator = value;
						if(value != ParamDefEnum.Nothing) {
							BitField[(int)drivingPort].SetOn(denominator);
						}
					}
					catch(VNAArgumentException e) {
						throw e;
					}
				}
				finally {
					if(SysCtrl.NIVNAModel == NIVNAModel.M2180) {
						ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
					}
					else if(SysCtrl.NIVNAModel == NIVNAModel.M2108) {
						ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
					}

					ActionClass.SettingChanges();
					if(ResponseDenomEvent != null) {
						ResponseDenomEvent(this, new OneParamEventArg<ParamDefEnum>(denominator));
					}
				}
			}
		}

		public override PortNumberEnum DrivingPort {
			get { return drivingPort; }
			set {
				try {
					try {
						// Port 3 or 4 is rejected before anything is cleared, so a refused change
						// leaves drivingPort and the bit field intact. The finally block then
						// reports the unchanged port.
						if(SysConfig.IsExternalPortsTestSetOn == false) {  // no multiport test set
							if(value == PortNumberEnum.EPort3 || value == PortNumberEnum.EPort4) {
								throw new VNAArgumentException(ExceptionEnum.NotSupportedOrSpecialFormatException, "Invalid driving port.  Port 3 and Port 4 not allowed without multiport test set.", "Not Allowed.");
							}
						}
						// Moving the response moves its bits. For example, going from port 1 to
						// port 2 with B1/A1 empties the old entry and marks B1 and A1 in the new
						// one.
						BitField[(int)drivingPort].ClearField();
						drivingPort = value;
						if(numerator != ParamDefEnum.Nothing) {
							BitField[(int)drivingPort].SetOn(numerator);
						}
						if(denominator != ParamDefEnum.Nothing) {
							BitField[(int)drivingPort].SetOn(denominator);
						}
					}
					catch(VNAArgumentException e) {
						throw e;
					}
				}
				finally {
					if(SysCtrl.NIVNAModel == NIVNAModel.M2180) {
						ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasTranslationConfig);
					}
					else if(SysCtrl.NIVNAModel == NIVNAModel.M2108) {
						ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendMeasurementConfigAction);
					}

					ActionClass.SettingChanges();
					if(ResponseDrivingPortEvent != null) {
						ResponseDrivingPortEvent(this, new OneParamEventArg<PortNumberEnum>(drivingPort));
					}
				}
			}
		}

		// response calculations

		FloatComplex GetFloatData(ChannelData channelData, int index, PortNumberEnum port, ParamDefEnum param) {
			// Reads one wave from the given port's trace point. Nothing yields OneComplex, so it
			// drops out of the ratio: B1 over Nothing gives B1. Values without a case, such as A3,
			// keep the initial 1 + 0i.
			FloatComplex aOut = new FloatComplex(1, 0);
			switch(param) {
				case ParamDefEnum.A1:
					aOut = channelData.TracePoints[port][index].a1;
					break;
				case ParamDefEnum.A2:
					aOut = channelData.TracePoints[port][index].a2;
					break;
				case ParamDefEnum.B1:
					aOut = channelData.TracePoints[port][index].b1;
					break;
				case ParamDefEnum.B2:
					aOut = channelData.TracePoints[port][index].b2;
					break;
				case ParamDefEnum.Nothing:
					aOut = IntMTConstants.OneComplex;
					break;
				default:
					break;
			}
			return aOut;
		}


		//****
		//  calculations
		public override void CalculateResponse() {
			// The ratio goes into the base DataBuffer, and exceptions are not caught. For B2 over
			// A1, each point from StartIndex to StopIndex inclusive becomes b2/a1 after phase
			// inversion.
			IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
			ChannelData channelData = ChannelComponents.ChannelData;
			if(DoPostProcessing(ppp)) {
				SetSweepingPort(DrivingPort);
				for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
					FloatComplex numer = GetFloatData(channelData, dataIndex, DrivingPort, Numerator);
					FloatComplex denom = GetFloatData(channelData, dataIndex, DrivingPort, Denominator);
					FloatComplex data = numer / denom;
					InvertPhaseIfNeeded(ref data, dataIndex);
					DataBuffer[dataIndex] = data;
				}
			}
		}


		public override void CalculateResponseWAveraging() {
			IAveraging averagingControl = ChannelComponents.AveragingControl;
			IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
			ChannelData channelData = ChannelComponents.ChannelData;
			if(DoPostProcessing(ppp)) {
				SetSweepingPort(DrivingPort);
				// average sweeps ...
				for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
					FloatComplex numer = GetFloatData(channelData, dataIndex, DrivingPort, Numerator);
					FloatComplex denom = GetFloatData(channelData, dataIndex, DrivingPort, Denominator);
					FloatComplex data = numer / denom;
					// When either side is Nothing, the new sample and the stored value are
					// averaged in the form ConvertRIToLinMagPhase produces. The result is
					// converted back with ConvertLinMagPhaseToRI rather than averaging real and
					// imaginary parts directly.
					if((Numerator == ParamDefEnum.Nothing) || (Denominator == ParamDefEnum.Nothing)) {
						data = ConvertRIToLinMagPhase(data);
						FloatComplex tmpDataBuffer = ConvertRIToLinMagPhase(DataBuffer[dataIndex]);
						tmpDataBuffer = (averagingControl.AveragingSweepCount * tmpDataBuffer + data) / (averagingControl.AveragingSweepCount + 1);

						DataBuffer[dataIndex] = ConvertLinMagPhaseToRI(tmpDataBuffer);
					}
					else {
						InvertPhaseIfNeeded(ref data, dataIndex);
						// Running mean on real and imaginary parts. For example, a count of 1, a
						// stored 2 and a new 4 give (1*2+4)/2 = 3.
						DataBuffer[dataIndex] = (averagingControl.AveragingSweepCount * DataBuffer[dataIndex] + data) / (averagingControl.AveragingSweepCount + 1);
					}
				}
			}
		}



		// label
		public override string Label {
			// Unlike the fixed S-parameter label, assignments here are stored.
			get { return label; }
			set { label = value; }
		}

		bool CheckForSpecial(ParamDefEnum firstParam, ParamDefEnum nextParam) {
			// Order matters: this is true only when firstParam is A1, A3, B1 or B3 and nextParam
			// is its partner A2, A4, B2 or B4.
			bool retVal = false;
			if(((firstParam == ParamDefEnum.A1) && (nextParam == ParamDefEnum.A2)) ||
				((firstParam == ParamDefEnum.A3) && (nextParam == ParamDefEnum.A4)) ||
				((firstParam == ParamDefEnum.B1) && (nextParam == ParamDefEnum.B2)) ||
				((firstParam == ParamDefEnum.B3) && (nextParam == ParamDefEnum.B4))) {
				retVal = true;
			}
			return retVal;
		}

		internal override bool IsSpecialCombo() {
			bool ret = false;

			// Both orders are checked, so B2 over B1 counts: the pair (B2, B1) fails and (B1, B2)
			// succeeds. Mixed pairs such as A1 with B2 never count.
			if(CheckForSpecial(numerator, denominator)) {
				ret = true;
			}
			else if(CheckForSpecial(denominator, numerator)) {
				ret = true;
			}

			return ret;
		}


	}

}
