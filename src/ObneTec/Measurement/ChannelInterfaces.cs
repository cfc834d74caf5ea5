using System;
using System.Collections.Generic;
using ObneTec.MTEnum;
using ObneTec.PostProcessing;
using ObneTec.Sweep;

namespace ObneTec
{
    /// <summary>The channel interface.</summary>
    public interface IChannel
    {
        /// <summary>Gets the application objects.</summary>
        System.Collections.Generic.IDictionary<ApplicationEnum, IApplication> ApplicationObjects { get; }

        /// <summary>Gets or sets the application type.</summary>
        ApplicationEnum ApplicationType { get; set; }

        /// <summary>Gets the channel number.</summary>
        ChannelEnum ChannelNumber { get; }

        /// <summary>Gets the channel state.</summary>
        ChannelStateEnum ChannelState { get; }

        /// <summary>Gets or sets the channel title.</summary>
        string ChannelTitle { get; set; }

        /// <summary>Gets or sets the channel title mode.</summary>
        bool ChannelTitleMode { get; set; }

        /// <summary>Gets the current application.</summary>
        IApplication CurrentApplication { get; }

        /// <summary>Gets the external src control.</summary>
        IExternalSrcChanConfigCollection ExternalSrcControl { get; }

        /// <summary>Raised on final data end of sweep event.</summary>
        event EventHandler<ThreeParamEventArgs<ChannelEnum>> FinalDataEndOfSweepEvent;

        /// <summary>Gets the hold.</summary>
        ObneTec.Sweep.IHold Hold { get; }

        /// <summary>Gets the horizontal sweep type.</summary>
        SegSweepType HorizontalSweepType { get; }

        /// <summary>Gets the internal src control.</summary>
        IInternalSrcChanConfigCollection InternalSrcControl { get; }

        /// <summary>Gets or sets the is display.</summary>
        bool IsDisplay { get; set; }

        /// <summary>Gets the max freq allow.</summary>
        double MaxFreqAllow { get; }

        /// <summary>Gets the max points allow.</summary>
        int MaxPointsAllow { get; }

        /// <summary>Gets the min freq allow.</summary>
        double MinFreqAllow { get; }

        /// <summary>Gets or sets the number of division.</summary>
        ushort NumberOfDivision { get; set; }

        /// <summary>Gets or sets the polar setup.</summary>
        IPolarSetup PolarSetup { get; set; }

        /// <summary>Gets the reference impedance.</summary>
        float ReferenceImpedance { get; }

        /// <summary>Restart sweep.</summary>
        void RestartSweep();

        /// <summary>Gets or sets the sampler bounce.</summary>
        bool SamplerBounce { get; set; }

        /// <summary>Gets the sweep time.</summary>
        ISweepTime SweepTime { get; }

        /// <summary>Gets the transmision reflection.</summary>
        ITransmissionReflection TransmisionReflection { get; }

        /// <summary>Wait full sweep and inform listener.</summary>
        void WaitFullSweepAndInformListener();

        /// <summary>Wait full sweep and inform listener.</summary>
        void WaitFullSweepAndInformListener(int count);

        /// <summary>Raised on application change event.</summary>
        event EventHandler ApplicationChangeEvent;

        /// <summary>Raised on number of division change event.</summary>
        event EventHandler<ThreeParamEventArgs<ushort>> NumberOfDivisionChangeEvent;

        /// <summary>Raised on channel title change event.</summary>
        event EventHandler<ThreeParamEventArgs<string>> ChannelTitleChangeEvent;

        /// <summary>Raised on channel title mode change event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> ChannelTitleModeChangeEvent;

        /// <summary>Raised on channel state change event.</summary>
        event EventHandler<ThreeParamEventArgs<MTEnum.ChannelStateEnum>> ChannelStateChangeEvent;

        /// <summary>Raised on horizontal sweep type change event.</summary>
        event EventHandler<ThreeParamEventArgs<MTEnum.SegSweepType>> HorizontalSweepTypeChangeEvent;

        /// <summary>Raised on sampler bounce change event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> SamplerBounceChangeEvent;

        /// <summary>Gets the is abort pending.</summary>
        bool IsAbortPending { get; }

        /// <summary>Clear abort pending.</summary>
        void ClearAbortPending();

        /// <summary>Abort post processing and wait.</summary>
        void AbortPostProcessingAndWait();

        /// <summary>Acknowledge abort pending.</summary>
        void AcknowledgeAbortPending();

        /// <summary>Auto scale.</summary>
        void AutoScale();

        /// <summary>Gets the ext analog out.</summary>
        IExtAnalogOut ExtAnalogOut { get; }

        /// <summary>Gets the harmonic application.</summary>
        IHarmonic HarmonicApplication { get; }

        /// <summary>Gets the imd application.</summary>
        IThirdOrderModulation ImdApplication { get; }

        /// <summary>Save channel setup and cal.</summary>
        void SaveChannelSetupAndCal(string pathName);

        /// <summary>Recall channel setup and cal.</summary>
        void RecallChannelSetupAndCal(string pathName);

        /// <summary>Save channel setup.</summary>
        void SaveChannelSetup(string pathName);

        /// <summary>Recall channel setup.</summary>
        void RecallChannelSetup(string pathName);
    }

    /// <summary>The channel collection interface.</summary>
    public interface IChannelCollection
    {
        /// <summary>Gets or sets the item.</summary>
        IChannel this[object key] { get; set; }

        /// <summary>Gets the active channel.</summary>
        IChannel ActiveChannel { get; }

        /// <summary>Gets or sets the active channel number.</summary>
        ChannelEnum ActiveChannelNumber { get; set; }

        /// <summary>Gets or sets the channel layout.</summary>
        ChannelSubChannelLayoutEnum ChannelLayout { get; set; }

        /// <summary>Gets or sets the channel list.</summary>
        List<IChannel> ChannelList { get; set; }

        /// <summary>Gets the count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<IChannel> GetEnumerator();

        /// <summary>Raised on number of chan display event.</summary>
        event EventHandler NumberOfChanDisplayEvent;
    }

    /// <summary>The sub channel interface.</summary>
    public interface ISubChannel
    {
    }

    /// <summary>The sub channel collection interface.</summary>
    public interface ISubChannelCollection
    {
        /// <summary>Get enumerator.</summary>
        IEnumerator<ObneTec.ISubChannel> GetEnumerator();
    }

    /// <summary>The channel access point interface.</summary>
    public interface IChannelAccessPoint
    {
        /// <summary>Gets the active sweep type.</summary>
        SweepTypeEnum ActiveSweepType { get; }

        /// <summary>Gets the channel syn object.</summary>
        object ChannelSynObject { get; }

        /// <summary>Gets or sets the frequency sweep.</summary>
        IFrequencySweep FrequencySweep { get; set; }

        /// <summary>Gets or sets the linear frequency sweep.</summary>
        ILinearFrequencySweep LinearFrequencySweep { get; set; }

        /// <summary>Gets or sets the linear power sweep.</summary>
        ILinearPowerSweep LinearPowerSweep { get; set; }

        /// <summary>Gets or sets the post processing param.</summary>
        IPostProcessingParam PostProcessingParam { get; set; }

        /// <summary>Gets or sets the tr calibrator.</summary>
        IRFCalibrator TrCalibrator { get; set; }
    }

    /// <summary>The sweep time interface.</summary>
    public interface ISweepTime
    {
        /// <summary>Gets or sets the display sweep time.</summary>
        bool DisplaySweepTime { get; set; }

        /// <summary>Gets or sets the enable delay per point.</summary>
        bool EnableDelayPerPoint { get; set; }

        /// <summary>Gets or sets the enable sweep time.</summary>
        bool EnableSweepTime { get; set; }

        /// <summary>Gets or sets the sweep delay.</summary>
        double SweepDelay { get; set; }

        /// <summary>Gets or sets the sweep delay type.</summary>
        SweepDelayType SweepDelayType { get; set; }

        /// <summary>Gets or sets the sweep time mode.</summary>
        SweepTimeType SweepTimeMode { get; set; }

        /// <summary>Gets or sets the sweep time value.</summary>
        double SweepTimeValue { get; set; }
    }

    /// <summary>The averaging interface.</summary>
    public interface IAveraging
    {
        /// <summary>Gets or sets the averaging factor.</summary>
        int AveragingFactor { get; set; }

        /// <summary>Gets or sets the averaging is on.</summary>
        bool AveragingIsOn { get; set; }

        /// <summary>Gets or sets the averaging sweep count.</summary>
        int AveragingSweepCount { get; set; }

        /// <summary>Gets the ifbw val.</summary>
        double IFBWVal { get; }

        /// <summary>Gets or sets the type.</summary>
        AveragingTypeEnum Type { get; set; }
    }

    /// <summary>The polar setup interface.</summary>
    public interface IPolarSetup
    {
        /// <summary>Gets or sets the chart type.</summary>
        PolarChartMode ChartType { get; set; }

        /// <summary>Gets or sets the start angle.</summary>
        double StartAngle { get; set; }

        /// <summary>Gets or sets the stop angle.</summary>
        double StopAngle { get; set; }
    }

    /// <summary>The post processing param interface.</summary>
    public interface IPostProcessingParam
    {
        /// <summary>Gets or sets the application num points.</summary>
        int ApplicationNumPoints { get; set; }

        /// <summary>Raised on ch end sweep event.</summary>
        event EventHandler ChEndSweepEvent;

        /// <summary>Gets or sets the ch sweep count needed.</summary>
        int ChSweepCountNeeded { get; set; }

        /// <summary>Gets or sets the check synchronized.</summary>
        bool CheckSynchronized { get; set; }

        /// <summary>Gets or sets the current driving port.</summary>
        PortNumberEnum CurrentDrivingPort { get; set; }

        /// <summary>Gets or sets the dc param.</summary>
        MTDC_Type DCParam { get; set; }

        /// <summary>Gets or sets the display num points.</summary>
        int DisplayNumPoints { get; set; }

        /// <summary>Raised on end sweep event.</summary>
        event EventHandler EndSweepEvent;

        /// <summary>Final data end of sweep.</summary>
        void FinalDataEndOfSweep();

        /// <summary>Raised on final data end sweep event.</summary>
        event EventHandler FinalDataEndSweepEvent;

        /// <summary>Gets or sets the final data sweep count.</summary>
        int FinalDataSweepCount { get; set; }

        /// <summary>Gets or sets the meas bit.</summary>
        UInt16 MeasBit { get; set; }

        /// <summary>Gets or sets the meas translation param.</summary>
        MTMeasParam MeasTranslationParam { get; set; }

        /// <summary>Gets or sets the point index.</summary>
        int PointIndex { get; set; }

        /// <summary>Gets or sets the pwr swp freq index.</summary>
        int PwrSwpFreqIndex { get; set; }

        /// <summary>Gets or sets the start index.</summary>
        int StartIndex { get; set; }

        /// <summary>Gets or sets the stop index.</summary>
        int StopIndex { get; set; }

        /// <summary>Gets or sets the sweep count.</summary>
        int SweepCount { get; set; }

        /// <summary>Raised on sweep restart event.</summary>
        event EventHandler SweepRestartEvent;

        /// <summary>Gets the synch object.</summary>
        object SynchObject { get; }

        /// <summary>Gets or sets the synchronize display.</summary>
        bool SynchronizeDisplay { get; set; }

        /// <summary>Gets or sets the total num points.</summary>
        int TotalNumPoints { get; set; }
    }
}
