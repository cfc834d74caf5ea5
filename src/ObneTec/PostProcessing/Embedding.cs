// Interfaces of ObneTec.PostProcessing: embedding.
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing
{
    /// <summary>Public contract of the ede circuit.</summary>
    public interface IEdeCircuit
    {
    }

    /// <summary>Public contract of the embedding deembedding.</summary>
    public interface IEmbeddingDeembedding
    {
    }

    /// <summary>Public contract of the impedance transformation.</summary>
    public interface IImpedanceTransformation
    {
    }

    /// <summary>Public contract of the impedance transformation port.</summary>
    public interface IImpedanceTransformationPort
    {
    }

    /// <summary>Public contract of the impedance transformation port collection.</summary>
    public interface IImpedanceTransformationPortCollection
    {
    }
}
