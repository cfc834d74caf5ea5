/*
 * Holds the state passed to hardware actions: a busy flag paired with an auto-reset event that can
 * be waited on, and a serializable set of hardware-calibration start parameters. The parameters'
 * integer fields are exposed both as raw ints and as casts to DSP enum types.
 */
#region

using System;
using System.Runtime.Serialization;
using System.Threading;
using static AC_ManagedDspTypes.DspConst;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;

#endregion

namespace VallaLio.Impl.ActionClass
{
	internal class ActionBusyObject : IIActionBusyObject
	{
		#region Variables

		private bool isBusy;
		/// <summary>
		/// The event is created unsignaled, so a waiter blocks until Set is called; AutoResetEvent
		/// releases one waiter per Set and then resets itself.
		/// </summary>
		private AutoResetEvent busy;

		#endregion

		#region Constructor

		public ActionBusyObject()
		{
			busy = new AutoResetEvent(false);
		}

		#endregion

		#region Properties

		public AutoResetEvent Busy
		{
			get { return busy; }
			internal set { busy = value; }
		}

		public bool IsBusy
		{
			get { return isBusy; }
			internal set { isBusy = value; }
		}

		#endregion
	}

	#region StartParameter Classes

	[Serializable]
	internal class HwCalStartFunction : ISerializable
	{
		#region Variables

		private START_FUNCTION function;
		private float targetPower;
		private Int32 channelNum;
		private Int32 alcChannelNum;
		private Int32 powerMeterAddress;
		private Int32 port;

		private HardwareCalEnum type;

		#endregion

		#region Constructor

		public HwCalStartFunction()
		{
		}

		#endregion

		#region Properties

		public HardwareCalEnum HardwareCalType
		{
			get { return type; }
			set { type = value; }
		}

		public START_FUNCTION Function
		{
			get { return function; }
			set { function = value; }
		}

		/// <summary>
		/// The cast does no range check: any stored int becomes a PORT_NUM_TYPE value, even one the
		/// enum does not name. DSPChannel and ALCChannel below work the same way.
		/// </summary>
		public PORT_NUM_TYPE DSPPort
		{
			get { return (PORT_NUM_TYPE) port; }
		}

		public CHANNEL_TYPE DSPChannel
		{
			get { return (CHANNEL_TYPE) channelNum; }
		}

		public ALC_CHANNEL_TYPE ALCChannel
		{
			get { return (ALC_CHANNEL_TYPE) alcChannelNum; }
		}

		public Int32 PowerMeterAddress
		{
			get { return powerMeterAddress; }
			set { powerMeterAddress = value; }
		}

		public Int32 ChannelEnum
		{
			get { return channelNum; }
			set { channelNum = value; }
		}

		public Int32 Port
		{
			get { return port; }
			set { port = value; }
		}

		public Int32 ALCChannelNum
		{
			get { return alcChannelNum; }
			set { alcChannelNum = value; }
		}

		public float TargetPower
		{
			get { return targetPower; }
			set { targetPower = value; }
		}

		#endregion

		#region Functions

		/// <summary>
		/// Reads back only the three keys that GetObjectData writes. Channel, ALC channel, power
		/// meter address and calibration type therefore come back as their defaults. A missing key
		/// makes the SerializationInfo getter throw; the message is logged, and the bare throw
		/// keeps the original stack.
		/// </summary>
		private HwCalStartFunction(SerializationInfo info, StreamingContext context)
		{
			try
			{
				function = (START_FUNCTION) info.GetValue("Function", typeof (START_FUNCTION));
				targetPower = (float) info.GetSingle("TargetPower");
				port = (Int32) info.GetInt32("Port");
			}
			catch (Exception e)
			{
				MtELWrapper.WriteErrorToEventLog(e.Message);
				throw;
			}
		}

		/// <summary>
		/// Writes Function, TargetPower and Port; the key names must match those read by the
		/// deserialization constructor.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Function", function);
			info.AddValue("TargetPower", targetPower);
			info.AddValue("Port", port);
		}

		#endregion
	}

	#endregion
}
