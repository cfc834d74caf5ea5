/*
 * Computes one S-parameter trace (S11, S12, S21 or S22) for a channel as the complex ratio of two
 * measured waves, taken point by point from the driving port's trace data. CalculateResponse and
 * CalculateResponseWAveraging pick a generator by ParamName. Each generator asks DoPostProcessing
 * whether to run, then calls SetSweepingPort. It then walks the inclusive post-processing index
 * range, divides, applies phase inversion and writes the result into both the raw and the
 * post-processed buffers. Numerator, denominator, driving port and channel come only from the
 * constructor or deserialization, and they travel through serialization with the response bit
 * field.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

using ObneTec;
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;

namespace VallaLio.Impl {
	/// <summary>
	/// The two ISerializable members below store six values under string keys that must match on
	/// both sides. The label and the three data interface fields are not written, so a deserialized
	/// instance has no buffers until its interfaces are assigned again.
	/// </summary>
	[Serializable]
	class SParameter : Response, ISerializable {
		/// <summary>
		/// Backing field for both DataInterface and RawDataInterface, so setting either property
		/// replaces what both return.
		/// </summary>
		IRatioData rawDataInterface;
		IRatioData correctedDataInterface;
		/// <summary>
		/// Every generator writes this buffer along with the raw one. After an unaveraged pass, the
		/// two buffers therefore hold identical values at each index in range.
		/// </summary>
		IRatioData postProcessDataInterface;

		/// <summary>
		/// Reads back each key that GetObjectData writes and casts it to the field's own type, so a
		/// key renamed on one side only breaks deserialization.
		/// </summary>
		SParameter(SerializationInfo info, StreamingContext context) {
			BitField = (ResponseTableBitField[])info.GetValue("BitField", BitField.GetType());
			drivingPort = (PortNumberEnum)info.GetValue("DrivingPort", drivingPort.GetType());
			denominator = (ParamDefEnum)info.GetValue("Denominator", denominator.GetType());
			numerator = (ParamDefEnum)info.GetValue("Numerator", numerator.GetType());
			paramName = (ResponseEnum)info.GetValue("ParamName", paramName.GetType());
			chanNum = (ChannelEnum)info.GetValue("ChanNum", chanNum.GetType());
		}

		/// <summary>
		/// ParamName is read through the property, while the other five values come straight from
		/// fields.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("BitField", BitField);
			info.AddValue("DrivingPort", drivingPort);
			info.AddValue("Denominator", denominator);
			info.AddValue("Numerator", numerator);
			info.AddValue("ParamName", this.ParamName);
			info.AddValue("ChanNum", chanNum);
		}

		/// <summary>
		/// Sets the numerator and denominator bits in the bit field entry indexed by the driving
		/// port. For example, B1 over A1 on port 1 marks B1 and A1 in that port's entry. The enum
		/// value is used directly as the array index.
		/// </summary>
		public SParameter(ChannelEnum chanNum, ParamDefEnum numer, ParamDefEnum denom, PortNumberEnum drivingPort, ResponseEnum name, string label, IIApplicationAccessPoint chComponent)
			: base(chComponent) {
			numerator = numer;
			denominator = denom;
			this.drivingPort = drivingPort;
			BitField[(int)drivingPort].SetOn(numerator);
			BitField[(int)drivingPort].SetOn(denominator);
			paramName = name;
			this.label = label;
			this.chanNum = chanNum;
		}

		/// <summary>
		/// Assignments are ignored, so the value from the constructor or deserialization is always
		/// the one returned. Denominator and DrivingPort below behave the same way.
		/// </summary>
		public override ParamDefEnum Numerator {
			get { return this.numerator; }
			set {
			}
		}

		public override ParamDefEnum Denominator {
			get { return denominator; }
			set {
			}
		}

		public override PortNumberEnum DrivingPort {
			get { return drivingPort; }
			set {
			}
		}

		/// <summary>
		/// Shares storage with RawDataInterface, so the buffer the generators read as
		/// RawDataInterface.DataBuffer is whatever was assigned through this base-class property.
		/// </summary>
		public override IRatioData DataInterface {
			set {
				rawDataInterface = value;
			}
			get {
				return rawDataInterface;
			}
		}

		public IRatioData CorrectedDataInterface {
			set {
				correctedDataInterface = value;
			}
			get {
				return correctedDataInterface;
			}
		}

		public IRatioData RawDataInterface {
			set {
				rawDataInterface = value;
			}
			get {
				return rawDataInterface;
			}
		}

		/// <summary>
		/// Both this interface and the raw one must be set before any calculation runs, because
		/// every generator dereferences both buffers at each index.
		/// </summary>
		public IRatioData PostProcessDataInterface {
			set {
				postProcessDataInterface = value;
			}
			get {
				return postProcessDataInterface;
			}
		}

		// calculations

		void GenerateS11() {
			// Reflection ratio b1/a1 at each point. StopIndex is inclusive, so StartIndex 0 and
			// StopIndex 200 cover 201 points. Any exception, such as a bad index or an unset
			// buffer, is logged and ends the loop, leaving the remaining points as they were.
			try {
				IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
				// When DoPostProcessing returns false, nothing is written and both buffers keep
				// their existing contents.
				if(DoPostProcessing(ppp)) {
					SetSweepingPort(DrivingPort);
					ChannelData channelData = ChannelComponents.ChannelData;
					for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
						FloatComplex b1Magnitude = channelData.TracePoints[DrivingPort][dataIndex].b1;
						FloatComplex a1Magnitude = channelData.TracePoints[DrivingPort][dataIndex].a1;
						FloatComplex data = b1Magnitude / a1Magnitude;
						InvertPhaseIfNeeded(ref data, dataIndex);
						// The chained assignment stores the same complex value in the raw and
						// post-processed buffers at this index.
						RawDataInterface.DataBuffer[dataIndex] = PostProcessDataInterface.DataBuffer[dataIndex] = data;
					}
				}
			}
			catch(Exception e) {
				MtELWrapper.WriteErrorToEventLog("Exception in Response.GenerateS11  Message: " + e.Message);
			}
		}
		/// <summary>
		/// Follows the same path as GenerateS11, but each point is folded into a running average
		/// instead of replacing the stored value.
		/// </summary>
		void GenerateS11WAveraging() {
			try {
				IAveraging averagingControl = ChannelComponents.AveragingControl;
				IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
				if(DoPostProcessing(ppp)) {
					SetSweepingPort(DrivingPort);
					ChannelData channelData = ChannelComponents.ChannelData;
					for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
						FloatComplex b1Magnitude = channelData.TracePoints[DrivingPort][dataIndex].b1;
						FloatComplex a1Magnitude = channelData.TracePoints[DrivingPort][dataIndex].a1;
						FloatComplex data = b1Magnitude / a1Magnitude;
						InvertPhaseIfNeeded(ref data, dataIndex);
						// Running mean: the stored value is weighted by AveragingSweepCount and
						// the new sample by one. With a count of 3, a stored 0.5 and a new 0.9
						// give (3*0.5+0.9)/4 = 0.6. A count of 0 stores the sample unchanged. The
						// raw buffer is read before it is overwritten, so afterwards it holds the
						// average, not the latest sample.
						RawDataInterface.DataBuffer[dataIndex] = PostProcessDataInterface.DataBuffer[dataIndex] = (averagingControl.AveragingSweepCount * RawDataInterface.DataBuffer[dataIndex] + data) / (averagingControl.AveragingSweepCount + 1);
					}
				}
			}
			catch(Exception e) {
				MtELWrapper.WriteErrorToEventLog("Exception in Response.GenerateS11  Message: " + e.Message);
			}
		}
		/// <summary>
		/// Ratio b1 over a2, both taken from the driving port's trace point.
		/// </summary>
		void GenerateS12() {
			try {
				IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
				if(DoPostProcessing(ppp)) {
					SetSweepingPort(DrivingPort);
					ChannelData channelData = ChannelComponents.ChannelData;
					for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
						FloatComplex b1Magnitude = channelData.TracePoints[DrivingPort][dataIndex].b1;
						FloatComplex a2Magnitude = channelData.TracePoints[DrivingPort][dataIndex].a2;
						FloatComplex data;
						if(SysCtrl.NIVNAModel == NIVNAModel.M2180) {
							FloatComplex A2MagnitudeLastCh = channelData.TracePoints[DrivingPort][dataIndex].b2;
							data = (b1Magnitude / a2Magnitude);
						}
						else {
							data = (b1Magnitude / a2Magnitude);
						}
						InvertPhaseIfNeeded(ref data, dataIndex);
						RawDataInterface.DataBuffer[dataIndex] = PostProcessDataInterface.DataBuffer[dataIndex] = data;
					}
				}
			}
			catch(Exception e) {
				MtELWrapper.WriteErrorToEventLog("Exception in Response.GenerateS12  Message: " + e.Message);
			}
		}
		/// <summary>
		/// Averaged b1/a2 ratio, using the same running-mean update as GenerateS11WAveraging.
		/// </summary>
		void GenerateS12WAveraging() {
			try {
				IAveraging averagingControl = ChannelComponents.AveragingControl;
				IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
				if(DoPostProcessing(ppp)) {
					SetSweepingPort(DrivingPort);
					ChannelData channelData = ChannelComponents.ChannelData;
					for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
						FloatComplex b1MagnitudeOne = channelData.TracePoints[DrivingPort][dataIndex].b1;
						FloatComplex a2MagnitudeThree = channelData.TracePoints[DrivingPort][dataIndex].a2;
						FloatComplex data = (b1MagnitudeOne / a2MagnitudeThree);
						InvertPhaseIfNeeded(ref data, dataIndex);
						RawDataInterface.DataBuffer[dataIndex] = PostProcessDataInterface.DataBuffer[dataIndex] = (averagingControl.AveragingSweepCount * RawDataInterface.DataBuffer[dataIndex] + data) / (averagingControl.AveragingSweepCount + 1);
					}
				}
			}
			catch(Exception e) {
				MtELWrapper.WriteErrorToEventLog("Exception in Response.GenerateS12  Message: " + e.Message);
			}
		}
		/// <summary>
		/// Transmission ratio b2 over a1 from the driving port's trace point.
		/// </summary>
		void GenerateS21() {
			try {
				IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
				if(DoPostProcessing(ppp)) {
					SetSweepingPort(DrivingPort);
					ChannelData channelData = ChannelComponents.ChannelData;
					for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
						FloatComplex A2Magnitude = channelData.TracePoints[DrivingPort][dataIndex].b2;
						FloatComplex A1Magnitude = channelData.TracePoints[DrivingPort][dataIndex].a1;
						FloatComplex data;
						if(SysCtrl.NIVNAModel == NIVNAModel.M2180) {
							FloatComplex A1MagnitudeLastCh = channelData.TracePoints[DrivingPort][dataIndex].b1;
							data = A2Magnitude / A1Magnitude;
						}
						else {
							data = A2Magnitude / A1Magnitude;
						}
						InvertPhaseIfNeeded(ref data, dataIndex);
						// Applied after phase inversion, in both the unaveraged and averaged
						// paths.
						if(SysCtrl.gpibData.gcCorrectionisOK) {
							data = SysCtrl.gpibData.coeffActive * data;
						}
						RawDataInterface.DataBuffer[dataIndex] = PostProcessDataInterface.DataBuffer[dataIndex] = data;
					}
				}
			}
			catch(Exception e) {
				MtELWrapper.WriteErrorToEventLog("Exception in Response.GenerateS21  Message: " + e.Message);
			}
		}
		void GenerateS21WAveraging() {
			try {
				IAveraging averagingControl = ChannelComponents.AveragingControl;
				IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
				if(DoPostProcessing(ppp)) {
					SetSweepingPort(DrivingPort);
					ChannelData channelData = ChannelComponents.ChannelData;
					for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
						FloatComplex A2MagnitudeTwo = channelData.TracePoints[DrivingPort][dataIndex].b2;
						FloatComplex A1MagnitudeThree = channelData.TracePoints[DrivingPort][dataIndex].a1;
						FloatComplex data = A2MagnitudeTwo / A1MagnitudeThree;
						InvertPhaseIfNeeded(ref data, dataIndex);
						// The correction scales the new sample before it enters the running mean,
						// so the stored average is built from the samples as they were when each
						// was added.
						if(SysCtrl.gpibData.gcCorrectionisOK) {
							data = SysCtrl.gpibData.coeffActive * data;
						}
						RawDataInterface.DataBuffer[dataIndex] = PostProcessDataInterface.DataBuffer[dataIndex] = (averagingControl.AveragingSweepCount * RawDataInterface.DataBuffer[dataIndex] + data) / (averagingControl.AveragingSweepCount + 1);
					}
				}
			}
			catch(Exception e) {
				MtELWrapper.WriteErrorToEventLog("Exception in Response.GenerateS21  Message: " + e.Message);
			}
		}
		/// <summary>
		/// Ratio b2 over a2. There is no try/catch here, so an exception propagates to the caller
		/// of CalculateResponse instead of being written to the event log.
		/// </summary>
		void GenerateS22() {
			IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
			if(DoPostProcessing(ppp)) {
				SetSweepingPort(DrivingPort);
				ChannelData channelData = ChannelComponents.ChannelData;
				for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
					FloatComplex B2Magnitude = channelData.TracePoints[DrivingPort][dataIndex].b2;
					FloatComplex A2Magnitude = channelData.TracePoints[DrivingPort][dataIndex].a2;
					FloatComplex data = B2Magnitude / A2Magnitude;
					InvertPhaseIfNeeded(ref data, dataIndex);
					RawDataInterface.DataBuffer[dataIndex] = PostProcessDataInterface.DataBuffer[dataIndex] = data;
				}
			}
		}
		/// <summary>
		/// Averaged b2/a2 ratio with the same running mean as the other averaged generators. Like
		/// GenerateS22, it lets exceptions reach its caller.
		/// </summary>
		void GenerateS22WAveraging() {
			IAveraging averagingControl = ChannelComponents.AveragingControl;
			IPostProcessingParam ppp = ChannelComponents.PostProcessingParam;
			if(DoPostProcessing(ppp)) {
				SetSweepingPort(DrivingPort);
				ChannelData channelData = ChannelComponents.ChannelData;
				for(int dataIndex = ppp.StartIndex; dataIndex <= ppp.StopIndex; dataIndex++) {
					FloatComplex B2MagnitudeFour = channelData.TracePoints[DrivingPort][dataIndex].b2;
					FloatComplex A2MagnitudeFour = channelData.TracePoints[DrivingPort][dataIndex].a2;
					FloatComplex data = B2MagnitudeFour / A2MagnitudeFour;
					InvertPhaseIfNeeded(ref data, dataIndex);
					RawDataInterface.DataBuffer[dataIndex] = PostProcessDataInterface.DataBuffer[dataIndex] = (averagingControl.AveragingSweepCount * RawDataInterface.DataBuffer[dataIndex] + data) / (averagingControl.AveragingSweepCount + 1);
				}
			}
		}

		/// <summary>
		/// Any ParamName other than S11, S12, S21 or S22 matches no case and leaves both buffers
		/// untouched.
		/// </summary>
		public override void CalculateResponse() {
			switch(ParamName) {
				case ResponseEnum.S11:
					GenerateS11();
					break;

				case ResponseEnum.S12:
					GenerateS12();
					break;

				case ResponseEnum.S21:
					GenerateS21();
					break;

				case ResponseEnum.S22:
					GenerateS22();
					break;
			}
		}

		/// <summary>
		/// Same four cases as CalculateResponse, routed to the averaging generators. Other names do
		/// nothing here too.
		/// </summary>
		public override void CalculateResponseWAveraging() {
			switch(ParamName) {
				case ResponseEnum.S11:
					GenerateS11WAveraging();
					break;
				case ResponseEnum.S12:
					GenerateS12WAveraging();
					break;
				case ResponseEnum.S21:
					GenerateS21WAveraging();
					break;
				case ResponseEnum.S22:
					GenerateS22WAveraging();
					break;
			}
		}

		/// <summary>
		/// The setter discards the value, so the label set by the constructor stays.
		/// </summary>
		public override string Label {
			set {
			}
			get {
				return label;
			}
		}

		/// <summary>
		/// Always false for this type.
		/// </summary>
		internal override bool IsSpecialCombo() {
			bool ret = false;

			return ret;
		}

	}

}
