namespace ObneTec.MTEnum
{
    #region Sources, triggers and test-set I/O

    /// <summary>The analog out mode values.</summary>
    public enum AnalogOutMode
    {
        /// <summary>AnalogPulseOut.</summary>
        AnalogPulseOut,
        /// <summary>DrivenPort.</summary>
        DrivenPort,
        /// <summary>ExtAlg.</summary>
        ExtAlg,
        /// <summary>Stepped.</summary>
        Stepped,
        /// <summary>Swept.</summary>
        Swept
    }

    /// <summary>The back plane trigger lines values.</summary>
    public enum BackPlaneTriggerLines
    {
        /// <summary>BackPlaneTrigger0.</summary>
        BackPlaneTrigger0,
        /// <summary>BackPlaneTrigger1.</summary>
        BackPlaneTrigger1,
        /// <summary>BackPlaneTrigger2.</summary>
        BackPlaneTrigger2,
        /// <summary>BackPlaneTrigger3.</summary>
        BackPlaneTrigger3,
        /// <summary>BackPlaneTrigger4.</summary>
        BackPlaneTrigger4,
        /// <summary>BackPlaneTrigger5.</summary>
        BackPlaneTrigger5,
        /// <summary>BackPlaneTrigger6.</summary>
        BackPlaneTrigger6,
        /// <summary>BackPlaneTrigger7.</summary>
        BackPlaneTrigger7,
        /// <summary>NA.</summary>
        NA,
        /// <summary>NC.</summary>
        NC,
        /// <summary>Off.</summary>
        Off,
        /// <summary>PXIClock.</summary>
        PXIClock,
        /// <summary>PXIStar.</summary>
        PXIStar,
        /// <summary>PXITGate.</summary>
        PXITGate,
        /// <summary>Selectable.</summary>
        Selectable
    }

    /// <summary>The ext src values.</summary>
    public enum ExtSrcEnum
    {
        /// <summary>A.</summary>
        A = 0,
        /// <summary>Ext1.</summary>
        Ext1 = 0,
        /// <summary>Ext1A.</summary>
        Ext1A = 0,
        /// <summary>Extra1.</summary>
        Extra1 = 0,
        /// <summary>ExtSrc1.</summary>
        ExtSrc1 = 0,
        /// <summary>Source1.</summary>
        Source1 = 0,
        /// <summary>SrcA.</summary>
        SrcA = 0,
        /// <summary>Ext2.</summary>
        Ext2 = 1,
        /// <summary>Extra2.</summary>
        Extra2 = 1,
        /// <summary>SrcB.</summary>
        SrcB = 1,
        /// <summary>SrcC.</summary>
        SrcC = 2,
        /// <summary>D.</summary>
        D = 3,
        /// <summary>ExtSrc4.</summary>
        ExtSrc4 = 3,
        /// <summary>Source4.</summary>
        Source4 = 3,
        /// <summary>SrcD.</summary>
        SrcD = 3,
        /// <summary>NumberOfExtSrc.</summary>
        NumberOfExtSrc = 4,
        /// <summary>LO.</summary>
        LO = 5,
        /// <summary>RF.</summary>
        RF = 6
    }

    /// <summary>The ext src info values.</summary>
    public enum ExtSrcInfoEnum
    {
        /// <summary>DONE_TRANSFER_EXT_SRC_AMPLITUDE_ERROR_DATA.</summary>
        DONE_TRANSFER_EXT_SRC_AMPLITUDE_ERROR_DATA,
        /// <summary>DONE_TRANSFER_EXT_SRC_LINEARITY_DATA.</summary>
        DONE_TRANSFER_EXT_SRC_LINEARITY_DATA,
        /// <summary>EXT_SRC_MODE_SETTING_FAIL.</summary>
        EXT_SRC_MODE_SETTING_FAIL,
        /// <summary>EXT_SRC_SWEEP_MODE_DONE.</summary>
        EXT_SRC_SWEEP_MODE_DONE,
        /// <summary>ExtSrcListFail.</summary>
        ExtSrcListFail,
        /// <summary>ExtSrcNotLocked.</summary>
        ExtSrcNotLocked,
        /// <summary>ExtSrcNotResponding.</summary>
        ExtSrcNotResponding,
        /// <summary>ExtSrcPwrSettingFail.</summary>
        ExtSrcPwrSettingFail,
        /// <summary>ExtSrcRFOffFail.</summary>
        ExtSrcRFOffFail,
        /// <summary>ExtSrcRFOnFail.</summary>
        ExtSrcRFOnFail,
        /// <summary>ExtSrcSweepFail.</summary>
        ExtSrcSweepFail,
        /// <summary>ExtSrcSweepInProgress.</summary>
        ExtSrcSweepInProgress,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>PULSE_GEN_SET_UP_FAIL.</summary>
        PULSE_GEN_SET_UP_FAIL,
        /// <summary>START_GETTING_POINT_DATA.</summary>
        START_GETTING_POINT_DATA,
        /// <summary>START_GETTING_SEGMENT_DATA.</summary>
        START_GETTING_SEGMENT_DATA,
        /// <summary>START_TRANSFER_EXT_SRC_LINEARITY_DATA.</summary>
        START_TRANSFER_EXT_SRC_LINEARITY_DATA
    }

    /// <summary>The freq table src init values.</summary>
    public enum FreqTableSrcInitEnum
    {
        /// <summary>Id0.</summary>
        Id0,
        /// <summary>Id1.</summary>
        Id1,
        /// <summary>Id2.</summary>
        Id2
    }

    /// <summary>The gcindicator values.</summary>
    public enum GCIndicator
    {
        /// <summary>Compression.</summary>
        Compression,
        /// <summary>Reference.</summary>
        Reference
    }

    /// <summary>The gain compression ref values.</summary>
    public enum GainCompressionRef
    {
        /// <summary>GainCompressionValue.</summary>
        GainCompressionValue,
        /// <summary>MaximumPout.</summary>
        MaximumPout,
        /// <summary>Pset.</summary>
        Pset
    }

    /// <summary>The gain ranging channel values.</summary>
    public enum GainRangingChannelEnum
    {
        /// <summary>GainChannel1.</summary>
        GainChannel1 = 0,
        /// <summary>RcvrA.</summary>
        RcvrA = 0,
        /// <summary>GainChannel4.</summary>
        GainChannel4 = 3
    }

    /// <summary>The gain ranging mode values.</summary>
    public enum GainRangingModeEnum
    {
        /// <summary>AutoGain.</summary>
        AutoGain,
        /// <summary>Default.</summary>
        Default,
        /// <summary>Manual.</summary>
        Manual
    }

    /// <summary>The int src values.</summary>
    public enum IntSrcEnum
    {
        /// <summary>Int1.</summary>
        Int1 = 0,
        /// <summary>INT_SOURCE_1.</summary>
        INT_SOURCE_1 = 0,
        /// <summary>IS1.</summary>
        IS1 = 0,
        /// <summary>SOURCE1.</summary>
        SOURCE1 = 0,
        /// <summary>Src1.</summary>
        Src1 = 0,
        /// <summary>SrcA.</summary>
        SrcA = 0,
        /// <summary>Int2.</summary>
        Int2 = 1,
        /// <summary>IS2.</summary>
        IS2 = 1,
        /// <summary>Src2.</summary>
        Src2 = 1,
        /// <summary>None.</summary>
        None = 2,
        /// <summary>RF2Amp.</summary>
        RF2Amp = 3,
        /// <summary>RFLoCable.</summary>
        RFLoCable = 4
    }

    /// <summary>The mseqn src values.</summary>
    public enum MSEqnSrc
    {
        /// <summary>e0.</summary>
        e0,
        /// <summary>e1.</summary>
        e1,
        /// <summary>e2.</summary>
        e2,
        /// <summary>e3.</summary>
        e3,
        /// <summary>Empty.</summary>
        Empty,
        /// <summary>EXTERNAL.</summary>
        EXTERNAL,
        /// <summary>External.</summary>
        External,
        /// <summary>INTERNAL.</summary>
        INTERNAL,
        /// <summary>Pin.</summary>
        Pin,
        /// <summary>Pout.</summary>
        Pout,
        /// <summary>PowerReference.</summary>
        PowerReference,
        /// <summary>RCVR.</summary>
        RCVR,
        /// <summary>Receiver.</summary>
        Receiver,
        /// <summary>Source.</summary>
        Source,
        /// <summary>Src1.</summary>
        Src1
    }

    /// <summary>The msevent src values.</summary>
    public enum MSEventSrc
    {
        /// <summary>AddBand.</summary>
        AddBand,
        /// <summary>ClearAllBands.</summary>
        ClearAllBands,
        /// <summary>DeleteBand.</summary>
        DeleteBand,
        /// <summary>DoneEditing.</summary>
        DoneEditing,
        /// <summary>ModifyAllSeries.</summary>
        ModifyAllSeries,
        /// <summary>MSBandExtModCtrlBit.</summary>
        MSBandExtModCtrlBit,
        /// <summary>MSBandFreqRange.</summary>
        MSBandFreqRange,
        /// <summary>MSBandIntModCtrlBit.</summary>
        MSBandIntModCtrlBit
    }

    /// <summary>The nby nstatus values.</summary>
    public enum NByNStatus
    {
        /// <summary>FAIL.</summary>
        FAIL,
        /// <summary>FailedAllDevicesNotFound.</summary>
        FailedAllDevicesNotFound,
        /// <summary>FAILFREQ.</summary>
        FAILFREQ,
        /// <summary>FAILPOINTS.</summary>
        FAILPOINTS,
        /// <summary>NoIfPathInitialized.</summary>
        NoIfPathInitialized,
        /// <summary>PASS.</summary>
        PASS
    }

    /// <summary>The nby ndevice values.</summary>
    public enum NbyNDeviceEnum
    {
        /// <summary>Device1.</summary>
        Device1 = 0,
        /// <summary>Device2.</summary>
        Device2 = 1,
        /// <summary>Device3.</summary>
        Device3 = 2,
        /// <summary>Get_MeasurementThru.</summary>
        Get_MeasurementThru = 3
    }

    /// <summary>The nby ndevice pairs values.</summary>
    public enum NbyNDevicePairsEnum
    {
        /// <summary>Pair12.</summary>
        Pair12,
        /// <summary>Pair13.</summary>
        Pair13,
        /// <summary>Pair23.</summary>
        Pair23,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>R1B.</summary>
        R1B
    }

    /// <summary>The slope values.</summary>
    public enum SlopeEnum
    {
        /// <summary>BOTH.</summary>
        BOTH,
        /// <summary>DontCare.</summary>
        DontCare,
        /// <summary>Negative: a rise from the first value to the second (their difference is negative).</summary>
        Negative,
        /// <summary>NotSet.</summary>
        NotSet,
        /// <summary>Positive: a fall from the first value to the second (their difference is positive).</summary>
        Positive,
        /// <summary>A rise, as the one-transition peak finders name it.</summary>
        INC = Negative,
        /// <summary>A rise, as the both-transition peak finder names it.</summary>
        Up = Negative,
        /// <summary>A fall, as the one-transition peak finders name it.</summary>
        DEC = Positive,
        /// <summary>A fall, as the both-transition peak finder names it.</summary>
        Down = Positive
    }

    /// <summary>The src values.</summary>
    public enum SrcEnum
    {
        /// <summary>IS1.</summary>
        IS1 = 0,
        /// <summary>Source1.</summary>
        Source1 = 0,
        /// <summary>Src1.</summary>
        Src1 = 0,
        /// <summary>SrcEnum1.</summary>
        SrcEnum1 = 0,
        /// <summary>IS2.</summary>
        IS2 = 1,
        /// <summary>Src2.</summary>
        Src2 = 1,
        /// <summary>SrcEnum2.</summary>
        SrcEnum2 = 1,
        /// <summary>SrcEnum3.</summary>
        SrcEnum3 = 2,
        /// <summary>SrcEnum4.</summary>
        SrcEnum4 = 3,
        /// <summary>RFA_Source.</summary>
        RFA_Source = 4,
        /// <summary>RFB_Source.</summary>
        RFB_Source = 5
    }

    /// <summary>The ttllevel values.</summary>
    public enum TTLLevel
    {
        /// <summary>FallingEdge.</summary>
        FallingEdge,
        /// <summary>Off.</summary>
        Off,
        /// <summary>On.</summary>
        On,
        /// <summary>RisingEdge.</summary>
        RisingEdge,
        /// <summary>TTL.</summary>
        TTL
    }

    /// <summary>The transition values.</summary>
    public enum TransitionEnum
    {
        /// <summary>Both.</summary>
        Both,
        /// <summary>Negative.</summary>
        Negative,
        /// <summary>Off.</summary>
        Off,
        /// <summary>Positive.</summary>
        Positive,
        /// <summary>tra_Undefined.</summary>
        tra_Undefined,
        /// <summary>Both transitions, as the peak search names it.</summary>
        BOTH = Both,
        /// <summary>Both transitions, as the multi-target search names it.</summary>
        BothTransitions = Both,
        /// <summary>The negative transition, as the peak search names it.</summary>
        NEGATIVE = Negative,
        /// <summary>The positive transition, as the peak search names it.</summary>
        POSITIVE = Positive
    }

    /// <summary>The trigger category values.</summary>
    public enum TriggerCategory
    {
        /// <summary>Input.</summary>
        Input,
        /// <summary>Output.</summary>
        Output
    }

    /// <summary>The trigger event type values.</summary>
    public enum TriggerEventType
    {
        /// <summary>Input.</summary>
        Input,
        /// <summary>Output.</summary>
        Output
    }

    /// <summary>The trigger location line type values.</summary>
    public enum TriggerLocationLineType
    {
        /// <summary>LineType.</summary>
        LineType,
        /// <summary>Location.</summary>
        Location
    }

    /// <summary>The trigger mode values.</summary>
    public enum TriggerMode
    {
        /// <summary>BUS.</summary>
        BUS,
        /// <summary>EXTERNAL.</summary>
        EXTERNAL,
        /// <summary>GPIB.</summary>
        GPIB,
        /// <summary>INTERNAL: the instrument sweeps on its own (continuous).</summary>
        INTERNAL,
        /// <summary>InternalBusPXIe.</summary>
        InternalBusPXIe,
        /// <summary>MANUAL: each sweep waits for a trigger.</summary>
        MANUAL,
        /// <summary>PointTrigger.</summary>
        PointTrigger,
        /// <summary>PXIe.</summary>
        PXIe,
        /// <summary>UseExternalTrigger.</summary>
        UseExternalTrigger,
        /// <summary>Internal trigger, as INTERNAL.</summary>
        Internal = INTERNAL,
        /// <summary>Internal trigger, as INTERNAL (the instrument's continuous trigger mode).</summary>
        Continuous = INTERNAL,
        /// <summary>Manual trigger, as MANUAL.</summary>
        Manual = MANUAL,
        /// <summary>External trigger, as EXTERNAL.</summary>
        External = EXTERNAL
    }

    /// <summary>The trigger pxiline type values.</summary>
    public enum TriggerPXILineType
    {
        /// <summary>falling_edge.</summary>
        falling_edge,
        /// <summary>Input.</summary>
        Input,
        /// <summary>Level.</summary>
        Level,
        /// <summary>NA.</summary>
        NA,
        /// <summary>Output_Busy.</summary>
        Output_Busy,
        /// <summary>Output_EndOfSeg.</summary>
        Output_EndOfSeg,
        /// <summary>Output_PortSwapComplete.</summary>
        Output_PortSwapComplete,
        /// <summary>Output_SweepComplete.</summary>
        Output_SweepComplete,
        /// <summary>Pulse.</summary>
        Pulse,
        /// <summary>rising_edge.</summary>
        rising_edge
    }

    /// <summary>The trigger type values.</summary>
    public enum TriggerType
    {
        /// <summary>OFF.</summary>
        OFF,
        /// <summary>PointTrigger.</summary>
        PointTrigger,
        /// <summary>Smart.</summary>
        Smart,
        /// <summary>Sweep.</summary>
        Sweep,
        /// <summary>SweepAndPointTrigger.</summary>
        SweepAndPointTrigger,
        /// <summary>SweepTrigger.</summary>
        SweepTrigger
    }

    /// <summary>The triggers values.</summary>
    public enum Triggers
    {
        /// <summary>BackPlaneTrigger0.</summary>
        BackPlaneTrigger0,
        /// <summary>BackPlaneTrigger1.</summary>
        BackPlaneTrigger1,
        /// <summary>Output0.</summary>
        Output0,
        /// <summary>Output1.</summary>
        Output1,
        /// <summary>Output2.</summary>
        Output2,
        /// <summary>Output3.</summary>
        Output3,
        /// <summary>Trigger_0: the assignment BackPlaneTrigger0 under the name the system measurement setup reads.</summary>
        Trigger_0 = BackPlaneTrigger0,
        /// <summary>Trigger_1: the assignment BackPlaneTrigger1 under the name the system measurement setup reads.</summary>
        Trigger_1 = BackPlaneTrigger1,
        /// <summary>Trigger_2: the assignment Output0 under the name the system measurement setup reads.</summary>
        Trigger_2 = Output0,
        /// <summary>Trigger_3: the assignment Output1 under the name the system measurement setup reads.</summary>
        Trigger_3 = Output1,
        /// <summary>Trigger_4: the assignment Output2 under the name the system measurement setup reads.</summary>
        Trigger_4 = Output2,
        /// <summary>Trigger_5: the assignment Output3 under the name the system measurement setup reads.</summary>
        Trigger_5 = Output3
    }

    /// <summary>The vcxotable src init values.</summary>
    public enum VCXOTableSrcInitEnum
    {
        /// <summary>Id0.</summary>
        Id0,
        /// <summary>Id1.</summary>
        Id1,
        /// <summary>Id2.</summary>
        Id2,
        /// <summary>Id3.</summary>
        Id3
    }

    #endregion
}
