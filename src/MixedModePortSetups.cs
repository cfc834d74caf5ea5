/*
 * Holds the four mixed-mode port setups of a trace (two differential pairs, one pair with one
 * single-ended port, one pair with two single-ended ports, and one pair alone) and exposes each
 * through a read-only property. The public constructor builds all four with fixed starting ports.
 * Reset and clone-copy forward to each setup in turn, casting the interface fields to their
 * concrete classes. Serialization writes and reads the four setups under string keys that must
 * match in both methods.
 */
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using System;
using System.Runtime.Serialization;
namespace VallaLio.Impl
{
	[Serializable]
	internal class MixedModePortSetups : IMixedModePortSettings, ISerializable
	{
		private IMixedModeOneDiffOneSingletonsPortSetup  oneDiffOneSingleton;
		private IMixedModeOneDiffTwoSingletonsPortSetup  oneDiffTwoSingletons;
		private IMixedModeTwoDiffPairPortSetup           twoDiff;
		private IMixedModeOneDiffPortSetup               oneDiff;
		/// Private deserialization constructor to allow the
		/// formatter.Deserialize() to retrieve data from the list box
		/// <paramref name="info"/>
		/// <paramref name="context"/>
		private MixedModePortSetups(SerializationInfo info, StreamingContext context)
		{
			// A failure on any key is swallowed, so that field and every field read after it stay
			// null.
			try
			{
				this.oneDiffOneSingleton = (IMixedModeOneDiffOneSingletonsPortSetup)info.GetValue("OneDiffOneSingleton", typeof(IMixedModeOneDiffOneSingletonsPortSetup));
				this.oneDiffTwoSingletons = (IMixedModeOneDiffTwoSingletonsPortSetup)info.GetValue("OneDiffTwoSingleton", typeof(IMixedModeOneDiffTwoSingletonsPortSetup));
				this.twoDiff = (IMixedModeTwoDiffPairPortSetup)info.GetValue("TwoDiffMode", typeof(IMixedModeTwoDiffPairPortSetup));
				this.oneDiff = (IMixedModeOneDiffPortSetup)info.GetValue("OneDiffMode", typeof(IMixedModeOneDiffPortSetup));
			}
			catch (Exception)
			{
			}
		}
		/// Part of ISerialization.
		/// Saves the member data required to completely recreate the
		/// object in a deserialization constructor.
		/// <paramref name="info"/>
		/// <paramref name="context"/>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			try
			{
				// These keys must stay identical to the ones read in the deserialization
				// constructor, including "OneDiffTwoSingleton" without a trailing s.
				info.AddValue("OneDiffOneSingleton", this.oneDiffOneSingleton);
				info.AddValue("OneDiffTwoSingleton", this.oneDiffTwoSingletons);
				info.AddValue("TwoDiffMode", this.twoDiff);
				info.AddValue("OneDiffMode", this.oneDiff);
			}
			catch (Exception)
			{
			}
		}
		internal void InitializeFromClone(IMixedModePortSettings clone)
		{
			// Each cast needs the field to hold the concrete class made by the public constructor.
			// The first exception is logged and skips the copies after it, in the order one pair,
			// two singletons, one singleton, two pairs.
			try
			{
				((MixedModeOneDiffPortSetup)this.oneDiff).InitializeFromClone(clone.OneDifferentialSetup);
				((MixedModeOneDiffTwoSingletonsPortSetup)this.oneDiffTwoSingletons).InitializeFromClone(clone.OneDiffTwoSingletonsSetup);
				((MixedModeOneDiffOneSingletonsPortSetup)this.oneDiffOneSingleton).InitializeFromClone(clone.OneDiffOneSingletonSetup);
				((MixedModeTwoDiffPairPortSetup)this.twoDiff).InitializeFromClone(clone.TwoDifferentialSetup);
			}
			catch (Exception e)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone fo MixedModePortSetups.", e);
			}
		}
		internal void SetToDefaults()
		{
			// As in InitializeFromClone, the first failure is logged and the setups after it keep
			// their current values.
			try
			{
				((MixedModeOneDiffPortSetup)this.oneDiff).SetToDefault();
				((MixedModeOneDiffTwoSingletonsPortSetup)this.oneDiffTwoSingletons).SetToDefault();
				((MixedModeOneDiffOneSingletonsPortSetup)this.oneDiffOneSingleton).SetToDefault();
				((MixedModeTwoDiffPairPortSetup)this.twoDiff).SetToDefault();
			}
			catch (Exception e)
			{
				MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefaults fo MixedModePortSetups.", e);
			}
		}
		public MixedModePortSetups(ITrace parent)
		{
			// Starting ports: the two-pair setup uses pair 1 with pair 4. Both singleton setups
			// start on pair 1 with port 3, and the two-singleton setup adds port 4.
			this.twoDiff = new MixedModeTwoDiffPairPortSetup(MixedModePortPairEnum.PortPair1, MixedModePortPairEnum.PortPair4, parent);
			this.oneDiffOneSingleton = new MixedModeOneDiffOneSingletonsPortSetup(MixedModePortPairEnum.PortPair1, MixedModeSingleEndedPortEnum.Port3, parent);
			this.oneDiffTwoSingletons = new MixedModeOneDiffTwoSingletonsPortSetup(MixedModePortPairEnum.PortPair1, MixedModeSingleEndedPortEnum.Port3, MixedModeSingleEndedPortEnum.Port4, parent);
			this.oneDiff = new MixedModeOneDiffPortSetup(MixedModePortPairEnum.PortPair1, parent);
		}
		public IMixedModeOneDiffOneSingletonsPortSetup OneDiffOneSingletonSetup
		{
			get
			{
				return this.oneDiffOneSingleton;
			}
		}
		public IMixedModeOneDiffTwoSingletonsPortSetup OneDiffTwoSingletonsSetup
		{
			get
			{
				return this.oneDiffTwoSingletons;
			}
		}
		public IMixedModeTwoDiffPairPortSetup TwoDifferentialSetup
		{
			get
			{
				return this.twoDiff;
			}
		}
		public IMixedModeOneDiffPortSetup OneDifferentialSetup
		{
			get
			{
				return this.oneDiff;
			}
		}
	}
}
