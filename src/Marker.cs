namespace VallaLio.Impl
{
	using ObneTec;
    using ObneTec.VNAException;
    using VallaLio.Impl.ActionClass;
    using System;
    using System.Runtime.Serialization;
    using System.Collections.Generic;

	/// <summary>
	/// Serves both the public IMarker and the internal IIMarker views of a marker. Because it
	/// implements ISerializable, the two serialization members below alone decide which state
	/// survives a round trip.
	/// </summary>
	[Serializable()]
	internal class Marker : IMarker, IIMarker, ISerializable
	{
        /// <summary>
        /// Backing field for IsOn; the IsActive setter also writes it directly, bypassing the IsOn
        /// setter's side effects.
        /// </summary>
        private bool isOn;
        /// <summary>
        /// Trace value at the marker, filled by reference in UpdateMarker; it is only as current as
        /// the last UpdateMarker call made while the marker was on.
        /// </summary>
        private float upperMarkerValue;
        /// <summary>
        /// Second trace value at the marker, filled together with upperMarkerValue; graph-type
        /// checks elsewhere decide which of the two is used for searches and the reference level.
        /// </summary>
        private float lowerMarkerValue;
        private MTEnum.MarkerEnum markerNum;
        /// <summary>
        /// Owning collection: mode, marker type, trace, delta reference marker and events all come
        /// from it, so it must be assigned before any other member is used, as the constructor does
        /// first.
        /// </summary>
        private IIMarkerCollection parent;
        private IMarkerDisplayInfo displayInfo;
        /// <summary>
        /// True while this is the collection's active marker; statistics in UpdateMarker are
        /// refreshed only for the active marker and the delta reference marker.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Data point value. In discrete mode it is truncated to a whole point. In continuous mode
        /// it stays fractional, so 2.25 lies a quarter of the way from point 2 to point 3.
        /// </summary>
        private float mrkrIndex;
        /// <summary>
        /// IndexList entry for the truncated data point value, written by SetMrkrIndex.
        /// </summary>
        private float mrkrDisplayIndex;
        /// <summary>
        /// Cache for the AccessPoint property; it stays null and is looked up again on each access
        /// until a lookup succeeds.
        /// </summary>
        private IIApplicationAccessPoint accessPoint = null;
        private IMarkerSearch markerSearch = null;
        /// <summary>
        /// X-axis value at the marker, in the units of the list chosen by MarkerType. UpdateMarker
        /// treats 0 as not yet computed.
        /// </summary>
        private double markerPosition = 0;
        /// <summary>
        /// Notch and bandwidth settings and results share one class and differ only by the
        /// BandwidthType given in the constructor.
        /// </summary>
        private IBandwidthNotchParameters notchParams = null;
        private IBandwidthNotchParameters bwParams = null;
        private IMarkerPeak markerPeak = null;
        private IMarkerTarget markerTarget = null;
        

        /// <summary>
		/// Needed For Serialization Purposes, Not a bad idea to keep this around !
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected Marker(SerializationInfo info, StreamingContext context) 
		{
            // Only the six scalar values and the five sub-objects are read back; parent, markerNum
            // and displayInfo are not restored by this constructor.
            try
            {
                isOn = info.GetBoolean("IsOn");
                upperMarkerValue = info.GetSingle("UpperMarkerValue");
                lowerMarkerValue = info.GetSingle("LowerMarkerValue");
                isActive = info.GetBoolean("IsActive");
                mrkrIndex = info.GetSingle("MrkrIndex");
                mrkrDisplayIndex = info.GetSingle("MrkrDisplayIndex");

                // The later entries sit in their own try, so a stream without them still keeps the
                // six scalar values already read. Fields not yet read keep their defaults:
                // markerPosition 0 and the sub-objects null.
                try
                {
                    markerPosition = info.GetDouble("MarkerPosition");
                    markerSearch = (IMarkerSearch)info.GetValue("MarkerSearch", typeof(IMarkerSearch));
                    markerTarget = (IMarkerTarget)info.GetValue("MarkerTarget", typeof(IMarkerTarget));
                    markerPeak = (IMarkerPeak)info.GetValue("MarkerPeak", typeof(IMarkerPeak));
                    bwParams = (IBandwidthNotchParameters)info.GetValue("BandwidthParams", typeof(IBandwidthNotchParameters));
                    notchParams = (IBandwidthNotchParameters)info.GetValue("NotchParams", typeof(IBandwidthNotchParameters));
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                // A failure in the first group is only logged, so a partly filled marker is still
                // produced.
                MtELWrapper.WriteErrorToEventLog("error in Serialization of Marker.", ex);
            }

        }

        /// <summary>
        /// Needed For Serialization Purposes, Not a bad idea to keep this around !
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes under the same names the serialization constructor reads. A key renamed on
            // only one side loses that value on load.
            try
            {
                info.AddValue("IsOn", isOn);
                info.AddValue("UpperMarkerValue", upperMarkerValue);
                info.AddValue("LowerMarkerValue", lowerMarkerValue);
                info.AddValue("IsActive", isActive);
                info.AddValue("MrkrIndex", mrkrIndex);
                info.AddValue("MrkrDisplayIndex", mrkrDisplayIndex);

                // Mirrors the reader's split: a failure in the sub-object group does not undo the
                // six scalar values already added.
                try
                {

                    info.AddValue("MarkerPosition", markerPosition);
                    info.AddValue("MarkerSearch", markerSearch);
                    info.AddValue("MarkerTarget", markerTarget);
                    info.AddValue("MarkerPeak", markerPeak);
                    info.AddValue("BandwidthParams", bwParams);
                    info.AddValue("NotchParams", notchParams);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of Marker.cs", ex);
            }
           
         }
	
        /// <summary>
        /// Constructer for the Marker
        /// </summary>
        /// <param name="parent">Reference to the Root node the Marker(Marker Collection)</param>
        /// <param name="id">Identifcation enum</param>
        public Marker(IIMarkerCollection parent, MTEnum.MarkerEnum id)
        {
            // Construction failures are logged rather than thrown, so a marker can come back with
            // some sub-objects still null.
            try
            {
                // Parent is assigned first because SysCtrl, read a few lines below, reaches the
                // system control through Parent.ParentTrace.
                this.Parent = parent;
                this.MarkerNum = id;
                // The model handed to the display info starts from a fixed default. It is then
                // replaced by the live system's model or, if no system control is reachable yet,
                // by the one RootFactory reports.
                MTEnum.NIVNAModel dontCare = MTEnum.NIVNAModel.VNA20225;
                // SysCtrl yields null rather than throwing when the trace or action chain is not
                // yet wired, which selects the RootFactory branch.
                if (this.SysCtrl != null)
                {
                    dontCare = this.SysCtrl.NIVNAModel;
                }
                else
                {
                    dontCare = (MTEnum.NIVNAModel)RootFactory.Instance.GetFactory("").GetRENROTIXModel();
                }

                // Each sub-object gets this marker as its owner. The casts in InitializeFromClone
                // and DefaultMarker depend on these exact concrete classes.
                displayInfo = new MarkerDisplayInfo(this, dontCare);
                markerSearch = new MarkerSearch(this);
                notchParams = new BandwidthNotchParameters(this, MTEnum.BandwidthType.Notch);
                bwParams = new BandwidthNotchParameters(this, MTEnum.BandwidthType.BandWidth);
                markerPeak = new MarkerPeak(this);
                markerTarget = new MarkerTarget(this);
            }
            catch (Exception ex)
            {
                // Logged only; the caller receives the marker whatever failed above.
                MtELWrapper.WriteErrorToEventLog("Error in Marker constructor of Marker.cs", ex);
            }
        }

        /// <summary>
        /// Used to initialize this marker from a clone
        /// Used primarily for initializing delta reference
        /// </summary>
        /// <param name="clone"></param>
        internal void InitializeFromClone(Marker clone)
        {
            // Copies backing fields rather than going through properties. No UpdateMarker,
            // MarkerIsOnEvent or position-changed event fires, and the parent's active-marker
            // state is left untouched.
            try
            {
                isActive = clone.isActive;
                isOn = clone.isOn;
                upperMarkerValue = clone.upperMarkerValue;
                lowerMarkerValue = clone.lowerMarkerValue;
                mrkrDisplayIndex = clone.mrkrDisplayIndex;
                mrkrIndex = clone.mrkrIndex;
                // The position is copied along with the index so the two stay consistent. Each
                // sub-object then copies its own state from the clone's matching sub-object.
                this.markerPosition = clone.markerPosition;
                ((MarkerSearch)this.markerSearch).InitializeFromClone(clone.MarkerSearch);
                ((MarkerTarget)this.markerTarget).InitializeFromClone(clone.MarkerTarget);
                ((MarkerPeak)this.markerPeak).InitializeFromClone(clone.MarkerPeak);
                ((BandwidthNotchParameters)this.bwParams).InitializeFromClone(clone.BandwidthParameters);
                ((BandwidthNotchParameters)this.notchParams).InitializeFromClone(clone.NotchParameters);
            }
            catch (Exception ex)
            {
                // A failure part way leaves the fields copied so far in place.
                MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of Marker.cs", ex);
            }
        }


        /// <summary>
        /// Event
        /// Used to let other classes know if the marker is on
        /// </summary>
	    public event EventHandler<MarkerEventArgs<bool>> MarkerIsOnEvent;


		#region IMarker Members
        /// <summary>
        /// Resets to defaults in a fixed order. IsOn is cleared first, so an active marker hands
        /// the active role to RefMarker, and the MarkerDataPointValue write that follows skips
        /// UpdateMarker because the marker is already off.
        /// </summary>
        internal void DefaultMarker()
        {
            this.IsOn = false;
            // Acts only if the stored value is not already 0; it then recomputes markerPosition
            // and fires the collection's position-changed event.
            this.MarkerDataPointValue = 0.0f;
            // Search goes back to Max without tracking before each sub-object restores its own
            // defaults.
            this.MarkerSearch.Tracking = false;
            this.MarkerSearch.SearchType = MTEnum.MarkerSearchType.Max;
            ((MarkerSearch)this.MarkerSearch).DefaultSetup();
            ((MarkerTarget)this.MarkerTarget).DefaultSetup();
            ((MarkerPeak)this.MarkerPeak).DefaultSetup();
            ((BandwidthNotchParameters)this.bwParams).DefaultSetup();
            ((BandwidthNotchParameters)this.notchParams).DefaultSetup();
        }


        /// <summary>
        /// Gets/Sets the Marker Number, which is set by the marker collection
        /// </summary>
		public MTEnum.MarkerEnum MarkerNum
		{
			get
			{
				return markerNum;
			}
			set
			{
				markerNum = value;
			}
		}

        /// <summary>
        /// Gets/Sets the Parent of the marker
        /// MarkerParentPublic
        /// </summary>
		public IIMarkerCollection Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

        /// <summary>
        /// Gets the Channel Enum this marker is on
        /// </summary>
		internal MTEnum.ChannelEnum ChanNum
		{
			// Channel and trace are read from the parent each time and are not stored here, so
			// they always follow the collection.
			get
			{
				return parent.ChanNum;
			}
		}

        /// <summary>
        /// Gets the Trace number this marker is on.
        /// </summary>
		internal MTEnum.TraceEnum TraceNum
		{
			get
			{
				return parent.TraceNum;
			}
		}

        /// <summary>
        /// Gets/Sets if the Marker is On or Off
        /// Ensures that the Marker off/on, etc, done in a way that is safe, regardless of orde rof markers on or off, etc
        /// </summary>
		public bool IsOn
		{
			get
			{
                try
                {
                    return isOn;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in IsOn of Marker.cs", ex);
                }
                return false;
			}
			set
			{
                try
                {
                    // When the value is unchanged only the finally block runs. MarkerIsOnEvent is
                    // raised on every set, changed or not, and also after a logged exception.
                    if (value != isOn)
                    {
                        isOn = value;
                        if (value)
                        {
                            // An inactive marker being turned on is made the active marker by the
                            // parent. One that is already active only reports its on state change.
                            if (!isActive)
                            {
                                this.Parent.SetActiveMarker(this.MarkerNum);
                            }
                            else
                            {
                                this.Parent.MarkerTurnOnOffChange(this.MarkerNum);
                            }
                            // Reads the trace values now, since UpdateMarker does nothing while a
                            // marker is off and the values may be stale.
                            this.UpdateMarker();

                        }
                        else
                        {
                            // Turning off the marker that is currently active passes the active
                            // role to RefMarker.
                            if (this.Parent.ActiveMarkerNum == MarkerNum)
                            {
                                this.Parent.SetActiveMarker(MTEnum.MarkerEnum.RefMarker);
                            }
                        }
                        // The collection recomputes whether any marker is on after a change in
                        // either direction.
                        this.Parent.SetAnyMarkerOn();
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in IsOn of Marker.cs", ex);
                }
                finally
                {
                    // The event args take the field value, so listeners see the state actually
                    // stored even if the try block stopped part way.
                    MarkerEventArgs<bool> e = new MarkerEventArgs<bool>(isOn, this.markerNum, this.IsActive, this.ChanNum, AppName, this);
                    if (this.MarkerIsOnEvent != null)
                    {
                        this.MarkerIsOnEvent(this, e);
                    }

                }
            
            }

        }

        /// <summary>
        /// Marker: Updates the marker index
        /// </summary>
        public void UpdateMarkerIndex()
        {
            try
            {
                // Locks on the marker object itself, so concurrent calls of this method for one
                // marker run one at a time. No other member in this class takes this lock.
                lock (this)
                {
                    if (IsOn)
                    {
                        // Re-derives the index from the stored x-axis value, for example after the
                        // list behind the axis changed. FindAppropriateIndex returns a whole point
                        // index, and SetMrkrIndex then rewrites markerPosition from that index if
                        // the index changed.
                        SetMrkrIndex((float)FindAppropriateIndex(markerPosition));

                        //updates the position of the marker...should it still have one at this point...
                        if (!this.Parent.IsDiscreteMode || Parent.ParentChanMrkr.InUpdateAllMarker)
                        {
                            double maBG = 0;
                            double miBG = 0;
                            // GetMaxMinMarkerPosition takes (max, min), so miBG receives the
                            // largest position and maBG the smallest. The test below is therefore
                            // true only when the position lies outside the list range.
                            GetMaxMinMarkerPosition(ref miBG, ref maBG);
                            if (this.markerPosition < maBG
                                || this.markerPosition > miBG)
                            {
                                // A position outside the range is replaced by the one derived from
                                // the current data point value.
                                markerPosition = GetAppropriateMarkerPosition();
                            }

                        }
                        // Reads the trace at the possibly new index; this is harmless if
                        // SetMrkrIndex already did it.
                        UpdateMarker();

                    }

                }

            }
            catch (Exception ex)
            {
                // Exceptions here, including a missing time list from FindAppropriateIndex, are
                // logged and leave the marker where it was.
                MtELWrapper.WriteErrorToEventLog("Error in UpdateMarker of Marker.cs", ex);
            }
        }

        /// <summary>
        /// Marker: Interal Method is only used by the marker.cs
        /// Used to update the marker.
        /// SEcond class called by the trace when the trace is updated
        /// first comes from the command in the marker to set the index
        /// Or it comes from the public method that is called right after trace update ( should it be an event of the trace??)
        /// </summary>
        public void UpdateMarker()
        {
            try
            {
                // Off markers are left untouched, so their values and position go stale until the
                // marker is turned on again.
                if (IsOn )
                {
                    // Discrete mode reads the values at a whole point, while continuous mode
                    // interpolates at the fractional index. All three arguments are passed by
                    // reference, so the index as well as both values may be changed by the call.
                    if (Parent.IsDiscreteMode)
                        Parent.ParentTrace.GraphTypeConversion.GetMrkrValue(ref mrkrIndex, ref upperMarkerValue, ref lowerMarkerValue);
                    else
                        Parent.ParentTrace.GraphTypeConversion.GetMrkrInterpolatedValue(ref mrkrIndex, ref upperMarkerValue, ref lowerMarkerValue);
                    
                    
                    // A zero position counts as not yet computed. GetAppropriateMarkerPosition
                    // stores its own result in markerPosition, so the return value is not needed
                    // here. A real position of 0, such as time 0, is simply recomputed on each
                    // update.
                    if (markerPosition == 0)
                    {
                        GetAppropriateMarkerPosition();
                    }
                    ((MarkerDisplayInfo)displayInfo).UpdateReadoutString();
                    // Statistics are refreshed only for the active marker and the delta reference
                    // marker.
                    if (IsActive || MarkerNum == MTEnum.MarkerEnum.DeltaRefMarker)
                    {
                        Parent.UpdateStatisticInfoIfNeeded(this.MarkerNum);
                    }

                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in UpdateMarker of Marker.cs", ex);
            }
        }

        /// <summary>
        /// Marker: Application Connection Point
        /// </summary>
        private IIApplicationAccessPoint AccessPoint
        {
            get
            {

                // Looked up lazily and cached once non-null; a null result is retried on the next
                // access.
                if (accessPoint == null)
                {
                    try
                    {
                        // With no action class for this channel the access point stays null, and
                        // callers such as SysCtrl and PerformSearch must cope with that.
                        if (ActionClass != null)
                        {
                            accessPoint = ActionClass.ChannelComponents;
                        }
                        else
                        {
                            accessPoint = null;
                        }
                    }
                    catch (NullReferenceException)
                    {
                        accessPoint = null;
                    }
                }
                return accessPoint;

            }
        }

        /// <summary>
        /// Marker: Action Connection Point
        /// </summary>
        private VallaLio.Impl.ActionClass.IIActionClass ActionClass
        {
            get
            {
                try
                {
                    // Reaches the system control through the trace and casts it to SystemControl
                    // to get the per-channel action collection. The result is the active
                    // application's action object for this marker's channel.
                    if (((SystemControl)(this.Parent.ParentTrace.SysCtrl)).ActionCollectionInstance != null)
                    {
                        return ((SystemControl)(this.Parent.ParentTrace.SysCtrl)).ActionCollectionInstance[this.ChanNum].ActiveAppActionObj;
                    }
                    else
                        return null;
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Marker: Marker Collection Helper Routines
        /// Done this way, to hold less right in the class
        /// can believe they are the same classes.
        /// </summary>
        private MarkerCollectionHelper HelperRoutine
        {
            get
            {
                // Every helper call below goes to the collection's shared helper object.
                return Parent.Helper;
            }
        }

        /// <summary>
        /// Marker: Checks if the value passed is a whole number
        /// </summary>
        /// <param name="index">integer to check if it is a whole number</param>
        /// <returns>true if not a whole number, else false</returns>
        private bool IsFractionalValue(float index)
        {

            return HelperRoutine.IsFractionalValue(index);
        }

        /// <summary>
        /// Marker: Gets the port the top most active trace is driving on.
        /// </summary>
        /// <returns></returns>
        private MTEnum.PortNumberEnum GetParentTraceDrivingPort()
        {
            // The driving port selects which port's power sweep settings the Power marker type
            // uses.
            return HelperRoutine.GetParentTraceDrivingPort();
        }

        /// <summary>
        /// Marker: used to convert uint to double
        /// </summary>
        /// <param name="value">uint to be converted</param>
        /// <returns>the converted double</returns>
        private double UintToDouble(uint value)
        {
            // UintToDouble and FloatToDouble are passed as Converter delegates to List.ConvertAll
            // in the Dac and Power branches.
            return HelperRoutine.UintToDouble(value);
        }

        /// <summary>
        /// Marker: used to convert float to double
        /// </summary>
        /// <param name="value">float to convert</param>
        /// <returns>The converted float to a double</returns>
        private double FloatToDouble(float value)
        {
            return HelperRoutine.FloatToDouble(value);
        }

        /// <summary>
        /// Returns a list of indexes to get the appropriate application indexing
        /// where applicable
        /// </summary>
        private List<int> IndexList
        {
            get
            {
                // Maps a display point index to a position in the frequency list. Non-Dac branches
                // of the interpolation code index through it, while DAC lists are indexed directly
                // by display point.
                return HelperRoutine.IndexList;
            }
        }

        /// <summary>
        /// Marker: Gets the System Control
        /// </summary>
        public ISystemControl SysCtrl
        {
            get
            {
                try
                {
                    // Null when there is no access point; a NullReferenceException further along
                    // the chain also yields null.
                    if (AccessPoint != null)
                    {
                        return this.AccessPoint.SysControl;
                    }
                    else
                        return null;
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// Marker: returns the appropriate marker index for continuous mode
        /// </summary>
        /// <param name="closestIndex">the index closest to the given position</param>
        /// <param name="afreq">the frequecy the marker is to find</param>
        /// <returns>the appropriate marker index</returns>
        private float GetAppropriateMarkerIndexForContinuousMode(float closestIndex, double afreq)
        {
            // Stays 0 if anything below throws, which puts the marker at the first point.
            float retVal = 0;
            try
            {
                // Discrete markers keep the whole closest index as it is.
                if (this.Parent.IsDiscreteMode)
                {
                    return closestIndex;

                }

                double xvalbefore;
                double xvalafter;
                double foundIndex = closestIndex;
                // The closest index is truncated and clamped to the last display point, so every
                // lookup below stays within the displayed points.
                int closeIndexInt = (int)closestIndex;
                int max = this.Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;

                if (closeIndexInt >= this.Parent.ParentTrace.ActionClass.DisplayDatapoints)
                {
                    closeIndexInt = this.Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;

                }
                //find the before frequency index
                List<double> nlist = null;


                // Chooses the x-axis list by marker type. Time and Distance use the time list, DAC
                // and power lists are converted to doubles, and every other type uses the channel
                // frequency list.
                switch (parent.MarkerType)
                {

                    case MTEnum.MarkerTypeEnum.Time:
                    case MTEnum.MarkerTypeEnum.Distance:

                        nlist = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList;

                        break;

                    case MTEnum.MarkerTypeEnum.Dac:

                        List<uint> list = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList;

                        nlist = list.ConvertAll<double>(new Converter<uint, double>(UintToDouble));
                        break;

                    case MTEnum.MarkerTypeEnum.Power:

                        List<float> plist = ((PowerSweepPortPower)GetAppropriatePowerSweepPort).EffPowerList;

                        nlist = plist.ConvertAll<double>(new Converter<float, double>(FloatToDouble));
                        break;

                    default:

                        nlist = this.AccessPoint.FrequencyList;


                        break;

                }

                // DAC lists are indexed by display point directly; other lists go through
                // IndexList.
                if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Dac)
                {
                    double before = nlist[closeIndexInt];

                    // At or beyond the closest point, interpolation runs from that point to the
                    // next one; below it, from the previous point to it. At either end the same
                    // entry is used twice, giving a zero span.
                    if (afreq >= before)
                    {
                        if (closeIndexInt == max)
                        {
                            xvalafter = nlist[closeIndexInt];
                        }
                        else
                        {
                            xvalafter = nlist[closeIndexInt + 1];
                        }

                        xvalbefore = nlist[closeIndexInt];
                        foundIndex = closeIndexInt;
                    }
                    else
                    {
                        xvalafter = nlist[closeIndexInt];

                        if (closeIndexInt == 0)
                        {
                            xvalbefore = nlist[0];
                            foundIndex = 0;
                        }
                        else
                        {
                            xvalbefore = nlist[closeIndexInt - 1];
                            foundIndex = closeIndexInt - 1;
                        }
                    }
                }
                    //standard handling for everything else
                else
                {
                    // Example: list values 1.0, 1.1, 1.2 with an identity IndexList, closestIndex
                    // 1 and afreq 1.15. Here after is 1.1, so the first branch sets before 1.1,
                    // after 1.2 and foundIndex 1.
                    double after = nlist[IndexList[closeIndexInt]];

                    if (afreq >= after)
                    {
                        xvalbefore = after;

                        if (closeIndexInt == max)
                        {
                            xvalafter = nlist[IndexList[closeIndexInt]];
                        }
                        else
                        {
                            xvalafter = nlist[IndexList[closeIndexInt + 1]];
                        }

                        foundIndex = closeIndexInt;
                    }
                    else
                    {
                        // Example: afreq 1.05 with the same list keeps after at 1.1 and takes
                        // before 1.0 with foundIndex 0.
                        xvalafter = after;
                        if (closeIndexInt == 0)
                        {
                            xvalbefore = nlist[IndexList[0]];
                            foundIndex = 0;
                        }
                        else
                        {
                            xvalbefore = nlist[IndexList[closeIndexInt - 1]];
                            foundIndex = closeIndexInt - 1;
                        }
                    }
                }

                // Fraction of the step covered. For 1.15 between 1.1 and 1.2, percent = 0.05 / 0.1
                // = 0.5, giving index 1.5; for 1.05 it gives 0.5.
                double diff = xvalafter - xvalbefore;
                double percent = 0;

                // A zero or negative span, from equal neighbours or an end entry used twice,
                // leaves percent at 0. The marker then sits on foundIndex and no division by zero
                // occurs.
                if (diff > 0)
                {
                    percent = (afreq - xvalbefore) / diff;
                }

                retVal = (float)(foundIndex + percent);

                // Clamps to the last display point; with 301 points, 300.4 becomes 300.
                if (retVal >= this.Parent.ParentTrace.ActionClass.DisplayDatapoints)
                {
                    retVal = this.Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;
                }


            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateMarkerIndexForContinuousMode of Marker.cs", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Marker: used to get the appropriate marker position
        /// </summary>
        /// <returns>The appropriate marker position</returns>
        private double GetAppropriateMarkerPosition()
        {
            // Returns the x-axis value for the current data point value and also stores it in
            // markerPosition, so callers that ignore the result still update the position. If
            // anything throws, both are 0.
            double retVal = 0.0;
            try
            {
                bool bGetDef = true;

                // Only a fractional index in continuous mode is interpolated here. Whole indexes
                // and discrete mode read a list entry directly in the switch further down.
                if (!this.Parent.IsDiscreteMode)
                {
                    if (IsFractionalValue(this.MarkerDataPointValue))
                    {
                        double freqval = 0.0;
                        double freqDiff = 0.0;
                        bGetDef = false;

                        // Worked example: data point value 2.25 gives ceiling 3, so the span runs
                        // from entry 2 to entry 3. With 1.2 and 1.3 there, freqDiff = 2.25 − 2 =
                        // 0.25 and the result is 1.2 + 0.1 × 0.25 = 1.225.
                        double markerValueCeil = Math.Ceiling(this.MarkerDataPointValue);
                        double afterFreq = 0.0;
                        double beforeFreq = 0.0;
                        double currentVal = this.MarkerDataPointValue;

                        int CulumlativeVal = (int)markerValueCeil;
                        // The upper entry is clamped to the last display point, so the span never
                        // reads past the displayed data.
                        if (CulumlativeVal >= this.Parent.ParentTrace.ActionClass.DisplayDatapoints)
                        {
                            CulumlativeVal = this.Parent.ParentTrace.ActionClass.DisplayDatapoints - 1;

                        }

                        List<double> nlist = GetAppropriateListRange();

                        // Provisional upper bound, replaced just below by the value at the last
                        // displayed point.
                        freqval = nlist[nlist.Count - 1];

                        // DAC entries are read by display point directly; the other types go
                        // through IndexList.
                        if (this.Parent.MarkerType == MTEnum.MarkerTypeEnum.Dac)
                        {
                            afterFreq = nlist[CulumlativeVal];
                            beforeFreq = nlist[CulumlativeVal - 1];
                            freqval = nlist[this.Parent.ParentTrace.ActionClass.DisplayDatapoints - 1];
                        }
                        else
                        {
                            afterFreq = nlist[IndexList[CulumlativeVal]];
                            beforeFreq = nlist[IndexList[CulumlativeVal - 1]];
                            freqval = nlist[IndexList[this.Parent.ParentTrace.ActionClass.DisplayDatapoints - 1]];
                        }

                        double diff = afterFreq - beforeFreq;
                        double decVal = (double)CulumlativeVal - 1;
                        freqDiff = Math.Abs(currentVal - decVal);
                        retVal = beforeFreq + (diff * freqDiff);

                        // The interpolated result is capped at the value of the last displayed
                        // point.
                        if (retVal > freqval)
                        {
                            retVal = freqval;
                        }
                    }

                }

                // Reached for whole indexes, for discrete mode, and whenever interpolation was not
                // chosen. The data point value is clamped to the list and truncated, and that
                // entry is read.
                if (bGetDef)
                {
                    switch (this.Parent.MarkerType)
                    {
                        case MTEnum.MarkerTypeEnum.Time:
                        case MTEnum.MarkerTypeEnum.Distance:

                            List<double> tlist = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList;

                            // These clamps write through MarkerDataPointValue. Its setter calls
                            // UpdateMarker, recomputes markerPosition through this same method and
                            // fires the position-changed event before this call goes on.
                            if (this.MarkerDataPointValue > (this.IndexList.Count - 1))
                                this.MarkerDataPointValue = this.IndexList.Count - 1;
                            else if (this.MarkerDataPointValue < 0)
                                this.MarkerDataPointValue = 0;

                            // Without a time list, Time and Distance markers fall back to the
                            // frequency list through IndexList.
                            if (tlist != null)
                            {
                                retVal = tlist[(int)this.MarkerDataPointValue];
                            }
                            else
                                retVal = this.AccessPoint.FrequencyList[this.IndexList[(int)this.MarkerDataPointValue]];


                            break;

                        case MTEnum.MarkerTypeEnum.Dac:

                            List<uint> list = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList;

                            if (this.MarkerDataPointValue > (list.Count - 1))
                                this.MarkerDataPointValue = list.Count - 1;
                            else if (this.MarkerDataPointValue < 0)
                                this.MarkerDataPointValue = 0;

                            // The position of a DAC marker is the DAC number itself, converted to
                            // double.
                            retVal = Convert.ToDouble(list[(int)this.MarkerDataPointValue]);
                            break;

                        case MTEnum.MarkerTypeEnum.Power:

                            List<float> plist = ((PowerSweepPortPower)GetAppropriatePowerSweepPort).EffPowerList;

                            if (this.MarkerDataPointValue > (plist.Count - 1))
                                this.MarkerDataPointValue = plist.Count - 1;
                            else if (this.MarkerDataPointValue < 0)
                                this.MarkerDataPointValue = 0;

                            // The position of a Power marker is the effective power at that point
                            // of the driving port's sweep.
                            retVal = Convert.ToDouble(plist[(int)this.MarkerDataPointValue]);


                            break;

                        default:
                            if (this.MarkerDataPointValue > (IndexList.Count - 1))
                                MarkerDataPointValue = IndexList.Count - 1;
                            else if (this.MarkerDataPointValue < 0)
                                MarkerDataPointValue = 0;

                            // Frequency markers read the frequency list entry that IndexList maps
                            // the truncated index to.
                            retVal = this.AccessPoint.FrequencyList[this.IndexList[(int)this.MarkerDataPointValue]];


                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateMarkerPosition of Marker.cs", ex);
            }

            this.markerPosition = retVal;
            return retVal;
        }

        /// <summary>
        /// Marker: returns the appropriate display index
        /// </summary>
        /// <returns>the appropriate display index</returns>
        private float GetAppropriateMarkerDisplayIndex()
        {
            float retVal = 0;

            try
            {
                // Truncates the data point value, so 4.8 reads IndexList[4]. An out-of-range index
                // is logged and 0 is returned.
                retVal = IndexList[(int)MarkerDataPointValue];
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in GetAppropriateMarkerDisplayIndex of Marker.cs", ex);
            }


            return retVal;


        }

        /// <summary>
        /// Marker: gets the maximim and minimum marker position
        /// </summary>
        /// <param name="max">the ref maximum marker</param>
        /// <param name="min">the ref minimum marker</param>
        private void GetMaxMinMarkerPosition(ref double max, ref double min)
        {
            // Fills max and min with the list values at the first and last displayed points. The
            // last list entry serves as max unless the display point count fits inside the list.
            List<double> nlist = this.GetAppropriateListRange();

            int maxPos = 0;

            max = nlist[nlist.Count - 1];

            if (this.Parent.MarkerType == MTEnum.MarkerTypeEnum.Dac)
            {
                // DAC markers take both bounds through the access point's frequency indexes and
                // return early.
                min = nlist[accessPoint.FrequencyIndexes[0]];
                max = nlist[accessPoint.FrequencyIndexes[this.Parent.ParentTrace.ActionClass.DisplayDatapoints - 1]];

                return;
            }


            if (parent.MarkerType == MTEnum.MarkerTypeEnum.Time || this.Parent.MarkerType == MTEnum.MarkerTypeEnum.Distance)
            {
                // Time and Distance use the first entry and, if the list is long enough, the entry
                // for the last displayed point.
                min = nlist[0];

                maxPos = this.Parent.ParentTrace.ActionClass.DisplayDatapoints;

                if (maxPos <= nlist.Count)
                {
                    max = nlist[maxPos - 1];
                }


            }
            else
            {
                // Other types index through IndexList. Max is replaced only when both IndexList
                // and the list hold enough entries.
                min = nlist[IndexList[0]];

                maxPos = this.Parent.ParentTrace.ActionClass.DisplayDatapoints;

                if ((maxPos <= IndexList.Count) && (IndexList[maxPos - 1] <= nlist.Count))
                {

                    max = nlist[IndexList[this.Parent.ParentTrace.ActionClass.DisplayDatapoints - 1]];
                }
            }


        }

        /// <summary>
        /// Marker: Get the current marker postion.
        /// </summary>
        public double GetMarkerPosition
        {
            get
            {
                // Returns the cached field without recomputing, unlike MarkerPosition in discrete
                // mode.
                return markerPosition;
            }

        }

        /// <summary>
        /// Gets/Sets the marker position
        /// this is the frequency the marker is reading out
        /// </summary>
		public double MarkerPosition
		{
			get
			{
                // Continuous mode, and bulk updates in discrete mode, return the cached value.
                // Otherwise discrete mode recomputes it from the index, which also refreshes the
                // cached field.
                if (!this.Parent.IsDiscreteMode)
                {
                    return markerPosition;
                }
                else
                {
                    if (Parent.ParentChanMrkr.InUpdateAllMarker)
                    {
                        return markerPosition;
                    }
                    else
                    {
                        return this.GetAppropriateMarkerPosition();
                    }
                }


			}
			set
			{
                // The old value is recomputed from the current index and written back, so the
                // change test in finally compares against a fresh value.
                double oldVal = markerPosition = GetAppropriateMarkerPosition();

                try
                {
   
                    // Moving an off marker turns it on through IsOn, with all of that setter's
                    // effects, including making it the active marker.
                    if (!IsOn)
                    {
                        this.IsOn = true;
                    }

                    // May throw for Time and Distance markers when there is no time list; the
                    // catch logs it and the finally block still runs.
                    int closeindex = this.FindAppropriateIndex(value);



                    // Continuous mode interpolates a fractional index, while discrete mode snaps
                    // straight to the closest point.
                    if (!this.Parent.IsDiscreteMode)
                    {

                        float markerindex = this.GetAppropriateMarkerIndexForContinuousMode(closeindex, value);

                        // With findPosition true, SetMrkrIndex rewrites markerPosition from the
                        // interpolated index.
                        this.SetMrkrIndex(markerindex, true);

                        double maBG = 0;
                        double miBG = 0;

                        // Here maBG receives the maximum and miBG the minimum. A requested value
                        // inside that range replaces the index-derived position, so the stored
                        // position is exactly the value asked for rather than one passed through
                        // the float index.
                        GetMaxMinMarkerPosition(ref maBG, ref miBG);

                        if ((value >= miBG) && (value <= maBG))
                            markerPosition = value;

                    }

                    else
                        this.SetMrkrIndex((float)closeindex, true);

                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex);
                }
                finally
                {
                    // Fires when the requested value differs from the old one, even if the marker
                    // landed elsewhere. It carries the MarkerPosition read afterwards.
                    if (value != oldVal)
                    {
                        this.Parent.FireMarkerPositionChangedEvent(new MarkerEventArgs<double>(MarkerPosition, this.markerNum, this.IsActive, this.ChanNum, MTEnum.ApplicationEnum.Unknown, this));
                    }
                }
			}

		}


        /// <summary>
        /// Marker: Looks for the closest value to the given value and returns the index
        /// </summary>
        /// <param name="value">value to find the index</param>
        /// <returns>the idex</returns>
        private int FindAppropriateIndex(double value)
        {
            // Returns the whole index of the entry closest to value in the list that matches
            // MarkerType.
            int closeindex = 0;
            switch (this.Parent.MarkerType)
            {
                case MTEnum.MarkerTypeEnum.Distance:
                case MTEnum.MarkerTypeEnum.Time:
                    List<double> tlist = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList;
                    // Without a time list this throws VNAArgumentException rather than returning
                    // 0.
                    if (tlist != null)
                    {
                        closeindex = ActionHelper.FindClosestPositionalValue(value, tlist, 0);
                    }
                    else
                    {
                        throw new VNAArgumentException(ExceptionEnum.VNAArgumentException_INVALID_ARG,
                                                        "No Time list Available.",
                                                        "Not Ready.");
                    }    
                    break;

                case MTEnum.MarkerTypeEnum.Dac:
                    List<uint> list = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList;
                    // The DAC list is converted to doubles so the same positional search can run
                    // on it.
                    List<double> dlist = list.ConvertAll<double>(new Converter<uint, double>(UintToDouble));

                    closeindex = ActionHelper.FindClosestPositionalValue(value, dlist, 0);

                    break;

                case MTEnum.MarkerTypeEnum.Power:
                    List<float> plist = ((PowerSweepPortPower)this.GetAppropriatePowerSweepPort).EffPowerList;

                    // Power values are searched as floats against the effective power list.
                    closeindex = ActionHelper.FindClosestPositionalValue((float)value, plist, 0);

                    break;

                default:
                    // Frequency markers first find the closest value, taking CW mode into account.
                    // That result is then mapped to an index through FrequencyIndexes.
                    closeindex = ActionHelper.FindClosestValue(value,
                                      AccessPoint.CwMode.IsCwOn,
                                        false,
                                      AccessPoint.FrequencyList,
                                      AccessPoint.FrequencyIndexes);

                    closeindex = ActionHelper.FindClosestIndexValue(closeindex,
                                   AccessPoint.FrequencyIndexes,
                                   0);

                    break;
            }


            return closeindex;
        }

        /// <summary>
        /// Marker: Used to get/set the delt marker position (delta between nonreference marker and delta ref marker)
        /// delta ref marker position is the nonreference marker - delta ref marker
        /// </summary>
		public double DeltaMarkerPosition
		{
            get
            {
                // Example: this marker at 1.5 and the delta reference at 1.2 give 0.3. Setting 0.3
                // places the marker at 1.2 + 0.3 = 1.5 through the MarkerPosition setter.
                return MarkerPosition - Parent.DeltaRefMarker.MarkerPosition;
            }
            set
            {
                // Goes through the full MarkerPosition setter, so the marker is turned on, snapped
                // or interpolated, and the event is fired.
                MarkerPosition = value + Parent.DeltaRefMarker.MarkerPosition;
            }
		}

        /// <summary>
        /// Gets/Sets the uper marker value at this positon
        /// won't return an accruate value until the x/axis has been updated
        /// </summary>
		public float UpperMarkerValue
		{
			get
			{
				return upperMarkerValue;
			}
			set
			{
				upperMarkerValue = value;
			}
		}

        /// <summary>
        /// Gets/Sets the lower marker value at this position
        /// won't return an accruate value until the x/axis has been updated
        /// </summary>
		public float LowerMarkerValue
		{
			get
			{
				return lowerMarkerValue;
			}
			set
			{
				lowerMarkerValue = value;
			}
		}

        /// <summary>
        /// Gets/Sets
        /// is the marker active or not
        /// set by the Marker Collection only.
        /// </summary>
		public bool IsActive
		{
			get
			{
				return isActive;
			}
			internal set
			{
                try
                {
                    // Activation implies the marker is on. The field is written directly rather
                    // than through IsOn, so no SetActiveMarker call, UpdateMarker or
                    // MarkerIsOnEvent follows; the collection is told only through SetAnyMarkerOn.
                    // Deactivating leaves isOn as it is.
                    isActive = value;

                    if (value == true)
                    {
                        if (!IsOn)
                        {
                            isOn = true;
                            Parent.SetAnyMarkerOn();
                        }
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in IsActive of Marker.cs", ex);
                }
			}
		}

        private MTEnum.ApplicationEnum AppName
        {
            get
            {
                // Fixed value used in event args built here.
                return MTEnum.ApplicationEnum.Unknown;
            }
        }

        /// <summary>
        /// Gets/Sets the marker data point value
        /// the data point value is the position that the MTest Array stsrts from
        /// </summary>
		public float MarkerDataPointValue
		{
			get
			{
                return mrkrIndex;
			}
			set
			{
                try
                {
                    // Compares the raw value before clamping. In discrete mode, setting 3.7 while
                    // the index is 3 still runs UpdateMarker and fires the event, though the
                    // stored index stays 3.
                    if (mrkrIndex != value)
                    {
                        // Negative values become 0; no upper clamp is applied here.
                        if (value < 0.0)
                            value = 0.0f;

                        // Discrete mode truncates, so 3.7 is stored as 3.
                        if (this.Parent.IsDiscreteMode)
                            mrkrIndex = (int)value;
                        // interpolated markers keep the fractional index
                        else
                            mrkrIndex = value;

                        // Order matters: UpdateMarker reads the trace at the new index first, the
                        // position is derived from that index next, and only then is the event
                        // raised with the new position.
                        UpdateMarker();
                        markerPosition = GetAppropriateMarkerPosition();
                        this.Parent.FireMarkerPositionChangedEvent(new MarkerEventArgs<double>(MarkerPosition, this.markerNum, this.IsActive, this.ChanNum, this.AppName, this));
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in MarkerDataPointValue of Marker.cs", ex);
                }
			}
		}

        /// <summary>
        /// returns true if the action class is valid, false otherwise
        /// </summary>
        /// <returns>the status of whether the action class object is valid</returns>
        private bool CheckActionClassValid()
        {
            // Valid only when the action class, its channel components and their application
            // configuration all exist.
            bool isValid = false;

            if (ActionClass != null)
            {
                if (ActionClass.ChannelComponents != null)
                {
                    if (this.ActionClass.ChannelComponents.ApplicationConfiguration != null)
                    {
                        isValid = true;
                    }


                }



            }
            return isValid;
        }

        /// <summary>
        /// returns true if the algorithm determines the call is jut from a
        /// freq list changed. used to force off the marker.datapointval to the markerindex
        /// </summary>
        /// <returns>True of False whether the call is from a Frequency list change</returns>
        private bool CheckIfCallFromFreqListChange()
        {
            // Reports whether the local action has UpdateFreqList set. SetMrkrIndex uses this to
            // refresh even when the index is unchanged, since the values at an index change when
            // the list does.
            bool callFromFreqList = false;
            if (CheckActionClassValid())
            {
                if (ActionClass.LocalAction.AnyOn(ActionBitField.Flag.UpdateFreqList))
                {
                    callFromFreqList = true;
                }


            }


            return callFromFreqList;
        }

        private void SetMrkrIndex(float index, bool findPosition)
        {
            try
            {
                // Work is skipped for an unchanged index unless a frequency list update is
                // pending.
                if ((index != mrkrIndex) || CheckIfCallFromFreqListChange() == true)
                {
                    mrkrIndex = index;
                    // Display index for the truncated index, so 2.6 reads IndexList[2]. An
                    // out-of-range index throws and is logged with mrkrIndex already changed.
                    mrkrDisplayIndex = IndexList[(int)index];
                    this.UpdateMarker();
                    // When findPosition is set, the position is re-derived from the new index
                    // after the trace values are read.
                    if (findPosition)
                        this.markerPosition = this.GetAppropriateMarkerPosition();
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetMrkrIndex of Marker.cs", ex);
            }
        }

        private void SetMrkrIndex(float index)
        {
            try
            {
                // This overload always re-derives the position.
                SetMrkrIndex(index, true);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetMrkrIndex of Marker.cs", ex);
            }
        }

		public IMarkerDisplayInfo MarkerDisplayInfo
		{
			get
			{
				return displayInfo;
			}
			set
			{
				displayInfo = value;
			}
		}

        public float DeltaRefLowerMarkerValue
        {
            get
            {
                // Difference from the delta reference marker; for example, −12.5 here and −20 on
                // the reference give 7.5.
                return LowerMarkerValue - this.Parent.DeltaRefMarker.LowerMarkerValue;
            }
        }

        public float DeltaRefUpperMarkerValue
        {
            get
            {
                return UpperMarkerValue - this.Parent.DeltaRefMarker.UpperMarkerValue;
            }
        }

        /// <summary>
        /// Moves the marker to the point closest to the centre of the current sweep, time range or
        /// power sweep.
        /// </summary>
        public void MarkerToCenter()
        {
            try
            {
                double center = 0;

                if (UseTimeList())
                {
                    center = Parent.ParentTrace.TimeDomain.RangeSetup.Center;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Power)
                {
                    // Power sweeps use the midpoint of the effective start and stop power, so −20
                    // and 0 give −10.
                    center = (GetAppropriatePowerSweepPort.EffStopPower + GetAppropriatePowerSweepPort.EffStartPower) / 2.0f;
                }
                else
                {
                    center = AccessPoint.FrequencySweep.CenterFreq;
                }

                // A whole closest index is compared with the data point value, so a fractional
                // marker always moves even if it was near the centre.
                int closest = GetAppropriateClosestIndex(center);

                if (MarkerDataPointValue != closest)
                {
                    // SetMrkrIndex already calls UpdateMarker when the index changes; the second
                    // call reads the trace again before the event fires.
                    this.SetMrkrIndex((float)closest);
                    this.UpdateMarker();

                    this.Parent.FireMarkerPositionChangedEvent(new MarkerEventArgs<double>(MarkerPosition, this.markerNum, this.IsActive, this.ChanNum, AppName, this));
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in MarkerToCenter of Marker.cs", ex);
            }
        }

        public void MarkerToRef()
        {
            try
            {

                // Copies the delta reference marker's data point value, fractional part included.
                if (this.MarkerDataPointValue != Parent.DeltaRefMarker.MarkerDataPointValue)
                {
                    this.SetMrkrIndex(Parent.DeltaRefMarker.MarkerDataPointValue);
                    this.UpdateMarker();

                    this.Parent.FireMarkerPositionChangedEvent(new MarkerEventArgs<double>(MarkerPosition, this.markerNum, this.IsActive, this.ChanNum, AppName, this));
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in MarkerToRef of Marker.cs", ex);
            }
        }


        /// <summary>
        /// Marker : returns the appproproate list based on the marker type
        /// </summary>
        /// <returns>the appropriate dovuble list</returns>
        private List<double> GetAppropriateListRange()
        {
            // Same list choice as the continuous-mode interpolation. Dac and Power lists go
            // through ConvertAll, which builds a new list on each call.
            List<double> nlist = null;

            switch (Parent.MarkerType)
            {

                case MTEnum.MarkerTypeEnum.Time:
                case MTEnum.MarkerTypeEnum.Distance:

                    nlist = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList;

                    break;

                case MTEnum.MarkerTypeEnum.Dac:

                    List<uint> list = SysCtrl.Diagnostics.TroubleShooting.DacListControl.DacList;

                    nlist = list.ConvertAll<double>(new Converter<uint, double>(UintToDouble));
                    break;

                case MTEnum.MarkerTypeEnum.Power:

                    List<float> plist = ((PowerSweepPortPower)GetAppropriatePowerSweepPort).EffPowerList;

                    nlist = plist.ConvertAll<double>(new Converter<float, double>(FloatToDouble));
                    break;

                default:

                    nlist = AccessPoint.FrequencyList;


                    break;

            }
            return nlist;
        }


        /// <summary>
        /// Marker: makes sure we are using the appropriate list
        /// </summary>
        /// <returns>True if the TimeList should be used</returns>
        private bool UseTimeList()
        {
            // Time and Distance markers share the time list.
            if ((Parent.MarkerType == MTEnum.MarkerTypeEnum.Time) ||
                (Parent.MarkerType == MTEnum.MarkerTypeEnum.Distance))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marker: gets the appropriate port
        /// </summary>
        private IPowerSweepPortPower GetAppropriatePowerSweepPort
        {

            get
            {
                // The port collection is indexed by the parent trace's driving port.
                return AccessPoint.PowerSweepPortPowerCollection[GetParentTraceDrivingPort()];
            }
        }

        /// <summary>
        /// Gets the appropriate closest index based on the type of marker
        /// </summary>
        /// <param name="value">value to be found</param>
        /// <returns>index of the value closest to the given value</returns>
        private int GetAppropriateClosestIndex(double value)
        {
            // DAC and any type other than Time, Distance and Power use the frequency search.
            int closest = 0;

            if (UseTimeList())
            {
                // Time and Distance search the time list by position.
                closest = ActionHelper.FindClosestPositionalValue(value, Parent.ParentTrace.TimeDomain.RangeSetup.TimeList, 0);

            }
            else if (parent.MarkerType == MTEnum.MarkerTypeEnum.Power)
            {
                // Power searches take the single-power flag and the port's PowerIndexList into
                // account.
                closest = ActionHelper.FindClosestValue((float)value,
                                  GetAppropriatePowerSweepPort.IsSinglePowerOn,
                                    false,
                                  ((PowerSweepPortPower)GetAppropriatePowerSweepPort).EffPowerList,
                                  GetAppropriatePowerSweepPort.PowerIndexList);


            }
            else
            {
                closest = ActionHelper.FindClosestValue(value,
                                       AccessPoint.CwMode.IsCwOn,
                                        false,
                                       AccessPoint.FrequencyList,
                                       AccessPoint.FrequencyIndexes);

            }

            return closest;
        }

        /// <summary>
        /// Moves the marker to the point closest to the start of the current sweep, time range or
        /// power sweep, and fires the event only if the index changes.
        /// </summary>
        public void MarkerToStart()
        {
            try
            {
                double start = 0;


                // Start value comes from the time range for Time and Distance, from the effective
                // start power for Power, and from the frequency sweep otherwise.
                if (UseTimeList())
                {
                    start = Parent.ParentTrace.TimeDomain.RangeSetup.Start;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Power)
                {
                    start = GetAppropriatePowerSweepPort.EffStartPower;
                }
                else
                {
                    start = AccessPoint.FrequencySweep.StartFreq;
                }

                int closest = GetAppropriateClosestIndex(start);

                if (MarkerDataPointValue != closest)
                {
                    this.SetMrkrIndex((float)closest);
                    this.UpdateMarker();

                    this.Parent.FireMarkerPositionChangedEvent(new MarkerEventArgs<double>(MarkerPosition, this.markerNum, this.IsActive, this.ChanNum, AppName,this));
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in MarkerToStart of Marker.cs", ex);
            }
        }

        /// <summary>
        /// Moves the marker to the point closest to the current stop value, with the same source
        /// choice as MarkerToStart.
        /// </summary>
        public void MarkerToStop()
        {
            try
            {
                double stop = 0;

                if (UseTimeList())
                {
                    stop = Parent.ParentTrace.TimeDomain.RangeSetup.Stop;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Power)
                {
                    stop = GetAppropriatePowerSweepPort.EffStopPower;
                }
                else
                {
                    stop = AccessPoint.FrequencySweep.StopFreq;
                }

                // The closest index is found in the same list that GetAppropriateClosestIndex
                // picks for this marker type.
                int closest = GetAppropriateClosestIndex(stop);

                if (MarkerDataPointValue != closest)
                {
                    this.SetMrkrIndex((float)closest);
                    this.UpdateMarker();

                    this.Parent.FireMarkerPositionChangedEvent(new MarkerEventArgs<double>(MarkerPosition, this.markerNum, this.IsActive, this.ChanNum, AppName, this));
                }

            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in MarkerToStop of Marker.cs", ex);
            }
        }

        /// <summary>
        /// Copies the marker's value into the trace's reference value. Graph types for which the
        /// helper returns true use the upper value, all others the lower one.
        /// </summary>
        public void SetRefValueToMarkerVal()
        {
            try
            {
                // Starts as the upper value and is set again by the graph-type test below.
                float newVal = UpperMarkerValue ;

                bool bystat = HelperFunctions.CheckIfUseUpperPerRectGraphType(Parent.ParentTrace.GraphType);

                if (bystat)
                {
                    newVal = UpperMarkerValue;
                }
                else
                {
                    newVal = LowerMarkerValue;
                }

                Parent.ParentTrace.Scaling.ReferenceValue = newVal;


            }
            catch (VNAArgumentException ex)
            {
                // Argument errors from the scaling setter reach the caller; other exceptions are
                // only logged.
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetStartToMarkerVal of Marker.cs", ex);
            }

        }




        /// <summary>
        /// Moves the setting that matches the marker type to the marker's position. Marker types
        /// without a branch below are left unchanged.
        /// </summary>
        public void SetStartToMarkerVal()
        {
            try
            {
                // Reads MarkerPosition once; in discrete mode this recomputes it from the index.
                double newStart = this.MarkerPosition;

                if (UseTimeList())
                {
                    Parent.ParentTrace.TimeDomain.RangeSetup.Start = newStart;
                    // After the time range start moves to the marker, the marker goes to point 0,
                    // which now holds that start.
                    MarkerDataPointValue = 0;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.CW)
                {
                    // In CW mode the position becomes the CW frequency.
                    AccessPoint.CwMode.CwFrequency = newStart;
                }
                else if (this.Parent.MarkerType == MTEnum.MarkerTypeEnum.Dac)
                {
                    // The DAC start is the position truncated to uint.
                    this.SysCtrl.Diagnostics.TroubleShooting.DacListControl.StartDacNumber = (uint)this.MarkerPosition;
                    MarkerDataPointValue = 0;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.LSS)
                {
                    // Segmented sweeps are index based, so the display index, not the position,
                    // becomes the start index.
                    AccessPoint.LinearSegmentedSweep.IndexBased.StartIndex = (int)this.MarkerDisplayIndexValue;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Stimulus)
                {
                    AccessPoint.FrequencySweep.StartFreq = newStart;
                    MarkerDataPointValue = 0;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Power)
                {
                    // Sets the start power of the driving port's sweep.
                    AccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection[GetParentTraceDrivingPort()].StartPower = (float)newStart;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Attenuator)
                {
                    // Attenuator markers set the driving port's single power value instead of a
                    // start value.
                    AccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection[GetParentTraceDrivingPort()].SinglePowerValue = (float)newStart;
                }

            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetStartToMarkerVal of Marker.cs", ex);
            }
        }

        public void SetStopToMarkerVal()
        {
            try
            {
                double newStop = this.MarkerPosition;

                if (UseTimeList())
                {
                    Parent.ParentTrace.TimeDomain.RangeSetup.Stop = newStop;
                    // After the time stop moves, the marker goes to the last time list entry; 201
                    // entries give index 200.
                    MarkerDataPointValue = Parent.ParentTrace.TimeDomain.RangeSetup.TimeList.Count - 1;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.CW)
                {
                    AccessPoint.CwMode.CwFrequency = newStop;
                }
                else if (this.Parent.MarkerType == MTEnum.MarkerTypeEnum.Dac)
                {
                    this.SysCtrl.Diagnostics.TroubleShooting.DacListControl.StopDacNumber = (uint)this.MarkerPosition;
                    // The marker goes to TotalDataPoints of the DAC list after the stop number is
                    // set.
                    MarkerDataPointValue = this.SysCtrl.Diagnostics.TroubleShooting.DacListControl.TotalDataPoints;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.LSS)
                {
                    // The stop index of segmented sweeps is the marker's display index, truncated.
                    AccessPoint.LinearSegmentedSweep.IndexBased.StopIndex = (int)MarkerDisplayIndexValue;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Stimulus)
                {
                    // Unlike the start case, the data point value is not reset here.
                    AccessPoint.FrequencySweep.StopFreq = newStop;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Power)
                {
                    AccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection[GetParentTraceDrivingPort()].StopPower = (float)newStop;
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Attenuator)
                {
                    AccessPoint.LinearPowerSweep.PowerSweepPortPowerCollection[GetParentTraceDrivingPort()].SinglePowerValue = (float)newStop;
                }

            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetStartToMarkerVal of Marker.cs", ex);
            }
        }

        public void SetCenterToMarkerVal()
        {
            try
            {
                double newCenter = this.MarkerPosition;

                if (UseTimeList())
                {
                    // The time range is centred on the marker, then the marker moves to the point
                    // closest to that centre in the new list.
                    Parent.ParentTrace.TimeDomain.RangeSetup.Center = newCenter;
                    MarkerDataPointValue = GetAppropriateClosestIndex(newCenter);
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.CW)
                {
                    // Reads the cached accessPoint field directly, unlike the other branches,
                    // which go through AccessPoint.
                    accessPoint.CwMode.CwFrequency = newCenter;
                }
                else if (this.Parent.MarkerType == MTEnum.MarkerTypeEnum.Dac)
                {

                    // Makes the marker the midpoint by setting stop = |2 × marker − start|; start
                    // 100 and marker 250 give stop 400. The long cast keeps the difference from
                    // wrapping when start is larger: start 500 and marker 200 give |−100| = 100.
                    this.SysCtrl.Diagnostics.TroubleShooting.DacListControl.StopDacNumber =
                        (uint)(Math.Abs((2 * (long)(uint)this.MarkerPosition - this.SysCtrl.Diagnostics.TroubleShooting.DacListControl.StartDacNumber)));
                    MarkerDataPointValue = GetAppropriateClosestIndex(newCenter);
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.LSS)
                {
                    // Same midpoint rule for segment indexes: start index 10 and marker display
                    // index 30 give stop index 50.
                    AccessPoint.LinearSegmentedSweep.IndexBased.StopIndex = Math.Abs(2 * (int)MarkerDisplayIndexValue - accessPoint.LinearSegmentedSweep.IndexBased.StartIndex);
                }
                else if (Parent.MarkerType == MTEnum.MarkerTypeEnum.Stimulus)
                {
                    // Frequency sweeps are centred directly; the data point value is not reset
                    // here.
                    AccessPoint.FrequencySweep.CenterFreq = newCenter;
                }

            }
            catch (VNAArgumentException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetCenterToMarkerVal of Marker.cs", ex);
            }
        }

        public float DeltaMarkerDataPointValue
        {
            get
            {
                // Difference of data point values, e.g. 12.5 − 10 = 2.5 in continuous mode.
                return mrkrIndex - Parent.DeltaRefMarker.MarkerDataPointValue;
            }
            set
            {
                try
                {
                    // Goes through the MarkerDataPointValue setter, so clamping, truncation and
                    // the event all apply.
                    this.MarkerDataPointValue = value + Parent.DeltaRefMarker.MarkerDataPointValue;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in DeltaMarkerDataPointValue of Marker.cs", ex);
                }
            }
        }

        public float DeltaMarkerDisplayIndexValue
        {
            get
            {
                // Difference of display indexes, each read through IndexList at the truncated data
                // point value.
                return MarkerDisplayIndexValue - Parent.DeltaRefMarker.MarkerDisplayIndexValue;
            }
            set
            {
                try
                {
                    this.MarkerDisplayIndexValue = value + Parent.DeltaRefMarker.MarkerDisplayIndexValue;
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in DeltaMarkerDisplayIndexValue of Marker.cs", ex);
                }
            }
        }
        public bool DrawMkr
        {
            get
            {
                // Drawn only while the collection shows markers and readouts and this marker is
                // on.
                if (!Parent.DisplayMarkerAndReadout)
                    return false;

                return IsOn;
            }

        }

        private void SetAppropriateIndexForPeakSearch(int index, IMarkerSearchItemCollection items)
        {

            // Moves the marker through the MarkerDataPointValue setter, so the trace values,
            // position and position-changed event all follow.
            MarkerDataPointValue = items.SearchItems[index].PeakIndex; 
             
        }


        public bool SearchPeak(MTEnum.MarkerSearchDirection direction, int start, int stop)
        {
            // Stays false unless GetPeakIndex reports a find, which covers the case of an empty
            // range.
            bool retVal = false;

            int LowerVal = start;
            int UpperVal = stop;

            IMarkerSearchItemCollection PeakCol = new MarkerSearchItemCollection();

            switch (direction)
            {
                case MTEnum.MarkerSearchDirection.Left:

                    // A marker strictly inside the range searches from itself back toward start.
                    // With start 0, stop 200 and the marker at 50, the call is GetPeakIndex(50,
                    // 0). A marker outside the range searches the whole range.
                    if ((MarkerDataPointValue > LowerVal) &&
                        (MarkerDataPointValue < UpperVal))

                    {
                        LowerVal = (int)MarkerDataPointValue;
                        UpperVal = start;
                    }

                    // Equal bounds, such as a marker sitting on start, skip the search, and the
                    // not-found warning is shown.
                    if (LowerVal != UpperVal)
                    {	
                        this.Parent.ParentTrace.GraphTypeConversion.GetPeakIndex(LowerVal, UpperVal, this.MarkerPeak, ref PeakCol, ref retVal);
                    }

                    break;
                case MTEnum.MarkerSearchDirection.Right:

                    // To the right, the search runs from the marker to stop, e.g. (50, 200).
                    if ((MarkerDataPointValue > LowerVal) &&
                        (MarkerDataPointValue < UpperVal))

                    {
                        LowerVal = (int)MarkerDataPointValue;
                    }

                    if (LowerVal != UpperVal)
                    {
                        this.Parent.ParentTrace.GraphTypeConversion.GetPeakIndex(LowerVal, UpperVal, this.MarkerPeak, ref PeakCol, ref retVal);
                    }

                    break;
                case MTEnum.MarkerSearchDirection.Ceated:

                    // Ceated searches the whole range without regard to the marker.
                    if (LowerVal != UpperVal)
                    {
                        this.Parent.ParentTrace.GraphTypeConversion.GetPeakIndex(LowerVal, UpperVal, this.MarkerPeak, ref PeakCol, ref retVal);
                    }

                    break;
            }

            if (retVal)
            {
                switch (direction)
                {
                    case MTEnum.MarkerSearchDirection.Left:
                    case MTEnum.MarkerSearchDirection.Right:

                        // Directional searches take the first item of the result collection.
                        this.SetAppropriateIndexForPeakSearch(0, PeakCol);

                        break;

                    case MTEnum.MarkerSearchDirection.Ceated:

                        if (PeakCol.Count > 0)
                        {
                            int colIndex = 0;
                            // The first peak value seeds the comparison, so item 0 is kept when no
                            // other peak beats it.
                            float comVal = PeakCol[0].PeakVal;

                            float val = 0;
                            colIndex = 0;

                            val = comVal;


                            // For Negative or Off polarity the lowest peak value is chosen.
                            // Otherwise the highest is chosen.
                            if (this.MarkerPeak.Polarity == MTEnum.TransitionEnum.Negative ||
                                this.MarkerPeak.Polarity == MTEnum.TransitionEnum.Off)
                            {
                                for (int i = 0; i < PeakCol.Count; ++i)
                                {
                                    val = PeakCol[i].PeakVal;
                                    if (val < comVal)
                                    {
                                        comVal = val;
                                        colIndex = i;
                                    }
                                }

                            }
                            else
                            {

                                for (int i = 0; i < PeakCol.Count; ++i)
                                {
                                    val = PeakCol[i].PeakVal;
                                    if (val > comVal)
                                    {
                                        comVal = val;
                                        colIndex = i;
                                    }
                                }
                            }

                            this.SetAppropriateIndexForPeakSearch(colIndex, PeakCol);
                        }
                        else
                        {
                            // A reported find with an empty collection is treated as not found and
                            // produces the same warning.
                            retVal = false;
                            AccessPoint.InformClientOfDisplayMessage(
                                "Peak Value not found for " +
                                this.markerNum.ToString() + ".",
                                MTEnum.DisplayInfoType.Warning);
                        }

                        break;
                }
            }
            else
            {
                // Warns the client and returns false when the trace search reports no peak.
                retVal = false;
                AccessPoint.InformClientOfDisplayMessage(
                    "Peak Value not found for " +
                    this.markerNum.ToString() + ".",
                    MTEnum.DisplayInfoType.Warning);
            }

            return retVal;
        }

        public bool SearchTarget(MTEnum.MarkerSearchDirection direction, int start, int stop)
        {
            bool retVal = false;



            // The search bounds follow the same left, right and Ceated rules as SearchPeak.
            int LowerVal = start;
            int UpperVal = stop;

            IMarkerSearchItemCollection Peakcol = new MarkerSearchItemCollection();
            int colIndex = 0;
            float val = 0f;
            float comVal = 0f;
            switch (direction)
            {
                case MTEnum.MarkerSearchDirection.Left:

                    if ((MarkerDataPointValue > LowerVal) &&
                        (MarkerDataPointValue < UpperVal))

                    {
                        LowerVal = (int)MarkerDataPointValue;
                        UpperVal = start;
                    }

                    // Equal bounds skip the search, leaving retVal false and triggering the
                    // warning below.
                    if (LowerVal != UpperVal)
                    {


                        this.Parent.ParentTrace.GraphTypeConversion.GetTargetIndex(LowerVal, UpperVal, this.MarkerTarget, ref Peakcol, ref retVal);

                    }


                    break;
                case MTEnum.MarkerSearchDirection.Right:

                    if ((MarkerDataPointValue > LowerVal) &&
                        (MarkerDataPointValue < UpperVal))

                    {
                        LowerVal = (int)MarkerDataPointValue;
                    }

                    if (LowerVal != UpperVal)
                    {

                        this.Parent.ParentTrace.GraphTypeConversion.GetTargetIndex(LowerVal, UpperVal, this.MarkerTarget, ref Peakcol, ref retVal);

                    }

                    break;
                case MTEnum.MarkerSearchDirection.Ceated:

                    if (UpperVal != LowerVal)
                    {
                        this.Parent.ParentTrace.GraphTypeConversion.GetTargetIndex(LowerVal, UpperVal, this.MarkerTarget, ref Peakcol, ref retVal);
                    }

                    break;
            }
            if (retVal)
            {
                switch (direction)
                {
                    case MTEnum.MarkerSearchDirection.Left:
                    case MTEnum.MarkerSearchDirection.Right:
                        // Directional target searches use the first item of the result collection.
                        SetAppropriateIndexForTargetSearch(0, Peakcol);
                        break;
                    case MTEnum.MarkerSearchDirection.Ceated:
                        if (Peakcol.Count > 0)
                        {
                            colIndex = 0;

                            comVal = 0;

                            for (int i = 0; i < Peakcol.Count; ++i)
                            {
                                val = Math.Abs(Peakcol[i].PeakVal - ((MarkerTarget)MarkerTarget).TargetValue);


                                if (val > comVal)
                                {
                                    comVal = val;
                                    colIndex = i;

                                }

                            }

                            SetAppropriateIndexForTargetSearch(colIndex, Peakcol);


                        }
                        else
                        {
                            // A reported find with an empty collection is treated as not found.
                            retVal = false;
                            AccessPoint.InformClientOfDisplayMessage(
                                                       "Target Value not found for " +
                                                        this.markerNum.ToString() + ".",
                                                       MTEnum.DisplayInfoType.Warning);

                        }
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Warns the client and returns false when the trace search reports no target.
                retVal = false;
                AccessPoint.InformClientOfDisplayMessage(
                                           "Target Value not found for " +
                                            this.markerNum.ToString() + ".",
                                           MTEnum.DisplayInfoType.Warning);

            }

            return retVal;
        }

        private void SetAppropriateIndexForTargetSearch(int index, IMarkerSearchItemCollection items)
        {
            // Places the marker from one search item's two candidate points, (MinIndex, MinVal)
            // and (MaxIndex, MaxVal), relative to the target value.
            int MaxIndex = 0;
            int MinIndex = 0;
            float MaxVal = 0f;
            float MinVal = 0f;

            MaxVal = items.SearchItems[index].MaxVal;

            MinVal = items.SearchItems[index].MinVal;

            MinIndex = items.SearchItems[index].MinIndex;

            MaxIndex = items.SearchItems[index].MaxIndex;


            if (Parent.IsDiscreteMode)
            {
                // Discrete mode takes whichever point's value is closer to the target. With target
                // −3, MaxVal −2.5 at 41 and MinVal −4 at 40, the distances 0.5 and 1.0 pick 41; a
                // tie picks MinIndex.
                float val1 = Math.Abs(MaxVal - ((MarkerTarget)MarkerTarget).TargetValue);
                float val2 = Math.Abs(MinVal - ((MarkerTarget)MarkerTarget).TargetValue);

                if (val1 < val2)
                {
                    MarkerDataPointValue = MaxIndex;
                }
                else
                {
                    MarkerDataPointValue = MinIndex;
                }

            }
            else
            {
                // Continuous mode lets the helper interpolate a fractional index between the two
                // points at the target value.
                MarkerDataPointValue = Parent.Helper.GetAppropriateMarkerIndexForContinuousMode(MinIndex, MinVal, MaxIndex, MaxVal, markerTarget.TargetValue);
            }

        }

        private float FindAppropriateIndex(ISearchResult result, float searchVal)
        {
            // Turns a search result's two points into a fractional index at searchVal through the
            // collection helper. This is used for cut-off and shape-factor points in either mode.
            float closeindex = 0;

            float minIndex = result.MinIndex;
            float maxIndex = result.MaxIndex;
            float minVal = result.MinVal;
            float maxVal = result.MaxVal;


            closeindex = Parent.Helper.GetAppropriateMarkerIndexForContinuousMode(minIndex, minVal, maxIndex, maxVal, searchVal);

            return closeindex;


        }
        public void PerformBwNotchSearch(MTEnum.BandwidthType type)
        {
            try
            {
                // The default range covers all displayed points, 0 to 200 for 201 points, unless
                // the collection's search range is applied.
                int LowerVal = 0;
                int UpperVal = this.ActionClass.DisplayDatapoints - 1;
                if (Parent.SearchRange.ApplySearchRange)
                {
                    LowerVal = (int)Parent.SearchRange.StartDataPointValue;
                    UpperVal = (int)Parent.SearchRange.StopDataPointValue;
                }


                // Any type other than BandWidth runs the notch search.
                if (type == MTEnum.BandwidthType.BandWidth)
                {
                    this.SearchBandwidth(LowerVal, UpperVal);
                }
                else
                {
                    this.SearchNotch(LowerVal, UpperVal);
                }
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformBwNotchSearch of Marker.cs", ex);
            }
            
        }


        internal void SearchNotch(int start, int stop)
        {
            try
            {
                float val = 0.0f;
                ISearchLeftRightProp SearchProp = new SearchLeftRightProp();
                
                // The graph type decides whether the upper or lower trace value is the level the
                // search starts from.
                bool bystat = HelperFunctions.CheckIfUseUpperPerRectGraphType(Parent.ParentTrace.GraphType);

                if (bystat)
                {
                    val = UpperMarkerValue ;
                }
                else
                {
                    val = LowerMarkerValue;
                }
            
                BandwidthNotchParameters Params = (BandwidthNotchParameters)NotchParameters;

                // The search level is the marker value minus DefinedValue; a marker at −20 with
                // DefinedValue 3 searches for −23.
                SearchProp.SearchValue = val - Params.DefinedValue;
                SearchProp.MinRange = start;
                SearchProp.MaxRange = stop;
                // Starts at the ceiling of the data point value: 4.2 starts at 5, and a whole 4
                // stays 4.
                SearchProp.StartIndex = (int)Math.Ceiling(MarkerDataPointValue);

                // Both searches run on the buffer the graph conversion selects for the current
                // graph type.
                List<float> arrayPack = Parent.ParentTrace.GraphTypeConversion.GetAppropriateDataBufferToUse();

                bool bret = false;
                ISearchLeftRightResult SearchLeftRight = new SearchLeftRightResult();
                // The notch search uses the traversing-left variant; the bandwidth search below
                // uses FindAppropriateLeftRightIndex.
                Parent.ParentTrace.GraphTypeConversion.FindAppropriateLeftRightIndexTraversingLeft(arrayPack, SearchProp, ref SearchLeftRight, ref bret);

                if (bret)
                {

                    // Cut-offs are stored as fractional data point values interpolated at the
                    // search level.
                    Params.LowerCutOffPositionPointValue = FindAppropriateIndex(SearchLeftRight.LeftResult, SearchProp.SearchValue);
                    Params.HigherCutOffPositionPointValue = FindAppropriateIndex(SearchLeftRight.RightResult, SearchProp.SearchValue);

                    // Loss records the marker's own value, not the cut-off level.
                    Params.Loss = val;

                    if (Params.IncludeShapeFactorInSearch)
                    {
                        bool bret1 = false;
                        bool bret2 = false;

                        ISearchLeftRightResult HighShapFac = new SearchLeftRightResult();
                        ISearchLeftRightResult LowShapFac = new SearchLeftRightResult();

                        // Shape-factor levels sit HighShapeFactor and LowShapeFactor below the
                        // marker value.
                        float highVal = val - Params.HighShapeFactor;
                        float lowVal = val - Params.LowShapeFactor;

                        // SearchProp is reused, so only SearchValue changes between the searches;
                        // the range and start index stay the same.
                        SearchProp.SearchValue = highVal;
                        Parent.ParentTrace.GraphTypeConversion.FindAppropriateLeftRightIndexTraversingLeft(arrayPack, SearchProp, ref HighShapFac, ref bret1);


                        // The low level is searched only when the high level was found.
                        if (bret1)
                        {
                            SearchProp.SearchValue = lowVal;
                            Parent.ParentTrace.GraphTypeConversion.FindAppropriateLeftRightIndexTraversingLeft(arrayPack, SearchProp, ref LowShapFac, ref bret2);
                        }


                        if (bret1 && bret2 != false)
                        {
                            float HighLeftVal = FindAppropriateIndex(HighShapFac.LeftResult, highVal);
                            float HighRightVal = FindAppropriateIndex(HighShapFac.RightResult, highVal);

                            float LowLeftVal = FindAppropriateIndex(LowShapFac.LeftResult, lowVal);
                            float LowRightVal = FindAppropriateIndex(LowShapFac.RightResult, lowVal);

                            double shapeRes = 0;

                            // CW markers take the ratio of the widths in index units; other types
                            // convert each fractional index to a position first. Low-level
                            // crossings at 1.097 and 1.103 with high-level ones at 1.099 and 1.101
                            // give 0.006 / 0.002 = 3.
                            if (Parent.MarkerType == MTEnum.MarkerTypeEnum.CW)
                                shapeRes = (LowRightVal - LowLeftVal) / (HighRightVal - HighLeftVal);
                            else
                            {
                                // The helper converts each fractional index to a position and may
                                // adjust the index through the reference argument.
                                double ShapeHighLeftVal = Parent.Helper.GetAppropriateMarkerPosition(false, ref HighLeftVal);
                                double ShapeHighRightVal = Parent.Helper.GetAppropriateMarkerPosition(false, ref HighRightVal);

                                double ShapeLowLeftVal = Parent.Helper.GetAppropriateMarkerPosition(false, ref LowLeftVal);
                                double ShapeLowRightVal = Parent.Helper.GetAppropriateMarkerPosition(false, ref LowRightVal);

                                shapeRes = (ShapeLowRightVal - ShapeLowLeftVal) / (ShapeHighRightVal - ShapeHighLeftVal);
                            }

                            Params.ShapeFactorResult = shapeRes;

                            bret = true;
                        }
                        else
                        {
                            // A missing shape-factor crossing marks the whole notch search as not
                            // found, even though the cut-offs were already stored.
                            bret = false;
                        }
                    }

                }

                // FoundVal tells readers whether the stored cut-offs and shape factor belong to
                // this search.
                if (bret)
                {
                    Params.FoundVal = true;
                }
                else
                {
                    Params.FoundVal = false;
                    // The warning names the trace, not the marker.
                    AccessPoint.InformClientOfDisplayMessage(
                        "Notch not found for " +
                        TraceNum.ToString() + ".",
                        MTEnum.DisplayInfoType.Warning);

                }

                // Runs on success and failure alike.
                Parent.UpdateBwNotchInfoIfNeeded(this.markerNum, MTEnum.BandwidthType.Notch);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SearchNotch of marker.cs", ex);
            } 
        }


        /// <summary>
        /// finds the bandwidth 
        /// searches left then right
        /// </summary>
        /// <param name="start">point to start from</param>
        /// <param name="stop">point to stop at</param>
        internal void SearchBandwidth(int start, int stop)
        {
            try
            {
                float val = 0.0f;
                ISearchLeftRightProp SearchProp = new SearchLeftRightProp();
                bool bystat = HelperFunctions.CheckIfUseUpperPerRectGraphType(Parent.ParentTrace.GraphType);

                if (bystat)
                {
                    val = UpperMarkerValue;
                }
                else
                {
                    val = LowerMarkerValue;
                }

                BandwidthNotchParameters Params = (BandwidthNotchParameters)this.BandwidthParameters;

                // The search level is the marker value minus DefinedValue, as in the notch search.
                SearchProp.SearchValue = val - Params.DefinedValue;
                SearchProp.MinRange = start;
                SearchProp.MaxRange = stop;
                // Starts at the ceiling of the data point value, like the notch search.
                SearchProp.StartIndex = (int)Math.Ceiling(MarkerDataPointValue);

                List<float> ArrayPack = Parent.ParentTrace.GraphTypeConversion.GetAppropriateDataBufferToUse();

                bool bret = false;
                ISearchLeftRightResult SearchLeftRight = new SearchLeftRightResult();
                // Bandwidth uses the plain left-right search rather than the traversing-left
                // variant used for notches.
                Parent.ParentTrace.GraphTypeConversion.FindAppropriateLeftRightIndex(ArrayPack, SearchProp, ref SearchLeftRight, ref bret);

                if (bret)
                {
                    Params.LowerCutOffPositionPointValue =
                        FindAppropriateIndex(SearchLeftRight.LeftResult, SearchProp.SearchValue);

                    Params.HigherCutOffPositionPointValue =
                        FindAppropriateIndex(SearchLeftRight.RightResult, SearchProp.SearchValue);

                    // Loss records the marker's value at the time of the search.
                    Params.Loss = val;

                    if (Params.IncludeShapeFactorInSearch)
                    {
                        bool bret1 = false;
                        bool bret2 = false;

                        float highVal = val - Params.HighShapeFactor;
                        float lowVal = val - Params.LowShapeFactor;
                        ISearchLeftRightResult HighShapFac = new SearchLeftRightResult();
                        ISearchLeftRightResult LowShapFac = new SearchLeftRightResult();

                        SearchProp.SearchValue = highVal;
                        Parent.ParentTrace.GraphTypeConversion.FindAppropriateLeftRightIndex(ArrayPack, SearchProp, ref HighShapFac, ref bret1);

                        // no need to bother if the high is not found
                        if (bret1)
                        {
                            SearchProp.SearchValue = lowVal;
                            Parent.ParentTrace.GraphTypeConversion.FindAppropriateLeftRightIndex(ArrayPack, SearchProp, ref LowShapFac, ref bret2);
                        }

                        // Both shape levels must be found; otherwise the bandwidth search counts
                        // as not found.
                        if (bret1 && bret2 != false)
                        {
                            float HighLeftVal = FindAppropriateIndex(HighShapFac.LeftResult, highVal);
                            float HighRightVal = FindAppropriateIndex(HighShapFac.RightResult, highVal);

                            float LowLeftVal = FindAppropriateIndex(LowShapFac.LeftResult, lowVal);
                            float LowRightVal = FindAppropriateIndex(LowShapFac.RightResult, lowVal);

                            double shapeRes = 0;

                            // CW markers compare widths in index units; all other types first
                            // convert to positions through the helper.
                            if (Parent.MarkerType == MTEnum.MarkerTypeEnum.CW)
                                shapeRes = (LowRightVal - LowLeftVal) / (HighRightVal - HighLeftVal);
                            else
                            {
                                double ShapeHighLeftVal = Parent.Helper.GetAppropriateMarkerPosition(false, ref HighLeftVal);
                                double ShapeHighRightVal = Parent.Helper.GetAppropriateMarkerPosition(false, ref HighRightVal);

                                double ShapeLowLeftVal = Parent.Helper.GetAppropriateMarkerPosition(false, ref LowLeftVal);
                                double ShapeLowRightVal = Parent.Helper.GetAppropriateMarkerPosition(false, ref LowRightVal);

                                shapeRes = (ShapeLowRightVal - ShapeLowLeftVal) / (ShapeHighRightVal - ShapeHighLeftVal);
                            }

                            Params.ShapeFactorResult = shapeRes;
                            bret = true;
                        }
                        else
                        {
                            bret = false;
                        }
                    }
                }

                // FoundVal is set on success and cleared on failure, so stale results are flagged.
                if (bret)
                {
                    Params.FoundVal = true;
                }
                else
                {
                    Params.FoundVal = false;
                    AccessPoint.InformClientOfDisplayMessage(
                        "BandWidth not found for " +
                        TraceNum.ToString() + ".",
                        MTEnum.DisplayInfoType.Warning);

                }

                // The collection is asked to refresh bandwidth info after every search, whether or
                // not it succeeded.
                Parent.UpdateBwNotchInfoIfNeeded(this.markerNum, MTEnum.BandwidthType.BandWidth);
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SearchBandwidth of marker.cs", ex);
            }
            
        }


        /// <summary>
        /// Performs the active search for the selected marker
        /// </summary>
        /// <returns>true if sucessss.</returns>
        public bool PerformSearch()
        {
            bool bret = true;

            // No search runs while the system is in its preset state. A null access point skips
            // this check.
            if (AccessPoint != null && ((SystemControl)AccessPoint.SysControl).IsInPresetState)
            {
                bret = false;
                return bret;
            }

            try
            {
                int minIndex = 0;
                int maxIndex = 0;

                int LowerVal = 0;
                // Same default range rule as PerformBwNotchSearch: all displayed points unless the
                // collection's search range applies.
                int UpperVal = this.ActionClass.DisplayDatapoints - 1;
                if (Parent.SearchRange.ApplySearchRange)
                {
                    LowerVal =  (int)Parent.SearchRange.StartDataPointValue;
                    UpperVal = (int)Parent.SearchRange.StopDataPointValue;
                }


                // Max and Min read both extreme indexes over the range and move the marker through
                // MarkerDataPointValue. Peak and Target run the directional searches and return
                // their result.
                switch (this.MarkerSearch.SearchType)
                {
                    case MTEnum.MarkerSearchType.Max:
                        Parent.ParentTrace.GraphTypeConversion.GetMinMaxIndex(ref minIndex, ref maxIndex, LowerVal, UpperVal);
                        this.MarkerDataPointValue = minIndex;
                        break;
                    case MTEnum.MarkerSearchType.Min:
                        Parent.ParentTrace.GraphTypeConversion.GetMinMaxIndex(ref minIndex, ref maxIndex, LowerVal, UpperVal);
                        this.MarkerDataPointValue = maxIndex;
                        break;
                    case MTEnum.MarkerSearchType.Peak:
                        // The direction is derived from the last peak search type.
                        bret = this.SearchPeak(
                            HelperFunctions.GetAppropriatePeakDirection(MarkerPeak.LastSearchType),
                            LowerVal,
                            UpperVal);
                        break;
                    case MTEnum.MarkerSearchType.Target:
                        // The direction is derived from the last target search type.
                        bret = this.SearchTarget(
                            HelperFunctions.GetAppropriateTargetDirection(MarkerTarget.LastSearchType),
                            LowerVal,
                            UpperVal);
                        break;
                    // Unknown search types leave the marker in place and return true.
                    default:
                        break;
                }


                return bret;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Error in PerformSearch of Marker.cs", ex);
            }



            // After a logged exception, bret keeps whatever value it held at that point.
            return bret;

        }

        /// <summary>
        /// Gets / Sets based on the index of the closest index to the average frequency value that this marker is on
        /// </summary>

        public float MarkerDisplayIndexValue
        {
            get
            {
                // Reads IndexList at the truncated data point value, or 0 on failure.
                return GetAppropriateMarkerDisplayIndex() ;        
            }
            set
            {
                // The old display index is taken before the marker is turned on or moved.
                float oldVal = MarkerDisplayIndexValue;
                try
                {

                    if (!IsOn)
                    {
                        this.IsOn = true;
                    }

                    // Finds the IndexList entry closest to the truncated requested value and moves
                    // there with a whole index.
                    int closeindex = ActionHelper.FindClosestIndexValue((int)value, IndexList, 0);

                    // The one-argument SetMrkrIndex re-derives the position from the new index.
                    this.SetMrkrIndex(closeindex);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex);
                }
                finally
                {
                    // Fires when the requested value differs from the old display index. The
                    // application name comes from the action class.
                    if (value != oldVal)
                    {
                        this.Parent.FireMarkerPositionChangedEvent(new MarkerEventArgs<double>(MarkerPosition, this.markerNum, this.IsActive, this.ChanNum, this.ActionClass.AppName, this));
                    }
                }
            }
        }

        /// <summary>
        /// The search, peak, target, notch and bandwidth objects are read-only here. They are
        /// created in the constructor or restored on deserialization and are changed only through
        /// their own members and InitializeFromClone.
        /// </summary>
        public IMarkerSearch MarkerSearch
		{
			get
			{
				return markerSearch;
			}
		}

        public IMarkerPeak MarkerPeak
        {
            get
            {
                return markerPeak;
            }
        }

        public IMarkerTarget MarkerTarget
        {
            get
            {
                return markerTarget;
            }
        }

        public IBandwidthNotchParameters NotchParameters
        {
            get
            {
                return notchParams;
            }
        }

        public IBandwidthNotchParameters BandwidthParameters
        {
            get
            {
                return bwParams;
            }
        }

		#endregion

    }
}
