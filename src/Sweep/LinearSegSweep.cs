/*
 * Segmented sweep for one channel that holds two segment models side by side, one frequency-based
 * and one index-based. Lists, segments, start, stop and list generation are all routed to one of
 * the two models. The choice follows SweepType: SegEach selects the frequency-based model
 * (EachPoint), and any other value selects the index-based one. Changing SweepType therefore
 * changes which model's data callers see, without moving any data between the models. Three
 * display-selection flags raise their own events when set, and custom serialization stores both
 * models and the three flags.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using ObneTec.Sweep;
using ObneTec.MTEnum;
namespace VallaLio.Impl.Sweep
{
    [Serializable]
    internal class LinearSegSweep : ILinearSegmentedSweep,System.Runtime.Serialization.ISerializable
    {
        #region private fields
        private double minFreq;
        private double maxFreq;
        private ChannelEnum chanNum;
        private IIApplicationAccessPoint channelComponents;
        private VallaLio.Impl.ActionClass.IIActionClass actionClass;
        /// <summary>
        /// Backing delegates for the three display-selection events. They are marked NonSerialized,
        /// so subscribers are not written with the sweep and these fields are null after
        /// deserialization.
        /// </summary>
        [NonSerialized()]private EventHandler<ThreeParamEventArgs<bool>> ta;
        [NonSerialized()]private EventHandler<ThreeParamEventArgs<bool>> tb;
        [NonSerialized()]private EventHandler<ThreeParamEventArgs<bool>> tc;
        #endregion
        public event EventHandler<ThreeParamEventArgs<bool>>
            DisplayIFBWSelectionChangeEvent
        {
            // The custom accessors lock on this instance, so concurrent subscribe and unsubscribe
            // calls cannot lose a handler during the read-modify-write of += and -=.
            add { lock (this) ta += value; }
            remove { lock (this) ta -= value; }
        }
        
        public event EventHandler<ThreeParamEventArgs<bool>>
            DisplayAveragionSelectionChangeEvent
        {
            add { lock (this) tb += value; }
            remove { lock (this) tb -= value; }
        }
        
        public event EventHandler<ThreeParamEventArgs<bool>>
            DisplayPowerSelectionChangeEvent
        {
            add { lock (this) tc += value; }
            remove { lock (this) tc -= value; }
        }

        /// <summary>
        /// Targets the model named by type rather than the active one, so boot-time lists can be
        /// loaded into either model whatever SweepType currently is.
        /// </summary>
        internal void SetListOnBootup(SegSweepType type, List<int> freqIndex, List<int> fullFreqIndex, List<double> freqList)
        {
            if (type == SegSweepType.EachPoint)
                ((SegmentedSweepBase)freqBase).SetListOnBootup(freqIndex, fullFreqIndex, freqList);
            else
                ((SegmentedSweepBase)indexBase).SetListOnBootup(freqIndex, fullFreqIndex, freqList);
        }
        
        /// <summary>
        /// The two models are created in the constructor and restored by the serialization
        /// constructor. ActiveSegmentedSweepType picks which one every routing member uses.
        /// </summary>
        private IFreqBasedSegmentedSweep freqBase;
        private IIndexBasedSegmentedSweep indexBase;
        
        /// <summary>
        /// Reads from the active model. For example, with SweepType SegEach the frequency-based
        /// model's list is returned, and with any other SweepType the index-based model's list is
        /// returned.
        /// </summary>
        public List<double> FreqList
        {
            get
            {
                if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                    return ((SegmentedSweepBase)freqBase).FreqList;
                else
                    return ((SegmentedSweepBase)indexBase).FreqList;
            }
        }
        public List<int> FullFreqIndex
        {
            get
            {
                if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                    return ((SegmentedSweepBase)freqBase).FullFreqIndex;
                else
                    return ((SegmentedSweepBase)indexBase).FullFreqIndex;
            }
        }
        public List<int> FreqIndex
        {
            get
            {
                if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                    return ((SegmentedSweepBase)freqBase).FreqIndex;
                else
                    return ((SegmentedSweepBase)indexBase).FreqIndex;
            }
        }
        
        private bool displayIFBWSelection = true;
        private bool displayAveragingSelection = true;
        private bool displayPowerSelection = true;
        /// <summary>
        /// Defaults to SegEach, so a new sweep, and a deserialized one, starts with the
        /// frequency-based model active.
        /// </summary>
        private SweepTypeEnum sweepType = SweepTypeEnum.SegEach;
        /// <summary>
        /// Both models get the same channel, limits and access point. ActionClass must be set
        /// because the display-flag setters read its ChannelNumber and AppName.
        /// </summary>
        public LinearSegSweep(ChannelEnum chanNum, double min, double max, ActionClass.IIActionClass actionC,IIApplicationAccessPoint appAccessPt)
        {
            ActionClass = actionC;
            ChannelComponents = appAccessPt;
            freqBase = new FrequencyBaseSegmentedSweep(chanNum, min, max,appAccessPt);
            indexBase = new IndexBaseSegmentedSweep(chanNum, min, max,appAccessPt);
            this.chanNum = chanNum;
            minFreq = min;
            maxFreq = max;
        }
        #region Serialization
        /// <summary>
        /// Restores only the two models and the three flags. chanNum, the limits, ActionClass and
        /// ChannelComponents are not stored, so they stay at their defaults until assigned, and
        /// sweepType returns to SegEach through its initializer.
        /// </summary>
        protected LinearSegSweep(System.Runtime.Serialization.SerializationInfo info,
                                   System.Runtime.Serialization.StreamingContext context)
        {
            // Values are read in order, and the first failing GetValue ends the block after
            // logging. For example, if DisplayIFBWSelection is missing, both models are restored
            // but all three flags keep their initializer value of true.
            try
            {
                freqBase = (IFreqBasedSegmentedSweep)info.GetValue("FreqBase", typeof(IFreqBasedSegmentedSweep));
                indexBase = (IIndexBasedSegmentedSweep)info.GetValue("IndexBase", typeof(IIndexBasedSegmentedSweep));
                displayIFBWSelection = (bool)info.GetValue("DisplayIFBWSelection", typeof(bool));
                displayPowerSelection = (bool)info.GetValue("DisplayPowerSelection", typeof(bool));
                displayAveragingSelection = (bool)info.GetValue("DisplayAveragingSelection", typeof(bool));
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(("error in Serialization of LinearSegSweep."), ex);
            }
        }
        #endregion
        #region Implementation of ISerializable
        /// <summary>
        /// Key names must match those read by the serialization constructor. An exception while
        /// adding is logged, and the stream keeps only the values added before it.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                    System.Runtime.Serialization.StreamingContext context)
        {
            try
            {

                info.AddValue("FreqBase", freqBase); 
    
                info.AddValue("IndexBase", indexBase); 
    
                info.AddValue("DisplayIFBWSelection", displayIFBWSelection);

                info.AddValue("DisplayPowerSelection", displayPowerSelection);

                info.AddValue("DisplayAveragingSelection", displayAveragingSelection);



            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(("error in GetObjectData of LinearSegSweep.cs"), ex);
            }
        }
        #endregion
        internal double MinFreq
        {
            get { return minFreq; }
            set { minFreq = value; }
        }
        internal double MaxFreq
        {
            get { return maxFreq; }
            set { maxFreq = value; }
        }
        internal ActionClass.IIActionClass ActionClass
        {
            get { return actionClass; }
            set { actionClass = value; }
        }
        internal IIApplicationAccessPoint ChannelComponents
        {
            get { return channelComponents; }
            set { channelComponents = value; }
        }
        
        public List<IFrequencySweepSegment> Segments
        {
            get
            {
                if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                    return FreqBaseSegments;
                else
                    return IndexBaseSegments;
            }
        }
        public List<IFrequencySweepSegment> FreqBaseSegments
        {
            get
            {
                return freqBase.Segments;
            }
        }
        public List<IFrequencySweepSegment> IndexBaseSegments
        {
            get
            {
                return indexBase.Segments;
            }
        }
        /// <summary>
        /// Derived rather than stored: SegEach maps to EachPoint, and every other SweepType,
        /// including non-segmented ones, maps to EachIndex.
        /// </summary>
        public SegSweepType ActiveSegmentedSweepType
        {
            get
            {
                if (SweepType == SweepTypeEnum.SegEach)
                    return SegSweepType.EachPoint;
                return SegSweepType.EachIndex;
            }
        }
        public SweepTypeEnum SweepType
        {
            get { return sweepType; }
            internal set { sweepType = value; }
        }
        /// <summary>
        /// In EachPoint mode this is the frequency-based model's start frequency; otherwise it is
        /// the index-based model's StartIndex returned as a double. Stop follows the same rule.
        /// </summary>
        public double Start
        {
            get
            {
                if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                    return FreqBased.StartFreq;
                return IndexBased.StartIndex;
            }
        }
        public double Stop
        {
            get
            {
                if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                    return FreqBased.StopFreq;
                return IndexBased.StopIndex;
            }
        }
        #region private functions
        private bool ValidateMaxFreqReached(int segNum)
        {
            if ((segNum != 0) && (Segments[segNum - 1].StopFreq >= MaxFreq - 10))
            {
                return false;
            }
            return true;
        }
        #endregion
        
        /// <summary>
        /// Counts only the active model's segments.
        /// </summary>
        public int NumSegments
        {
            get { return Segments.Count; }
        }
        
        public int TotalDisplayPoints
        {
            get
            {
                if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                    return freqBase.TotalDisplayPoints;
                return indexBase.TotalDisplayPoints;
            }
        }
        

        /// <summary>
        /// Clears both models, whichever one is active.
        /// </summary>
        public void ClearAllSegments()
        {
            IndexBased.ClearAllSegments();
            FreqBased.ClearAllSegments();
        }

        /// <summary>
        /// Same as ClearAllSegments, but each model is cast to SegmentedSweepBase and its overload
        /// is called with false.
        /// </summary>
        public void ClearAllSegmentsForPreset()
        {
            ((SegmentedSweepBase)IndexBased).ClearAllSegments(false);
            ((SegmentedSweepBase)FreqBased).ClearAllSegments(false);
        }

        private bool IsInSegmentedSweep()
        {
            bool flag=false;
            if (ChannelComponents.ApplicationConfiguration.ActiveSweepType== SweepTypeEnum.SegEach
               || ChannelComponents.ApplicationConfiguration.ActiveSweepType == SweepTypeEnum.SegIndex)
            {
                flag = true;
            }
            return flag;
        }

        internal void GenerateSegFreqList()
        {
            if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                ((SegmentedSweepBase)freqBase).GenerateSegFreqList();
            else
                ((SegmentedSweepBase)indexBase).GenerateSegFreqList();
        }
        
        /// <summary>
        /// Passes the caller's discrete frequency list to the generator of the active model only.
        /// </summary>
        internal void GenerateDiscreteFreqList(List<double> freqList)
        {
            if (ActiveSegmentedSweepType == SegSweepType.EachPoint)
                ((SegmentedSweepBase)freqBase).GenerateDiscreteSegFreqList(freqList);
            else
                ((SegmentedSweepBase)indexBase).GenerateDiscreteSegFreqList(freqList);
        }
        internal void GenerateSegFreqList(SegSweepType type)
        {
            if (type == SegSweepType.EachPoint)
                ((SegmentedSweepBase)freqBase).GenerateSegFreqList();
            else
                ((SegmentedSweepBase)indexBase).GenerateSegFreqList();
        }
        internal void GenerateSegFreqList(SegSweepType type,double start, double stop)
        {
            if (type == SegSweepType.EachPoint)
                ((SegmentedSweepBase)freqBase).GenerateSegFreqList();
            else
                ((SegmentedSweepBase)indexBase).GenerateSegFreqList();
        }

        /// <summary>
        /// While there are subscribers, setting raises the event even when the value does not
        /// change. The event args carry the new value plus ActionClass's channel number and
        /// application name.
        /// </summary>
        public bool DisplayIFBWSelection
        {
            get { return displayIFBWSelection; }
            set
            {
                displayIFBWSelection = value;
                if (ta != null)
                {
                    ta(this, new ThreeParamEventArgs<bool>(displayIFBWSelection, ActionClass.ChannelNumber, ActionClass.AppName));
                } 
            }

        }
        public bool DisplayPowerSelection
        {
            get { return displayPowerSelection; }
            set
            {
                displayPowerSelection = value;
                if (tc != null)
                {
                    tc(this, new ThreeParamEventArgs<bool>(displayPowerSelection, ActionClass.ChannelNumber, ActionClass.AppName));
                } 
            }
        }
        public bool DisplayAveragingSelection
        {
            get { return displayAveragingSelection; }
            set
            {
                displayAveragingSelection = value;
                if (tb != null)
                {
                    tb(this, new ThreeParamEventArgs<bool>(displayAveragingSelection, ActionClass.ChannelNumber, ActionClass.AppName));
                } 
            }
        }
        
        public IFreqBasedSegmentedSweep FreqBased
        {
            get { return freqBase; }
        }
        
        public IIndexBasedSegmentedSweep IndexBased
        {
            get { return indexBase; }
        }
        
        /// <summary>
        /// Writes the fields directly instead of the properties, so resetting to defaults raises no
        /// selection-change events.
        /// </summary>
        internal void SetToDefault()
        {
            displayIFBWSelection = true;
            displayPowerSelection = true;
            displayAveragingSelection = true;
        }

    }
}
