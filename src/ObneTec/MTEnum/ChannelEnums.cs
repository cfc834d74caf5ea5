namespace ObneTec.MTEnum
{
    #region Channels, sweeps and ports

    /// <summary>The averaging type values.</summary>
    public enum AveragingTypeEnum
    {
        /// <summary>Sweep by sweep: each sweep joins a running mean of the sweeps counted so far.</summary>
        SWEEP_BY_SWEEP,
        /// <summary>Point by point: each point is measured several times (the IF bandwidth is narrowed).</summary>
        POINT_BY_POINT,
        /// <summary>Sweep.</summary>
        Sweep,
        /// <summary>Sweep by sweep, as SWEEP_BY_SWEEP.</summary>
        Epoch = SWEEP_BY_SWEEP,
        /// <summary>Point by point, as POINT_BY_POINT.</summary>
        IFBW = POINT_BY_POINT,
        /// <summary>Point by point, as POINT_BY_POINT.</summary>
        kFRPP = POINT_BY_POINT,
        /// <summary>Sweep by sweep, as SWEEP_BY_SWEEP.</summary>
        kFRSS = SWEEP_BY_SWEEP,
        /// <summary>Sweep by sweep, as SWEEP_BY_SWEEP (the preset type).</summary>
        Normal = SWEEP_BY_SWEEP,
        /// <summary>Sweep by sweep, as SWEEP_BY_SWEEP (the running mean of the responses).</summary>
        OnePointSmoothing = SWEEP_BY_SWEEP,
        /// <summary>Sweep by sweep, as SWEEP_BY_SWEEP (the count of averaged sweeps).</summary>
        Reduction = SWEEP_BY_SWEEP
    }

    /// <summary>The channel values.</summary>
    public enum ChannelEnum
    {
        /// <summary>AC_EMPTY.</summary>
        AC_EMPTY = 0,
        /// <summary>C_1.</summary>
        C_1 = 0,
        /// <summary>Ch1.</summary>
        Ch1 = 0,
        /// <summary>CH1.</summary>
        CH1 = 0,
        /// <summary>Ch_1.</summary>
        Ch_1 = 0,
        /// <summary>ChA.</summary>
        ChA = 0,
        /// <summary>Chan1.</summary>
        Chan1 = 0,
        /// <summary>CHAN_1.</summary>
        CHAN_1 = 0,
        /// <summary>Channel1.</summary>
        Channel1 = 0,
        /// <summary>channel1.</summary>
        channel1 = 0,
        /// <summary>Channel_1.</summary>
        Channel_1 = 0,
        /// <summary>CHANNEL_1.</summary>
        CHANNEL_1 = 0,
        /// <summary>Form1.</summary>
        Form1 = 1,
        /// <summary>One.</summary>
        One = 0,
        /// <summary>Port1.</summary>
        Port1 = 0,
        /// <summary>tsenmChannelOne.</summary>
        tsenmChannelOne = 0,
        /// <summary>C_2.</summary>
        C_2 = 1,
        /// <summary>Ch2.</summary>
        Ch2 = 1,
        /// <summary>Chan2.</summary>
        Chan2 = 1,
        /// <summary>Channel2.</summary>
        Channel2 = 1,
        /// <summary>Channel_2.</summary>
        Channel_2 = 1,
        /// <summary>tsenmChannelTwo.</summary>
        tsenmChannelTwo = 1,
        /// <summary>C_3.</summary>
        C_3 = 2,
        /// <summary>Ch3.</summary>
        Ch3 = 2,
        /// <summary>tsenmChannelThree.</summary>
        tsenmChannelThree = 2,
        /// <summary>C_4.</summary>
        C_4 = 3,
        /// <summary>Ch4.</summary>
        Ch4 = 3,
        /// <summary>tsenmChannelFour.</summary>
        tsenmChannelFour = 3,
        /// <summary>C_5.</summary>
        C_5 = 4,
        /// <summary>tsenmChannelFive.</summary>
        tsenmChannelFive = 4,
        /// <summary>C_6.</summary>
        C_6 = 5,
        /// <summary>Ch6.</summary>
        Ch6 = 5,
        /// <summary>tsenmChannelSix.</summary>
        tsenmChannelSix = 5,
        /// <summary>C_7.</summary>
        C_7 = 6,
        /// <summary>tsenmChannelSeven.</summary>
        tsenmChannelSeven = 6,
        /// <summary>C_8.</summary>
        C_8 = 7,
        /// <summary>Ch8.</summary>
        Ch8 = 7,
        /// <summary>tsenmChannelEight.</summary>
        tsenmChannelEight = 7,
        /// <summary>C_9.</summary>
        C_9 = 8,
        /// <summary>Ch9.</summary>
        Ch9 = 8,
        /// <summary>tsenmChannelNine.</summary>
        tsenmChannelNine = 8,
        /// <summary>C_10.</summary>
        C_10 = 9,
        /// <summary>Ch10.</summary>
        Ch10 = 9,
        /// <summary>tsenmChannelTen.</summary>
        tsenmChannelTen = 9,
        /// <summary>C_11.</summary>
        C_11 = 10,
        /// <summary>tsenmChannelEleven.</summary>
        tsenmChannelEleven = 10,
        /// <summary>C_12.</summary>
        C_12 = 11,
        /// <summary>Ch12.</summary>
        Ch12 = 11,
        /// <summary>tsenmChannelTwelve.</summary>
        tsenmChannelTwelve = 11,
        /// <summary>C_13.</summary>
        C_13 = 12,
        /// <summary>tsenmChannelThirteen.</summary>
        tsenmChannelThirteen = 12,
        /// <summary>C_14.</summary>
        C_14 = 13,
        /// <summary>tsenmChannelFourteen.</summary>
        tsenmChannelFourteen = 13,
        /// <summary>C_15.</summary>
        C_15 = 14,
        /// <summary>tsenmChannelFifteen.</summary>
        tsenmChannelFifteen = 14,
        /// <summary>C_16.</summary>
        C_16 = 15,
        /// <summary>Ch16.</summary>
        Ch16 = 15,
        /// <summary>tsenmChannelSixteen.</summary>
        tsenmChannelSixteen = 15,
        /// <summary>Count.</summary>
        Count = 1,
        /// <summary>MaxNumOfChannel.</summary>
        MaxNumOfChannel = 1,
        /// <summary>NumberChannelMax.</summary>
        NumberChannelMax = 1,
        /// <summary>All.</summary>
        All = 17,
        /// <summary>Both.</summary>
        Both = 18,
        /// <summary>CH_ALL.</summary>
        CH_ALL = 19,
        /// <summary>ChannelIter.</summary>
        ChannelIter = 20,
        /// <summary>ChannelNone.</summary>
        ChannelNone = 21,
        /// <summary>Common.</summary>
        Common = 22,
        /// <summary>LocalPortExtensionChannel.</summary>
        LocalPortExtensionChannel = 23,
        /// <summary>NA.</summary>
        NA = 24,
        /// <summary>None.</summary>
        None = 25,
        /// <summary>The channel hardware cals commit on: channel 1, the one channel the system creates.</summary>
        ServiceChannel = 0,
        /// <summary>System.</summary>
        System = 1,
        /// <summary>UNAVAILABLE_CHANNEL.</summary>
        UNAVAILABLE_CHANNEL = 28
    }

    /// <summary>The channel state values.</summary>
    public enum ChannelStateEnum
    {
        /// <summary>CAL.</summary>
        CAL,
        /// <summary>Cal1Port.</summary>
        Cal1Port,
        /// <summary>CalConfidenceCheck.</summary>
        CalConfidenceCheck,
        /// <summary>Calibrating.</summary>
        Calibrating,
        /// <summary>CalibratingState.</summary>
        CalibratingState,
        /// <summary>CalInProgress.</summary>
        CalInProgress,
        /// <summary>Holding.</summary>
        Holding,
        /// <summary>INITIALIZED.</summary>
        INITIALIZED,
        /// <summary>IntermediateState.</summary>
        IntermediateState,
        /// <summary>MEAS.</summary>
        MEAS,
        /// <summary>Measurement.</summary>
        Measurement,
        /// <summary>Normal.</summary>
        Normal,
        /// <summary>PreDataSweep.</summary>
        PreDataSweep,
        /// <summary>ReadyToMeasure.</summary>
        ReadyToMeasure,
        /// <summary>Sweeping.</summary>
        Sweeping,
        /// <summary>Troubleshooting.</summary>
        Troubleshooting,
        /// <summary>Uninitialized.</summary>
        Uninitialized
    }

    /// <summary>The freq mode values.</summary>
    public enum FreqMode
    {
        /// <summary>GHz.</summary>
        GHz,
        /// <summary>GHZ.</summary>
        GHZ,
        /// <summary>Hz.</summary>
        Hz,
        /// <summary>HZ.</summary>
        HZ,
        /// <summary>kHz.</summary>
        kHz,
        /// <summary>KHZ.</summary>
        KHZ,
        /// <summary>KHz.</summary>
        KHz,
        /// <summary>MHz.</summary>
        MHz,
        /// <summary>MHZ.</summary>
        MHZ,
        /// <summary>Prim.</summary>
        Prim,
        /// <summary>StartStop.</summary>
        StartStop
    }

    /// <summary>The hold function values.</summary>
    public enum HoldFunctionEnum
    {
        /// <summary>Continue: the channel sweeps on (the value a channel starts with).</summary>
        Continue,
        /// <summary>CONT.</summary>
        CONT,
        /// <summary>ContContinue.</summary>
        ContContinue,
        /// <summary>Continuous.</summary>
        Continuous,
        /// <summary>GetNextSweep.</summary>
        GetNextSweep,
        /// <summary>Held.</summary>
        Held,
        /// <summary>Hold.</summary>
        Hold,
        /// <summary>hold.</summary>
        hold,
        /// <summary>HoldChannel.</summary>
        HoldChannel,
        /// <summary>HoldMeasure.</summary>
        HoldMeasure,
        /// <summary>HoldPerPoint.</summary>
        HoldPerPoint,
        /// <summary>HoldSingleSweep.</summary>
        HoldSingleSweep,
        /// <summary>ManualHold.</summary>
        ManualHold,
        /// <summary>None.</summary>
        None,
        /// <summary>On.</summary>
        On,
        /// <summary>Read.</summary>
        Read,
        /// <summary>Replace.</summary>
        Replace,
        /// <summary>SINGLE.</summary>
        SINGLE,
        /// <summary>Single.</summary>
        Single,
        /// <summary>SINGLE_HOLD.</summary>
        SINGLE_HOLD,
        /// <summary>SingleSweep.</summary>
        SingleSweep,
        /// <summary>singleSweep.</summary>
        singleSweep,
        /// <summary>Smoothing.</summary>
        Smoothing,
        /// <summary>Standard.</summary>
        Standard,
        /// <summary>Sweeps.</summary>
        Sweeps,
        /// <summary>TriggerHold.</summary>
        TriggerHold,
        /// <summary>unhold.</summary>
        unhold,
        /// <summary>Off: the channel sweeps on, as Continue.</summary>
        Off = Continue,
        /// <summary>Channel: the channel sweeps on, as Continue (a sweeping channel is held before a factory receiver cal).</summary>
        Channel = Continue,
        /// <summary>ContinueChannel: the channel sweeps on, as Continue (the receiver cal compares the hold with it and restores it).</summary>
        ContinueChannel = Continue
    }

    /// <summary>The ifbw values.</summary>
    public enum IFBWEnum
    {
        /// <summary>FBW_1Khz.</summary>
        FBW_1Khz,
        /// <summary>IFBW1MHz.</summary>
        IFBW1MHz,
        /// <summary>IFBW100KHz.</summary>
        IFBW100KHz,
        // The bandwidth steps the IF bandwidth validators map to, in rising order: the range
        // validators compare these values, so a bandwidth lies between its limits only in this order.
        /// <summary>IFBW_ONE.</summary>
        IFBW_ONE,
        /// <summary>IFBW_THREE.</summary>
        IFBW_THREE,
        /// <summary>IFBW_FIVE.</summary>
        IFBW_FIVE,
        /// <summary>IFBW_SEVEN.</summary>
        IFBW_SEVEN,
        /// <summary>IFBW_TEN.</summary>
        IFBW_TEN,
        /// <summary>IFBW_THIRTY.</summary>
        IFBW_THIRTY,
        /// <summary>IFBW_FIFTY.</summary>
        IFBW_FIFTY,
        /// <summary>IFBW_SEVENTY.</summary>
        IFBW_SEVENTY,
        /// <summary>IFBW_ONE_HUNDRED.</summary>
        IFBW_ONE_HUNDRED,
        /// <summary>IFBW_THREE_HUNDRED.</summary>
        IFBW_THREE_HUNDRED,
        /// <summary>IFBW_FIVE_HUNDRED.</summary>
        IFBW_FIVE_HUNDRED,
        /// <summary>IFBW_SEVEN_HUNDRED.</summary>
        IFBW_SEVEN_HUNDRED,
        /// <summary>IFBW_ONE_KHZ.</summary>
        IFBW_ONE_KHZ,
        /// <summary>IFBW_THREE_KHZ.</summary>
        IFBW_THREE_KHZ,
        /// <summary>IFBW_FIVE_KHZ.</summary>
        IFBW_FIVE_KHZ,
        /// <summary>IFBW_SEVEN_KHZ.</summary>
        IFBW_SEVEN_KHZ,
        /// <summary>IFBW_TEN_KHZ.</summary>
        IFBW_TEN_KHZ,
        /// <summary>IFBW_THIRTY_KHZ.</summary>
        IFBW_THIRTY_KHZ,
        /// <summary>IFBW_FIFTY_KHZ.</summary>
        IFBW_FIFTY_KHZ,
        /// <summary>IFBW_SEVENTY_KHZ.</summary>
        IFBW_SEVENTY_KHZ,
        /// <summary>IFBW_ONE_HUNDRED_KHZ.</summary>
        IFBW_ONE_HUNDRED_KHZ,
        /// <summary>IFBW_THREE_HUNDRED_KHZ.</summary>
        IFBW_THREE_HUNDRED_KHZ,
        /// <summary>IFBW_FIVE_HUNDRED_KHZ.</summary>
        IFBW_FIVE_HUNDRED_KHZ,
        /// <summary>IFBW_SEVEN_HUNDRED_KHZ.</summary>
        IFBW_SEVEN_HUNDRED_KHZ,
        /// <summary>IFBW_ONE_MHZ.</summary>
        IFBW_ONE_MHZ,
        /// <summary>kISBW1_3labs.</summary>
        kISBW1_3labs,
        /// <summary>kISBW2_3labs.</summary>
        kISBW2_3labs,
        /// <summary>SMALL.</summary>
        SMALL,
        /// <summary>IFBW_1 (same as IFBW_ONE).</summary>
        IFBW_1 = IFBW_ONE,
        /// <summary>IFBW_3 (same as IFBW_THREE).</summary>
        IFBW_3 = IFBW_THREE,
        /// <summary>IFBW_10 (same as IFBW_TEN).</summary>
        IFBW_10 = IFBW_TEN,
        /// <summary>IFBW_30000 (same as IFBW_THIRTY_KHZ).</summary>
        IFBW_30000 = IFBW_THIRTY_KHZ,
        /// <summary>IFBW_100000 (same as IFBW_ONE_HUNDRED_KHZ).</summary>
        IFBW_100000 = IFBW_ONE_HUNDRED_KHZ,
        /// <summary>IFBW_500000 (same as IFBW_FIVE_HUNDRED_KHZ).</summary>
        IFBW_500000 = IFBW_FIVE_HUNDRED_KHZ,
        /// <summary>1 Hz, as the text export names it.</summary>
        E_1HZ = IFBW_ONE,
        /// <summary>3 Hz, as the text export names it.</summary>
        E_3HZ = IFBW_THREE,
        /// <summary>5 Hz, as the text export names it.</summary>
        E_5HZ = IFBW_FIVE,
        /// <summary>7 Hz, as the text export names it.</summary>
        E_7HZ = IFBW_SEVEN,
        /// <summary>10 Hz, as the text export names it.</summary>
        E_10HZ = IFBW_TEN,
        /// <summary>30 Hz, as the text export names it.</summary>
        E_30HZ = IFBW_THIRTY,
        /// <summary>50 Hz, as the text export names it.</summary>
        E_50HZ = IFBW_FIFTY,
        /// <summary>70 Hz, as the text export names it.</summary>
        E_70HZ = IFBW_SEVENTY,
        /// <summary>100 Hz, as the text export names it.</summary>
        E_100HZ = IFBW_ONE_HUNDRED,
        /// <summary>300 Hz, as the text export names it.</summary>
        E_300HZ = IFBW_THREE_HUNDRED,
        /// <summary>500 Hz, as the text export names it.</summary>
        E_500HZ = IFBW_FIVE_HUNDRED,
        /// <summary>700 Hz, as the text export names it.</summary>
        E_700HZ = IFBW_SEVEN_HUNDRED,
        /// <summary>1 kHz, as the text export names it.</summary>
        E_1KHZ = IFBW_ONE_KHZ,
        /// <summary>3 kHz, as the text export names it.</summary>
        E_3KHZ = IFBW_THREE_KHZ,
        /// <summary>5 kHz, as the text export names it.</summary>
        E_5KHZ = IFBW_FIVE_KHZ,
        /// <summary>7 kHz, as the text export names it.</summary>
        E_7KHZ = IFBW_SEVEN_KHZ,
        /// <summary>10 kHz, as the text export names it.</summary>
        E_10KHZ = IFBW_TEN_KHZ,
        /// <summary>30 kHz, as the text export names it.</summary>
        E_30KHZ = IFBW_THIRTY_KHZ,
        /// <summary>50 kHz, as the text export names it.</summary>
        E_50KHZ = IFBW_FIFTY_KHZ,
        /// <summary>70 kHz, as the text export names it.</summary>
        E_70KHZ = IFBW_SEVENTY_KHZ,
        /// <summary>100 kHz, as the text export names it.</summary>
        E_100KHZ = IFBW_ONE_HUNDRED_KHZ,
        /// <summary>300 kHz, as the text export names it.</summary>
        E_300KHZ = IFBW_THREE_HUNDRED_KHZ,
        /// <summary>500 kHz, as the text export names it.</summary>
        E_500KHZ = IFBW_FIVE_HUNDRED_KHZ,
        /// <summary>700 kHz, as the text export names it.</summary>
        E_700KHZ = IFBW_SEVEN_HUNDRED_KHZ,
        /// <summary>1 MHz, as the text export names it.</summary>
        E_1MHZ = IFBW_ONE_MHZ,
        /// <summary>1 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz1 = IFBW_ONE,
        /// <summary>3 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz3 = IFBW_THREE,
        /// <summary>5 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz5 = IFBW_FIVE,
        /// <summary>7 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz7 = IFBW_SEVEN,
        /// <summary>10 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz10 = IFBW_TEN,
        /// <summary>30 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz30 = IFBW_THIRTY,
        /// <summary>50 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz50 = IFBW_FIFTY,
        /// <summary>70 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz70 = IFBW_SEVENTY,
        /// <summary>100 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz100 = IFBW_ONE_HUNDRED,
        /// <summary>300 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz300 = IFBW_THREE_HUNDRED,
        /// <summary>500 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz500 = IFBW_FIVE_HUNDRED,
        /// <summary>700 Hz, as ActionHelper.GetDSPIFBW reads it.</summary>
        Hz700 = IFBW_SEVEN_HUNDRED,
        /// <summary>1 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo1kHz = IFBW_ONE_KHZ,
        /// <summary>3 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo3kHz = IFBW_THREE_KHZ,
        /// <summary>5 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo5kHz = IFBW_FIVE_KHZ,
        /// <summary>7 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo7kHz = IFBW_SEVEN_KHZ,
        /// <summary>10 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo10kHz = IFBW_TEN_KHZ,
        /// <summary>30 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo30kHz = IFBW_THIRTY_KHZ,
        /// <summary>50 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo50kHz = IFBW_FIFTY_KHZ,
        /// <summary>70 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo70kHz = IFBW_SEVENTY_KHZ,
        /// <summary>100 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo100kHz = IFBW_ONE_HUNDRED_KHZ,
        /// <summary>300 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo300kHz = IFBW_THREE_HUNDRED_KHZ,
        /// <summary>500 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo500kHz = IFBW_FIVE_HUNDRED_KHZ,
        /// <summary>700 kHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo700kHz = IFBW_SEVEN_HUNDRED_KHZ,
        /// <summary>1 MHz, as ActionHelper.GetDSPIFBW reads it.</summary>
        HzTo1MHz = IFBW_ONE_MHZ,
        /// <summary>1 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_1Hz = IFBW_ONE,
        /// <summary>3 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_3Hz = IFBW_THREE,
        /// <summary>5 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_5Hz = IFBW_FIVE,
        /// <summary>7 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_7Hz = IFBW_SEVEN,
        /// <summary>10 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_10Hz = IFBW_TEN,
        /// <summary>30 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_30Hz = IFBW_THIRTY,
        /// <summary>50 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_50Hz = IFBW_FIFTY,
        /// <summary>70 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_70Hz = IFBW_SEVENTY,
        /// <summary>100 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_100Hz = IFBW_ONE_HUNDRED,
        /// <summary>300 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_300Hz = IFBW_THREE_HUNDRED,
        /// <summary>500 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_500Hz = IFBW_FIVE_HUNDRED,
        /// <summary>700 Hz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_700Hz = IFBW_SEVEN_HUNDRED,
        /// <summary>1 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_1kHz = IFBW_ONE_KHZ,
        /// <summary>3 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_3kHz = IFBW_THREE_KHZ,
        /// <summary>5 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_5kHz = IFBW_FIVE_KHZ,
        /// <summary>7 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_7kHz = IFBW_SEVEN_KHZ,
        /// <summary>10 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_10kHz = IFBW_TEN_KHZ,
        /// <summary>30 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_30kHz = IFBW_THIRTY_KHZ,
        /// <summary>50 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_50kHz = IFBW_FIFTY_KHZ,
        /// <summary>70 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_70kHz = IFBW_SEVENTY_KHZ,
        /// <summary>100 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_100kHz = IFBW_ONE_HUNDRED_KHZ,
        /// <summary>300 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_300kHz = IFBW_THREE_HUNDRED_KHZ,
        /// <summary>500 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_500kHz = IFBW_FIVE_HUNDRED_KHZ,
        /// <summary>700 kHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_700kHz = IFBW_SEVEN_HUNDRED_KHZ,
        /// <summary>1 MHz, as HelperFunctions.GetClosestIFBW sets it.</summary>
        IFBW_1000kHz = IFBW_ONE_MHZ,
        /// <summary>1 kHz, the points to collect default of TransmissionReflectionAction.</summary>
        IFBW_1KHz = IFBW_ONE_KHZ,
        /// <summary>1 Hz, as the trace data file header names it.</summary>
        kIFBW1 = IFBW_ONE,
        /// <summary>3 Hz, as the trace data file header names it.</summary>
        kIFBW3 = IFBW_THREE,
        /// <summary>10 Hz, as the trace data file header names it.</summary>
        kIFBW10 = IFBW_TEN,
        /// <summary>30 Hz, as the trace data file header names it.</summary>
        kIFBW30 = IFBW_THIRTY,
        /// <summary>50 Hz, as the trace data file header names it.</summary>
        kIFBW50_10labs = IFBW_FIFTY,
        /// <summary>70 Hz, as the trace data file header names it.</summary>
        kIFBW70_10labs = IFBW_SEVENTY,
        /// <summary>100 Hz, as the trace data file header names it.</summary>
        kIFBW100 = IFBW_ONE_HUNDRED,
        /// <summary>300 Hz, as the trace data file header names it.</summary>
        kIFBW300 = IFBW_THREE_HUNDRED,
        /// <summary>500 Hz, as the trace data file header names it.</summary>
        kIFBW500_10labs = IFBW_FIVE_HUNDRED,
        /// <summary>700 Hz, as the trace data file header names it.</summary>
        kIFBW700_30labs = IFBW_SEVEN_HUNDRED,
        /// <summary>1 kHz, as the trace data file header names it.</summary>
        kIFBW1KHZ = IFBW_ONE_KHZ,
        /// <summary>3 kHz, as the trace data file header names it.</summary>
        kIFBW3KHZ = IFBW_THREE_KHZ,
        /// <summary>5 kHz, as the trace data file header names it.</summary>
        kWBW5KHZ_3labs = IFBW_FIVE_KHZ,
        /// <summary>7 kHz, as the trace data file header names it.</summary>
        kWBW7KHZ_3labs = IFBW_SEVEN_KHZ,
        /// <summary>10 kHz, as the trace data file header names it.</summary>
        kWBW10KHZ = IFBW_TEN_KHZ,
        /// <summary>30 kHz, as the trace data file header names it.</summary>
        kWBW30KHZ = IFBW_THIRTY_KHZ,
        /// <summary>50 kHz, as the trace data file header names it.</summary>
        kWBW50KHZ_10labs = IFBW_FIFTY_KHZ,
        /// <summary>70 kHz, as the trace data file header names it.</summary>
        kWBW70KHZ_10labs = IFBW_SEVENTY_KHZ,
        /// <summary>100 kHz, as the trace data file header names it.</summary>
        kWBW100KHZ = IFBW_ONE_HUNDRED_KHZ,
        /// <summary>300 kHz, as the trace data file header names it.</summary>
        kWBW300KHZ = IFBW_THREE_HUNDRED_KHZ,
        /// <summary>500 kHz, as the trace data file header names it.</summary>
        kWBW500KHZ_10labs = IFBW_FIVE_HUNDRED_KHZ,
        /// <summary>700 kHz, as the trace data file header names it.</summary>
        kWBW700KHZ_30labs = IFBW_SEVEN_HUNDRED_KHZ,
        /// <summary>1 MHz, as the trace data file header names it.</summary>
        kWBW1MHZ = IFBW_ONE_MHZ
    }

    /// <summary>The measure sweep values.</summary>
    public enum MeasureSweep
    {
        /// <summary>BoundSweep.</summary>
        BoundSweep,
        /// <summary>Fourth.</summary>
        Fourth,
        /// <summary>HighFrequency.</summary>
        HighFrequency,
        /// <summary>LowFrequency.</summary>
        LowFrequency,
        /// <summary>MEASURE.</summary>
        MEASURE,
        /// <summary>SWEEP.</summary>
        SWEEP,
        /// <summary>Sweep0.</summary>
        Sweep0,
        /// <summary>Sweep1.</summary>
        Sweep1,
        /// <summary>Sweep2.</summary>
        Sweep2,
        /// <summary>Sweep3.</summary>
        Sweep3,
        /// <summary>Sweep4.</summary>
        Sweep4,
        /// <summary>Sweep5.</summary>
        Sweep5,
        /// <summary>Sweep6.</summary>
        Sweep6,
        /// <summary>Sweep7.</summary>
        Sweep7,
        /// <summary>Sweep8.</summary>
        Sweep8,
        /// <summary>Sweep9.</summary>
        Sweep9,
        /// <summary>Sweep10.</summary>
        Sweep10,
        /// <summary>Sweep11.</summary>
        Sweep11,
        /// <summary>Sweep12.</summary>
        Sweep12,
        /// <summary>Sweep13.</summary>
        Sweep13,
        /// <summary>Sweep14.</summary>
        Sweep14,
        /// <summary>Sweep15.</summary>
        Sweep15,
        /// <summary>SweepNone.</summary>
        SweepNone,
        /// <summary>Third.</summary>
        Third
    }

    /// <summary>The port number values.</summary>
    public enum PortNumberEnum
    {
        /// <summary>ePort0.</summary>
        ePort0 = 0,
        /// <summary>EPort1.</summary>
        EPort1 = 0,
        /// <summary>ePortOne.</summary>
        ePortOne = 0,
        /// <summary>First.</summary>
        First = 0,
        /// <summary>One.</summary>
        One = 0,
        /// <summary>p1.</summary>
        p1 = 0,
        /// <summary>P1.</summary>
        P1 = 0,
        /// <summary>Port0.</summary>
        Port0 = 0,
        /// <summary>Port1.</summary>
        Port1 = 0,
        /// <summary>PORT1.</summary>
        PORT1 = 0,
        /// <summary>port1.</summary>
        port1 = 0,
        /// <summary>Port_0.</summary>
        Port_0 = 0,
        /// <summary>PORT_0.</summary>
        PORT_0 = 0,
        /// <summary>Port_1.</summary>
        Port_1 = 0,
        /// <summary>PORT_A.</summary>
        PORT_A = 0,
        /// <summary>PORT_ONE.</summary>
        PORT_ONE = 0,
        /// <summary>PortA.</summary>
        PortA = 0,
        /// <summary>PortNum1.</summary>
        PortNum1 = 0,
        /// <summary>PortNumA.</summary>
        PortNumA = 0,
        /// <summary>PortOne.</summary>
        PortOne = 0,
        /// <summary>Receiver_A.</summary>
        Receiver_A = 0,
        /// <summary>Src1.</summary>
        Src1 = 0,
        /// <summary>testPortOne.</summary>
        testPortOne = 0,
        /// <summary>ePort1.</summary>
        ePort1 = 1,
        /// <summary>ePortTwo.</summary>
        ePortTwo = 1,
        /// <summary>Ext_B.</summary>
        Ext_B = 1,
        /// <summary>p2.</summary>
        p2 = 1,
        /// <summary>P2.</summary>
        P2 = 1,
        /// <summary>Port2.</summary>
        Port2 = 1,
        /// <summary>PORT2.</summary>
        PORT2 = 1,
        /// <summary>port2.</summary>
        port2 = 1,
        /// <summary>PORT_1.</summary>
        PORT_1 = 0,
        /// <summary>Port_2.</summary>
        Port_2 = 1,
        /// <summary>PORT_B.</summary>
        PORT_B = 1,
        /// <summary>PortB.</summary>
        PortB = 1,
        /// <summary>PortNum2.</summary>
        PortNum2 = 1,
        /// <summary>PortNumB.</summary>
        PortNumB = 1,
        /// <summary>PortTwo.</summary>
        PortTwo = 1,
        /// <summary>Second.</summary>
        Second = 1,
        /// <summary>Src2.</summary>
        Src2 = 1,
        /// <summary>testPortTwo.</summary>
        testPortTwo = 1,
        /// <summary>ePort2.</summary>
        ePort2 = 2,
        /// <summary>EPort3.</summary>
        EPort3 = 2,
        /// <summary>ePortThree.</summary>
        ePortThree = 2,
        /// <summary>p3.</summary>
        p3 = 2,
        /// <summary>P3.</summary>
        P3 = 2,
        /// <summary>Port3.</summary>
        Port3 = 2,
        /// <summary>PORT3.</summary>
        PORT3 = 2,
        /// <summary>port3.</summary>
        port3 = 2,
        /// <summary>PORT_2.</summary>
        PORT_2 = 1,
        /// <summary>Port_3.</summary>
        Port_3 = 2,
        /// <summary>PortC.</summary>
        PortC = 2,
        /// <summary>PortNum3.</summary>
        PortNum3 = 2,
        /// <summary>testPortThree.</summary>
        testPortThree = 2,
        /// <summary>ePort3.</summary>
        ePort3 = 3,
        /// <summary>EPort4.</summary>
        EPort4 = 3,
        /// <summary>ePortFour.</summary>
        ePortFour = 3,
        /// <summary>p4.</summary>
        p4 = 3,
        /// <summary>P4.</summary>
        P4 = 3,
        /// <summary>Port4.</summary>
        Port4 = 3,
        /// <summary>PORT4.</summary>
        PORT4 = 3,
        /// <summary>port4.</summary>
        port4 = 3,
        /// <summary>PORT_3.</summary>
        PORT_3 = 2,
        /// <summary>PORT_FOUR.</summary>
        PORT_FOUR = 3,
        /// <summary>PortD.</summary>
        PortD = 3,
        /// <summary>PortNum4.</summary>
        PortNum4 = 3,
        /// <summary>testPortFour.</summary>
        testPortFour = 3,
        /// <summary>PORT_4.</summary>
        PORT_4 = 3,
        /// <summary>PORT_E.</summary>
        PORT_E = 4,
        /// <summary>PortE.</summary>
        PortE = 4,
        /// <summary>ePort5.</summary>
        ePort5 = 5,
        /// <summary>NumberPortsMax.</summary>
        NumberPortsMax = 6,
        /// <summary>Select.</summary>
        Select = 6,
        /// <summary>AuxPort1.</summary>
        AuxPort1 = 7,
        /// <summary>AuxPort2.</summary>
        AuxPort2 = 8,
        /// <summary>BOTH_PORT.</summary>
        BOTH_PORT = 9,
        /// <summary>E_1.</summary>
        E_1 = 10,
        /// <summary>E_2.</summary>
        E_2 = 11,
        /// <summary>E_3.</summary>
        E_3 = 12,
        /// <summary>E_4.</summary>
        E_4 = 13,
        /// <summary>Empty.</summary>
        Empty = 14,
        /// <summary>Invalid.</summary>
        Invalid = 24,
        /// <summary>MULTI_PORT.</summary>
        MULTI_PORT = 16,
        /// <summary>NO_PORT.</summary>
        NO_PORT = 17,
        /// <summary>NONE.</summary>
        NONE = 18,
        /// <summary>NotSupported.</summary>
        NotSupported = 19,
        /// <summary>PN_1.</summary>
        PN_1 = 20,
        /// <summary>PN_3.</summary>
        PN_3 = 21,
        /// <summary>Port1_1stParam.</summary>
        Port1_1stParam = 0,
        /// <summary>Port2_2ndParam.</summary>
        Port2_2ndParam = 1,
        /// <summary>Port5_1st3Port.</summary>
        Port5_1st3Port = 24,
        /// <summary>Port5_2nd3Port.</summary>
        Port5_2nd3Port = 25,
        /// <summary>Port 1 (Port1) as the hardware cals name the physical port.</summary>
        PORT_PHYSICAL_1 = 0,
        /// <summary>Port 2 (Port2) as the hardware cals name the physical port.</summary>
        PORT_PHYSICAL_2 = 1,
        /// <summary>PortX.</summary>
        PortX = 28,
        /// <summary>PortY.</summary>
        PortY = 29,
        /// <summary>R1.</summary>
        R1 = 30,
        /// <summary>R2.</summary>
        R2 = 31,
        /// <summary>Undefined.</summary>
        Undefined = 32,
        /// <summary>UNDEFINED0.</summary>
        UNDEFINED0 = 33,
        /// <summary>UNKNOWN.</summary>
        UNKNOWN = 34,
        /// <summary>UNKNOWN_PORT.</summary>
        UNKNOWN_PORT = 35,
        /// <summary>Unused.</summary>
        Unused = 36
    }

    /// <summary>The range type values.</summary>
    public enum RangeType
    {
        /// <summary>CENTER.</summary>
        CENTER,
        /// <summary>SPAN.</summary>
        SPAN,
        /// <summary>Start.</summary>
        Start,
        /// <summary>START.</summary>
        START,
        /// <summary>Stop.</summary>
        Stop,
        /// <summary>STOP.</summary>
        STOP
    }

    /// <summary>The seg sweep type values.</summary>
    public enum SegSweepType
    {
        /// <summary>DISCRETE_FREQ_SWEEP.</summary>
        DISCRETE_FREQ_SWEEP,
        /// <summary>EachIndex.</summary>
        EachIndex,
        /// <summary>Error_No_Seg_Sweep.</summary>
        Error_No_Seg_Sweep,
        /// <summary>FREQ_BASED.</summary>
        FREQ_BASED,
        /// <summary>FreqSweep.</summary>
        FreqSweep,
        /// <summary>FrequencyBased.</summary>
        FrequencyBased,
        /// <summary>FrequencySweep.</summary>
        FrequencySweep,
        /// <summary>INDEX_BASED.</summary>
        INDEX_BASED,
        /// <summary>IndexBased.</summary>
        IndexBased,
        /// <summary>IndexSweep.</summary>
        IndexSweep,
        /// <summary>LINEAR.</summary>
        LINEAR,
        /// <summary>LOG.</summary>
        LOG,
        /// <summary>POINT_SWEEP.</summary>
        POINT_SWEEP,
        /// <summary>SegmentedIPSweep.</summary>
        SegmentedIPSweep,
        /// <summary>Time.</summary>
        Time,
        /// <summary>The frequency-based segment table as SegmentedSweepBase.ReadIndividualSegment names it (same as FrequencyBased).</summary>
        FreqBasedSS = FrequencyBased,
        /// <summary>The frequency-based segment table as the setup recall (SerializerDeserializerFilesHandler.DeserializeChannel) names it (same as FrequencyBased).</summary>
        FreqBased = FrequencyBased,
        /// <summary>The frequency-based segment table as LinearSegSweep names it (same as FrequencyBased).</summary>
        EachPoint = FrequencyBased,
        /// <summary>The index-based segment table as HelperFunctions.CloneSegmentList names it (same as IndexBased).</summary>
        Index = IndexBased,
        /// <summary>The index-based segment table as IndexBaseSegmentedSweep names it (same as IndexBased).</summary>
        IndexBasedSegSweep = IndexBased
    }

    /// <summary>The sweep delay type values.</summary>
    public enum SweepDelayType
    {
        /// <summary>Delay.</summary>
        Delay,
        /// <summary>Delay_Ramp.</summary>
        Delay_Ramp,
        /// <summary>Measurement.</summary>
        Measurement,
        /// <summary>None.</summary>
        None,
        /// <summary>Ramp.</summary>
        Ramp
    }

    /// <summary>The sweep time type values.</summary>
    public enum SweepTimeType
    {
        /// <summary>Auto.</summary>
        Auto,
        /// <summary>Minimum.</summary>
        Minimum
    }

    /// <summary>The sweep type values.</summary>
    public enum SweepTypeEnum
    {
        /// <summary>The linear frequency sweep.</summary>
        LinearFrequency = 0,
        /// <summary>FREQ_LINEAR (same as LinearFrequency).</summary>
        FREQ_LINEAR = LinearFrequency,
        /// <summary>Linear (same as LinearFrequency).</summary>
        Linear = LinearFrequency,
        /// <summary>Linear_f (same as LinearFrequency).</summary>
        Linear_f = LinearFrequency,
        /// <summary>LINEAR_FREQUENCY (same as LinearFrequency).</summary>
        LINEAR_FREQUENCY = LinearFrequency,
        /// <summary>LinearFrequencySweep (same as LinearFrequency).</summary>
        LinearFrequencySweep = LinearFrequency,
        /// <summary>stLINEARFREQUENCY (same as LinearFrequency).</summary>
        stLINEARFREQUENCY = LinearFrequency,
        /// <summary>ST_LINEAR (same as LinearFrequency).</summary>
        ST_LINEAR = LinearFrequency,
        /// <summary>Frequency (same as LinearFrequency).</summary>
        Frequency = LinearFrequency,
        /// <summary>The linear frequency sweep as the receiver cal module names it (auto sweep time).</summary>
        AutoSweep = LinearFrequency,
        /// <summary>The linear frequency sweep as the receiver cal names it.</summary>
        Normal = LinearFrequency,
        /// <summary>The log frequency sweep.</summary>
        LogFrequency = 1,
        /// <summary>FREQ_LOG (same as LogFrequency).</summary>
        FREQ_LOG = LogFrequency,
        /// <summary>LogFreq (same as LogFrequency).</summary>
        LogFreq = LogFrequency,
        /// <summary>Log_f (same as LogFrequency).</summary>
        Log_f = LogFrequency,
        /// <summary>Log (same as LogFrequency).</summary>
        Log = LogFrequency,
        /// <summary>LogFrequencySweep (same as LogFrequency).</summary>
        LogFrequencySweep = LogFrequency,
        /// <summary>stLOGFREQUENCY (same as LogFrequency).</summary>
        stLOGFREQUENCY = LogFrequency,
        /// <summary>ST_LOGARITHMIC (same as LogFrequency).</summary>
        ST_LOGARITHMIC = LogFrequency,
        /// <summary>Logarithmic (same as LogFrequency).</summary>
        Logarithmic = LogFrequency,
        /// <summary>The frequency-based segmented sweep.</summary>
        FREQ_SEGMENTED = 2,
        /// <summary>LinearSeg (same as FREQ_SEGMENTED).</summary>
        LinearSeg = FREQ_SEGMENTED,
        /// <summary>SegLinear (same as FREQ_SEGMENTED).</summary>
        SegLinear = FREQ_SEGMENTED,
        /// <summary>Segmented_f (same as FREQ_SEGMENTED).</summary>
        Segmented_f = FREQ_SEGMENTED,
        /// <summary>FreqBasedSegmentSweep (same as FREQ_SEGMENTED).</summary>
        FreqBasedSegmentSweep = FREQ_SEGMENTED,
        /// <summary>SEGMENTSWEEP (same as FREQ_SEGMENTED).</summary>
        SEGMENTSWEEP = FREQ_SEGMENTED,
        /// <summary>SegmentedLinearSweep (same as FREQ_SEGMENTED).</summary>
        SegmentedLinearSweep = FREQ_SEGMENTED,
        /// <summary>stLINEARSEGMENTED (same as FREQ_SEGMENTED).</summary>
        stLINEARSEGMENTED = FREQ_SEGMENTED,
        /// <summary>SegFrequency (same as FREQ_SEGMENTED).</summary>
        SegFrequency = FREQ_SEGMENTED,
        /// <summary>The index-based segmented sweep.</summary>
        INDEX_SEGMENTED = 3,
        /// <summary>SegIndex (same as INDEX_SEGMENTED).</summary>
        SegIndex = INDEX_SEGMENTED,
        /// <summary>IndexBasedSegmentSweep (same as INDEX_SEGMENTED).</summary>
        IndexBasedSegmentSweep = INDEX_SEGMENTED,
        /// <summary>IndexBaseSegmented (same as INDEX_SEGMENTED).</summary>
        IndexBaseSegmented = INDEX_SEGMENTED,
        /// <summary>The linear power sweep.</summary>
        POWER_LINEAR = 4,
        /// <summary>LinPower (same as POWER_LINEAR).</summary>
        LinPower = POWER_LINEAR,
        /// <summary>LINEAR_POWER (same as POWER_LINEAR).</summary>
        LINEAR_POWER = POWER_LINEAR,
        /// <summary>Power (same as POWER_LINEAR).</summary>
        Power = POWER_LINEAR,
        /// <summary>PowerSweep (same as POWER_LINEAR).</summary>
        PowerSweep = POWER_LINEAR,
        /// <summary>LinearPowerSweep (same as POWER_LINEAR).</summary>
        LinearPowerSweep = POWER_LINEAR,
        /// <summary>Linear_Power (same as POWER_LINEAR).</summary>
        Linear_Power = POWER_LINEAR,
        /// <summary>The log power sweep.</summary>
        LogPower = 5,
        /// <summary>POWER_LOG (same as LogPower).</summary>
        POWER_LOG = LogPower,
        /// <summary>AmpSegment.</summary>
        AmpSegment = 6,
        /// <summary>Barely.</summary>
        Barely,
        /// <summary>CATALOG.</summary>
        CATALOG,
        /// <summary>CW.</summary>
        CW,
        /// <summary>CW_Point.</summary>
        CW_Point,
        /// <summary>CWMode.</summary>
        CWMode,
        /// <summary>CWSweep.</summary>
        CWSweep,
        /// <summary>CwTime.</summary>
        CwTime,
        /// <summary>CwTimeSweep.</summary>
        CwTimeSweep,
        /// <summary>DAC_Swept.</summary>
        DAC_Swept,
        /// <summary>DCTkSweep.</summary>
        DCTkSweep,
        /// <summary>Frequency_Swept.</summary>
        Frequency_Swept,
        /// <summary>FrequencySweep.</summary>
        FrequencySweep,
        /// <summary>FullBand.</summary>
        FullBand,
        /// <summary>HighPower.</summary>
        HighPower,
        /// <summary>Horizontal_Segmented.</summary>
        Horizontal_Segmented,
        /// <summary>IFBW.</summary>
        IFBW,
        /// <summary>IndexSegmented.</summary>
        IndexSegmented,
        /// <summary>INTERNAL_LIST.</summary>
        INTERNAL_LIST,
        /// <summary>IQ.</summary>
        IQ,
        /// <summary>Iterative.</summary>
        Iterative,
        /// <summary>LIN_FREQ_LIST.</summary>
        LIN_FREQ_LIST,
        /// <summary>LIN_FREQ_SEGM.</summary>
        LIN_FREQ_SEGM,
        /// <summary>Linear_SegmentedByFreq.</summary>
        Linear_SegmentedByFreq,
        /// <summary>Linear_SegmentedByIndex.</summary>
        Linear_SegmentedByIndex,
        /// <summary>Linear_SpecifyFreq.</summary>
        Linear_SpecifyFreq,
        /// <summary>LinearLogFrequency.</summary>
        LinearLogFrequency,
        /// <summary>LinearPower.</summary>
        LinearPower,
        /// <summary>List.</summary>
        List,
        /// <summary>ManualFrequencySweep.</summary>
        ManualFrequencySweep,
        /// <summary>MultiPort.</summary>
        MultiPort,
        /// <summary>OFFSET.</summary>
        OFFSET,
        /// <summary>PhaseLockedAlignment.</summary>
        PhaseLockedAlignment,
        /// <summary>POWER.</summary>
        POWER,
        /// <summary>POWER_SWEEP.</summary>
        POWER_SWEEP,
        /// <summary>PowerSlopeFrequency.</summary>
        PowerSlopeFrequency,
        /// <summary>PowerSlopePowerLevel.</summary>
        PowerSlopePowerLevel,
        /// <summary>PowerSpectrum.</summary>
        PowerSpectrum,
        /// <summary>POWERSWEEP_RF_R_SEGM.</summary>
        POWERSWEEP_RF_R_SEGM,
        /// <summary>PowerSweepSweptFreq.</summary>
        PowerSweepSweptFreq,
        /// <summary>Reflective_TDR.</summary>
        Reflective_TDR,
        /// <summary>S_SLICE.</summary>
        S_SLICE,
        /// <summary>S_XVERSUS_Y.</summary>
        S_XVERSUS_Y,
        /// <summary>SCW.</summary>
        SCW,
        /// <summary>SegIndexSweep.</summary>
        SegIndexSweep,
        /// <summary>Segment.</summary>
        Segment,
        /// <summary>SEGMENTED_LIN_FREQ.</summary>
        SEGMENTED_LIN_FREQ,
        /// <summary>SEGMENTED_LOG_FREQ.</summary>
        SEGMENTED_LOG_FREQ,
        /// <summary>Segmented_RF_f.</summary>
        Segmented_RF_f,
        /// <summary>SegmentedByFrequency.</summary>
        SegmentedByFrequency,
        /// <summary>SegmentedByIndex.</summary>
        SegmentedByIndex,
        /// <summary>SegmentedIndexBased.</summary>
        SegmentedIndexBased,
        /// <summary>SegmentedPowerSweep.</summary>
        SegmentedPowerSweep,
        /// <summary>SegmentedSweep.</summary>
        SegmentedSweep,
        /// <summary>SegmentedSweep_Freq.</summary>
        SegmentedSweep_Freq,
        /// <summary>SegmentedSweep_Index.</summary>
        SegmentedSweep_Index,
        /// <summary>SegmentedSweepNormal.</summary>
        SegmentedSweepNormal,
        /// <summary>SegSweep.</summary>
        SegSweep,
        /// <summary>SelfTest.</summary>
        SelfTest,
        /// <summary>SingleFrequency.</summary>
        SingleFrequency,
        /// <summary>SinglePowerSweep.</summary>
        SinglePowerSweep,
        /// <summary>Span.</summary>
        Span,
        /// <summary>ST_CUSTOMER.</summary>
        ST_CUSTOMER,
        /// <summary>ST_POWER.</summary>
        ST_POWER,
        /// <summary>ST_SEGMENTED.</summary>
        ST_SEGMENTED,
        /// <summary>ST_SEGMENTED_MIXED.</summary>
        ST_SEGMENTED_MIXED,
        /// <summary>StepFrequency.</summary>
        StepFrequency,
        /// <summary>stLOGSEGMENTED.</summary>
        stLOGSEGMENTED,
        /// <summary>SweptPower.</summary>
        SweptPower,
        /// <summary>SweptPowerSweep.</summary>
        SweptPowerSweep,
        /// <summary>Time.</summary>
        Time,
        /// <summary>TimeSweep.</summary>
        TimeSweep,
        /// <summary>TR.</summary>
        TR,
        /// <summary>Vertical_Segmented.</summary>
        Vertical_Segmented,
        /// <summary>SSegment.</summary>
        SSegment,
        /// <summary>DwellSeg.</summary>
        DwellSeg,
        /// <summary>The linear power sweep as the power meter cals name it (same as POWER_LINEAR).</summary>
        Power_sweep = POWER_LINEAR,
        /// <summary>The frequency-based segmented sweep as IsSegmentedSweepMode names it (same as FREQ_SEGMENTED).</summary>
        SegmentedFrequencySweep = FREQ_SEGMENTED,
        /// <summary>The frequency-based segmented sweep as LinearSegSweep names its table (same as FREQ_SEGMENTED).</summary>
        SegEach = FREQ_SEGMENTED,
        /// <summary>The index-based segmented sweep as SegmentedSweepBase.IsInSegmentedSweep names it (same as INDEX_SEGMENTED).</summary>
        FlexSweep = INDEX_SEGMENTED,
        /// <summary>The index-based segmented sweep as TransmisionReflection names it (same as INDEX_SEGMENTED).</summary>
        Segmented_RF_index = INDEX_SEGMENTED,
        /// <summary>The frequency-based segmented sweep as RFCalibrator.SetCommonParams and the cal merge name it (same as FREQ_SEGMENTED).</summary>
        Segmented = FREQ_SEGMENTED,
        /// <summary>The index-based segmented sweep as RFCalibrator.SetCommonParams names it (same as INDEX_SEGMENTED).</summary>
        IndexBased = INDEX_SEGMENTED,
        /// <summary>The frequency-based segmented sweep as the cal's point counts (RFCalibrator.GetAppropriateNumPoints, RFCalBase.GetAppropriateNumPointsUsed) name it (same as FREQ_SEGMENTED).</summary>
        LinearSegmented = FREQ_SEGMENTED,
        /// <summary>The index-based segmented sweep as RFCalibrator.GetAppropriateNumPoints names it (same as INDEX_SEGMENTED).</summary>
        ListFrequency = INDEX_SEGMENTED
    }

    /// <summary>The variable span type values.</summary>
    public enum VariableSpanTypeEnum
    {
        /// <summary>CwPointWidth.</summary>
        CwPointWidth,
        /// <summary>KeepSpan.</summary>
        KeepSpan,
        /// <summary>KeepStepSize.</summary>
        KeepStepSize,
        /// <summary>PointFreqSpan.</summary>
        PointFreqSpan,
        /// <summary>StartStepSizeSpan: start, step and points set the stop, as the segment's stop and step setters name it (same as KeepStepSize).</summary>
        StartStepSizeSpan = KeepStepSize,
        /// <summary>StartStopSpan: the points spread between start and stop, the segment's default as its constructors name it (same as KeepSpan).</summary>
        StartStopSpan = KeepSpan
    }

    #endregion
}
