/*
 * Holds the formatted text for one bandwidth or notch search result and rebuilds it from the
 * parent parameters object when UpdateReadoutString is called. Each readout has a plain property
 * and a "WHeading" property that puts a fixed label in front of it. UpdateReadoutString reads the
 * results from Parent. It also walks up through the parent marker and trace to choose the units,
 * the graph group and the marker type that control the formatting. Until that method runs, the
 * getters return the initial field values. Parent must be set before BandwidthWHeading,
 * ShapeFactor or an update is used, because each of them dereferences it.
 */
using System;
using ObneTec;
using ObneTec.Utilities;

namespace VallaLio.Impl
{
	/// <summary>
	/// Fielded class to hold the readout contents that the
	/// display controller will retrieve for display.
	/// </summary>
	internal class BandwidthNotchDisplayInfo : IBandwidthNotchParameterDisplayInfo
	{
		#region Private Fields
		/// <summary>
		/// Back reference to the parameters object that owns this readout. It is the source of
		/// every value that UpdateReadoutString formats.
		/// </summary>
		private IIBandwidthNotchParameters parent;
		/// <summary>
		/// Initial readouts, returned until UpdateReadoutString overwrites them. LossReadout keeps
		/// its previous value when the graph group matches none of the groups handled there.
		/// </summary>
		private String lossReadout = "0.00 dB";
		private String lowerCutoffFreqReadout = "10 MHz";
		private String higherCutoffFreqReadout = "10 GHz";
		private String centerFreqReadout = "5.005 GHz";
		private String bandwidthReadout = "5.00 GHz";
		private String qReadout = "8.0";
		private String shapeFactorReadout = "6.0 dB";

		/// <summary>
		/// Labels are padded to eight characters, except the shape factor label, so the values line
		/// up when the headed lines are stacked.
		/// </summary>
		private String lossStr = "Loss   :";
		private String qStr = "Q      :";
		private String bandwidthStr = "BW     :";
		private String notchStr = "Notch  :";
		private String lowStr = "Low    :";
		private String highStr = "High   :";
		private String centerStr = "Center :";
		private String shapeFactorStr = "Shape Factor:";

		#endregion Private Fields
		#region Public Properties
		public BandwidthNotchDisplayInfo(IIBandwidthNotchParameters parent)
		{
			Parent = parent;
		}

		internal IIBandwidthNotchParameters Parent
		{
			get { return parent; }
			set { parent = value; }
		}
		/// <summary>
		/// Label and value are joined with no space between them, e.g. "Loss   :" + "0.00 dB" gives
		/// "Loss   :0.00 dB".
		/// </summary>
		public String LossReadoutWHeading
		{
			get { return lossStr + LossReadout; }
		}
		public String LossReadout
		{
			get { return lossReadout; }
			// Setters are internal, so only code in this assembly, such as UpdateReadoutString,
			// writes the readouts.
			internal set { lossReadout = value; }
		}

		public String LowerCutOffPositionWHeading
		{
			get { return lowStr + LowerCutOffPosition; }
		}
		public String LowerCutOffPosition
		{
			get { return lowerCutoffFreqReadout; }
			internal set { lowerCutoffFreqReadout = value; }
		}

		public String HigherCutOffFreqWHeading
		{
			get { return highStr + HigherCutOffPosition; }
		}
		public String HigherCutOffPosition
		{
			get { return higherCutoffFreqReadout; }
			internal set { higherCutoffFreqReadout = value; }
		}

		public String CenterPositionWHeading
		{
			get { return centerStr + CenterPosition; }
		}
		public String CenterPosition
		{
			get { return centerFreqReadout; }
			internal set { centerFreqReadout = value; }
		}

		/// <summary>
		/// The label depends on Parent.Type. The Bandwidth type gets "BW     :" and any other type
		/// gets "Notch  :". Both labels are followed by the same Bandwidth readout.
		/// </summary>
		public String BandwidthWHeading
		{
			get
			{
				if (Parent.Type == MTEnum.BandwidthType.Bandwidth)
				{
					return bandwidthStr + Bandwidth;
				}
				else
				{
					return notchStr + Bandwidth;
				}
			}
		}
		public String Bandwidth
		{
			get { return bandwidthReadout; }
			internal set { bandwidthReadout = value; }
		}
		public String QFactorWHeading
		{
			get { return qStr + QFactor; }
		}
		public String QFactor
		{
			get { return qReadout; }
			internal set { qReadout = value; }
		}

		public String ShapeFactorWHeading
		{
			get { return shapeFactorStr + ShapeFactor; }
		}
		/// <summary>
		/// The getter shows "N/A" whenever the parent leaves the shape factor out of the search,
		/// whatever is stored. The setter still stores its value, so switching inclusion back on
		/// shows the last stored string.
		/// </summary>
		public String ShapeFactor
		{
			get
			{
				if (Parent.IncludeShapeFactorInSearch)
				{
					return shapeFactorReadout;
				}
				else
				{
					return "N/A";
				}
			}
			internal set { shapeFactorReadout = value; }
		}
		#endregion Public Properties
		#region Private Methods
		private Boolean CwMode
		{
			get
			{
				// Reaches the CW-on flag through parent, marker, marker's parent, trace, action
				// class and channel components, so any broken link in that chain throws.
				return Parent.ParentMkr.Parent.ParentTrace.ActionClass.ChannelComponents.
				CwMode.IsCwOn;
			}
		}
		/// <summary>
		/// Maps the marker type to the unit type used to format the position readouts. The four
		/// normalized types map to Normalized, and Dac, Index, DataPointInterpolated and DataPoint
		/// map to their own units. Any other marker type, and any exception while reading it, gives
		/// Native; the exception is logged first.
		/// </summary>
		private Terminator.TerminatorType GetAppropriateTerminatorType()
		{
			Terminator.TerminatorType ret = Terminator.TerminatorType.Native;
			try
			{
				switch (Parent.ParentMkr.Parent.MarkerType)
				{
					case MTEnum.MarkerTypeEnum.DataPointNormalized:
					case MTEnum.MarkerTypeEnum.DacNormalized:
					case MTEnum.MarkerTypeEnum.IndexNormalized:
					case MTEnum.MarkerTypeEnum.DataPointInterpolatedNormalized:
						ret = Terminator.TerminatorType.Normalized;
						break;
					case MTEnum.MarkerTypeEnum.Dac:
						ret = Terminator.TerminatorType.Dac;
						break;
					case MTEnum.MarkerTypeEnum.Index:
						ret = Terminator.TerminatorType.Index;
						break;
					case MTEnum.MarkerTypeEnum.DataPointInterpolated:
						ret = Terminator.TerminatorType.Interpolated;
						break;
					case MTEnum.MarkerTypeEnum.DataPoint:
						ret = Terminator.TerminatorType.Native;
						break;
				}
				return ret;
			}
			catch (Exception e)
			{
				MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateTerminatorType of BandwidthNotchDisplayInfo", e);
				return ret;
			}
		}
		private Double GetAppropriateTimePosition(Double position)
		{
			return UnitConversion.ConvertTimeToDistanceMKS(position);
		}
		private ISystemControl SysCtrl
		{
			get { return Parent.ParentMkr.Parent.ParentTrace.SysCtrl; }
		}
		#endregion Private Methods
		/// <summary>
		/// Rebuilds every readout from Parent. When Parent.FoundVal is false, which also covers a
		/// search that is not applied or a marker that is not active, every readout becomes "N/A".
		/// </summary>
		internal void UpdateReadoutString()
		{
			if (Parent.FoundVal)
			{
				MTEnum.GraphTypeEnum graphType = Parent.ParentMkr.Parent.ParentTrace.GraphType;
				Terminator.TerminatorType actualUpperUnit = Terminator.TerminatorType.Unspecified;
				Terminator.TerminatorType actualLowerUnit = Terminator.TerminatorType.Unspecified;
				// Both units start as Unspecified and are filled by reference for the current
				// graph type. The loss readout below uses one of them.
				HelperFunctions.GetYAxisUnitPerGraphType(graphType, ref actualUpperUnit, ref actualLowerUnit);
				switch (HelperFunctions.GetGraphTypeGroup(graphType))
				{
					case MTEnum.GraphTypeGroup.RectLog:
						// For rectangular log graphs, the helper decides whether the upper or the
						// lower unit applies. Smith and polar charts always use the upper unit.
						Boolean useUpperUnit = HelperFunctions.CheckIfUseUpperPerRectGraphType(graphType);
						if (useUpperUnit)
						{
							LossReadout = UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.Loss, actualUpperUnit, 5);

						}
						else
						{
							LossReadout = UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.Loss, actualLowerUnit, 5);

						}
						break;
					case MTEnum.GraphTypeGroup.SmithChart:
					case MTEnum.GraphTypeGroup.PolarChart:
						LossReadout = UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.Loss, actualUpperUnit, 5);

						break;
				}
				Terminator.TerminatorType term = GetAppropriateTerminatorType();
				// Q and shape factor are formatted with the Q unit. The normalized marker cases
				// below overwrite QFactor with the point-based Q.
				QFactor = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.QFactor, Terminator.TerminatorType.Q);
				ShapeFactor = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.ShapeFactorResult, Terminator.TerminatorType.Q);
                // Only for native-unit markers (DataPoint, or an unmatched type) is the frequency
                // blanked: the four position readouts are masked with "XXXX". Loss, Q and shape
                // factor are still shown.
                if (SysCtrl.IsBlankFrequency && term == Terminator.TerminatorType.Native)
				{
					CenterPosition = "XXXX";
					Bandwidth = "XXXX";
					HigherCutOffPosition = "XXXX";
					LowerCutOffPosition = "XXXX";
				}
				else
				{

					// Normalized marker types show positions in data-point units with a
					// two-decimal argument, prefixed with "Point ", "Dac " or "Index ". Bandwidth
					// gets no prefix because it is a span, not a position.
					switch (Parent.ParentMkr.Parent.MarkerType)
					{
						case MTEnum.MarkerTypeEnum.DataPointNormalized:
						case MTEnum.MarkerTypeEnum.DataPointInterpolatedNormalized:
							CenterPosition = "Point " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.CenterDataPointValue, Terminator.TerminatorType.DataPoint, 2);
							Bandwidth = UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.BandwidthDataPointValue, Terminator.TerminatorType.DataPoint, 2);
							HigherCutOffPosition = "Point " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.HigherCutOffPositionPointValue, Terminator.TerminatorType.DataPoint, 2);
							LowerCutOffPosition = "Point " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.LowerCutOffPositionPointValue, Terminator.TerminatorType.DataPoint, 2);
							QFactor = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.PointQFactor, Terminator.TerminatorType.Q);
							break;
						case MTEnum.MarkerTypeEnum.DacNormalized:
							CenterPosition = "Dac " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.CenterDataPointValue, Terminator.TerminatorType.DataPoint, 2);
							Bandwidth = UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.BandwidthDataPointValue, Terminator.TerminatorType.DataPoint, 2);
							HigherCutOffPosition = "Dac " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.HigherCutOffPositionPointValue, Terminator.TerminatorType.DataPoint, 2);
							LowerCutOffPosition = "Dac " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.LowerCutOffPositionPointValue, Terminator.TerminatorType.DataPoint, 2);
							QFactor = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.PointQFactor, Terminator.TerminatorType.Q);
							break;
						case MTEnum.MarkerTypeEnum.IndexNormalized:
							CenterPosition = "Index " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.CenterDataPointValue, Terminator.TerminatorType.DataPoint, 2);
							Bandwidth = UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.BandwidthDataPointValue, Terminator.TerminatorType.DataPoint, 2);
							HigherCutOffPosition = "Index " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.HigherCutOffPositionPointValue, Terminator.TerminatorType.DataPoint, 2);
							LowerCutOffPosition = "Index " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZeroAppendWDecimal(Parent.LowerCutOffPositionPointValue, Terminator.TerminatorType.DataPoint, 2);
							QFactor = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.PointQFactor, Terminator.TerminatorType.Q);
							break;
						default:
							// Every other marker type formats the position doubles in the unit
							// chosen by GetAppropriateTerminatorType. QFactor keeps the
							// position-based value set above.
							CenterPosition = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.CenterPosition, term);
							Bandwidth = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.Bandwidth, term);
							HigherCutOffPosition = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.HigherCutOffPosition, term);
							LowerCutOffPosition = UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(Parent.LowerCutOffPosition, term);
							break;
					}
				}
			}
			else
			{
				CenterPosition = "N/A";
				Bandwidth = "N/A";
				HigherCutOffPosition = "N/A";
				LowerCutOffPosition = "N/A";
				QFactor = "N/A";
				ShapeFactor = "N/A";
				LossReadout = "N/A";
			}
		}
	}
}
