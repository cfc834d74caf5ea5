// Interfaces of ObneTec.PostProcessing.Calibration: cal models.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the cal model.</summary>
    public interface ICalModel
    {
        /// <summary>Gets or sets the color.</summary>
        CalKitColor Color { get; set; }

        /// <summary>Gets or sets the is load S1 p.</summary>
        bool IsLoadS1P { get; set; }

        /// <summary>Gets or sets the is old model.</summary>
        bool IsOldModel { get; set; }

        /// <summary>Gets or sets the label.</summary>
        string Label { get; set; }

        /// <summary>Gets or sets the length.</summary>
        double Length { get; set; }

        /// <summary>Gets or sets the S1 p file path.</summary>
        string S1PFilePath { get; set; }

        /// <summary>Gets or sets the serial number.</summary>
        string SerialNumber { get; set; }

        /// <summary>Gets or sets the type.</summary>
        StdType Type { get; set; }
    }

    /// <summary>Public contract of the load model.</summary>
    public interface ILoadModel : ICalModel
    {
        /// <summary>Gets or sets the capacitance.</summary>
        double Capacitance { get; set; }

        /// <summary>Gets or sets the capacitance1.</summary>
        double Capacitance1 { get; set; }

        /// <summary>Gets or sets the capacitance2.</summary>
        double Capacitance2 { get; set; }

        /// <summary>Gets or sets the capacitance3.</summary>
        double Capacitance3 { get; set; }

        /// <summary>Gets or sets the inductance0.</summary>
        double Inductance0 { get; set; }

        /// <summary>Gets or sets the inductance1.</summary>
        double Inductance1 { get; set; }

        /// <summary>Gets or sets the inductance2.</summary>
        double Inductance2 { get; set; }

        /// <summary>Gets or sets the inductance3.</summary>
        double Inductance3 { get; set; }

        /// <summary>Gets or sets the length1.</summary>
        double Length1 { get; set; }

        /// <summary>Gets or sets the length2.</summary>
        double Length2 { get; set; }

        /// <summary>Gets or sets the length3.</summary>
        double Length3 { get; set; }

        /// <summary>Gets or sets the line imped.</summary>
        double LineImped { get; set; }

        /// <summary>Gets or sets the resistance.</summary>
        double Resistance { get; set; }
    }

    /// <summary>Public contract of the load model collection.</summary>
    public interface ILoadModelCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ILoadModel this[PortNumberEnum key] { get; set; }
    }

    /// <summary>Public contract of the micro strip kit.</summary>
    public interface IMicroStripKit : ICalKit
    {
        /// <summary>Gets or sets the effective dielectric.</summary>
        double EffectiveDielectric { get; set; }

        /// <summary>Raised on effective dielectric event.</summary>
        event EventHandler EffectiveDielectricEvent;

        /// <summary>Gets or sets the impedance.</summary>
        double Impedance { get; set; }

        /// <summary>Raised on impedance event.</summary>
        event EventHandler ImpedanceEvent;

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.MicrostripKitId KitId { get; set; }

        /// <summary>Gets or sets the strip width.</summary>
        double StripWidth { get; set; }

        /// <summary>Raised on strip width event.</summary>
        event EventHandler StripWidthEvent;

        /// <summary>Gets or sets the substrate dielectric.</summary>
        double SubstrateDielectric { get; set; }

        /// <summary>Raised on substrate dielectric event.</summary>
        event EventHandler SubstrateDielectricEvent;

        /// <summary>Gets or sets the substrate thickness.</summary>
        double SubstrateThickness { get; set; }

        /// <summary>Raised on substrate thickness event.</summary>
        event EventHandler SubstrateThicknessEvent;

        /// <summary>Restore factory coef.</summary>
        void RestoreFactoryCoef();
    }

    /// <summary>Public contract of the microstrip kit collection.</summary>
    public interface IMicrostripKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        IMicroStripKit this[CalKitConst.MicrostripKitId key] { get; set; }
    }

    /// <summary>Public contract of the open model.</summary>
    public interface IOpenModel : ICalModel
    {
        /// <summary>Gets or sets the capacitance0.</summary>
        double Capacitance0 { get; set; }

        /// <summary>Gets or sets the capacitance1.</summary>
        double Capacitance1 { get; set; }

        /// <summary>Gets or sets the capacitance2.</summary>
        double Capacitance2 { get; set; }

        /// <summary>Gets or sets the capacitance3.</summary>
        double Capacitance3 { get; set; }
    }

    /// <summary>Public contract of the short model.</summary>
    public interface IShortModel : ICalModel
    {
        /// <summary>Gets or sets the inductance0.</summary>
        double Inductance0 { get; set; }

        /// <summary>Gets or sets the inductance1.</summary>
        double Inductance1 { get; set; }

        /// <summary>Gets or sets the inductance2.</summary>
        double Inductance2 { get; set; }

        /// <summary>Gets or sets the inductance3.</summary>
        double Inductance3 { get; set; }
    }

    /// <summary>Public contract of the short model collection.</summary>
    public interface IShortModelCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        IShortModel this[object key] { get; set; }
    }

    /// <summary>Public contract of the simplified load model.</summary>
    public interface ISimplifiedLoadModel : ICalModel
    {
        /// <summary>Gets or sets the inductance.</summary>
        double Inductance { get; set; }

        /// <summary>Gets or sets the resistance.</summary>
        double Resistance { get; set; }
    }

    /// <summary>Public contract of the thru recip model.</summary>
    public interface IThruRecipModel
    {
        /// <summary>Gets or sets the impedance.</summary>
        double Impedance { get; set; }

        /// <summary>Gets or sets the is included.</summary>
        bool IsIncluded { get; set; }

        /// <summary>Gets or sets the is load S1 p.</summary>
        bool IsLoadS1P { get; set; }

        /// <summary>Gets or sets the is old model.</summary>
        bool IsOldModel { get; set; }

        /// <summary>Gets or sets the label.</summary>
        string Label { get; set; }

        /// <summary>Gets or sets the length.</summary>
        double Length { get; set; }

        /// <summary>Gets or sets the line loss.</summary>
        double LineLoss { get; set; }

        /// <summary>Gets or sets the ref frequency.</summary>
        double RefFrequency { get; set; }

        /// <summary>Gets or sets the use reciprocal.</summary>
        bool UseReciprocal { get; set; }

        /// <summary>Gets the port id.</summary>
        TransmissionPort PortId { get; }
    }

    /// <summary>Public contract of the W1 kit.</summary>
    public interface IW1Kit : ICalKit
    {
        /// <summary>Gets or sets the female model.</summary>
        IW1RefModel FemaleModel { get; set; }

        /// <summary>Gets or sets the male model.</summary>
        IW1RefModel MaleModel { get; set; }
    }

    /// <summary>Public contract of the W1 ref model.</summary>
    public interface IW1RefModel
    {
        /// <summary>Gets or sets the open model.</summary>
        IOpenModel OpenModel { get; set; }

        /// <summary>Gets or sets the short model.</summary>
        IShortModel ShortModel { get; set; }

        /// <summary>Gets or sets the load model1.</summary>
        ILoadModel LoadModel1 { get; set; }

        /// <summary>Gets or sets the sliding load min freq.</summary>
        double SlidingLoadMinFreq { get; set; }

        /// <summary>Gets the offset shorts.</summary>
        IShortModelCollection OffsetShorts { get; }
    }

    /// <summary>Public contract of the waveguide model.</summary>
    public interface IWaveguideModel
    {
        /// <summary>Gets or sets the cut off frequency.</summary>
        double CutOffFrequency { get; set; }

        /// <summary>Raised on cut off frequency event.</summary>
        event EventHandler CutOffFrequencyEvent;

        /// <summary>Gets or sets the dielectric.</summary>
        double Dielectric { get; set; }

        /// <summary>Raised on dielectric event.</summary>
        event EventHandler DielectricEvent;
    }
}
