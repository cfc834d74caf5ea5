// Interfaces of ObneTec.PostProcessing.Calibration: sub sets.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the cal sub set.</summary>
    public interface ICalSubSet
    {
        /// <summary>Gets or sets the cal type.</summary>
        CalTypeSubSet CalType { get; set; }

        /// <summary>Gets the is used.</summary>
        bool IsUsed { get; }

        /// <summary>Gets or sets the port selection.</summary>
        CalPort PortSelection { get; set; }

        /// <summary>Gets the cal num.</summary>
        CalNum CalNum { get; }

        /// <summary>Gets the complete needed measurement.</summary>
        bool CompleteNeededMeasurement { get; }

        /// <summary>Check if reflection measurement complete for12 term.</summary>
        bool CheckIfReflectionMeasurementCompleteFor12Term();

        /// <summary>Check if reflective measurement complete for12 term lrx.</summary>
        bool CheckIfReflectiveMeasurementCompleteFor12TermLRX();

        /// <summary>Check if has any measurement done.</summary>
        bool CheckIfHasAnyMeasurementDone();
    }

    /// <summary>Public contract of the cal sub set collection.</summary>
    public interface ICalSubSetCollection
    {
        /// <summary>Get enumerator.</summary>
        IEnumerator<ICalSubSet> GetEnumerator();

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Set cal sub set type.</summary>
        void SetCalSubSetType(CalNum calNum, CalPort port, CalTypeSubSet type);
    }

    /// <summary>Public contract of the load type sub set.</summary>
    public interface ILoadTypeSubSet
    {
        /// <summary>Gets the cal num.</summary>
        ObneTec.MTEnum.CalNum CalNum { get; }

        /// <summary>Gets or sets the load type.</summary>
        ObneTec.MTEnum.LoadType LoadType { get; set; }
    }

    /// <summary>Public contract of the load type sub set collection.</summary>
    public interface ILoadTypeSubSetCollection
    {
        /// <summary>Get appropriate load type given port.</summary>
        ObneTec.MTEnum.LoadType GetAppropriateLoadTypeGivenPort(ObneTec.MTEnum.PortNumberEnum port);

        /// <summary>Gets the item at the given key.</summary>
        ObneTec.PostProcessing.Calibration.ILoadTypeSubSet this[ObneTec.MTEnum.CalNum key] { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ILoadTypeSubSet> GetEnumerator();
    }

    /// <summary>Public contract of the TFR cal sub set.</summary>
    public interface ITFRCalSubSet
    {
        /// <summary>Gets or sets the cal type.</summary>
        MTEnum.TFRCalType CalType { get; set; }

        /// <summary>Gets the is used.</summary>
        bool IsUsed { get; }

        /// <summary>Gets the key.</summary>
        MTEnum.TransmissionPort Key { get; }
    }

    /// <summary>Public contract of the TFR cal sub set collection.</summary>
    public interface ITFRCalSubSetCollection
    {
        /// <summary>Gets the collection.</summary>
        IDictionary<ObneTec.MTEnum.TransmissionPort, ObneTec.PostProcessing.Calibration.ITFRCalSubSet> Collection { get; }

        /// <summary>Set port to use and cal type.</summary>
        void SetPortToUseAndCalType(ObneTec.MTEnum.TransmissionPort t, ObneTec.MTEnum.TFRCalType c);

        /// <summary>Gets the item at the given key.</summary>
        ObneTec.PostProcessing.Calibration.ITFRCalSubSet this[ObneTec.MTEnum.TransmissionPort key] { get; }
    }

    /// <summary>Public contract of the two port cal sub set.</summary>
    public interface ITwoPortCalSubSet
    {
        /// <summary>Gets the cal num.</summary>
        ObneTec.MTEnum.CalNum CalNum { get; }

        /// <summary>Gets or sets the cal type.</summary>
        ObneTec.MTEnum.TwoPortCalType CalType { get; set; }

        /// <summary>Gets the is used.</summary>
        bool IsUsed { get; }

        /// <summary>Gets or sets the load type.</summary>
        ObneTec.MTEnum.LoadType LoadType { get; set; }

        /// <summary>Gets or sets the port selection.</summary>
        ObneTec.MTEnum.TransmissionPort PortSelection { get; set; }
    }

    /// <summary>Public contract of the two port cal sub set collection.</summary>
    public interface ITwoPortCalSubSetCollection
    {
        /// <summary>Set cal a port.</summary>
        void SetCalAPort(ObneTec.MTEnum.TransmissionPort port);

        /// <summary>Set cal b is used.</summary>
        void SetCalBIsUsed(bool val);

        /// <summary>Gets the item at the given key.</summary>
        ObneTec.PostProcessing.Calibration.ITwoPortCalSubSet this[ObneTec.MTEnum.CalNum key] { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ITwoPortCalSubSet> GetEnumerator();
    }
}
