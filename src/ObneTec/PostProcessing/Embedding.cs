// Interfaces of ObneTec.PostProcessing: embedding.
using CenterSpace.NMath.Core;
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
        /// <summary>Gets or sets the cal port.</summary>
        ObneTec.MTEnum.CalPort CalPort { get; set; }

        /// <summary>Gets or sets the cap1.</summary>
        double Cap1 { get; set; }

        /// <summary>Gets or sets the circuit type.</summary>
        ObneTec.MTEnum.CircuitType CircuitType { get; set; }

        /// <summary>Gets or sets the embed type.</summary>
        ObneTec.MTEnum.EmbedType EmbedType { get; set; }

        /// <summary>Gets or sets the impedance even.</summary>
        double ImpedanceEven { get; set; }

        /// <summary>Gets or sets the impedance odd.</summary>
        double ImpedanceOdd { get; set; }

        /// <summary>Gets or sets the ind1.</summary>
        double Ind1 { get; set; }

        /// <summary>Gets the is S4 p terms ignore.</summary>
        IDictionary<MTEnum.SparamSXPEnum, bool> IsS4PTermsIgnore { get; }

        /// <summary>Gets or sets the is swap port.</summary>
        bool IsSwapPort { get; set; }

        /// <summary>Gets or sets the length.</summary>
        double Length { get; set; }

        /// <summary>Gets or sets the line impedance.</summary>
        double LineImpedance { get; set; }

        /// <summary>Gets or sets the line loss.</summary>
        double LineLoss { get; set; }

        /// <summary>Gets or sets the loss even.</summary>
        double LossEven { get; set; }

        /// <summary>Gets or sets the loss odd.</summary>
        double LossOdd { get; set; }

        /// <summary>Gets or sets the ref frequency.</summary>
        double RefFrequency { get; set; }

        /// <summary>Gets or sets the rel dielectric.</summary>
        double RelDielectric { get; set; }

        /// <summary>Gets or sets the rel dieletric even.</summary>
        double RelDieletricEven { get; set; }

        /// <summary>Gets or sets the rel dieletric odd.</summary>
        double RelDieletricOdd { get; set; }

        /// <summary>Gets or sets the resistance.</summary>
        double Resistance { get; set; }

        /// <summary>Gets or sets the S2 p file spec.</summary>
        string S2PFileSpec { get; set; }

        /// <summary>Gets or sets the S4 p file spec.</summary>
        string S4PFileSpec { get; set; }

        /// <summary>Gets or sets the S4 p ports assignment.</summary>
        IDictionary<MTEnum.PortNumberEnum, MTEnum.PortNumberEnum> S4PPortsAssignment { get; set; }

        /// <summary>Gets or sets the S4 p transmission term set to.</summary>
        ushort S4PTransmissionTermSetTo { get; set; }
    }

    /// <summary>Public contract of the embedding deembedding.</summary>
    public interface IEmbeddingDeembedding
    {
        /// <summary>Gets or sets the embed list.</summary>
        List<IEdeCircuit> EmbedList { get; set; }

        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets or sets the is S4 p terms ignore.</summary>
        IDictionary<SparamSXPEnum, bool> IsS4PTermsIgnore { get; set; }

        /// <summary>Gets or sets the S4 p ports assignment.</summary>
        IDictionary<PortNumberEnum, PortNumberEnum> S4PPortsAssignment { get; set; }

        /// <summary>Save new cal.</summary>
        void SaveNewCal();

        /// <summary>Saves the circuit list to a file.</summary>
        void SaveCircuits(string path);

        /// <summary>Recalls the circuit list from a file and turns embedding on.</summary>
        void RecallCircuits(string path);

        /// <summary>Gets a blank circuit to fill in and add to the embed list.</summary>
        IEdeCircuit GetBlankCircuit();

        /// <summary>Gets or sets the saved coef col.</summary>
        IRFCalCoefficientCollection SavedCoefCol { get; set; }
    }

    /// <summary>Public contract of the impedance transformation.</summary>
    public interface IImpedanceTransformation
    {
        /// <summary>Gets the impedance ports.</summary>
        IImpedanceTransformationPortCollection ImpedancePorts { get; }

        /// <summary>Gets or sets the is apply.</summary>
        bool IsApply { get; set; }

        /// <summary>Gets the allow to be turn on.</summary>
        bool AllowToBeTurnOn { get; }
    }

    /// <summary>Public contract of the impedance transformation port.</summary>
    public interface IImpedanceTransformationPort
    {
        /// <summary>Gets the port.</summary>
        ObneTec.MTEnum.PortNumberEnum Port { get; }

        /// <summary>Gets or sets the reactive.</summary>
        double Reactive { get; set; }

        /// <summary>Gets or sets the resistive.</summary>
        double Resistive { get; set; }
    }

    /// <summary>Public contract of the impedance transformation port collection.</summary>
    public interface IImpedanceTransformationPortCollection
    {
        /// <summary>Gets or sets the active port.</summary>
        MTEnum.PortNumberEnum ActivePort { get; set; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Gets the item at the given key.</summary>
        ObneTec.PostProcessing.IImpedanceTransformationPort this[MTEnum.PortNumberEnum key] { get; }
    }
}
