// Interfaces of ObneTec: RF cal coefficients.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using System;
using System.Collections.Generic;

namespace ObneTec
{
    /// <summary>Public contract of the RF cal coefficient.</summary>
    public interface IRFCalCoefficient
    {
        /// <summary>Gets or sets the data value.</summary>
        List<CenterSpace.NMath.Core.FloatComplex> DataValue { set; get; }
    }

    /// <summary>Public contract of the RF cal coefficient collection.</summary>
    public interface IRFCalCoefficientCollection
    {
        /// <summary>Gets the cal info.</summary>
        ObneTec.IHardwareCalStatus CalInfo { get; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Gets the frequency list.</summary>
        List<double> FrequencyList { get; }

        /// <summary>Gets or sets the num points.</summary>
        int NumPoints { get; set; }

        /// <summary>Gets or sets the item at the given key.</summary>
        ObneTec.IRFCalCoefficient this[ObneTec.MTEnum.ErrorTerms key] { get; set; }
    }
}
