/*
 * Keeps action objects per application in a dictionary, with three named slots and a settable
 * active one, and declares a sweep-keyed collection of measurement parameters.
 */
using System;
using System.Collections.Generic;
using ObneTec;

namespace VallaLio.Impl.ActionClass
{
    internal interface IChannelActions
    {
        IIActionClass ActiveAppActionObj { get; set; }

        IDictionary<MTEnum.ApplicationEnum, IIActionClass> ActionsObj { get; }

        IIActionClass TrActionObj { get; set; }
        IIActionClass HarmActionObj { get; set; }
        IIActionClass ImdActionObj { get; set; }
    }

    public interface IDSPMeasParamCollection
    {
        int Count { get; }
        AC_ManagedDspTypes.DspConst.MEAS_PARAM this[AC_ManagedDspTypes.DspConst.SWEEP_NUM_TYPE key] { get; set; }

        /// <summary>
        /// Because GetEnumerator is declared here, foreach works on this collection even though it
        /// does not implement IEnumerable&lt;T&gt;.
        /// </summary>
        IEnumerator<AC_ManagedDspTypes.DspConst.MEAS_PARAM> GetEnumerator();

        AC_ManagedDspTypes.DspConst.SWEEP_NUM_TYPE Index { get; set; }
    }
}
