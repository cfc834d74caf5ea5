/*
 * Base for post-processing blocks that can be linked into a chain through NextProcessingBlock.
 * Execute records the index range and runs the block's own processing: the range-taking overload
 * for TracesPostProcessing, PerformProcessing otherwise. It then passes the same range to the next
 * block and finally stores the stop index as LastProcessedIndex. Processing parameters and the
 * trace collection are fetched lazily from ChannelComponents when they were not set explicitly.
 * AddToProcessQueue flags the owning action class for regeneration and enqueues the block,
 * skipping blocks already queued unless a whole-sweep regeneration is requested.
 */
using System;
using System.Linq;

using VallaLio.Impl;
using ObneTec.PostProcessing;

using VallaLio.Impl.ActionClass;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable()]
    internal abstract class PostProcessingControlBase : IIPostProcessingControl, IPostProcessing
    {
        #region Private Variables
        protected IPostProcessingParam processingParams;
        protected ITraceCollection traceCollection;

        protected bool isOn = false;

        protected IIApplicationAccessPoint channelComponents;
        private EventHandler isOnChanged;

        /// <summary>
        /// This is null when the parameterless constructor is used, so AppName, ChanNum and
        /// AddToProcessQueue need ActionClass assigned first.
        /// </summary>
        private IIActionClass actionClass;

        private int lastProcessedIndex;
        private int startProcessIndex;
        private int stopProcessIndex;

        private IIPostProcessingControl nextProcessingBlock;
        private bool addToProcessingQueue;
        private bool isTracePostProcessing;
        
        #endregion Private Variables

        public abstract void PerformProcessing();

        #region Public Member
        public virtual event EventHandler IsOnChangedEvent
        {
            // MethodImplOptions.Synchronized locks on the instance, so concurrent subscriptions do
            // not overwrite each other.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                isOnChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.isOnChanged -= value;
            }
        }
        #endregion Public Properities

        #region Constructors
        public PostProcessingControlBase(VallaLio.Impl.ActionClass.IIActionClass actionClass)
        {
            this.actionClass = actionClass;
        }

        public PostProcessingControlBase()
        {
            
        }
        #endregion

        #region Properties
        public int LastProcessedIndex
        {
            get { return lastProcessedIndex; }
            set { this.lastProcessedIndex = value; }
        }

        public ObneTec.MTEnum.ApplicationEnum AppName
        {
            get { return this.ActionClass.AppName; }
        }

        public ObneTec.MTEnum.ChannelEnum ChanNum
        {
            get { return this.ActionClass.ChannelNumber; }
        }

        public IPostProcessingParam ProcessingParams
        {
            get
            {
                // The value is cached after the first read, so later changes in ChannelComponents
                // are not seen unless the setter assigns a new value. ChannelComponents must be
                // set before this first read.
                if (this.processingParams == null)
                {
                    this.processingParams = this.ChannelComponents.PostProcessingParam;
                }

                return processingParams;
            }
            set
            {
                this.processingParams = value;
            }
        }

        public virtual IIActionClass ActionClass
        {
            get { return this.actionClass; }
            internal set { this.actionClass = value; }
        }

        public ObneTec.ITraceCollection TraceCollection
        {
            get 
            {
                if(this.traceCollection == null)
                {
                    this.traceCollection = this.ChannelComponents.TraceCollection;
                }

                return this.traceCollection; 
            }
            set { this.traceCollection = value; }
        }

        /// <summary>
        /// Every block in the chain receives the same start and stop indices. Example: Execute(0,
        /// 200) on block A linked to B runs A, then calls B's Execute with 0 and 200, and only
        /// after that returns sets A's LastProcessedIndex to 200.
        /// </summary>
        public void Execute(int startIndex, int stopIndex)
        {
            this.StartProcessIndex = startIndex;
            this.StopProcessIndex = stopIndex;
            if (this is TracesPostProcessing)
                ((TracesPostProcessing)this).PerformProcessing(startIndex, stopIndex);
            else
                this.PerformProcessing();
            if (this.NextProcessingBlock != null)
            {
                this.NextProcessingBlock.Execute(startIndex, stopIndex);
            }

            // This reads the StopProcessIndex property rather than the argument, so a derived
            // override of that property decides the recorded value.
            this.LastProcessedIndex = this.StopProcessIndex;
        }

        public void Execute(int startIndex, int stopIndex, bool executeNextBlock)
        {
            this.StartProcessIndex = startIndex;
            this.StopProcessIndex = stopIndex;
            if (this is TracesPostProcessing)
                ((TracesPostProcessing)this).PerformProcessing(startIndex, stopIndex);
            else
                this.PerformProcessing();
            // With executeNextBlock false, the chain ends at this block.
            if (executeNextBlock && this.NextProcessingBlock != null)
            {
                this.NextProcessingBlock.Execute(startIndex, stopIndex);
            }

            this.LastProcessedIndex = this.StopProcessIndex;
        }

        /// <summary>
        /// The range comes from ProcessingParams. This overload calls the parameterless
        /// PerformProcessing even on a TracesPostProcessing instance and never runs
        /// NextProcessingBlock.
        /// </summary>
        public void Execute() 
        {
            this.StartProcessIndex = this.ProcessingParams.StartIndex;
            this.StopProcessIndex = this.ProcessingParams.StopIndex;

            this.PerformProcessing();

            this.LastProcessedIndex = this.StopProcessIndex;
        }

        public IIApplicationAccessPoint ChannelComponents
        {
            get { return this.channelComponents; }
            set { this.channelComponents = value; }
        }

        protected ISystemControl SysCtrl
        {
            get
            {
                return this.ChannelComponents.SysControl;
            }
        }

        protected ISystemConfiguration SysConfig
        {
            get
            {
                return this.SysCtrl.Configuration;
            }
        }

        public virtual bool IsOn
        {
            get
            {
                return this.isOn;
            }
            set
            {
                // The event fires on every assignment, even when the value is unchanged, and
                // carries the new value in a OneParamEventArg<bool>.
                isOn = value;

                if (isOnChanged != null)
                    // invoke member function IsOnChangedEvent
                    isOnChanged(this, new OneParamEventArg<bool>(value));
            }
        }

        public virtual int StartProcessIndex
        {
            get
            {
                return startProcessIndex;
            }
            set
            {
                this.startProcessIndex = value;
            }
        }

        public virtual int StopProcessIndex
        {
            get
            {
                return stopProcessIndex;
            }
            set
            {
                this.stopProcessIndex = value;
                
            }
        }

        public IIPostProcessingControl NextProcessingBlock
        {
            get { return this.nextProcessingBlock; }
            set { this.nextProcessingBlock = value; }
        }

        public bool IsAddToProcessingQueue
        {
            get { return this.addToProcessingQueue; }
            set { this.addToProcessingQueue = value; }
        }

        public void AddToProcessQueue(bool regenerateWholeSweep)
        {
            // Add incase only one trace is to be regenerate or all the traces need to be regenerated.
            if (!ChannelComponents.SysControl.InitializationPhase)
            {
                // Example: two calls with false enqueue the block once, because the second call
                // finds IsAddToProcessingQueue already true. A call with true enqueues it again
                // even if it is already queued. This code only ever sets the flag to true.
                if (!this.IsAddToProcessingQueue || regenerateWholeSweep)
                {
                    // This will skip the regeneration of action class in case already ordered from layer's.
                    if (!this.ActionClass.RegenerateWholeSweep)
                    {
                        // This will lead to regeneration of all traces
                        this.ActionClass.RegenerateWholeSweep = regenerateWholeSweep;
                    }

                    this.ActionClass.WaitForRegeneratePC = true;

                    this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.RegeneratePCFromZero);

                    //To run PCUpdate asynchronously
                    this.ActionClass.ProcessingQueue.Enqueue(this);
                    this.IsAddToProcessingQueue = true;

                    this.ActionClass.SettingChanges();
                }
            }
        }

        public bool IsATraceProcessing
        {
            get
            {
                return isTracePostProcessing;
            }
            set { isTracePostProcessing = value; }
        }
        #endregion Properties
    }
}
