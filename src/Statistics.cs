/*
 * Keeps the upper and lower mean, standard deviation and peak-to-peak for a marker collection's
 * trace and refreshes them on demand. UpdateStatistic has the trace's graph-type conversion fill
 * two StatStruct objects over either all points or the span between the active and delta-reference
 * markers. It then copies the six values into fields and has the StatisticDisplayInfo rebuild its
 * strings. Only the display flag is serialized.
 */
using System;
using System.Runtime.Serialization;
using ObneTec;
namespace VallaLio.Impl
{
	[Serializable]
    internal class Statistics : IStatistic, IIStatistic, ISerializable
    {
		private Boolean isStatisticDisplay;
		private IIMarkerCollection parent;
		private float upperMean;
		private float lowerMean;
		private float upperStdDev;
		private float lowerStdDev;
		private float upperP2P;
		private float lowerP2P;

		private MTEnum.NIVNAModel m_NIVNAModel = MTEnum.NIVNAModel.NONE;

		private IStatisticDisplayInfo statDispInfo;

        internal Statistics(IIMarkerCollection parent, MTEnum.NIVNAModel enumNIVNAModel)
		{
			Parent = parent;
            m_NIVNAModel = enumNIVNAModel;

			StatisticReadout = new StatisticDisplayInfo(this, m_NIVNAModel);
		}
		#region Serialization Methods
		protected Statistics(SerializationInfo info,
			StreamingContext context)
		{
			isStatisticDisplay = info.GetBoolean("IsStatisticDisplay");
		}

     	void ISerializable.GetObjectData(SerializationInfo info,
			StreamingContext context)
		{
			info.AddValue("IsStatisticDisplay", isStatisticDisplay);
		}
		#endregion Serialization Methods

		#region Public Function
		
		public Boolean IsStatisticDisplay
		{
			get { return isStatisticDisplay; }
			// The parent's event fires on every assignment, even when the value does not change.
			set
			{
				isStatisticDisplay = value;
				Parent.FireIsStatisticDisplayEvent();
			}

		}
		/// <summary>
		/// Worked out on every read from whether the delta-reference marker is on.
		/// </summary>
		public MTEnum.StatisticRangeEnum StatisticRange
		{
			get
			{
				if (Parent.DeltaRefMarker.IsOn)
				{
					return MTEnum.StatisticRangeEnum.RangeDeltaRefToActiveMkr;
				}
				else
				{
					return MTEnum.StatisticRangeEnum.AllPtsOnScreen;
				}
			}
		}
		public IStatisticDisplayInfo StatisticReadout
		{
			get { return statDispInfo; }
			internal set { statDispInfo = value; }
		}


		public IIMarkerCollection Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		/// <summary>
		/// Runs under a lock on this instance. When the display is off, nothing is computed and the
		/// previous values remain.
		/// </summary>
		public void UpdateStatistic()
		{
			lock (this)
			{
				if (IsStatisticDisplay) // only perform if it is enabled, get rid of timing consumption
				{
					IIStatStruct upper = new StatStruct();
					IIStatStruct lower = new StatStruct();
					if (StatisticRange == MTEnum.StatisticRangeEnum.AllPtsOnScreen)
					{
						Parent.ParentTrace.GraphTypeConversion.GetStatisticInfo(ref upper, ref lower, 0, Parent.ParentTrace.FinalData.NumPoints);
					}
					else
					{

						// Marker positions are cast to Int32, which truncates: points 10.7 and
						// 50.2 become 10 and 50. The active marker is passed first, whichever of
						// the two is larger.
						Parent.ParentTrace.GraphTypeConversion.GetStatisticInfo(ref upper, ref lower, (Int32)Parent.ActiveMarker.MarkerDataPointValue, (Int32)Parent.DeltaRefMarker.MarkerDataPointValue);
					}
					// The refresh that follows casts StatisticReadout to StatisticDisplayInfo, so
					// another implementation assigned through the internal setter would throw
					// InvalidCastException.
					UpperMeanValue = upper.MeanVal;
					LowerMeanValue = lower.MeanVal;
					UpperPeakToPeakValue = upper.PeakToPeakVal;
					LowerPeakToPeakValue = lower.PeakToPeakVal;
					UpperStdDeviationValue = upper.StdDevVal;
					LowerStdDeviationValue = lower.StdDevVal;

					((StatisticDisplayInfo)StatisticReadout).UpdateReadoutString();
				}
			}
		}

		public float LowerMeanValue
		{
			get { return lowerMean; }
			internal set { lowerMean = value; }
		}

		public float LowerPeakToPeakValue
		{
			get { return lowerP2P; }
			internal set { lowerP2P = value; }
		}

		public float LowerStdDeviationValue
		{
			get { return lowerStdDev; }
			internal set { lowerStdDev = value; }
		}

		public float UpperMeanValue
		{
			get { return upperMean; }
			internal set { upperMean = value; }
		}

		public float UpperPeakToPeakValue
		{
			get { return upperP2P; }
			internal set { upperP2P = value; }
		}

		public float UpperStdDeviationValue
		{
			get { return upperStdDev; }
			internal set { upperStdDev = value; }
		}

		#endregion Public Function
	}
}
