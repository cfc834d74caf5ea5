/*
 * Stores the settings and the results of one marker's bandwidth or notch search; which kind it is
 * gets fixed at construction. The four user settings (defined value, shape-factor inclusion, high
 * and low shape factor) are the only state that is serialized, copied from a clone or reset.
 * Search results are written through internal setters, and center, bandwidth and Q are derived
 * from the two cutoffs on every read. Changing a setting through a property can start the parent
 * marker's search when the matching apply flag is set; the setter then fires a setup-changed
 * event. The normal constructor creates a BandwidthNotchDisplayInfo over this object to format the
 * results.
 */
using System;
using System.Runtime.Serialization;
using ObneTec;
namespace VallaLio.Impl
{
    /// <summary>
    /// Fielded class used to store bandwidth or notch related parameters.
    /// </summary>
    [Serializable]
    internal class BandwidthNotchParameters : IIBandwidthNotchParameters, IBandwidthNotchParameters, ISerializable
    {
        #region Private Fields
        /// <summary>
        /// User set value in the Formatted Bindings.
        /// </summary>
        private float definedValue = 0.0f;
        /// <summary>
        /// The amount of dbs the bandwidth or notch search found. (this is different from defined values)
        /// </summary>
        private float loss;
        /// <summary>
        /// Position found on the lower part of the curve
        /// </summary>
        private double lowerCutOffFreq;
        /// <summary>
        /// Data point value of the lower curve
        /// </summary>
        private float lowCutOffPointVal;
        /// <summary>
        /// Position found on the highter part of the curve.
        /// </summary>
        private double higherCutOffFreq;
        /// <summary>
        /// Data point value of the higher curve.
        /// </summary>
        private float highCutOffPointVal;

		/// <summary>
		/// Object that holds values for the readout display.
		/// </summary>
		private IBandwidthNotchParameterDisplayInfo displayInfo;
		/// <summary>
		/// Reference to owning marker because you need a parent callback
		/// to perform updates.
		/// </summary>
		private IIMarker parentMarker;
    	/// <summary>
    	/// Shape factor limits, used only when IncludeShapeFactorInSearch is true.
    	/// </summary>
    	private float lowShapeFactor;
    	private float highShapeFactor;
		/// <summary>
		/// Shape factor found by the search, exposed through ShapeFactorResult.
		/// </summary>
		private double shapeFactor;
		private MTEnum.BandwidthType type;
		/// <summary>
		/// Raw found flag. FoundVal also requires IsBandwidthDisplay.
		/// </summary>
		private bool foundVal = false;
		#endregion Private Fields

        #region Public Properties
        public MTEnum.BandwidthType Type
        {
			get
			{
				return type;
			}
        }    
        #endregion Public Properties
        #region Public Methods
        /// <summary>
        /// The type has no setter, so a Bandwidth or Notch instance keeps its kind for its whole
        /// lifetime.
        /// </summary>
        internal BandwidthNotchParameters(IIMarker parent, MTEnum.BandwidthType type)
        {
			parentMarker = parent;
			this.type = type;
			displayInfo = new BandwidthNotchDisplayInfo(this);
        }
        #endregion Public Methods

        #region Private Inner Methods
        /// <summary>
        /// Reads the same four keys that GetObjectData writes, in order. A missing key throws
        /// inside the inner try and is swallowed, so the remaining fields keep their defaults. For
        /// example, a missing "IncludeShapeFactor" leaves inclusion false and both shape factors at
        /// 0.
        /// </summary>
        protected BandwidthNotchParameters(SerializationInfo info,
			StreamingContext context)
        {
			try
			{
				// user set values
				try
				{
					definedValue = info.GetSingle("DefinedVal");
					includeInBWSearch = info.GetBoolean("IncludeShapeFactor");
					highShapeFactor = info.GetSingle("HighShapeFactor");
					lowShapeFactor = info.GetSingle("LowShapeFactor");
				}
				catch (Exception)
				{ }
			}
			catch(Exception ex)
			{
				MtELWrapper.WriteErrorToEventLog("error in Serialization of BandwidthNotchParameters.", ex);
			}
		}
		/// <summary>
		/// The key names must match the ones read by the deserializing constructor.
		/// </summary>
		public void GetObjectData(SerializationInfo info,
			StreamingContext context)
		{
			try
			{
				// user set values
				try
				{
					info.AddValue("DefinedVal", definedValue);
					info.AddValue("IncludeShapeFactor", includeInBWSearch);
					info.AddValue("HighShapeFactor", highShapeFactor);
					info.AddValue("LowShapeFactor", lowShapeFactor);
				}
				catch (Exception)
				{ }

			}
			catch (Exception e)
			{
				MtELWrapper.WriteErrorToEventLog("error in GetObjectData of BandwidthNotchParameters", e);
			}
    }
        
        /// <summary>
        /// Copies only the user settings; results, parent and type stay as they are. Fields are
        /// written directly, so no search runs and no event fires.
        /// </summary>
        internal void InitializeFromClone(IBandwidthNotchParameters clone)
        {
        try
        {
        	definedValue = clone.DefinedValue;
            includeInBWSearch = clone.IncludeShapeFactorInSearch;
            highShapeFactor = clone.HighShapeFactor;
            lowShapeFactor = clone.LowShapeFactor;
        	}
        catch (Exception ex)
		{
			MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of BandwidthNotchParameters.", ex);
		}
        }
        /// <summary>
        /// Resets the same four settings by direct field writes, so no search runs and no event
        /// fires.
        /// </summary>
        internal void DefaultSetup()
        {
        try
        {
        	definedValue = 0;
        	includeInBWSearch = false;
        	highShapeFactor = 0;
            lowShapeFactor = 0;
        }
        catch (Exception ex)
        {
        	MtELWrapper.WriteErrorToEventLog("Exception caught in DefaultSetup of BandwidthNotchParameters.", ex);
        }
        }
    	#endregion Private Inner Methods

		#region Public User-Set Values
    	/// <summary>
    	/// The search on the parent marker runs only when the apply flag for this instance's type
    	/// is set.
    	/// </summary>
    	private void PerformSearchIfNeeded()
        {
            if (GetAppropriateApplyFlag())
        	{
                ParentMkr.PerformBwNotchSearch(type);
            }
        }
        public float DefinedValue
        {
            get
            {
                return definedValue;
            }
            // Order is store, maybe search, then notify. The event fires in finally, so listeners
            // are told even when the search throws; that exception is logged and not rethrown.
            set
            {
            	try
            	{
            		definedValue = value;
					PerformSearchIfNeeded();

				}
				catch (Exception ex)
				{
					MtELWrapper.WriteErrorToEventLog("Exception caught in DefinedValue of BandwidthNothchParameters.", ex);
				}
				finally
            	{
					ParentMkr.Parent.FireMarkerBandwidthNotchSetupChangedEvent(new MarkerEventArgs<IBandwidthNotchParameters>(this, ParentMkr.MarkerNum), type);
            	}
            }
        }
		#endregion Public User-Set Values

		#region Search Results

		public float Loss
		{
			get { return loss; }
			internal set { loss = value; }
		}

		public double LowerCutOffPosition
		{
			get { return lowerCutOffFreq; }
			internal set { lowerCutOffFreq = value; }
		}
		public double HigherCutOffPosition
		{
			get { return higherCutOffFreq; }
			internal set { higherCutOffFreq = value; }
		}
		public double CenterPosition
		{
			get
			{
				// Midpoint of the cutoffs: 1 GHz and 3 GHz give a center of 2 GHz, a bandwidth of
				// 2 GHz and a Q of 1.
				return (HigherCutOffPosition + LowerCutOffPosition) / 2;
			}
		}
    	public double Bandwidth
    	{
    		get
    		{
    			return HigherCutOffPosition - LowerCutOffPosition;
    		}
    	}
    	public float BandwidthDataPointValue
    	{
    		get
    		{
    			return HigherCutOffPositionPointValue - LowerCutOffPositionPointValue;
    		}
    	}
		/// <summary>
		/// Same ratio in data-point units. Cutoff points 100 and 110 give a center of 105, a width
		/// of 10 and a Q of 10.5. A zero width returns 0 instead of dividing.
		/// </summary>
		public float PointQFactor
		{
			get
			{
				if (BandwidthDataPointValue == 0.0f)
				{
					return 0;
				}
				else
				{
					return (float)(CenterDataPointValue / BandwidthDataPointValue);
				}
			}
		}
    	/// <summary>
    	/// Equal cutoffs give a bandwidth of 0, and then Q returns 0 instead of dividing.
    	/// </summary>
    	public float QFactor
        {
			get
			{
				if (Bandwidth == 0)
				{
					return 0;
				}
				else
				{
					return (float) (CenterPosition/Bandwidth);
				}
			}
        }

		#region Search Parameters
    	public float HighShapeFactor
    	{
			get
			{
				return highShapeFactor;
			}
			// A new limit starts a search only while the shape factor is included. The
			// setup-changed event fires either way.
			set
			{
				try
				{
					highShapeFactor = value;
					if  (IncludeShapeFactorInSearch)
					{
						PerformSearchIfNeeded();
					}
				}
				catch (Exception ex)
				{
					MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set highShapeFactor.", ex);
				}
				finally
				{
					ParentMkr.Parent.FireMarkerBandwidthNotchSetupChangedEvent(new MarkerEventArgs<IBandwidthNotchParameters>(this, ParentMkr.MarkerNum), type);
				}
			}
    	}
		public float LowShapeFactor
		{
			get
			{
				return lowShapeFactor;
			}
			set
			{
				try
				{
					lowShapeFactor = value;
					if (IncludeShapeFactorInSearch)
					{
						PerformSearchIfNeeded();
					}
				}
				catch (Exception ex)
				{
					MtELWrapper.WriteErrorToEventLog("Exception caught in trying to set lowShapeFactor.", ex);
				}
				finally
				{
					ParentMkr.Parent.FireMarkerBandwidthNotchSetupChangedEvent(new MarkerEventArgs<IBandwidthNotchParameters>(this, ParentMkr.MarkerNum), type);
				}
			}
		}

		#endregion Search Parameters
		#region Left-Over Materials from Old Implementation
  		public float CenterDataPointValue
		{
			get
			{
				return (highCutOffPointVal + lowCutOffPointVal)/2;
			}
		}
		public float LowerCutOffPositionPointValue
		{
			get { return lowCutOffPointVal; }
			// Stores the point value and then derives the position through the marker parent's
			// helper. The field is passed by ref, so the helper can also change the stored point
			// value.
			internal set
			{
				lowCutOffPointVal = value;
				LowerCutOffPosition = ParentMkr.Parent.Helper.GetAppropriateMarkerPosition(false, ref lowCutOffPointVal);
			}
		}
		public float HigherCutOffPositionPointValue
		{
			get { return highCutOffPointVal; }
			internal set
			{
				highCutOffPointVal = value;
				HigherCutOffPosition = ParentMkr.Parent.Helper.GetAppropriateMarkerPosition(false, ref highCutOffPointVal);
			}
		}
		#endregion Left-Over Materials from Old Implementation
		#endregion Search Results

		/// <summary>
		/// The Bandwidth type reads the parent's ApplyBandwidthSearch flag, and any other type
		/// reads ApplyNotchSearch.
		/// </summary>
		private bool GetAppropriateApplyFlag()
        {
            bool flag = false;
            if (type == MTEnum.BandwidthType.Bandwidth)
            {
                flag = ParentMkr.Parent.ApplyBandwidthSearch;
            }
            else
            {
                flag = ParentMkr.Parent.ApplyNotchSearch;
            }
            return flag;
    }
    	/// <summary>
    	/// True only when the search for this type is applied and the parent marker is active.
    	/// </summary>
    	public bool IsBandwidthDisplay
        {
            get
            {
                bool isBwDisplay = false;
                if (GetAppropriateApplyFlag() &&
                    ParentMkr.IsActive)
                {
                    isBwDisplay = true;
                }
                return isBwDisplay;
            }
    }
    	
    	#region Readout Display
    	public IBandwidthNotchParameterDisplayInfo BandwidthReadout
		{
			get { return displayInfo; }
			internal set { displayInfo = value; }
		}
		#endregion Readout Display
        #region Debugging/Support Methods/Properties
		public IIMarker ParentMkr
		{
			get { return parentMarker; }
			internal set { parentMarker = value; }
		}
		public double ShapeFactorResult
        {
			get
			{
				// if shape factor not included, set it to max
				// so that the search will always find a solution with
				// a smaller value.
				if (!IncludeShapeFactorInSearch)
				{
					return 1000000;
				}
				else
				{
					return shapeFactor;
				}
			}
			// The setter stores the value even while the shape factor is excluded, and the getter
			// returns it again once inclusion is switched back on.
			internal set { shapeFactor = value; }
        }
        /// <summary>
        /// Serialized under the key "IncludeShapeFactor".
        /// </summary>
        private bool includeInBWSearch = false;
		public bool IncludeShapeFactorInSearch
		{
			get { return includeInBWSearch; }
			// Only switching inclusion on can start a search. Unlike the shape factor setters,
			// this setter fires no setup-changed event.
			set
			{
				includeInBWSearch = value;
				if (IncludeShapeFactorInSearch)
				{
					PerformSearchIfNeeded();
				}
			}
		}
		/// <summary>
		/// Reads false whenever the search is not applied or the marker is inactive, even if
		/// foundVal was set. The readout then shows "N/A".
		/// </summary>
		public bool FoundVal
		{
			get { return IsBandwidthDisplay && foundVal; }
			internal set { foundVal = value; }
		}
		#endregion Debugging/Support Methods/Properties
	}
}
