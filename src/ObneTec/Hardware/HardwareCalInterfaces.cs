using System;
using System.Collections.Generic;
using System.Xml;
using AC_ManagedDspTypes;
using ObneTec.MTEnum;

namespace ObneTec
{
    #region Hardware calibrations
    /// <summary>The hardware cal interface.</summary>
    public interface IHardwareCal
    {
        /// <summary>Gets whether a hardware cal is in progress.</summary>
        bool CalInProgress { get; }

        /// <summary>Gets alc cal.</summary>
        IAlcCal AlcCal { get; }

        /// <summary>Gets analog in cal.</summary>
        IAnalogInCal AnalogInCal { get; }

        /// <summary>Gets vesuvius cal.</summary>
        IMsVesuviusCal VesuviusCal { get; }

        /// <summary>Gets krakatoa cal.</summary>
        IMsVesuviusCal KrakatoaCal { get; }

        /// <summary>Gets ten m hz cal.</summary>
        ISystemReferenceCal TenMHzCal { get; }

        /// <summary>Gets hundred m hz cal.</summary>
        ISystemReferenceCal HundredMHzCal { get; }

        /// <summary>Gets IF Filter Cal.</summary>
        ObneTec.IIFCalInterface IFFilterCal { get; }

        /// <summary>Gets IF Cal.</summary>
        ObneTec.IIFCalInterface IFCal { get; }

        /// <summary>Gets source cal.</summary>
        ISourceCal SourceCal { get; }

        /// <summary>Gets lo cals.</summary>
        ILoCalCollection LoCals { get; }

        /// <summary>Gets Modular BB Lo Cal.</summary>
        ILoCal ModularBBLoCal { get; }

        /// <summary>Gets SQM Power Cals.</summary>
        ISQMPowerCalCollection SQMPowerCals { get; }

        /// <summary>Gets flat test port cal ctrl.</summary>
        IFlatTestPortCalControl FlatTestPortCalCtrl { get; }

        /// <summary>Gets linear power cal ctrl.</summary>
        ILinearPowerCalControl LinearPowerCalCtrl { get; }

        /// <summary>Gets apply setup.</summary>
        IApplyHardwareCalSetup ApplySetup { get; }

        /// <summary>Save all HW cal.</summary>
        bool SaveAllHWCal(string fileName);

        /// <summary>Load all HW cal.</summary>
        bool LoadAllHWCal(string pathName);

        /// <summary>Abort current hardware cal.</summary>
        void AbortCurrentHardwareCal();
    }

    /// <summary>The hardware cal status interface.</summary>
    public interface IHardwareCalStatus
    {
        /// <summary>Raised for cal exist change event.</summary>
        event EventHandler<OneParamEventArg<bool>> CalExistChangeEvent;

        /// <summary>Gets cal exist.</summary>
        bool CalExist { get; }

        /// <summary>Gets or sets time stamp.</summary>
        DateTime TimeStamp { get; set; }

        /// <summary>Gets last cal perform status.</summary>
        CalStatus LastCalPerformStatus { get; }

        /// <summary>Gets temperature in celcuis.</summary>
        float TemperatureInCelcuis { get; }
    }

    /// <summary>The time stamp interface.</summary>
    public interface ITimeStamp
    {
        /// <summary>Gets or sets second.</summary>
        uint Second { get; set; }

        /// <summary>Gets or sets minute.</summary>
        uint Minute { get; set; }

        /// <summary>Gets or sets hour.</summary>
        uint Hour { get; set; }

        /// <summary>Gets or sets month.</summary>
        uint Month { get; set; }

        /// <summary>Gets or sets date.</summary>
        uint Date { get; set; }

        /// <summary>Gets or sets year.</summary>
        uint Year { get; set; }

        /// <summary>Gets or sets temperature.</summary>
        float Temperature { get; set; }
    }

    /// <summary>The alc cal interface.</summary>
    public interface IAlcCal
    {
        /// <summary>Raised for alc verify fail status event.</summary>
        event EventHandler<AlcVerifyEventArgs> AlcVerifyFailStatusEvent;

        /// <summary>Raised for current alc step change event.</summary>
        event EventHandler<AlcStepEventArgs> CurrentAlcStepChangeEvent;

        /// <summary>Raised for inform user interaction needed event.</summary>
        event EventHandler InformUserInteractionNeededEvent;

        /// <summary>Raised for power meter error event.</summary>
        event EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>> PowerMeterErrorEvent;

        /// <summary>Raised for process cal data event.</summary>
        event EventHandler<EventArgs> ProcessCalDataEvent;

        /// <summary>Raised for cal status event.</summary>
        event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent;

        /// <summary>Raised for cal abort complete event.</summary>
        event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent;

        /// <summary>Raised for percentage complete change event.</summary>
        event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent;

        /// <summary>Raised for alc max err event.</summary>
        event EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>> AlcMaxErrEvent;

        /// <summary>Raised for alc pwr level band event.</summary>
        event EventHandler<TwoParamEventArgs<MTEnum.ALCBandEnum, MTEnum.DisplayInfoType>> AlcPwrLevelBandEvent;

        /// <summary>Raised for alc warning event.</summary>
        event EventHandler<TwoParamEventArgs<MTEnum.ALCWarningInfo, MTEnum.DisplayInfoType>> AlcWarningEvent;

        /// <summary>Raised for overall alc type perform event.</summary>
        event EventHandler<OneParamEventArg<MTEnum.ALCPartialType>> OverallAlcTypePerformEvent;

        /// <summary>Raised for alc display info with double value event.</summary>
        event EventHandler<DisplayInfoOneParamEventArgs<double>> AlcDisplayInfoWithDoubleValueEvent;

        /// <summary>Gets or sets start function.</summary>
        DspConst.START_FUNCTION StartFunction { get; set; }

        /// <summary>Gets alc cal ports.</summary>
        IAlcCalPortCollection AlcCalPorts { get; }

        /// <summary>Gets alc offset cal info.</summary>
        IHardwareCalStatus AlcOffsetCalInfo { get; }

        /// <summary>Gets alc type perform.</summary>
        MTEnum.ALCPartialType AlcTypePerform { get; }

        /// <summary>Continue next step.</summary>
        void ContinueNextStep();

        /// <summary>Gets current alc step.</summary>
        MTEnum.ALCPartialType CurrentAlcStep { get; }

        /// <summary>Gets current port perform.</summary>
        MTEnum.PortNumberEnum CurrentPortPerform { get; }

        /// <summary>Perform alc offset.</summary>
        bool PerformALCOffset();

        /// <summary>Generate dsp time stamp.</summary>
        void GenerateDSPTimeStamp();

        /// <summary>Perform both ports.</summary>
        bool PerformBothPorts(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort, MTEnum.LowHighCalBand firstPortBand, MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand secondPortBand);

        /// <summary>Perform both ports.</summary>
        bool PerformBothPorts(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort, MTEnum.PortNumberEnum secondPort, MTEnum.HardwareCalBand band);

        /// <summary>Perform both ports full band with full range power meter.</summary>
        bool PerformBothPortsFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort, MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand bandToPerformFirst, int powerMeterAddress);

        /// <summary>Perform both ports full band.</summary>
        bool PerformBothPortsFullBand(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort, MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand bandToPerformFirst, int powerMeterAddress);

        /// <summary>Perform both ports low or high band.</summary>
        bool PerformBothPortsLowOrHighBand(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum firstPort, MTEnum.PortNumberEnum secondPort, MTEnum.LowHighCalBand band);

        /// <summary>Perform one port full band with full range power meter.</summary>
        bool PerformOnePortFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand bandPerformFirst, MTEnum.PowerMeterChannel channel, int powerMeterAddress);

        /// <summary>Perform one port full band with full range power meter.</summary>
        bool PerformOnePortFullBandWithFullRangePowerMeter(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand bandPerformFirst);

        /// <summary>Perform one port full band.</summary>
        bool PerformOnePortFullBand(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand bandPerformFirst);

        /// <summary>Perform one port low or high band.</summary>
        bool PerformOnePortLowOrHighBand(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand band);

        /// <summary>Perform one port low or high band.</summary>
        bool PerformOnePortLowOrHighBand(MTEnum.ALCPartialType type, MTEnum.PortNumberEnum portNum, MTEnum.LowHighCalBand band, MTEnum.PowerMeterChannel channel, int PowerMeterAddress);

        /// <summary>Perform.</summary>
        void Perform();

        /// <summary>Any alc cal exists.</summary>
        bool AnyAlcCalExists();

        /// <summary>Save alc offset cal.</summary>
        bool SaveAlcOffsetCal(string fileName);

        /// <summary>Save cal.</summary>
        bool SaveCal(XmlTextWriter w);

        /// <summary>Save cal.</summary>
        bool SaveCal(string fileName);

        /// <summary>Load cal.</summary>
        bool LoadCal(string pathName);
    }

    /// <summary>The alc cal port collection interface.</summary>
    public interface IAlcCalPortCollection : IEnumerable<IAlcPort>
    {
        /// <summary>Gets count.</summary>
        int Count { get; }

        /// <summary>Gets the item at the given key.</summary>
        IAlcPort this[PortNumberEnum key] { get; }
    }

    /// <summary>The alc port interface.</summary>
    public interface IAlcPort
    {
        /// <summary>Gets port num.</summary>
        PortNumberEnum PortNum { get; }

        /// <summary>Gets high band cal info.</summary>
        IHardwareCalStatus HighBandCalInfo { get; }

        /// <summary>Gets high band power meter channel.</summary>
        PowerMeterChannel HighBandPowerMeterChannel { get; }

        /// <summary>Gets low band cal info.</summary>
        IHardwareCalStatus LowBandCalInfo { get; }

        /// <summary>Gets low band power meter channel.</summary>
        PowerMeterChannel LowBandPowerMeterChannel { get; }
    }

    /// <summary>The lo cal interface.</summary>
    public interface ILoCal
    {
        /// <summary>Gets cal band perform.</summary>
        HardwareCalBand CalBandPerform { get; }

        /// <summary>Gets current cal band perform.</summary>
        HardwareCalBand CurrentCalBandPerform { get; }

        /// <summary>Gets or sets high band power meter channel.</summary>
        PowerMeterChannel HighBandPowerMeterChannel { get; set; }

        /// <summary>Gets or sets low band power meter channel.</summary>
        PowerMeterChannel LowBandPowerMeterChannel { get; set; }

        /// <summary>Perform.</summary>
        void Perform();

        /// <summary>Any lo cal exists for source.</summary>
        bool AnyLOCalExistsForSource();

        /// <summary>Set cal complet status.</summary>
        void SetCalCompletStatus(OneParamEventArg<CalStatus> arg);

        /// <summary>Log status.</summary>
        void LogStatus(CalStatus status);

        /// <summary>Generate dsp time stamp.</summary>
        void GenerateDSPTimeStamp();

        /// <summary>Perform.</summary>
        void Perform(HardwareCalBand band);

        /// <summary>Inform power meter errors.</summary>
        void InformPowerMeterErrors(PowerMeterError error, DisplayInfoType displayType);

        /// <summary>Gets low band cal info.</summary>
        IHardwareCalStatus LowBandCalInfo { get; }

        /// <summary>Gets high band cal info.</summary>
        IHardwareCalStatus HighBandCalInfo { get; }

        /// <summary>Save cal.</summary>
        bool SaveCal(string fileName);

        /// <summary>Load cal.</summary>
        bool LoadCal(string pathName);
    }

    /// <summary>The lo cal collection interface.</summary>
    public interface ILoCalCollection
    {
        /// <summary>Gets count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        System.Collections.Generic.IEnumerator<ILoCal> GetEnumerator();

        /// <summary>Gets the LO cal of an internal source.</summary>
        ILoCal this[IntSrcEnum key] { get; }
    }

    /// <summary>The IF Cal Interface interface.</summary>
    public interface IIFCalInterface
    {
        /// <summary>Gets cal type.</summary>
        MTEnum.IFCalType CalType { get; }

        /// <summary>Gets or sets cal mode.</summary>
        MTEnum.IFCalMode CalMode { get; set; }

        /// <summary>Gets or sets Enable Automatic IF Cal.</summary>
        bool EnableAutomaticIFCal { get; set; }

        /// <summary>Gets cal info.</summary>
        IHardwareCalStatus CalInfo { get; }

        /// <summary>Abort cal.</summary>
        void AbortCal();

        /// <summary>Perform.</summary>
        void Perform();
    }

    /// <summary>The analog in cal interface.</summary>
    public interface IAnalogInCal
    {
        /// <summary>Gets cal info.</summary>
        IHardwareCalStatus CalInfo { get; }

        /// <summary>Perform.</summary>
        void Perform();

        /// <summary>Log status.</summary>
        void LogStatus(CalStatus status);
    }

    /// <summary>The source cal interface.</summary>
    public interface ISourceCal
    {
        /// <summary>Gets cal info.</summary>
        IHardwareCalStatus CalInfo { get; }

        /// <summary>Perform.</summary>
        void Perform();

        /// <summary>Save cal.</summary>
        bool SaveCal(string fileName);

        /// <summary>Load cal.</summary>
        bool LoadCal(string pathName);
    }

    /// <summary>The SQM Power Cal interface.</summary>
    public interface ISQMPowerCal
    {
        /// <summary>Gets cal info.</summary>
        IHardwareCalStatus CalInfo { get; }
    }

    /// <summary>The SQM Power Cal Collection interface.</summary>
    public interface ISQMPowerCalCollection
    {
        /// <summary>Gets count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISQMPowerCal> GetEnumerator();

        /// <summary>Gets the SQM power cal of an internal source.</summary>
        ISQMPowerCal this[IntSrcEnum key] { get; }
    }

    /// <summary>The linear power cal control interface.</summary>
    public interface ILinearPowerCalControl
    {
    }

    /// <summary>The linear power calibration interface.</summary>
    public interface ILinearPowerCalibration
    {
        /// <summary>Gets source start power.</summary>
        float SourceStartPower { get; }

        /// <summary>Gets source stop power.</summary>
        float SourceStopPower { get; }

        /// <summary>Gets or sets target start power.</summary>
        float TargetStartPower { get; set; }

        /// <summary>Gets target stop power.</summary>
        float TargetStopPower { get; }

        /// <summary>Gets current port perform.</summary>
        MTEnum.PortNumberEnum CurrentPortPerform { get; }

        /// <summary>Gets current channel perform.</summary>
        MTEnum.ChannelEnum CurrentChannelPerform { get; }

        /// <summary>Gets cal info.</summary>
        IHardwareCalStatus CalInfo { get; }

        /// <summary>Perform.</summary>
        void Perform();

        /// <summary>Save cal.</summary>
        bool SaveCal(string fileName);

        /// <summary>Load cal.</summary>
        bool LoadCal(string fileName);

        /// <summary>Check power meter connection.</summary>
        bool CheckPowerMeterConnection();
    }

    /// <summary>The flat test port cal control interface.</summary>
    public interface IFlatTestPortCalControl
    {
    }

    /// <summary>The flat test port calibration interface.</summary>
    public interface IFlatTestPortCalibration
    {
        /// <summary>Gets or sets target power.</summary>
        float TargetPower { get; set; }

        /// <summary>Gets current port perform.</summary>
        MTEnum.PortNumberEnum CurrentPortPerform { get; }

        /// <summary>Gets current channel perform.</summary>
        MTEnum.ChannelEnum CurrentChannelPerform { get; }

        /// <summary>Gets cal info.</summary>
        IHardwareCalStatus CalInfo { get; }

        /// <summary>Perform.</summary>
        void Perform();

        /// <summary>Save cal.</summary>
        bool SaveCal(string fileName);

        /// <summary>Load cal.</summary>
        bool LoadCal(string fileName);

        /// <summary>Enumerated power meters.</summary>
        void EnumeratedPowerMeters(out int numPowerMeters);

        /// <summary>Set power meter using ID.</summary>
        Boolean SetPowerMeterUsingID(int sensorID);

        /// <summary>Set power meter using com port.</summary>
        Boolean SetPowerMeterUsingComPort(int comPort);

        /// <summary>Check power meter connection.</summary>
        Boolean CheckPowerMeterConnection();

        /// <summary>Check power meter connection.</summary>
        Boolean CheckPowerMeterConnection(int sensorID);
    }

    /// <summary>The ms vesuvius cal interface.</summary>
    public interface IMsVesuviusCal
    {
        /// <summary>Save all hardware cal.</summary>
        bool SaveAllHardwareCal(string fileName);

        /// <summary>Load all hardware cal.</summary>
        bool LoadAllHardwareCal(string pathName);

        /// <summary>Perform kfactor cal.</summary>
        bool PerformKfactorCal();

        /// <summary>Save k factor cal.</summary>
        bool SaveKFactorCal(string pathName);

        /// <summary>Load k factor cal.</summary>
        bool LoadKFactorCal(string pathName);

        /// <summary>Save ALC cal.</summary>
        bool SaveALCCal(string pathName);

        /// <summary>Load ALC cal.</summary>
        bool LoadALCCal(string pathName);

        /// <summary>Save LO cal.</summary>
        bool SaveLOCal(string pathName);

        /// <summary>Load LO cal.</summary>
        bool LoadLOCal(string pathName);

        /// <summary>Save VCO cal.</summary>
        bool SaveVCOCal(string pathName);

        /// <summary>Load VCO cal.</summary>
        bool LoadVCOCal(string pathName);

        /// <summary>Save IF normalization cal.</summary>
        bool SaveIFNormalizationCal(string pathName);

        /// <summary>Load IF normalization cal.</summary>
        bool LoadIFNormalizationCal(string pathName);

        /// <summary>Save flatness power cal.</summary>
        bool SaveFlatnessPowerCal(string pathName);

        /// <summary>Load flatness power cal.</summary>
        bool LoadFlatnessPowerCal(string pathName);
    }

    /// <summary>The ms cal setup interface.</summary>
    public interface IMsCalSetup
    {
        /// <summary>Gets or sets ms apply in cal.</summary>
        bool MsApplyInCal { get; set; }

        /// <summary>Gets or sets start freq.</summary>
        double StartFreq { get; set; }

        /// <summary>Gets or sets stop freq.</summary>
        double StopFreq { get; set; }
    }

    /// <summary>The BB Wave Cal Setup interface.</summary>
    public interface IBBWaveCalSetup
    {
        /// <summary>Gets or sets apply in cal.</summary>
        bool ApplyInCal { get; set; }

        /// <summary>Gets or sets start freq.</summary>
        double StartFreq { get; set; }

        /// <summary>Gets or sets stop freq.</summary>
        double StopFreq { get; set; }

        /// <summary>Gets break point freq.</summary>
        double BreakPointFreq { get; }

        /// <summary>Gets or sets band type.</summary>
        TestSetConst.TestSetBand BandType { get; set; }

        /// <summary>Gets or sets Is BB.</summary>
        bool IsBB { get; set; }
    }

    /// <summary>The apply hardware cal setup interface.</summary>
    public interface IApplyHardwareCalSetup
    {
        /// <summary>Gets or sets apply alc cal.</summary>
        bool ApplyAlcCal { get; set; }

        /// <summary>Gets or sets level status on.</summary>
        bool LevelStatusOn { get; set; }
    }

    /// <summary>The system reference cal interface.</summary>
    public interface ISystemReferenceCal
    {
        /// <summary>Gets manual cal.</summary>
        IManualSystemReferenceCal ManualCal { get; }

        /// <summary>Gets cal info.</summary>
        IHardwareCalStatus CalInfo { get; }

        /// <summary>Gets auto cal.</summary>
        IAutoSystemReferenceCal AutoCal { get; }

        /// <summary>Save cal.</summary>
        bool SaveCal(XmlTextWriter w);

        /// <summary>Save cal.</summary>
        bool SaveCal(string fileName);

        /// <summary>Load cal.</summary>
        bool LoadCal(string fileName);
    }

    /// <summary>The manual system reference cal interface.</summary>
    public interface IManualSystemReferenceCal
    {
        /// <summary>Gets or sets dac number.</summary>
        UInt32 DacNumber { get; set; }

        /// <summary>Perform.</summary>
        void Perform();

        /// <summary>Query dac num.</summary>
        UInt32 QueryDACNum();
    }

    /// <summary>The auto system reference cal interface.</summary>
    public interface IAutoSystemReferenceCal
    {
        /// <summary>Perform.</summary>
        void Perform();

        /// <summary>Gets cal complete auto event.</summary>
        System.Threading.AutoResetEvent CalCompleteAutoEvent { get; }

        /// <summary>Abort cal.</summary>
        void AbortCal();

        /// <summary>Gets percentage complete.</summary>
        float PercentageComplete { get; }

        /// <summary>Gets cal info.</summary>
        IHardwareCalStatus CalInfo { get; }
    }

    /// <summary>The power meter interface.</summary>
    public interface IPowerMeter
    {
        /// <summary>Raised for power meter error event.</summary>
        event EventHandler<TwoParamEventArgs<MTEnum.PowerMeterError, MTEnum.DisplayInfoType>> PowerMeterErrorEvent;

        /// <summary>Gets or sets last power meter query.</summary>
        MTEnum.PowerMeterTypeEnum LastPowerMeterQuery { get; set; }

        /// <summary>Get power meter type.</summary>
        MTEnum.PowerMeterTypeEnum GetPowerMeterType();

        /// <summary>Get meter.</summary>
        MTEnum.PowerMeterTypeEnum GetMeter();
    }
    #endregion
}
