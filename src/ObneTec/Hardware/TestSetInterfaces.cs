using System;
using System.Collections.Generic;
using ObneTec.MTEnum;

namespace ObneTec
{
    #region Test sets
    /// <summary>The test set interface.</summary>
    public interface ITestSet
    {
        /// <summary>Gets or sets band start freq.</summary>
        double BandStartFreq { get; set; }

        /// <summary>Gets or sets band stop freq.</summary>
        double BandStopFreq { get; set; }

        /// <summary>Gets or sets RF Div.</summary>
        int RFDiv { get; set; }

        /// <summary>Gets or sets LO Div.</summary>
        int LODiv { get; set; }

        /// <summary>Gets or sets RF Mult.</summary>
        int RFMult { get; set; }

        /// <summary>Gets or sets LO Mult.</summary>
        int LOMult { get; set; }

        /// <summary>Initialize from clone.</summary>
        void InitializeFromClone(ObneTec.ITestSet clone);
    }

    /// <summary>The test set collection interface.</summary>
    public interface ITestSetCollection
    {
        /// <summary>Gets or sets the test set of a band.</summary>
        ITestSet this[TestSetConst.TestSetBand key] { get; set; }

        /// <summary>Initialize from clone.</summary>
        void InitializeFromClone(ITestSetCollection clone);
    }

    /// <summary>The test set control interface.</summary>
    public interface ITestSetControl
    {
        /// <summary>Gets test set access.</summary>
        ITestSetCollection TestSetAccess { get; }

        /// <summary>Gets Is MM Wave Panorama.</summary>
        bool IsMMWavePanorama { get; }

        /// <summary>Gets or sets is panorama.</summary>
        bool IsPanorama { get; set; }

        /// <summary>Gets band id.</summary>
        TestSetConst.TestSetBand BandId { get; }

        /// <summary>Gets band start freq.</summary>
        double BandStartFreq { get; }

        /// <summary>Gets band stop freq.</summary>
        double BandStopFreq { get; }

        /// <summary>Gets RF Div.</summary>
        int RFDiv { get; }

        /// <summary>Gets LO Div.</summary>
        int LODiv { get; }

        /// <summary>Gets RF Mult.</summary>
        int RFMult { get; }

        /// <summary>Gets LO Mult.</summary>
        int LOMult { get; }

        /// <summary>Gets BB Break Freq.</summary>
        double BBBreakFreq { get; }
    }

    /// <summary>The ext test set info interface.</summary>
    public interface IExtTestSetInfo
    {
        /// <summary>Gets or sets the high freq.</summary>
        double HighFreq { get; set; }

        /// <summary>Gets or sets the low freq.</summary>
        double LowFreq { get; set; }
    }

    /// <summary>The TS Freq Table interface.</summary>
    public interface ITSFreqTable
    {
        /// <summary>Gets or sets Enable OUTGT4 G.</summary>
        bool EnableOUTGT4G { get; set; }

        /// <summary>Gets or sets Enable PLLDAC SH LO.</summary>
        bool EnablePLLDAC_SH_LO { get; set; }

        /// <summary>Gets or sets Enable DBLR EN.</summary>
        bool EnableDBLR_EN { get; set; }

        /// <summary>Gets or sets Enable OUTGT1pt5 G.</summary>
        bool EnableOUTGT1pt5G { get; set; }

        /// <summary>Gets or sets Enable HIPWR EN.</summary>
        bool EnableHIPWR_EN { get; set; }

        /// <summary>Gets or sets Enable MEDPWR EN.</summary>
        bool EnableMEDPWR_EN { get; set; }

        /// <summary>Gets or sets Enable DIVA EN.</summary>
        bool EnableDIVA_EN { get; set; }

        /// <summary>Gets or sets Enable DIVB EN.</summary>
        bool EnableDIVB_EN { get; set; }

        /// <summary>Gets or sets Enable DIVB SW1.</summary>
        bool EnableDIVB_SW1 { get; set; }

        /// <summary>Gets or sets Enable DIV1 DIS.</summary>
        bool EnableDIV1_DIS { get; set; }

        /// <summary>Gets or sets Enable DIVC EN.</summary>
        bool EnableDIVC_EN { get; set; }

        /// <summary>Gets or sets Enable DIVA SW1.</summary>
        bool EnableDIVA_SW1 { get; set; }

        /// <summary>Gets or sets Enable REF TUNE SEL1.</summary>
        bool EnableREF_TUNE_SEL1 { get; set; }

        /// <summary>Gets or sets Enable PLLDAC SH RF.</summary>
        bool EnablePLLDAC_SH_RF { get; set; }

        /// <summary>Gets or sets Enable A1 B 10 DB L.</summary>
        bool EnableA1B_10DB_L { get; set; }

        /// <summary>Gets or sets Enable A1 B 20 DB L.</summary>
        bool EnableA1B_20DB_L { get; set; }

        /// <summary>Gets or sets Enable B2 30 DB SEL.</summary>
        bool EnableB2_30DB_SEL { get; set; }

        /// <summary>Gets or sets Enable B1 SEL.</summary>
        bool EnableB1_SEL { get; set; }

        /// <summary>Gets or sets Enable B2 SEL.</summary>
        bool EnableB2_SEL { get; set; }

        /// <summary>Gets or sets Enable B1 B 10 DB L.</summary>
        bool EnableB1_B_10DB_L { get; set; }

        /// <summary>Gets or sets Enable B1 B 20 DB L.</summary>
        bool EnableB1_B_20DB_L { get; set; }

        /// <summary>Gets or sets Enable B2 B 10 DB L.</summary>
        bool EnableB2_B_10DB_L { get; set; }

        /// <summary>Gets or sets Enable B2 B 20 DB L.</summary>
        bool EnableB2_B_20DB_L { get; set; }

        /// <summary>Gets or sets Enable B1 30 DB SEL.</summary>
        bool EnableB1_30DB_SEL { get; set; }

        /// <summary>Gets or sets Enable REF TUNE SEL0.</summary>
        bool EnableREF_TUNE_SEL0 { get; set; }

        /// <summary>Gets or sets Enable A1 30 DB SEL.</summary>
        bool EnableA1_30DB_SEL { get; set; }

        /// <summary>Gets or sets Enable A1 SEL.</summary>
        bool EnableA1_SEL { get; set; }

        /// <summary>Gets or sets Src PLL Reg0.</summary>
        uint SrcPLLReg0 { get; set; }

        /// <summary>Gets or sets Src PLL Reg1.</summary>
        uint SrcPLLReg1 { get; set; }

        /// <summary>Gets or sets Src PLL Reg2.</summary>
        uint SrcPLLReg2 { get; set; }

        /// <summary>Gets or sets Src PLL Reg3.</summary>
        uint SrcPLLReg3 { get; set; }

        /// <summary>Gets or sets Src PLL Reg4.</summary>
        uint SrcPLLReg4 { get; set; }

        /// <summary>Gets or sets Src PLL Reg5.</summary>
        uint SrcPLLReg5 { get; set; }

        /// <summary>Gets or sets Src PLL Reg6.</summary>
        uint SrcPLLReg6 { get; set; }

        /// <summary>Gets or sets Src PLL Reg7.</summary>
        uint SrcPLLReg7 { get; set; }

        /// <summary>Gets or sets LOPLL Reg0.</summary>
        uint LOPLLReg0 { get; set; }

        /// <summary>Gets or sets LOPLL Reg1.</summary>
        uint LOPLLReg1 { get; set; }

        /// <summary>Gets or sets LOPLL Reg2.</summary>
        uint LOPLLReg2 { get; set; }

        /// <summary>Gets or sets LOPLL Reg3.</summary>
        uint LOPLLReg3 { get; set; }

        /// <summary>Gets or sets LOPLL Reg4.</summary>
        uint LOPLLReg4 { get; set; }

        /// <summary>Gets or sets LOPLL Reg5.</summary>
        uint LOPLLReg5 { get; set; }

        /// <summary>Gets or sets LOPLL Reg6.</summary>
        uint LOPLLReg6 { get; set; }

        /// <summary>Gets or sets LOPLL Reg7.</summary>
        uint LOPLLReg7 { get; set; }

        /// <summary>Gets or sets src ouput atten val.</summary>
        ushort SrcOuputAttenVal { get; set; }

        /// <summary>Gets or sets Src Preester DAC Val.</summary>
        ushort SrcPreesterDACVal { get; set; }

        /// <summary>Gets or sets LO Preester DAC Val.</summary>
        ushort LOPreesterDACVal { get; set; }

        /// <summary>Gets or sets A1 IFDAC Val.</summary>
        ushort A1IFDACVal { get; set; }

        /// <summary>Gets or sets B1 IFDAC Val.</summary>
        ushort B1IFDACVal { get; set; }

        /// <summary>Gets or sets B2 IFDAC Val.</summary>
        ushort B2IFDACVal { get; set; }

        /// <summary>Gets or sets Ref Pretune DAC Val.</summary>
        ushort RefPretuneDACVal { get; set; }

        /// <summary>Gets or sets Src PLD Div Val.</summary>
        ushort SrcPLDDivVal { get; set; }

        /// <summary>Gets or sets LOPLD Div Val.</summary>
        ushort LOPLDDivVal { get; set; }
    }

    /// <summary>The TS Freq Table Control interface.</summary>
    public interface ITSFreqTableControl
    {
        /// <summary>Gets temp freq table list.</summary>
        List<ITSFreqTable> TempFreqTableList { get; }

        /// <summary>Gets freq index.</summary>
        int FreqIndex { get; }

        /// <summary>Gets freq table.</summary>
        ITSFreqTable FreqTable { get; }
    }

    /// <summary>The TS Freq Table Port interface.</summary>
    public interface ITSFreqTablePort
    {
        /// <summary>Gets or sets src clamp dac number.</summary>
        uint SrcClampDacNumber { get; set; }

        /// <summary>Gets or sets src level dac number.</summary>
        uint SrcLevelDacNumber { get; set; }

        /// <summary>Gets or sets src shaper dac number.</summary>
        uint SrcShaperDacNumber { get; set; }
    }

    /// <summary>The TS Freq Table Port Collection interface.</summary>
    public interface ITSFreqTablePortCollection
    {
        /// <summary>Get enumerator.</summary>
        IEnumerator<ITSFreqTablePort> GetEnumerator();

        /// <summary>Gets the item at the given key.</summary>
        ITSFreqTablePort this[PortNumberEnum key] { get; }
    }

    /// <summary>The TS Src Initialization Control interface.</summary>
    public interface ITSSrcInitializationControl
    {
        /// <summary>Gets freq tables.</summary>
        IFreqTableSrcInitializationCollection FreqTables { get; }

        /// <summary>Gets VCXO Tables.</summary>
        IVCXOSrcInitializationCollection VCXOTables { get; }
    }

    /// <summary>The src initialization collection interface.</summary>
    public interface ISrcInitializationCollection
    {
        /// <summary>Gets or sets initialization values.</summary>
        List<ISrcInitializationValue> InitializationValues { get; set; }

        /// <summary>Gets count.</summary>
        int Count { get; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISrcInitializationValue> GetEnumerator();

        /// <summary>Gets the item at the given key.</summary>
        ISrcInitializationValue this[int key] { get; }
    }

    /// <summary>The src initialization value interface.</summary>
    public interface ISrcInitializationValue
    {
        /// <summary>Gets or sets value.</summary>
        uint Value { get; set; }
    }

    /// <summary>The VCXO Src Initialization Collection interface.</summary>
    public interface IVCXOSrcInitializationCollection
    {
        /// <summary>Gets or sets VCXO Table List.</summary>
        List<ISrcInitializationCollection> VCXOTableList { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISrcInitializationCollection> GetEnumerator();

        /// <summary>Gets the item at the given key.</summary>
        ISrcInitializationCollection this[MTEnum.VCXOTableSrcInitEnum key] { get; }
    }

    /// <summary>The freq table src initialization collection interface.</summary>
    public interface IFreqTableSrcInitializationCollection
    {
        /// <summary>Gets or sets freq table list.</summary>
        List<ISrcInitializationCollection> FreqTableList { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ISrcInitializationCollection> GetEnumerator();

        /// <summary>Gets the item at the given key.</summary>
        ISrcInitializationCollection this[MTEnum.FreqTableSrcInitEnum key] { get; }
    }

    /// <summary>The TS Program Latch interface.</summary>
    public interface ITSProgramLatch
    {
    }

    /// <summary>The TS Dac List Control interface.</summary>
    public interface ITSDacListControl
    {
        /// <summary>Gets dac list.</summary>
        List<UInt32> DacList { get; }

        /// <summary>Gets or sets start dac number.</summary>
        UInt32 StartDacNumber { get; set; }

        /// <summary>Gets or sets stop dac number.</summary>
        UInt32 StopDacNumber { get; set; }

        /// <summary>Gets total data points.</summary>
        uint TotalDataPoints { get; }
    }

    /// <summary>The TS Alc Verify Config interface.</summary>
    public interface ITSAlcVerifyConfig
    {
        /// <summary>Gets enable fixed gain.</summary>
        bool EnableFixedGain { get; }

        /// <summary>Gets port use.</summary>
        PortNumberEnum PortUse { get; }
    }

    /// <summary>The n by n interface.</summary>
    public interface INByN
    {
        /// <summary>Gets device pairs.</summary>
        IDictionary<NbyNDevicePairsEnum, INByNDevicePairs> DevicePairs { get; }

        /// <summary>Gets devices.</summary>
        IDictionary<NbyNDeviceEnum, INByNDevice> Devices { get; }

        /// <summary>Gets IF Path.</summary>
        INByNIFPath IFPath { get; }
    }

    /// <summary>The n by n device interface.</summary>
    public interface INByNDevice
    {
        /// <summary>Gets length.</summary>
        double Length { get; }
    }

    /// <summary>The n by n device pairs interface.</summary>
    public interface INByNDevicePairs
    {
        /// <summary>Gets path name.</summary>
        string PathName { get; }
    }

    /// <summary>The N By NIF Path interface.</summary>
    public interface INByNIFPath
    {
        /// <summary>Gets IF Path Deembed Path Name.</summary>
        string IFPathDeembedPathName { get; }

        /// <summary>Gets Is IF Path Deembed.</summary>
        bool IsIFPathDeembed { get; }

        /// <summary>Gets IF Path Direction.</summary>
        MTEnum.ApplicationDirection IFPathDirection { get; }
    }

    /// <summary>The trigger interface.</summary>
    public interface ITrigger
    {
        /// <summary>Gets or sets trigger mode.</summary>
        MTEnum.TriggerMode TriggerMode { get; set; }

        /// <summary>Gets manual trigger type.</summary>
        MTEnum.TriggerType ManualTriggerType { get; }

        /// <summary>Gets external trigger type.</summary>
        MTEnum.TriggerType ExternalTriggerType { get; }

        /// <summary>Gets GPIB Trigger Type.</summary>
        MTEnum.TriggerType GPIBTriggerType { get; }

        /// <summary>Gets trigger delay.</summary>
        float TriggerDelay { get; }

        /// <summary>Gets or sets is trigger handshake on.</summary>
        bool IsTriggerHandshakeOn { get; set; }

        /// <summary>Gets trigger postive edge.</summary>
        bool TriggerPostiveEdge { get; }

        /// <summary>Gets trigger assignment collection.</summary>
        IDictionary<MTEnum.Triggers, TriggerAssignment> TriggerAssignmentCollection { get; }

        /// <summary>Gets backplane line selection.</summary>
        MTEnum.BackPlaneTriggerLines BackplaneLineSelection { get; }

        /// <summary>Start trigger.</summary>
        void StartTrigger();

        /// <summary>Raised for trigger mode change event.</summary>
        event EventHandler<OneParamEventArg<TriggerMode>> TriggerModeChangeEvent;

        /// <summary>Raised for manual trigger type change event.</summary>
        event EventHandler<OneParamEventArg<TriggerType>> ManualTriggerTypeChangeEvent;

        /// <summary>Raised for external trigger type change event.</summary>
        event EventHandler<OneParamEventArg<TriggerType>> ExternalTriggerTypeChangeEvent;

        /// <summary>Raised for GPIB Trigger Type Change Event.</summary>
        event EventHandler<OneParamEventArg<TriggerType>> GPIBTriggerTypeChangeEvent;

        /// <summary>Raised for trigger delay change event.</summary>
        event EventHandler<OneParamEventArg<float>> TriggerDelayChangeEvent;

        /// <summary>Raised for trigger handshake change event.</summary>
        event EventHandler<OneParamEventArg<bool>> TriggerHandshakeChangeEvent;

        /// <summary>Raised for trigger postive edge change event.</summary>
        event EventHandler<OneParamEventArg<bool>> TriggerPostiveEdgeChangeEvent;

        /// <summary>Raised for GPIB Trigger Too Fast Event.</summary>
        event EventHandler<OneParamEventArg<DisplayInfoType>> GPIBTriggerTooFastEvent;

        /// <summary>Raised for start sweep trigger line type changed.</summary>
        event EventHandler<OneParamEventArg<TriggerPXILineType>> StartSweepTriggerLineTypeChanged;

        /// <summary>Raised for start step trigger line type changed.</summary>
        event EventHandler<OneParamEventArg<TriggerPXILineType>> StartStepTriggerLineTypeChanged;

        /// <summary>Raised for readyfor start trigger line type changed.</summary>
        event EventHandler<OneParamEventArg<TriggerPXILineType>> ReadyforStartTriggerLineTypeChanged;

        /// <summary>Raised for readyfor step sweep trigger line type changed.</summary>
        event EventHandler<OneParamEventArg<TriggerPXILineType>> ReadyforStepSweepTriggerLineTypeChanged;

        /// <summary>Raised for endof sweep trigger line type changed.</summary>
        event EventHandler<OneParamEventArg<TriggerPXILineType>> EndofSweepTriggerLineTypeChanged;

        /// <summary>Raised for endof step trigger line type changed.</summary>
        event EventHandler<OneParamEventArg<TriggerPXILineType>> EndofStepTriggerLineTypeChanged;

        /// <summary>Raised for hardware commit status.</summary>
        event EventHandler<TwoParamEventArgs<bool, Triggers>> HardwareCommitStatus;
    }

    /// <summary>The back plane triggers interface.</summary>
    public interface IBackPlaneTriggers
    {
        /// <summary>Gets is enable.</summary>
        bool IsEnable { get; }

        /// <summary>Initialize from clone.</summary>
        void InitializeFromClone(ObneTec.IBackPlaneTriggers clone);

        /// <summary>Set to default.</summary>
        void SetToDefault();
    }

    /// <summary>The gain ranging interface.</summary>
    public interface IGainRanging
    {
        /// <summary>Gets or sets auto gain ranging enabled.</summary>
        bool AutoGainRangingEnabled { get; set; }

        /// <summary>Gets or sets default gain ranging enabled.</summary>
        bool DefaultGainRangingEnabled { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<IGainRangingChannel> GetEnumerator();

        /// <summary>Gets the item at the given key.</summary>
        IGainRangingChannel this[GainRangingChannelEnum key] { get; }

        /// <summary>Fire attenuator change event.</summary>
        void FireAttenuatorChangeEvent(GainRangingChannelEnum num);

        /// <summary>Fire gain ranging change event.</summary>
        void FireGainRangingChangeEvent(GainRangingChannelEnum num);

        /// <summary>Gets chan num.</summary>
        ChannelEnum ChanNum { get; }

        /// <summary>Gets or sets gain ranging mode.</summary>
        GainRangingModeEnum GainRangingMode { get; set; }

        /// <summary>Raised for auto gain ranging enabled changed event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> AutoGainRangingEnabledChangedEvent;

        /// <summary>Raised for default gain ranging enabled changed event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> DefaultGainRangingEnabledChangedEvent;

        /// <summary>Raised for IF Attenuator Changed Event.</summary>
        event EventHandler<TwoParamEventArgs<ushort, MTEnum.GainRangingChannelEnum>> IFAttenuatorChangedEvent;

        /// <summary>Raised for IF Gain Ranging Value Changed Event.</summary>
        event EventHandler<TwoParamEventArgs<ushort, MTEnum.GainRangingChannelEnum>> IFGainRangingValueChangedEvent;

        /// <summary>Raised for gain ranging mode changed event.</summary>
        event EventHandler<ThreeParamEventArgs<ObneTec.MTEnum.GainRangingModeEnum>> GainRangingModeChangedEvent;
    }

    /// <summary>The gain ranging channel interface.</summary>
    public interface IGainRangingChannel
    {
        /// <summary>Gets or sets IF Atten Value.</summary>
        ushort IFAttenValue { get; set; }

        /// <summary>Gets or sets IF Gain Ranging Value.</summary>
        ushort IFGainRangingValue { get; set; }
    }

    /// <summary>Internal view of the gain ranging object, used by its channels.</summary>
    internal interface IIGainRanging
    {
        /// <summary>Fire attenuator change event.</summary>
        void FireAttenuatorChangeEvent(GainRangingChannelEnum num);

        /// <summary>Fire gain ranging change event.</summary>
        void FireGainRangingChangeEvent(GainRangingChannelEnum num);
    }

    /// <summary>The attenuation interface.</summary>
    public interface IAttenuation
    {
        /// <summary>Raised for ref attenuator change event.</summary>
        event EventHandler RefAttenuatorChangeEvent;

        /// <summary>Gets or sets ref attenuator.</summary>
        int RefAttenuator { get; set; }

        /// <summary>Gets or sets test attenuator.</summary>
        int TestAttenuator { get; set; }

        /// <summary>Gets or sets attenuator3.</summary>
        int Attenuator3 { get; set; }

        /// <summary>Gets or sets attenuator4.</summary>
        int Attenuator4 { get; set; }
    }
    #endregion
}
