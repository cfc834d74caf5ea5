// Interfaces of ObneTec.PostProcessing.Calibration: sub sets.
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the cal sub set.</summary>
    public interface ICalSubSet
    {
    }

    /// <summary>Public contract of the cal sub set collection.</summary>
    public interface ICalSubSetCollection
    {
    }

    /// <summary>Public contract of the load type sub set.</summary>
    public interface ILoadTypeSubSet
    {
    }

    /// <summary>Public contract of the load type sub set collection.</summary>
    public interface ILoadTypeSubSetCollection
    {
    }

    /// <summary>Public contract of the TFR cal sub set.</summary>
    public interface ITFRCalSubSet
    {
    }

    /// <summary>Public contract of the TFR cal sub set collection.</summary>
    public interface ITFRCalSubSetCollection
    {
    }

    /// <summary>Public contract of the two port cal sub set.</summary>
    public interface ITwoPortCalSubSet
    {
    }

    /// <summary>Public contract of the two port cal sub set collection.</summary>
    public interface ITwoPortCalSubSetCollection
    {
    }
}
