/*
 * Holds a display color scheme: a normal and an inverted color for the background, graticule,
 * limit line, marker and GC indicator, plus per-index data and memory trace colors, and an invert
 * flag that picks which set is active. SystemColorConfig owns a TraceColorCollection of TraceColor
 * objects. Each TraceColor reports its own changes back through its parent's informParent methods,
 * so subscribers see every color change through events on SystemColorConfig alone. The instrument
 * model read from the system control sets how many trace entries exist, and the same three-way
 * choice is repeated wherever entries are created, reset, copied or relinked. All three classes
 * persist through ISerializable with named values.
 */
using System;
using System.Collections.Generic;
using ObneTec;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VallaLio.Impl
{ 
    /// <summary>
    /// Serialized only through GetObjectData and the private serialization constructor, so only the
    /// values named there are stored; SysCtrl and all event subscriptions are not.
    /// </summary>
    [Serializable()]
    internal class SystemColorConfig :
                                ISystemColorConfig, ISerializable
    {
        /// <summary>
        /// Returns the system control given to the public constructor; TraceColorCollection reads
        /// the instrument model through this property to decide how many entries to build.
        /// </summary>
        public ISystemControl SystemControl { get { return SysCtrl; } }
        
        /// <summary>
        /// Raised with the new flag value when IsInvertColor really changes; it carries no colors,
        /// so listeners read the matching color set themselves.
        /// </summary>
        public event EventHandler<OneParamEventArg<bool>> IsInvertColorChangeEvent;

        public event EventHandler<OneParamEventArg<System.Drawing.Color>> BackgroundNormalChangeEvent;
        public event EventHandler<OneParamEventArg<System.Drawing.Color>> BackgroundInvertChangeEvent;
        /// <summary>
        /// Both graticule events carry the main color first and the sub color second, and fire when
        /// either color of the pair changes.
        /// </summary>
        public event EventHandler<TwoParamEventArgs<System.Drawing.Color, System.Drawing.Color>> GraticuleNormalChangeEvent;
        public event EventHandler<TwoParamEventArgs<System.Drawing.Color, System.Drawing.Color>> GraticuleInvertChangeEvent;
        public event EventHandler<OneParamEventArg<System.Drawing.Color>> LimitLineNormalChangeEvent;
        public event EventHandler<OneParamEventArg<System.Drawing.Color>> LimitLineInvertChangeEvent;
        public event EventHandler<OneParamEventArg<System.Drawing.Color>> MarkerNormalChangeEvent;
        public event EventHandler<OneParamEventArg<System.Drawing.Color>> MarkerInvertChangeEvent;
        public event EventHandler<OneParamEventArg<System.Drawing.Color>> GCIndicatorNormalChangeEvent;
        public event EventHandler<OneParamEventArg<System.Drawing.Color>> GCIndicatorInvertChangeEvent;
        /// <summary>
        /// The trace events carry the new color and the zero-based trace index; they are raised by
        /// TraceColor setters through the informParent methods, not by setters in this class.
        /// </summary>
        public event EventHandler<TwoParamEventArgs<System.Drawing.Color, Int32>> TraceNormalChangeEvent;
        public event EventHandler<TwoParamEventArgs<System.Drawing.Color, Int32>> TraceInvertChangeEvent;
        public event EventHandler<TwoParamEventArgs<System.Drawing.Color, Int32>> MemTraceNormalChangeEvent;
        public event EventHandler<TwoParamEventArgs<System.Drawing.Color, Int32>> MemTraceInvertChangeEvent;
        
        /// <summary>
        /// False selects the normal set; updateLimitLineColor reads this flag to choose between
        /// LimitLineNormal and LimitLineInvert.
        /// </summary>
        private bool isInvertColor = false;
        /// <summary>
        /// These starting values are the same constants that ResetColorToDefault applies, so a new
        /// object and a reset one hold the same colors.
        /// </summary>
        private System.Drawing.Color backgroundNormal = MTConstants.DfltBackGroundColor;
        private System.Drawing.Color backgroundInvert = MTConstants.DfltBackGroundColorInvert;
        private System.Drawing.Color graticuleMainNormal = MTConstants.DfltMainGraticuleColor;
        private System.Drawing.Color graticuleMainInvert = MTConstants.DfltMainGraticuleColorInvert;
        private System.Drawing.Color graticuleSubNormal = MTConstants.DfltSubGraticuleColor;
        private System.Drawing.Color graticuleSubInvert = MTConstants.DfltSubGraticuleColor;
        private System.Drawing.Color limitLineNormal = MTConstants.DfltLimitLineColor;
        private System.Drawing.Color limitLineInvert = MTConstants.DfltLimitLineColor;
        private System.Drawing.Color markerNormal = MTConstants.DfltMarkerColor;
        private System.Drawing.Color markerInvert = MTConstants.DfltMarkerColorInvert;
        private System.Drawing.Color gcIndicatorNormal = MTConstants.DfltGCIndicatorColor;
        private System.Drawing.Color gcIndicatorInvert = MTConstants.DfltGCIndicatorColorInvert;

        /// <summary>
        /// The constructor fills this with one TraceColor per trace index; deserialization or the
        /// TraceColors setter can replace it as a whole.
        /// </summary>
        private ITraceColorCollection traceColors = null;
        /// <summary>
        /// Assigned only by the public constructor; the serialization constructor leaves it at this
        /// null initializer.
        /// </summary>
        private ISystemControl SysCtrl = null;

        public SystemColorConfig(ISystemControl sysCtrl)
        {
            // SysCtrl must be set before the collection is built, because TraceColorCollection
            // reads the model through SystemControl, which returns this field.
            SysCtrl = sysCtrl;
            this.traceColors = new TraceColorCollection(this);

            // The model sets the entry count: PNA gives 12, VNA6 gives 4, and any other model
            // gives 11. The same switch appears in ResetColorToDefault, InitializeFromClone and
            // TraceColorCollection, and all copies must agree, or the loops index past the list.
            int channels;
            switch (sysCtrl.NIVNAModel)
            {
                case MTEnum.NIVNAModel.PNA:
                    channels = 12;
                    break;

                case MTEnum.NIVNAModel.VNA6:
                    channels = 4;
                    break;

                default:
                    channels = 11;
                    break;
            }

            // Normal and inverted modes get the same default constant. DfltDataTraceColor and
            // DfltMemoryTraceColor need at least as many entries as the count, which is 12 for
            // PNA. These assignments go through the TraceColor setters, which call back into this
            // object, but no handler can be attached before the constructor returns.
            for (int i = 0; i < channels; i++)
            {
                this.traceColors[i].TraceNormal = MTConstants.DfltDataTraceColor[i];
                this.traceColors[i].TraceInvert = MTConstants.DfltDataTraceColor[i];
                this.traceColors[i].MemTraceNormal = MTConstants.DfltMemoryTraceColor[i];
                this.traceColors[i].MemTraceInvert = MTConstants.DfltMemoryTraceColor[i];
            }            
        }

        #region ISystemColorConfig Members

        /// <summary>
        /// Assigning the current value does nothing; only a real change stores the flag and raises
        /// IsInvertColorChangeEvent. Switching the flag does not push anything to a limit
        /// controller; updateLimitLineColor does that when it is called.
        /// </summary>
        public bool IsInvertColor
        {
            set
            {
                if (this.isInvertColor != value)
                {
                    this.isInvertColor = value;
                    OnColorInvertChange();
                }
            }
            get
            {
                return this.isInvertColor;
            }
        }
        /// <summary>
        /// Like every color setter here, this compares with System.Drawing.Color equality, which
        /// checks the name and known-color state as well as ARGB. So replacing a FromArgb(255, 255,
        /// 0, 0) value with Color.Red counts as a change and raises the event.
        /// </summary>
        public System.Drawing.Color BackgroundNormal
        {
            set
            {
                if (this.backgroundNormal != value)
                {
                    this.backgroundNormal = value;
                    OnBackgroundNormalChange();
                }
            }
            get
            {
                return this.backgroundNormal;
            }
        }
        public System.Drawing.Color BackgroundInvert
        {
            set
            {
                if (this.backgroundInvert != value)
                {
                    this.backgroundInvert = value;
                    OnBackgroundInvertChange();
                }
            }
            get
            {
                return this.backgroundInvert;
            }
        }

        /// <summary>
        /// GraticuleMainNormal and GraticuleSubNormal share OnGraticuleNormalChange, so a change to
        /// either one sends both current normal colors in a single event.
        /// </summary>
        public System.Drawing.Color GraticuleMainNormal
        {
            set
            {
                if (this.graticuleMainNormal != value)
                {
                    this.graticuleMainNormal = value;
                    OnGraticuleNormalChange();
                }
            }
            get
            {
                return this.graticuleMainNormal;
            }
        }        

        /// <summary>
        /// Shares OnGraticuleInvertChange with GraticuleSubInvert; the event sends the inverted
        /// main and sub colors together.
        /// </summary>
        public System.Drawing.Color GraticuleMainInvert
        {
            set
            {
                if (this.graticuleMainInvert != value)
                {
                    this.graticuleMainInvert = value;
                    OnGraticuleInvertChange();
                }
            }
            get
            {
                return this.graticuleMainInvert;
            }
        }

        public System.Drawing.Color GraticuleSubNormal
        {
            set
            {
                if (this.graticuleSubNormal != value)
                {
                    this.graticuleSubNormal = value;
                    OnGraticuleNormalChange();
                }
            }
            get
            {
                return this.graticuleSubNormal;
            }
        }
        public System.Drawing.Color GraticuleSubInvert
        {
            set
            {
                if (this.graticuleSubInvert != value)
                {
                    this.graticuleSubInvert = value;
                    OnGraticuleInvertChange();
                }
            }
            get
            {
                return this.graticuleSubInvert;
            }
        }
        /// <summary>
        /// Stores the color and raises its event but does not apply it to any limit controller;
        /// updateLimitLineColor does that.
        /// </summary>
        public System.Drawing.Color LimitLineNormal
        {
            set
            {
                if (this.limitLineNormal != value)
                {
                    this.limitLineNormal = value;
                    OnLimitLineNormalChange();
                }
            }
            get
            {
                return this.limitLineNormal;
            }
        }
        public System.Drawing.Color LimitLineInvert
        {
            set
            {
                if (this.limitLineInvert != value)
                {
                    this.limitLineInvert = value;
                    OnLimitLineInvertChange();
                }
            }
            get
            {
                return this.limitLineInvert;
            }
        }
        public System.Drawing.Color MarkerNormal
        {
            set
            {
                if (this.markerNormal != value)
                {
                    this.markerNormal = value;
                    OnMarkerNormalChange();
                }
            }
            get
            {
                return this.markerNormal;
            }
        }
        public System.Drawing.Color MarkerInvert
        {
            set
            {
                if (this.markerInvert != value)
                {
                    this.markerInvert = value;
                    OnMarkerInvertChange();
                }
            }
            get
            {
                return this.markerInvert;
            }
        }
        public System.Drawing.Color GCIndicatorNormal
        {
            set
            {
                if (this.gcIndicatorNormal != value)
                {
                    this.gcIndicatorNormal = value;
                    OnGCIndicatorNormalChange();
                }
            }
            get
            {
                return this.gcIndicatorNormal;
            }
        }
        public System.Drawing.Color GCIndicatorInvert
        {
            set
            {
                if (this.gcIndicatorInvert != value)
                {
                    this.gcIndicatorInvert = value;
                    OnGCIndicatorInvertChange();
                }
            }
            get
            {
                return this.gcIndicatorInvert;
            }
        }        

        /// <summary>
        /// The setter replaces the collection with no checks and no events. The new collection's
        /// TraceColor entries keep whatever parent they already reference, and they report their
        /// changes to that parent.
        /// </summary>
        public ITraceColorCollection TraceColors
        {
            get
            {
                return this.traceColors;
            }
            set
            {
                this.traceColors = value;
            }
        }

        /// <summary>
        /// Restores the flag and every color to the defaults through the public setters, so only
        /// values that actually differ raise their events; a scheme already at its defaults raises
        /// none. The flag is reset first, so its listeners see false before the color events
        /// arrive.
        /// </summary>
        public void ResetColorToDefault()
        {
            this.IsInvertColor = false;
            this.BackgroundNormal = MTConstants.DfltBackGroundColor;
            this.BackgroundInvert = MTConstants.DfltBackGroundColorInvert;
            this.GraticuleMainNormal = MTConstants.DfltMainGraticuleColor;
            this.GraticuleMainInvert = MTConstants.DfltMainGraticuleColorInvert;
            this.GraticuleSubNormal = MTConstants.DfltSubGraticuleColor;
            this.GraticuleSubInvert = MTConstants.DfltSubGraticuleColor;
            this.LimitLineNormal = MTConstants.DfltLimitLineColor;
            this.LimitLineInvert = MTConstants.DfltLimitLineColor;
            this.MarkerNormal = MTConstants.DfltMarkerColor;
            this.MarkerInvert = MTConstants.DfltMarkerColorInvert;
            this.GCIndicatorNormal = MTConstants.DfltGCIndicatorColor;
            this.GCIndicatorInvert = MTConstants.DfltGCIndicatorColorInvert;

            // The count comes from the model as in the constructor; with a VNA6, for example, the
            // loop covers indices 0 through 3.
            int channels;
            switch (SysCtrl.NIVNAModel)
            {
                case MTEnum.NIVNAModel.PNA:
                    channels = 12;
                    break;

                case MTEnum.NIVNAModel.VNA6:
                    channels = 4;
                    break;

                default:
                    channels = 11;
                    break;
            }

            // Normal and inverted trace colors get the same default, as in the constructor. Each
            // assignment raises a trace event only if that entry held a different color.
            for (int i = 0; i < channels; i++)
            {
                this.TraceColors[i].TraceNormal = MTConstants.DfltDataTraceColor[i];
                this.TraceColors[i].TraceInvert = MTConstants.DfltDataTraceColor[i];
                this.TraceColors[i].MemTraceNormal = MTConstants.DfltMemoryTraceColor[i];
                this.TraceColors[i].MemTraceInvert = MTConstants.DfltMemoryTraceColor[i];
            }
        }

        /// <summary>
        /// Sends the limit line color of the active mode to the given controller: LimitLineInvert
        /// when IsInvertColor is true, otherwise LimitLineNormal. A null controller makes the
        /// assignment throw NullReferenceException.
        /// </summary>
        public void updateLimitLineColor(ISystemLimitController limitController)
        {
            if (IsInvertColor)
                limitController.LimitLineColor = LimitLineInvert;
            else
                limitController.LimitLineColor = LimitLineNormal;
        }  

        #endregion


        #region private member functions / events

        /// <summary>
        /// Each private On...Change method copies the event delegate into a local before the null
        /// check, so a handler removed on another thread between the check and the call cannot
        /// leave a null to invoke. The argument is the field that the calling setter has just
        /// assigned.
        /// </summary>
        private void OnColorInvertChange()
        {
            EventHandler<OneParamEventArg<bool>> handler = IsInvertColorChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<bool>(isInvertColor));
        }

        private void OnBackgroundNormalChange()
        {
            EventHandler<OneParamEventArg<System.Drawing.Color>> handler = BackgroundNormalChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<System.Drawing.Color>(backgroundNormal));            
        }
        private void OnBackgroundInvertChange()
        {
            EventHandler<OneParamEventArg<System.Drawing.Color>> handler = BackgroundInvertChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<System.Drawing.Color>(backgroundInvert));
        }

        /// <summary>
        /// Both graticule colors go into the event, so the handler gets the current pair whichever
        /// of the two just changed.
        /// </summary>
        private void OnGraticuleNormalChange()
        {
            EventHandler<TwoParamEventArgs<System.Drawing.Color, System.Drawing.Color>> handler = GraticuleNormalChangeEvent;
            if (handler != null) handler(this, new TwoParamEventArgs<System.Drawing.Color, System.Drawing.Color>(
                                                this.graticuleMainNormal, this.graticuleSubNormal));
        }
        private void OnGraticuleInvertChange()
        {
            EventHandler<TwoParamEventArgs<System.Drawing.Color, System.Drawing.Color>> handler = GraticuleInvertChangeEvent;
            if (handler != null) handler(this, new TwoParamEventArgs<System.Drawing.Color, System.Drawing.Color>(
                                                this.graticuleMainInvert, this.graticuleSubInvert));
        }
        private void OnLimitLineNormalChange()
        {
            EventHandler<OneParamEventArg<System.Drawing.Color>> handler = LimitLineNormalChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<System.Drawing.Color>(this.limitLineNormal));
        }
        private void OnLimitLineInvertChange()
        {
            EventHandler<OneParamEventArg<System.Drawing.Color>> handler = LimitLineInvertChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<System.Drawing.Color>(this.limitLineInvert));
        }
        private void OnMarkerNormalChange()
        {
            EventHandler<OneParamEventArg<System.Drawing.Color>> handler = MarkerNormalChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<System.Drawing.Color>(this.markerNormal));
        }
        private void OnMarkerInvertChange()
        {
            EventHandler<OneParamEventArg<System.Drawing.Color>> handler = MarkerInvertChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<System.Drawing.Color>(this.markerInvert));
        }
        private void OnGCIndicatorNormalChange()
        {
            EventHandler<OneParamEventArg<System.Drawing.Color>> handler = GCIndicatorNormalChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<System.Drawing.Color>(this.gcIndicatorNormal));
        }
        private void OnGCIndicatorInvertChange()
        {
            EventHandler<OneParamEventArg<System.Drawing.Color>> handler = GCIndicatorInvertChangeEvent;
            if (handler != null) handler(this, new OneParamEventArg<System.Drawing.Color>(this.gcIndicatorInvert));
        }

        /// <summary>
        /// Public so that TraceColor can raise its parent's trace events; the color and trace index
        /// come from the caller, not from this object's state.
        /// </summary>
        public void informParentTraceNormalChange(System.Drawing.Color traceColor, int traceNum)
        {
            EventHandler<TwoParamEventArgs<System.Drawing.Color, Int32>> handler = TraceNormalChangeEvent;
            if (handler != null) handler(this, new TwoParamEventArgs<System.Drawing.Color, Int32>(
                                                    traceColor,traceNum));
        }
        public void informParentTraceInvertChange(System.Drawing.Color traceColor, int traceNum)
        {
            EventHandler<TwoParamEventArgs<System.Drawing.Color, Int32>> handler = TraceInvertChangeEvent;
            if (handler != null) handler(this, new TwoParamEventArgs<System.Drawing.Color, Int32>(
                                                    traceColor, traceNum));
        }
        public void informParentMemTraceNormalChange(System.Drawing.Color traceColor, int traceNum)
        {
            EventHandler<TwoParamEventArgs<System.Drawing.Color, Int32>> handler = MemTraceNormalChangeEvent;
            if (handler != null) handler(this, new TwoParamEventArgs<System.Drawing.Color, Int32>(
                                                    traceColor,traceNum));            
        }
        public void informParentMemTraceInvertChange(System.Drawing.Color traceColor, int traceNum)
        {
            EventHandler<TwoParamEventArgs<System.Drawing.Color, Int32>> handler = MemTraceInvertChangeEvent;
            if (handler != null) handler(this, new TwoParamEventArgs<System.Drawing.Color, Int32>(
                                                    traceColor,traceNum));            
        }

        #endregion

        #region ISerializable Members
                
        /// <summary>
        /// Reads back what GetObjectData wrote, under the same key strings, including the capital G
        /// in BackGroundNormal and BackGroundInvert; renaming a key on either side makes stored
        /// data unreadable. SysCtrl is not among the keys. Fields are assigned directly, so no
        /// events fire.
        /// </summary>
        private SystemColorConfig(SerializationInfo info, StreamingContext context)
        {
            try
            {
                isInvertColor = info.GetBoolean("IsInvertColor");
                backgroundNormal = (System.Drawing.Color)info.GetValue("BackGroundNormal", typeof(System.Drawing.Color));
                backgroundInvert = (System.Drawing.Color)info.GetValue("BackGroundInvert", typeof(System.Drawing.Color));
                graticuleMainNormal = (System.Drawing.Color)info.GetValue("GraticuleMainNormal", typeof(System.Drawing.Color));
                graticuleMainInvert = (System.Drawing.Color)info.GetValue("GraticuleMainInvert", typeof(System.Drawing.Color));
                graticuleSubNormal = (System.Drawing.Color)info.GetValue("GraticuleSubNormal", typeof(System.Drawing.Color));
                graticuleSubInvert = (System.Drawing.Color)info.GetValue("GraticuleSubInvert", typeof(System.Drawing.Color));
                limitLineNormal = (System.Drawing.Color)info.GetValue("LimitLineNormal", typeof(System.Drawing.Color));
                limitLineInvert = (System.Drawing.Color)info.GetValue("LimitLineInvert", typeof(System.Drawing.Color));
                markerNormal = (System.Drawing.Color)info.GetValue("MarkerNormal", typeof(System.Drawing.Color));
                markerInvert = (System.Drawing.Color)info.GetValue("MarkerInvert", typeof(System.Drawing.Color));
                gcIndicatorNormal = (System.Drawing.Color)info.GetValue("GCIndicatorNormal", typeof(System.Drawing.Color));
                gcIndicatorInvert = (System.Drawing.Color)info.GetValue("GCIndicatorInvert", typeof(System.Drawing.Color));
                // The collection comes back with its TraceColor entries, but their parent and
                // trace index are not stored; TraceColorCollection.Parent is the member that sets
                // those links again.
                traceColors = (ITraceColorCollection)info.GetValue("TraceColors", typeof(ITraceColorCollection));
            }
            catch (Exception e)
            {
                // A missing key or a wrong type is logged, then rethrown with a bare throw, which
                // keeps the original stack trace, so deserialization still fails for the caller.
                MtELWrapper.WriteErrorToEventLog("Error in serialization of " +
                    "SystemColorConfig.", e);
                throw;
            }
        }
        /// <summary>
        /// Writes the flag, the twelve single colors and the trace collection; SysCtrl and event
        /// subscribers are not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("IsInvertColor", isInvertColor);
            info.AddValue("BackGroundNormal", backgroundNormal);
            info.AddValue("BackGroundInvert", backgroundInvert);
            info.AddValue("GraticuleMainNormal", graticuleMainNormal);
            info.AddValue("GraticuleMainInvert", graticuleMainInvert);
            info.AddValue("GraticuleSubNormal", graticuleSubNormal);
            info.AddValue("GraticuleSubInvert", graticuleSubInvert);
            info.AddValue("LimitLineNormal", limitLineNormal);
            info.AddValue("LimitLineInvert", limitLineInvert);
            info.AddValue("MarkerNormal", markerNormal);
            info.AddValue("MarkerInvert", markerInvert);
            info.AddValue("GCIndicatorNormal", gcIndicatorNormal);
            info.AddValue("GCIndicatorInvert", gcIndicatorInvert);
            info.AddValue("TraceColors", traceColors);
        }

        #endregion

        /// <summary>
        /// Copies the flag and all colors from another configuration through the public setters, so
        /// each value that differs raises its usual change event. A null clone returns with nothing
        /// changed. The loop count comes from this object's model, and the clone's TraceColors must
        /// hold at least that many entries.
        /// </summary>
        internal void InitializeFromClone(
            ISystemColorConfig clone, ISystemLimitController systemLimit)
        {
            if (clone == null)
                return;
      
            ISystemColorConfig cloneBase = (ISystemColorConfig)clone;
            this.IsInvertColor = cloneBase.IsInvertColor;
            this.BackgroundNormal = cloneBase.BackgroundNormal;
            this.BackgroundInvert = cloneBase.BackgroundInvert;
            this.GraticuleMainNormal = cloneBase.GraticuleMainNormal;
            this.GraticuleMainInvert = cloneBase.GraticuleMainInvert;
            this.GraticuleSubNormal = cloneBase.GraticuleSubNormal;
            this.GraticuleSubInvert = cloneBase.GraticuleSubInvert;
            this.LimitLineNormal = cloneBase.LimitLineNormal;
            this.LimitLineInvert = cloneBase.LimitLineInvert;
            this.MarkerNormal = cloneBase.MarkerNormal;
            this.MarkerInvert = cloneBase.MarkerInvert;
            this.GCIndicatorNormal = cloneBase.GCIndicatorNormal;
            this.GCIndicatorInvert = cloneBase.GCIndicatorInvert;

            int channels;
            switch (SysCtrl.NIVNAModel)
            {
                case MTEnum.NIVNAModel.PNA:
                    channels = 12;
                    break;

                case MTEnum.NIVNAModel.VNA6:
                    channels = 4;
                    break;

                default:
                    channels = 11;
                    break;
            }

            // Each entry is copied color by color into the existing TraceColor objects rather than
            // replaced, so their parent links and trace indices stay as they are.
            for (int i = 0; i < channels; i++)
            {
                this.TraceColors[i].TraceNormal = cloneBase.TraceColors[i].TraceNormal;
                this.TraceColors[i].TraceInvert = cloneBase.TraceColors[i].TraceInvert;
                this.TraceColors[i].MemTraceNormal = cloneBase.TraceColors[i].MemTraceNormal;
                this.TraceColors[i].MemTraceInvert = cloneBase.TraceColors[i].MemTraceInvert;
            }
            // Need to do last because there are change event handler listening on above change
            this.updateLimitLineColor(systemLimit); 

        }

    }

    /// <summary>
    /// Keeps one TraceColor per trace index in a list. The count is fixed at construction from the
    /// parent's instrument model, and the object-keyed indexer unboxes its key as an int.
    /// </summary>
    [Serializable()]
    internal class TraceColorCollection : ITraceColorCollection, ISerializable
    {

        /// <summary>
        /// An entry's position in this list is the trace index it reports in its change events.
        /// </summary>
        private List<ITraceColor> traceColorList = null;

        private List<ITraceColor> TraceColorList
        {
            set
            {
                traceColorList = value;
            }
            get
            {
                return traceColorList;
            }
        }

        private SystemColorConfig parent;
        /// <summary>
        /// Setting Parent links the first N entries to the new parent and renumbers them 0 to N-1,
        /// with N taken from the new parent's model; the list must hold at least N entries.
        /// Serialization stores neither the parent nor the trace index, so this setter is what
        /// restores them.
        /// </summary>
        public SystemColorConfig Parent
        {
            set
            {
                this.parent = value;

                int channels;
                switch (parent.SystemControl.NIVNAModel)
                {
                    case MTEnum.NIVNAModel.PNA:
                        channels = 12;
                        break;

                    case MTEnum.NIVNAModel.VNA6:
                        channels = 4;
                        break;

                    default:
                        channels = 11;
                        break;
                }

                for (int i = 0; i < channels; i++)
                {
                    ((TraceColor)traceColorList[i]).Parent = value;
                    ((TraceColor)traceColorList[i]).TraceNum = i;
                }
            }
            get
            {
                return this.parent;
            }
        }
        /// <summary>
        /// Builds N new TraceColor entries, where N is 12 for PNA, 4 for VNA6 and 11 otherwise.
        /// Each entry is tied to the given parent and numbered by its position, so the parent's
        /// SystemControl must already be set.
        /// </summary>
        public TraceColorCollection(SystemColorConfig parent)
        {
            this.TraceColorList = new List<ITraceColor>();
            int channels;
            
            switch (parent.SystemControl.NIVNAModel)
            {
                case MTEnum.NIVNAModel.PNA:
                    channels = 12;
                    break;

                case MTEnum.NIVNAModel.VNA6:
                    channels = 4;
                    break;

                default:
                    channels = 11;
                    break;
            }

            for (int i = 0; i < channels; i++)
            {
                TraceColorList.Add(new TraceColor(parent, i));
            }
        }

        #region ITraceColorCollection Members
        /// <summary>
        /// The key must be a boxed int: a boxed long or any other type throws InvalidCastException,
        /// and an index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list. The
        /// setter replaces an entry without changing its parent or trace index.
        /// </summary>
        public ITraceColor this[object key]
        {
            set
            {
                this.TraceColorList[(int)key] = value;
            }
            get
            {
                return this.TraceColorList[(int)key];
            }
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Restores only the list; the entries' parent links are left for the Parent setter.
        /// </summary>
        private TraceColorCollection(SerializationInfo info, StreamingContext context)
        {
            TraceColorList = (List<ITraceColor>)info.GetValue("TraceColorList", typeof(List<ITraceColor>));            
        }
        /// <summary>
        /// Stores the whole list under one key; each TraceColor in it is serialized through its own
        /// GetObjectData.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("TraceColorList", TraceColorList);            
        }
 
        #endregion
    }


    /// <summary>
    /// Holds the normal and inverted data and memory trace colors for one trace index, and reports
    /// each real change to its parent SystemColorConfig, which raises the matching event.
    /// </summary>
    [Serializable()]
    internal class TraceColor : ITraceColor, ISerializable
    {
        private SystemColorConfig parent;
        /// <summary>
        /// Zero-based position in the owning collection; it is sent with every change notification.
        /// </summary>
        private int traceNum;
        public int TraceNum
        {
            set
            {
                this.traceNum = value;
            }
            get
            {
                return this.traceNum;
            }
        }
        public SystemColorConfig Parent
        {
            set
            {
                this.parent = value;
            }
            get
            {
                return this.parent;
            }
        }

        /// <summary>
        /// These built-in colors are only starting values; the SystemColorConfig constructor
        /// overwrites all four for every entry it creates.
        /// </summary>
        private System.Drawing.Color traceNormal = System.Drawing.Color.Green;
        private System.Drawing.Color traceInvert = System.Drawing.Color.Yellow;
        private System.Drawing.Color memTraceNormal = System.Drawing.Color.LightGreen;
        private System.Drawing.Color memTraceInvert = System.Drawing.Color.LightYellow;

        public TraceColor(SystemColorConfig parent, int traceNum)
        {
            this.parent = parent;
            this.traceNum = traceNum;
        }

        #region ITraceColor Members

        /// <summary>
        /// A real change calls back into Parent, so Parent must be set before this setter runs;
        /// assigning the same color again makes no call.
        /// </summary>
        public System.Drawing.Color TraceNormal 
        { 
            set 
            { 
                if (this.traceNormal != value)
                {
                    this.traceNormal = value;
                    this.Parent.informParentTraceNormalChange(value, traceNum);
                }
            }
            get
            {
                return this.traceNormal;
            }
        }
        public System.Drawing.Color TraceInvert 
        {
            set 
            { 
                if (this.traceInvert != value)
                {
                    this.traceInvert = value;
                    this.Parent.informParentTraceInvertChange(value, traceNum);
                }
            }
            get
            {
                return this.traceInvert;
            }
        }
        public System.Drawing.Color MemTraceNormal 
        {
            set 
            { 
                if (this.memTraceNormal != value)
                {
                    this.memTraceNormal = value;
                    this.Parent.informParentMemTraceNormalChange(value, traceNum);
                }
            }
            get
            {
                return this.memTraceNormal;
            }
        }
        public System.Drawing.Color MemTraceInvert 
        {
            set 
            { 
                if (this.memTraceInvert != value)
                {
                    this.memTraceInvert = value;
                    this.Parent.informParentMemTraceInvertChange(value, traceNum);
                }
            }
            get
            {
                return this.memTraceInvert;
            }
        }

        #endregion

        #region ISerializable Members
        
        /// <summary>
        /// Restores the four colors only; parent and traceNum keep their defaults, null and 0,
        /// until TraceColorCollection.Parent sets them.
        /// </summary>
        private TraceColor(SerializationInfo info, StreamingContext context)
        {
            traceNormal = (System.Drawing.Color)info.GetValue("TraceNormal",
                                               typeof(System.Drawing.Color));
            traceInvert = (System.Drawing.Color)info.GetValue("TraceInvert",
                                               typeof(System.Drawing.Color));
            memTraceNormal = (System.Drawing.Color)info.GetValue("MemTraceNormal",
                                               typeof(System.Drawing.Color));
            memTraceInvert = (System.Drawing.Color)info.GetValue("MemTraceInvert",
                                               typeof(System.Drawing.Color));
        }
        /// <summary>
        /// Writes only the four colors, under the keys the serialization constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("TraceNormal", traceNormal);
            info.AddValue("TraceInvert", traceInvert);
            info.AddValue("MemTraceNormal", memTraceNormal);
            info.AddValue("MemTraceInvert", memTraceInvert);
        }

        #endregion
    }
}
