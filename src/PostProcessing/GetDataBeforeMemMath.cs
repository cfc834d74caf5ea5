/*
 * Works out the sample range that trace post-processing covers before the memory and math steps,
 * using the parent trace's own processing objects. The constructor binds the block to a parent
 * trace, copies its trace number and sets IsATraceProcessing. StartProcessIndex and
 * StopProcessIndex use the same order of priority. An active MFGC comes first. Next, a Delay graph
 * with first-order group delay uses the smoothing range if smoothing is on, or the group-delay
 * range otherwise. In every other case the smoothing range is used if smoothing is on. When none
 * of these applies, the base class range stands, and PerformProcessing changes no data.
 */
using System.Linq;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    internal class GetDataBeforeMemMath : PostProcessingControlBase
    {
        #region member variables and properties
        private MTEnum.TraceEnum traceNum;
        /// <summary>
        /// The trace whose MFGC, smoothing and group-delay objects decide the processing range.
        /// </summary>
        private IIParentTrace parentTrace;

        internal IIParentTrace ParentTrace
        {
            get { return parentTrace; }
            set { parentTrace = value; }
        }

        public MTEnum.TraceEnum TraceNum
        {
            get { return traceNum; }
            set { traceNum = value; }
        }
        #endregion

        /// <summary>
        /// The base constructor reads parent.ActionClass, so a null parent throws before any field
        /// is set.
        /// </summary>
        public GetDataBeforeMemMath(IIParentTrace parent)
            : base(parent.ActionClass)
        {
            this.parentTrace = parent;
            #region trace reference
            this.TraceNum = parent.TraceNum;
            #endregion

            this.IsATraceProcessing = true;
        }

        public override int StartProcessIndex
        {
            get
            {
                int returnStart = base.StartProcessIndex;
                // MFGC is checked for null before IsOn, so a trace without an MFGC object falls
                // through to the delay and smoothing rules. Example: with MFGC on and a
                // DisplayStart of 10, the result is 10 whatever the smoothing state.
                if ((parentTrace.MFGC) != null && (parentTrace.MFGC.IsOn) == true)
                {
                    returnStart = parentTrace.MFGC.DisplayStart;
                }
                else
                {
                    if (parentTrace.GraphType == MTEnum.GraphTypeEnum.Delay)
                    {
                        // With first-order group delay, the group-delay range is used whenever
                        // smoothing is off, without checking whether group delay itself is on.
                        if (parentTrace.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.First)
                        {
                            if (parentTrace.Smoothing.IsOn)
                            {
                                //set the start index less equal to the delay object if on
                                returnStart = parentTrace.Smoothing.DisplayStart;
                            }
                            else
                            {
                                //set the start index less equal to the smoothing object if on
                                returnStart = parentTrace.GroupDelay.DisplayStart;
                            }
                        }
                        else
                        {
                            // just the smoooothing
                            if (parentTrace.Smoothing.IsOn)
                            {
                                returnStart = parentTrace.Smoothing.DisplayStart;
                            }
                        }
                    }
                    else
                    {
                        //only the smoooothing
                        if (parentTrace.Smoothing.IsOn)
                        {
                            returnStart = parentTrace.Smoothing.DisplayStart;
                        }
                    }
                }


                return returnStart;
            }
        }
        public override int StopProcessIndex
        {
            get
            {
                // This mirrors StartProcessIndex branch for branch, so both ends of the range come
                // from the same object.
                int returnStop = base.StopProcessIndex;

                if ((parentTrace.MFGC != null) && (parentTrace.MFGC.IsOn) == true)
                {
                    returnStop = parentTrace.MFGC.DisplayStop;
                }
                else
                {
                    if (parentTrace.GraphType == MTEnum.GraphTypeEnum.Delay)
                    {
                        if (parentTrace.GroupDelayOrder == MTEnum.GroupDelayOrderTypeEnum.First)
                        {
                            if (parentTrace.Smoothing.IsOn)
                            {
                                //set the start index less equal to the delay object if on
                                returnStop = parentTrace.Smoothing.DisplayStop;
                            }
                            else
                            {
                                //set the start index less equal to the smoothing object if on
                                returnStop = parentTrace.GroupDelay.DisplayStop;
                            }
                        }
                        else
                        {
                            // just the smoooothing
                            if (parentTrace.Smoothing.IsOn)
                            {
                                returnStop = parentTrace.Smoothing.DisplayStop;
                            }
                        }

                    }
                    else
                    {
                        //only the smoooothing
                        if (parentTrace.Smoothing.IsOn)
                        {
                            returnStop = parentTrace.Smoothing.DisplayStop;
                        }
                    }
                }

                return returnStop;
            }
        }

        /// <summary>
        /// Leaves every buffer untouched; what this block adds is the index range above.
        /// </summary>
        public override void PerformProcessing()
        {
        }

    }
}
