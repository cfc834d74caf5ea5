using System;
using System.Runtime.Serialization;
using CenterSpace.NMath.Core;

namespace VallaLio.Impl
{
	/// <summary>
	/// Response measured at an external analog input.
	/// </summary>
	[Serializable]
	internal class ExternalAnalogIn : Response, ISerializable
	{
		#region Serialization
		private ExternalAnalogIn(SerializationInfo info, StreamingContext context)
		{
			// The keys read here must match those written in GetObjectData.
			BitField = (ResponseTableBitField[])info.GetValue("BitField", BitField.GetType());

			drivingPort = (ObneTec.MTEnum.PortNumberEnum)info.GetValue("DrivingPort", drivingPort.GetType());
			denominator = (ObneTec.MTEnum.ParamDefEnum)info.GetValue("Denominator", denominator.GetType());
			numerator = (ObneTec.MTEnum.ParamDefEnum)info.GetValue("Numerator", numerator.GetType());
			paramName = (ObneTec.MTEnum.ResponseEnum)info.GetValue("ParamName", paramName.GetType());
			chanNum = (ObneTec.MTEnum.ChannelEnum)info.GetValue("ChanNum", chanNum.GetType());
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("BitField", this.BitField);

			info.AddValue("DrivingPort", this.drivingPort);
			info.AddValue("Denominator", this.denominator);
			info.AddValue("Numerator", this.numerator);
			info.AddValue("ParamName", this.ParamName);
			info.AddValue("ChanNum", chanNum);
		}
		#endregion

		private EventHandler responseDrivingPortHandler;
		public override event System.EventHandler ResponseDrivingPortEvent
		{
			add
			{
				// Locking makes subscribe and unsubscribe atomic when called from different
				// threads.
				lock (this)
				{
					responseDrivingPortHandler += value;
				}
			}
			remove
			{
				lock (this)
				{
					responseDrivingPortHandler -= value;
				}
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="chanNum"></param>
		/// <param name="numer"></param>
		/// <param name="name"></param>
		/// <param name="label"></param>
		/// <param name="chComponent"></param>
		public ExternalAnalogIn(ObneTec.MTEnum.ChannelEnum chanNum, 
			ObneTec.MTEnum.ParamDefEnum numer,
			ObneTec.MTEnum.ResponseEnum name,
			string label,
			IIApplicationAccessPoint chComponent) : base(chComponent)
		{
			numerator = numer;
			denominator = ObneTec.MTEnum.ParamDefEnum.None;
			drivingPort = ObneTec.MTEnum.PortNumberEnum.Port1;

			// The bit field is indexed by the driving port's numeric value, starting at Port1.
			BitField[(uint)drivingPort].SetOn(numerator);
			paramName = name;
			Label = label;
			this.chanNum = chanNum;
		}

		/// <summary>
		/// Get or set Numerator value.
		/// </summary>
		public override ObneTec.MTEnum.ParamDefEnum Numerator
		{
			get
			{
				return numerator;
			}
			set
			{
			}
		}

		/// <summary>
		/// Get or set Denominator value.
		/// </summary>
		public override ObneTec.MTEnum.ParamDefEnum Denominator
		{
			get
			{
				return denominator;
			}
			set
			{
			}
		}

		/// <summary>
		/// Get or set Driving Port value.
		/// </summary>
		public override ObneTec.MTEnum.PortNumberEnum DrivingPort
		{
			get
			{
				return drivingPort;
			}
			set
			{
				try
				{
					// Ports 3 and 4 are refused only when the external ports test set is off. With
					// it on, any port value is accepted.
					if (false == SysConfig.IsExternalPortsTestSetOn)
					{
						if ((value == ObneTec.MTEnum.PortNumberEnum.Port3) || (value == ObneTec.MTEnum.PortNumberEnum.Port4))
						{
							// if there is no multiport test set, we should not allow
							// port 3 or port 4 as a driving port for contained responses.
							throw new ObneTec.VNAException.VNAArgumentException
								(ObneTec.VNAException.ExceptionEnum.InvalidArgument,
								"Invalid driving port.  Port 3 and Port 4 not allowed without multiport test set.",
								"Not Allowed.");
						}
					}
					// Clear the old port's bit field before switching, so the numerator stays set
					// under exactly one driving port.
					BitField[(uint)drivingPort].ClearField();
					drivingPort = value;
					BitField[(uint)drivingPort].SetOn(numerator);
				}
				catch (ObneTec.VNAException.VNAArgumentException e)
				{
					throw e;
				}
				finally
				{
					// This runs even when the port is rejected. The configuration change is still
					// flagged, and listeners are notified with the unchanged port.
					ActionClass.ActionFlag.SetOn(Impl.ActionClass.ActionBitField.Flag.DSPChannelMeasTranslationConfig);
					ActionClass.SettingChanges();

					if (null != responseDrivingPortHandler)
					{
						responseDrivingPortHandler(this, new ObneTec.OneParamEventArg<ObneTec.MTEnum.PortNumberEnum>(drivingPort));
					}
				}
			}
		}

		/// <summary>
		/// Get float data for chnnel data
		/// </summary>
		/// <param name="channelData"></param>
		/// <param name="index"></param>
		/// <param name="port"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		private CenterSpace.NMath.Core.FloatComplex GetFloatData(ChannelData channelData, int index, ObneTec.MTEnum.PortNumberEnum port, ObneTec.MTEnum.ParamDefEnum param)
		{
			// Parameters other than DC1 and DC2 fall through and yield 1+0j.
			FloatComplex data = new FloatComplex(1.0f, 0.0f);
			switch (param)
			{
				case ObneTec.MTEnum.ParamDefEnum.DC1:	// external analog in 1
					data = (float)channelData.TracePoints[port][index].dc1;
					break;
				case ObneTec.MTEnum.ParamDefEnum.DC2:	// external analog in 2
					data = (float)channelData.TracePoints[port][index].dc2;
					break;
			}

			return data;
		}

		/// <summary>
		/// Condition: the type of DC is same as which measurement this response belongs.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private bool ContainMeasurement(ObneTec.MTEnum.MTDC_Type type) 
		{
			bool bSame = false;
			// Unknown matches no response. DC1_DC2 matches both. A single DC type matches only a
			// response with that numerator.
			switch (type)
			{
				case ObneTec.MTEnum.MTDC_Type.DC1_DC2:	// all
					bSame = true;
					break;
				case ObneTec.MTEnum.MTDC_Type.Unknown:	// none
					bSame = false;
					break;
				case ObneTec.MTEnum.MTDC_Type.DC2:		// DC2
					if (numerator == ObneTec.MTEnum.ParamDefEnum.DC2)
					{
						bSame = true;
					}
					break;
				case ObneTec.MTEnum.MTDC_Type.DC1:		// DC1
					if (numerator == ObneTec.MTEnum.ParamDefEnum.DC1)
					{
						bSame = true;
					}
					break;
			}

			return bSame;
		}

		/// <summary>
		/// The response in current drive port need post processing when the response exists in measurement.
		/// </summary>
		protected override bool DoPostProcessing(ObneTec.IPostProcessingParam param)
		{
			bool needPostProcessing = false;

			// A sweep fills this trace only when its current driving port matches this response's
			// driving port.
			if (drivingPort == param.CurrentDrivingPort)
			{
				if (ContainMeasurement(param.DCParam))
				{
					// response exists in measurement
					needPostProcessing = true;
				}
			}

			return needPostProcessing;
		}

		/// <summary>
		/// Method that calculates response at each sweeping.
		/// </summary>
		public override void CalculateResponse()
		{
            ObneTec.IPostProcessingParam postParam = this.ChannelComponents.PostProcessingParam;
			ChannelData chData = this.ChannelComponents.ChannelData;

			// only need to post-process selected response
			if (DoPostProcessing(postParam))
			{
                SetSweepingPort(DrivingPort);

                // StopIndex is inclusive, so StopIndex - StartIndex + 1 points are written.
                for (int i = postParam.StartIndex; i <= postParam.StopIndex; i++)
                {
                        DataBuffer[i] = GetFloatData(chData, i, DrivingPort, Numerator);
                }
			}
		}

		/// <summary>
		/// Method that calculates response at each sweeping with averaging.
		/// </summary>
		public override void CalculateResponseWAveraging()
		{
			ObneTec.IAveraging averaging = this.ChannelComponents.AveragingControl;
			ObneTec.IPostProcessingParam postParam = this.ChannelComponents.PostProcessingParam;
			ChannelData chData = this.ChannelComponents.ChannelData;      

			// only need to post-process selected response
			if (DoPostProcessing(postParam))
			{
				SetSweepingPort(DrivingPort);
				for (int i=postParam.StartIndex; i<=postParam.StopIndex; i++)
				{
			        // The raw reading is stored as a real-valued complex number with zero
			        // imaginary part.
			        FloatComplex newData = GetFloatData(chData, i, DrivingPort, Numerator);
					newData = ConvertRIToLinMagPhase(newData);
					FloatComplex oldData = ConvertRIToLinMagPhase(DataBuffer[i]);

					// Running mean over sweeps, taken in linear magnitude/phase form, so magnitude
					// and phase are averaged separately rather than real and imaginary parts. For
					// example, with AveragingSweepCount 3, an old magnitude of 2.0 and a new one
					// of 6.0 give (3*2.0+6.0)/4 = 3.0.
					oldData = ((float)averaging.AveragingSweepCount*oldData+newData) / (float)(averaging.AveragingSweepCount+1);

					DataBuffer[i] = ConvertLinMagPhaseToRI(oldData);
				}
			}
		}

		/// <summary>
		/// Get or set Label value.
		/// </summary>
		public override string Label
		{
			get
			{
				return label;
			}
			set
			{
			}
		}

		/// <summary>
		/// All standard response does not need this method.
		/// </summary>
		/// <returns>false</returns>
		internal override bool IsSpecialCombo()
		{
			return false;
		}
	}
}
