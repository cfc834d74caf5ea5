/*
 * Mirrors the channel action layout for post-processing: per-application processing objects in a
 * dictionary, three named slots and a settable active one, each holding nine post-processing
 * controls.
 */
using System.Collections.Generic;
using ObneTec;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.HardwareAbstraction;
using VallaLio.Impl.PostProcessing;

namespace VallaLio.Impl.PostProcessing
{
    internal interface IIChannelPostProcessing
    {
        IIChannelProcessingObjects ActiveProcessingApp { get; set; }
        /// <summary>
        /// A dictionary holds at most one entry per application, and setting an existing key
        /// replaces its entry.
        /// </summary>
        IDictionary<MTEnum.ApplicationEnum, IIChannelProcessingObjects> ProcessingAppObjects { get; }

        IIChannelProcessingObjects TrProcessingObjects { get; set; }
        IIChannelProcessingObjects HarmProcessingObjects { get; set; }
        IIChannelProcessingObjects IMDProcessingObjects { get; set; }
    }

    internal interface IIChannelProcessingObjects
    {
        /// <summary>
        /// These nine slots share the element type of IIActionClass.ProcessingQueue, so any of them
        /// can be enqueued there.
        /// </summary>
        IIPostProcessingControl FactoryRcvrCal { get; set; }
        IIPostProcessingControl SParameter { get; set; }
        IIPostProcessingControl Averaging { get; set; }
        IIPostProcessingControl UsrRcvrCal { get; set; }
        IIPostProcessingControl RFCal { get; set; }
        IIPostProcessingControl EmbeddingDeembedding { get; set; }
        IIPostProcessingControl ReferencePlane { get; set; }
        IIPostProcessingControl ImpedTransformation { get; set; }
        IIPostProcessingControl TraceProcessing { get; set; }
    }
}
