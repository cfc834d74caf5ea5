/*
 * Abstract serializable base for post-processing controls built from an action object, with an
 * empty, overridable Interpolate step.
 */
using System;
using VallaLio.Impl.ActionClass;
using Rendalor.Calibration;
using ObneTec;

namespace VallaLio.Impl.PostProcessing
{
    [Serializable]
    internal abstract class RcvrCalBase : PostProcessingControlBase, IIPostProcessingControl
    {
        internal virtual void Interpolate()
 {
 }
 
        public RcvrCalBase(IIActionClass action)
            : base(action)
        {
        }
    }
}
