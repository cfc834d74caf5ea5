/*
 * Runs the trace post-processing pass for a channel: a mixed-mode transform through the channel's
 * BaseCal module, then each displayed trace's own processing controller. The traces are treated as
 * displayed ones first; the mixed-mode step and the parameterless pass stop at the first trace
 * that is not displayed. Failures are written to the event log and rethrown, except that the
 * parameterless pass logs and swallows a mixed-mode failure so per-trace processing still runs.
 */
using System;
using ObneTec;
using Rendalor.Calibration;
using VallaLio.Impl.ActionClass;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable]
    internal class TracesPostProcessing : PostProcessingControlBase
    {
        #region Constructor

        public TracesPostProcessing(IIActionClass action)
            : base(action)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Calibration module taken from the channel components; when it is null, the mixed-mode
        /// step returns without doing anything.
        /// </summary>
        BaseCal BaseCal
        {
            get
            {
                return ChannelComponents.BaseCalModule;
            }
        }

        #endregion Properties

        #region Methodes

        void PerformMixedModeProcessing()
        {
            try
            {
                if (this.BaseCal == null)
                {
                    return;
                }
                ITraceCollection traces = this.TraceCollection;
                for (int ii = 0; ii < traces.NumberOfDisplayTrace; ii++)
                {
                    // Stops at the first non-displayed trace instead of skipping it, so displayed
                    // traces after it get no transform.
                    if (!traces[ii].IsDisplay)
                    {
                        break;
                    }
                    IResponse resp = traces[ii].Response;
                    // Holds the trace's response lock across the type check and the transform; the
                    // finally block releases it even when the transform throws.
                    System.Threading.Monitor.Enter(resp);
                    try
                    {
                        if (traces[ii].Response is MixedModeResponse)
                        {
                            IResponseSetting mixMode = (IResponseSetting)traces[ii].Response;
                            MTEnum.ResponseEnum paramName = mixMode.ParamName;
                            IMixedModeResponse mm = traces[ii].MixedMode;
                            // The transform is addressed by the trace index ii, not by the
                            // response object.
                            this.BaseCal.PerformMixedModeTransform(ii);
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(resp);
                    }
                }
            }
            catch (Exception Ex)
            {
                MtELWrapper.WriteInfoToEventLog("Exception in RFCalibrator.PerformMixedModeProcessing: ", Ex);
                throw Ex;
            }
        }

        public override void PerformProcessing()
        {
            try
            {
                try
                {
                // The inner try keeps a mixed-mode failure from stopping the trace loop below.
                PerformMixedModeProcessing();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog("Exception caught in PerformMixedModeProcessing TracesPostProcessing.cs.", ex);
                }
                foreach (Trace trace in this.TraceCollection)
                {
                    if (!trace.IsDisplay)
                    {
                        break;
                    }
                    // Without time domain the controller runs over its default range; with time
                    // domain, PerformTD runs 0 to ApplicationNumPoints - 1 with false as third
                    // argument, otherwise the same range runs only when CreateGateOrTDInit returns
                    // true (401 points gives 0 to 400); if neither holds the trace is skipped.
                    if (!trace.TimeDomainIsApply)
                    {
                        trace.TracePostProcessingController.Execute();

                    }
                    else if (((TimeDomain)trace.TimeDomain).PerformTD)
                    {
                        trace.TracePostProcessingController.Execute(0, ProcessingParams.ApplicationNumPoints - 1, false);
                    }
                    else if (((TimeDomain)trace.TimeDomain).CreateGateOrTDInit())
                    {
                        trace.TracePostProcessingController.Execute(0, ProcessingParams.ApplicationNumPoints-1);
                    }
                }
            }
            catch (Exception Ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in PerformProcessing of TracesPostProcessing.cs.", Ex);
                throw Ex;
            }
        }



        public void PerformProcessing(int start, int stop)
        {
            try
            {
                PerformMixedModeProcessing();
                foreach (Trace trace in this.TraceCollection)
                {
                    // Here non-displayed traces are skipped and the loop continues, and a
                    // mixed-mode failure is not caught separately, unlike the parameterless
                    // overload.
                    if (trace.IsDisplay)
                    {
                        trace.TracePostProcessingController.Execute(start, stop, false);
                        
                    }
                }
            }
            catch (Exception Ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in PerformProcessing of TracesPostProcessing.cs.", Ex);
                throw Ex;
            }
        }

        #endregion Methodes
    }
}
