// Interfaces of ObneTec.PostProcessing.Calibration: LRX.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing.Calibration
{
    /// <summary>Public contract of the LRX cal.</summary>
    public interface ILRXCal
    {
        /// <summary>Gets the calculated matches.</summary>
        IDictionary<BandNum, IALRMCalculatedMatch> CalculatedMatches { get; }

        /// <summary>Gets the LRX device.</summary>
        ILRXDeviceCollection LRXDevice { get; }

        /// <summary>Gets the LRX sub set collections.</summary>
        ILRXSubSetCollection LRXSubSetCollections { get; }

        /// <summary>Gets or sets the num bands.</summary>
        short NumBands { get; set; }

        /// <summary>Gets the wave guide params.</summary>
        ILRXWaveGuideKit WaveGuideParams { get; }
    }

    /// <summary>Public contract of the LRX cal method.</summary>
    public interface ILRXCalMethod
    {
    }

    /// <summary>Public contract of the LRX cal method collection.</summary>
    public interface ILRXCalMethodCollection
    {
        /// <summary>Get enumerator.</summary>
        IEnumerator<ILRXCalMethod> GetEnumerator();

        /// <summary>Gets the count.</summary>
        int Count { get; }
    }

    /// <summary>Public contract of the LRX device.</summary>
    public interface ILRXDevice
    {
        /// <summary>Gets the line model.</summary>
        ILRXLineModel LineModel { get; }

        /// <summary>Gets the match model.</summary>
        ILRXMatchModel MatchModel { get; }

        /// <summary>Gets or sets the type.</summary>
        MTEnum.LRXDeviceType Type { get; set; }
    }

    /// <summary>Public contract of the LRX device collection.</summary>
    public interface ILRXDeviceCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ILRXDevice this[MTEnum.LRXDevicesNum key] { get; set; }
    }

    /// <summary>Public contract of the LRX line model.</summary>
    public interface ILRXLineModel
    {
        /// <summary>Gets or sets the length.</summary>
        double Length { get; set; }

        /// <summary>Gets or sets the line loss.</summary>
        double LineLoss { get; set; }

        /// <summary>Gets or sets the ref frequency.</summary>
        double RefFrequency { get; set; }
    }

    /// <summary>Public contract of the LRX match model.</summary>
    public interface ILRXMatchModel
    {
        /// <summary>Gets or sets the match use in ALRM.</summary>
        MTEnum.LRXMatchType MatchUseInALRM { get; set; }

        /// <summary>Gets or sets the matches.</summary>
        ILoadModelCollection Matches { get; set; }
    }

    /// <summary>Public contract of the LRX reflect device.</summary>
    public interface ILRXReflectDevice
    {
        /// <summary>Gets or sets the offset length.</summary>
        double OffsetLength { get; set; }
    }

    /// <summary>Public contract of the LRX reflect device collection.</summary>
    public interface ILRXReflectDeviceCollection
    {
        /// <summary>Gets or sets the open like.</summary>
        ILRXReflectDevice OpenLike { get; set; }

        /// <summary>Gets or sets the short like.</summary>
        ILRXReflectDevice ShortLike { get; set; }
    }

    /// <summary>Public contract of the LRX singleton setup.</summary>
    public interface ILRXSingletonSetup
    {
        /// <summary>Gets or sets the open model.</summary>
        IOpenModel OpenModel { get; set; }

        /// <summary>Gets or sets the reflect type.</summary>
        LRXSingletonReflectType ReflectType { get; set; }

        /// <summary>Gets or sets the short model.</summary>
        IShortModel ShortModel { get; set; }

        /// <summary>Gets or sets the single ton port.</summary>
        PortNumberEnum SingleTonPort { get; set; }

        /// <summary>Gets or sets the thru location.</summary>
        LRXSingletonThruLocation ThruLocation { get; set; }
    }

    /// <summary>Public contract of the LRX sub set.</summary>
    public interface ILRXSubSet
    {
        /// <summary>Gets the band1 cal method.</summary>
        ObneTec.MTEnum.CalMethod Band1CalMethod { get; }

        /// <summary>Gets or sets the band1 reflection type to use.</summary>
        ObneTec.MTEnum.LRXReflectionTypeUse Band1ReflectionTypeToUse { get; set; }

        /// <summary>Gets the band2 cal method.</summary>
        ObneTec.MTEnum.CalMethod Band2CalMethod { get; }

        /// <summary>Gets or sets the band2 reflection type to use.</summary>
        ObneTec.MTEnum.LRXReflectionTypeUse Band2ReflectionTypeToUse { get; set; }

        /// <summary>Gets or sets the break point frequency.</summary>
        double BreakPointFrequency { get; set; }

        /// <summary>Gets the cal num.</summary>
        ObneTec.MTEnum.CalNum CalNum { get; }

        /// <summary>Gets the calculated matches.</summary>
        IDictionary<ObneTec.MTEnum.BandNum, ObneTec.PostProcessing.Calibration.IALRMCalculatedMatch> CalculatedMatches { get; }

        /// <summary>Gets the is used.</summary>
        bool IsUsed { get; }

        /// <summary>Gets the LRX device.</summary>
        ObneTec.PostProcessing.Calibration.ILRXDeviceCollection LRXDevice { get; }

        /// <summary>Gets the num ALRM bands.</summary>
        int NumALRMBands { get; }

        /// <summary>Gets or sets the num bands.</summary>
        short NumBands { get; set; }

        /// <summary>Gets the port selection.</summary>
        ObneTec.MTEnum.TransmissionPort PortSelection { get; }

        /// <summary>Gets or sets the ref plane location.</summary>
        ObneTec.MTEnum.LRXRefPlaneLocation RefPlaneLocation { get; set; }

        /// <summary>Gets the reflect component.</summary>
        ObneTec.PostProcessing.Calibration.ILRXReflectDeviceCollection ReflectComponent { get; }
    }

    /// <summary>Public contract of the LRX sub set collection.</summary>
    public interface ILRXSubSetCollection
    {
        /// <summary>Gets the cal b port for three port two LRL.</summary>
        TransmissionPort CalBPortForThreePortTwoLRL { get; }

        /// <summary>Get cal port.</summary>
        CalPort GetCalPort();

        /// <summary>Gets the singleton setup.</summary>
        ILRXSingletonSetup SingletonSetup { get; }

        /// <summary>Gets the three port cal type.</summary>
        LRXThreePortCalType ThreePortCalType { get; }

        /// <summary>Gets the three port single ended port.</summary>
        PortNumberEnum ThreePortSingleEndedPort { get; }

        /// <summary>Gets the three port singleton thru port.</summary>
        TransmissionPort ThreePortSingletonThruPort { get; }

        /// <summary>Gets the item at the given key.</summary>
        ILRXSubSet this[CalNum key] { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ILRXSubSet> GetEnumerator();

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Set cal b is used.</summary>
        void SetCalBIsUsed(bool val);

        /// <summary>Set cal a port.</summary>
        void SetCalAPort(TransmissionPort port);

        /// <summary>Set three port cal type.</summary>
        void SetThreePortCalType(LRXThreePortCalType type);

        /// <summary>Set three port single ended port.</summary>
        void SetThreePortSingleEndedPort(PortNumberEnum port);

        /// <summary>Set cal b port for three port two lrl.</summary>
        void SetCalBPortForThreePortTwoLRL(TransmissionPort port);
    }

    /// <summary>Public contract of the LRX wave guide kit.</summary>
    public interface ILRXWaveGuideKit : ICalKit
    {
        /// <summary>Gets or sets the cut off freq.</summary>
        double CutOffFreq { get; set; }

        /// <summary>Gets or sets the dieletric.</summary>
        double Dieletric { get; set; }

        /// <summary>Gets or sets the kit id.</summary>
        CalKitConst.LRXWaveGuideKitId KitId { set; get; }

        /// <summary>Gets or sets the short1 offset length.</summary>
        double Short1OffsetLength { get; set; }
    }

    /// <summary>Public contract of the LRX wave guide kit collection.</summary>
    public interface ILRXWaveGuideKitCollection
    {
        /// <summary>Gets or sets the item at the given key.</summary>
        ILRXWaveGuideKit this[CalKitConst.LRXWaveGuideKitId key] { set; get; }

        /// <summary>Gets the kits.</summary>
        IDictionary<CalKitConst.LRXWaveGuideKitId, ILRXWaveGuideKit> Kits { get; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ILRXWaveGuideKit> GetEnumerator();
    }
}
