using System;
using System.Collections.Generic;
using ObneTec.MTEnum;

namespace ObneTec
{
    #region Self-test and troubleshooting
    /// <summary>The self test interface.</summary>
    public interface ISelfTest
    {
        /// <summary>Gets self test type.</summary>
        SelfTestType SelfTestType { get; }

        /// <summary>Gets self tests results.</summary>
        ISelfTestConfig SelfTestsResults { get; }

        /// <summary>Gets self tests results k.</summary>
        ISelfTestConfig SelfTestsResultsK { get; }

        /// <summary>Perform.</summary>
        void Perform(SelfTestType type);

        /// <summary>Perform all mod.</summary>
        void PerformAllMod();

        /// <summary>Gets hardware module table.</summary>
        IDictionary<HardwareModuleTypeEnum, bool> HardwareModuleTable { get; }

        /// <summary>Gets test result.</summary>
        CalStatus TestResult { get; }

        /// <summary>Gets or sets percentage complete.</summary>
        float PercentageComplete { get; set; }

        /// <summary>Gets self test complete event.</summary>
        System.Threading.AutoResetEvent SelfTestCompleteEvent { get; }

        /// <summary>Raised for individual test status event.</summary>
        event EventHandler<SelfTestEventArgs> IndividualTestStatusEvent;

        /// <summary>Raised for final self test result event.</summary>
        event EventHandler<OneParamEventArg<CalStatus>> FinalSelfTestResultEvent;
    }

    /// <summary>The self test config interface.</summary>
    public interface ISelfTestConfig
    {
        /// <summary>Gets self tests.</summary>
        IDictionary<SelfTestNameEnum, SelfTestEventArgs> SelfTests { get; }

        /// <summary>Gets self tests k.</summary>
        IDictionary<SelfTestNameEnumKrakatoa, SelfTestEventArgs> SelfTestsK { get; }
    }

    /// <summary>The trouble shooting interface.</summary>
    public interface ITroubleShooting
    {
        /// <summary>Gets TSDAC Value.</summary>
        long TSDACValue { get; }

        /// <summary>Gets TS Fixed Gain Mode.</summary>
        bool TSFixedGainMode { get; }

        /// <summary>Gets or sets in program hardware mode.</summary>
        bool InProgramHardwareMode { get; set; }

        /// <summary>Gets or sets in trouble shooting mode.</summary>
        bool InTroubleShootingMode { get; set; }

        /// <summary>Gets or sets anti alias filtering enabled.</summary>
        bool AntiAliasFilteringEnabled { get; set; }

        /// <summary>Gets or sets anti alias filtering value.</summary>
        ushort AntiAliasFilteringValue { get; set; }

        /// <summary>Gets or sets Auto IFAD Freq Enabled.</summary>
        bool AutoIFADFreqEnabled { get; set; }

        /// <summary>Gets or sets IF Amp Low Gain Enabled.</summary>
        bool IFAmpLowGainEnabled { get; set; }

        /// <summary>Gets or sets IF Analog Digital Freq.</summary>
        IFAnalogDigitalFreqEnum IFAnalogDigitalFreq { get; set; }

        /// <summary>Gets or sets IF Meas Mux Input Mode.</summary>
        IFMeasBandEnum IFMeasMuxInputMode { get; set; }

        /// <summary>Gets or sets IF Meas Path Enabled.</summary>
        bool IFMeasPathEnabled { get; set; }

        /// <summary>Gets or sets common offset enabled.</summary>
        bool CommonOffsetEnabled { get; set; }

        /// <summary>Gets latch control.</summary>
        ITSProgramLatch LatchControl { get; }

        /// <summary>Set troubleshooting mode.</summary>
        void SetTroubleshootingMode(TroubleShootingMode mode);

        /// <summary>Send exit troubleshooting.</summary>
        void SendExitTroubleshooting();

        /// <summary>Gets Is In ALC Verify Mode.</summary>
        bool IsInALCVerifyMode { get; }

        /// <summary>Gets troubleshooting mode.</summary>
        TroubleShootingMode TroubleshootingMode { get; }

        /// <summary>Gets freq table control.</summary>
        ITSFreqTableControl FreqTableControl { get; }

        /// <summary>Gets src initialization control.</summary>
        ITSSrcInitializationControl SrcInitializationControl { get; }

        /// <summary>Gets dac list control.</summary>
        ITSDacListControl DacListControl { get; }

        /// <summary>Gets alc verify control.</summary>
        ITSAlcVerifyConfig AlcVerifyControl { get; }

        /// <summary>Gets is dac sweep.</summary>
        bool IsDacSweep { get; }

        /// <summary>Get rf band switch value.</summary>
        bool GetRFBandSwitchValue(double frequency, RFBandSwitchTypeEnum switchType, ref int value);

        /// <summary>Gets or sets sampler bounce bit.</summary>
        uint SamplerBounceBit { get; set; }

        /// <summary>Raised for in trouble shooting mode change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> InTroubleShootingModeChange;

        /// <summary>Raised for in program hardware mode change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> InProgramHardwareModeChange;

        /// <summary>Raised for spur check mode change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> SpurCheckModeChange;

        /// <summary>Raised for anti alias filtering enabled change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> AntiAliasFilteringEnabledChange;

        /// <summary>Raised for anti alias filtering value change.</summary>
        event System.EventHandler<OneParamEventArg<ushort>> AntiAliasFilteringValueChange;

        /// <summary>Raised for Auto IFAD Freq Enabled Change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> AutoIFADFreqEnabledChange;

        /// <summary>Raised for common offset enabled change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> CommonOffsetEnabledChange;

        /// <summary>Raised for IF Amp Low Gain Enabled Change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> IFAmpLowGainEnabledChange;

        /// <summary>Raised for IF Analog Digital Freq Change.</summary>
        event System.EventHandler<OneParamEventArg<IFAnalogDigitalFreqEnum>> IFAnalogDigitalFreqChange;

        /// <summary>Raised for IF Meas Mux Input Mode Change.</summary>
        event System.EventHandler<OneParamEventArg<IFMeasBandEnum>> IFMeasMuxInputModeChange;

        /// <summary>Raised for IF Meas Path Enabled Change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> IFMeasPathEnabledChange;

        /// <summary>Raised for trouble shooting mode change.</summary>
        event System.EventHandler<OneParamEventArg<TroubleShootingMode>> TroubleShootingModeChange;

        /// <summary>Raised for is dac sweep change.</summary>
        event System.EventHandler<OneParamEventArg<bool>> IsDacSweepChange;
    }

    /// <summary>The diagnostics interface.</summary>
    public interface IDiagnostics
    {
        /// <summary>Gets trouble shooting.</summary>
        ITroubleShooting TroubleShooting { get; }

        /// <summary>Gets hardware cal.</summary>
        IHardwareCal HardwareCal { get; }

        /// <summary>Gets self test.</summary>
        ISelfTest SelfTest { get; }
    }
    #endregion
}
