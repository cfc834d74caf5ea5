namespace ObneTec.MTEnum
{
    #region Traces, graphs, markers, limits and time domain

    /// <summary>The channel sub channel layout values.</summary>
    public enum ChannelSubChannelLayoutEnum
    {
        /// <summary>None.</summary>
        None,
        /// <summary>C1.</summary>
        C1,
        /// <summary>Overlay1.</summary>
        Overlay1 = C1,
        /// <summary>C2a.</summary>
        C2a,
        /// <summary>C2b.</summary>
        C2b,
        /// <summary>C3a.</summary>
        C3a,
        /// <summary>C3b.</summary>
        C3b,
        /// <summary>C3c.</summary>
        C3c,
        /// <summary>C3d.</summary>
        C3d,
        /// <summary>C3e.</summary>
        C3e,
        /// <summary>C3f.</summary>
        C3f,
        /// <summary>C4a.</summary>
        C4a,
        /// <summary>C4b.</summary>
        C4b,
        /// <summary>C4c.</summary>
        C4c,
        /// <summary>C6a.</summary>
        C6a,
        /// <summary>C6b.</summary>
        C6b,
        /// <summary>C8a.</summary>
        C8a,
        /// <summary>C8b.</summary>
        C8b,
        /// <summary>C9a.</summary>
        C9a,
        /// <summary>C10a.</summary>
        C10a,
        /// <summary>C10b.</summary>
        C10b,
        /// <summary>C12a.</summary>
        C12a,
        /// <summary>C12b.</summary>
        C12b,
        /// <summary>C16.</summary>
        C16,
        /// <summary>CH1.</summary>
        CH1,
        /// <summary>Channel1.</summary>
        Channel1,
        /// <summary>Composite.</summary>
        Composite,
        /// <summary>FourTraceLinear.</summary>
        FourTraceLinear,
        /// <summary>SingleChannelMode.</summary>
        SingleChannelMode,
        /// <summary>SingleTraceRectangular.</summary>
        SingleTraceRectangular,
        /// <summary>LayoutMax.</summary>
        LayoutMax
    }

    /// <summary>The conv mode values.</summary>
    public enum ConvMode
    {
        /// <summary>Log magnitude (dB) and phase.</summary>
        LogPhase,
        /// <summary>Linear magnitude and phase.</summary>
        MagPhase,
        /// <summary>Real and imaginary parts.</summary>
        RealImag,
        /// <summary>DB: LogPhase under another name.</summary>
        DB = LogPhase,
        /// <summary>DecibelAngle: LogPhase under another name.</summary>
        DecibelAngle = LogPhase,
        /// <summary>LogMagnitudeAngle: LogPhase under another name.</summary>
        LogMagnitudeAngle = LogPhase,
        /// <summary>LogMagPhase: LogPhase under another name.</summary>
        LogMagPhase = LogPhase,
        /// <summary>Low: RealImag under another name (the system default).</summary>
        Low = RealImag,
        /// <summary>MA: MagPhase under another name.</summary>
        MA = MagPhase,
        /// <summary>MagAngle: MagPhase under another name.</summary>
        MagAngle = MagPhase,
        /// <summary>MagnitudeAngle: MagPhase under another name.</summary>
        MagnitudeAngle = MagPhase,
        /// <summary>RealImaginary: RealImag under another name.</summary>
        RealImaginary = RealImag
    }

    /// <summary>The data usage values.</summary>
    public enum DataUsage
    {
        /// <summary>GraphUsesBothData.</summary>
        GraphUsesBothData,
        /// <summary>GraphUsesImagData.</summary>
        GraphUsesImagData,
        /// <summary>GraphUsesRealData.</summary>
        GraphUsesRealData,
        /// <summary>Usage_Not_Set.</summary>
        Usage_Not_Set,
        /// <summary>A graph that shows two values per point.</summary>
        Double_Graph = GraphUsesBothData,
        /// <summary>Both values, as the memory and final data setters name it.</summary>
        Both = GraphUsesBothData,
        /// <summary>A graph that shows one value per point, kept in the real (upper) part.</summary>
        Sigle_Graph = GraphUsesRealData,
        /// <summary>The real (upper) values, as the memory setter names it.</summary>
        Upper = GraphUsesRealData,
        /// <summary>The real (upper) values, as the final data setter names it.</summary>
        UpperDataOnly = GraphUsesRealData,
        /// <summary>The imaginary (lower) values, as the memory setter names it.</summary>
        Lower = GraphUsesImagData,
        /// <summary>The imaginary (lower) values, as the final data setter names it.</summary>
        LowDataOnly = GraphUsesImagData
    }

    /// <summary>The final data values.</summary>
    public enum FinalDataEnum
    {
        /// <summary>both.</summary>
        both,
        /// <summary>dataA.</summary>
        dataA,
        /// <summary>FinalDataEnumDataXVal.</summary>
        FinalDataEnumDataXVal,
        /// <summary>FinalDataEnumDataYVal.</summary>
        FinalDataEnumDataYVal,
        /// <summary>ImaginaryEnum.</summary>
        ImaginaryEnum,
        /// <summary>INPHASE.</summary>
        INPHASE,
        /// <summary>LogMag.</summary>
        LogMag,
        /// <summary>Lower.</summary>
        Lower,
        /// <summary>lower.</summary>
        lower,
        /// <summary>MagnitudeData.</summary>
        MagnitudeData,
        /// <summary>MagnitudeSquaredEnum.</summary>
        MagnitudeSquaredEnum,
        /// <summary>Numerator.</summary>
        Numerator,
        /// <summary>Phase.</summary>
        Phase,
        /// <summary>PhaseData.</summary>
        PhaseData,
        /// <summary>QUAD.</summary>
        QUAD,
        /// <summary>RealEnum.</summary>
        RealEnum,
        /// <summary>RealUpper.</summary>
        RealUpper,
        /// <summary>Upper.</summary>
        Upper,
        /// <summary>upper.</summary>
        upper,
        /// <summary>YData.</summary>
        YData,
        /// <summary>The second (imaginary) part of two-part formats, as real/imaginary and polar formats name it.</summary>
        dataB = ImaginaryEnum,
        /// <summary>The second (imaginary) part of two-part formats, as magnitude/phase, impedance and group delay name it.</summary>
        YData1 = ImaginaryEnum,
        /// <summary>The second (imaginary) part of two-part formats, as the Smith chart conversions and the marker search name it.</summary>
        ImagLower = ImaginaryEnum
    }

    /// <summary>The graph dither values.</summary>
    public enum GraphDither
    {
        /// <summary>BOTH.</summary>
        BOTH,
        /// <summary>FIRST.</summary>
        FIRST,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>SECOND.</summary>
        SECOND,
        /// <summary>Only the first column, as the trace data file names it.</summary>
        GD_REGULAR = FIRST,
        /// <summary>Only the second column, as the trace data file names it.</summary>
        GD_DITHER_R = SECOND,
        /// <summary>Both columns, as the trace data file names it.</summary>
        GD_DITHER_IQ = BOTH,
        /// <summary>Only the first column, as the text export names it.</summary>
        DUAL_TRACE = FIRST,
        /// <summary>Only the second column, as the text export names it.</summary>
        INPHASE = SECOND,
        /// <summary>Both columns, as the text export names it.</summary>
        QUAD = BOTH,
        /// <summary>No column, as the text export names it.</summary>
        SINGLE_TRACE = NONE
    }

    /// <summary>The graph type values.</summary>
    public enum GraphTypeEnum
    {
        /// <summary>LogMag.</summary>
        LogMag,
        /// <summary>AdmitanceSmith.</summary>
        AdmitanceSmith,
        /// <summary>Admittance.</summary>
        Admittance,
        /// <summary>ALPHA_Rp_RpMinus1.</summary>
        ALPHA_Rp_RpMinus1,
        /// <summary>ALPHAplus1_Rp_RpMinus1.</summary>
        ALPHAplus1_Rp_RpMinus1,
        /// <summary>AMAM.</summary>
        AMAM,
        /// <summary>Amplitude.</summary>
        Amplitude,
        /// <summary>AMPM.</summary>
        AMPM,
        /// <summary>BETA_Rp_RpPlus1.</summary>
        BETA_Rp_RpPlus1,
        /// <summary>complexFFT.</summary>
        complexFFT,
        /// <summary>complexIFFT.</summary>
        complexIFFT,
        /// <summary>complexPlot.</summary>
        complexPlot,
        /// <summary>Conductance.</summary>
        Conductance,
        /// <summary>Data_ComplexRLS.</summary>
        Data_ComplexRLS,
        /// <summary>Data_ComplexSwrTS.</summary>
        Data_ComplexSwrTS,
        /// <summary>Data_Impedance_in_DB.</summary>
        Data_Impedance_in_DB,
        /// <summary>Data_Impedance_Smith.</summary>
        Data_Impedance_Smith,
        /// <summary>Data_Magnitude_In_Degrees_Absolute.</summary>
        Data_Magnitude_In_Degrees_Absolute,
        /// <summary>Data_Magnitude_In_Degrees_Relative.</summary>
        Data_Magnitude_In_Degrees_Relative,
        /// <summary>Data_Permittivity.</summary>
        Data_Permittivity,
        /// <summary>Data_Phase.</summary>
        Data_Phase,
        /// <summary>Data_ProbePower.</summary>
        Data_ProbePower,
        /// <summary>Data_Profile_Impedance.</summary>
        Data_Profile_Impedance,
        /// <summary>Data_Profile_Mag.</summary>
        Data_Profile_Mag,
        /// <summary>Data_Profile_PhaseDeg.</summary>
        Data_Profile_PhaseDeg,
        /// <summary>Data_Profile_PhaseRad.</summary>
        Data_Profile_PhaseRad,
        /// <summary>Data_Profile_Triple.</summary>
        Data_Profile_Triple,
        /// <summary>Data_Profile_VSWR.</summary>
        Data_Profile_VSWR,
        /// <summary>Data_RealsImags_Complex.</summary>
        Data_RealsImags_Complex,
        /// <summary>Data_RealsImags_Complex_Calibrated.</summary>
        Data_RealsImags_Complex_Calibrated,
        /// <summary>Data_ResponseLinSplit.</summary>
        Data_ResponseLinSplit,
        /// <summary>Data_ResponseLinSplitLogScale.</summary>
        Data_ResponseLinSplitLogScale,
        /// <summary>Data_ResponseLogSplitLog.</summary>
        Data_ResponseLogSplitLog,
        /// <summary>Data_ResponseLogSplitLogScale.</summary>
        Data_ResponseLogSplitLogScale,
        /// <summary>Data_ResponseRajPP.</summary>
        Data_ResponseRajPP,
        /// <summary>Data_ResponseRajPP10.</summary>
        Data_ResponseRajPP10,
        /// <summary>Data_ResponseRajSplitLogScale.</summary>
        Data_ResponseRajSplitLogScale,
        /// <summary>Data_ResponseREImPP.</summary>
        Data_ResponseREImPP,
        /// <summary>Data_ResponseREImPP10.</summary>
        Data_ResponseREImPP10,
        /// <summary>Data_ResponseREImSplit.</summary>
        Data_ResponseREImSplit,
        /// <summary>DBm.</summary>
        DBm,
        /// <summary>DBPhase.</summary>
        DBPhase,
        /// <summary>DC.</summary>
        DC,
        /// <summary>deEmbedPolar.</summary>
        deEmbedPolar,
        /// <summary>deEmbedSmith.</summary>
        deEmbedSmith,
        /// <summary>Delay.</summary>
        Delay,
        /// <summary>deUnwrapPhase.</summary>
        deUnwrapPhase,
        /// <summary>Distance.</summary>
        Distance,
        /// <summary>DUAL_MIN_MAX.</summary>
        DUAL_MIN_MAX,
        /// <summary>ExpandedPhase.</summary>
        ExpandedPhase,
        /// <summary>FormattedPortZ0.</summary>
        FormattedPortZ0,
        /// <summary>FullSmith.</summary>
        FullSmith,
        /// <summary>GAdmittance.</summary>
        GAdmittance,
        /// <summary>GD.</summary>
        GD,
        /// <summary>GDelay.</summary>
        GDelay,
        /// <summary>GImpedance.</summary>
        GImpedance,
        /// <summary>GLinearMag.</summary>
        GLinearMag,
        /// <summary>GLogMag.</summary>
        GLogMag,
        /// <summary>GPdRipple.</summary>
        GPdRipple,
        /// <summary>GPhase.</summary>
        GPhase,
        /// <summary>GRAPH_IS_AM_AM.</summary>
        GRAPH_IS_AM_AM,
        /// <summary>GRAPH_IS_AM_PM.</summary>
        GRAPH_IS_AM_PM,
        /// <summary>GRAPH_IS_GROUPDELAY.</summary>
        GRAPH_IS_GROUPDELAY,
        /// <summary>GRAPH_IS_INVERSE_SMITH.</summary>
        GRAPH_IS_INVERSE_SMITH,
        /// <summary>GRAPH_IS_INVERSE_SMITH_ADMITTANCE.</summary>
        GRAPH_IS_INVERSE_SMITH_ADMITTANCE,
        /// <summary>GRAPH_IS_INVERSE_SMITH_ADMITTANCE_COMPACT.</summary>
        GRAPH_IS_INVERSE_SMITH_ADMITTANCE_COMPACT,
        /// <summary>GRAPH_IS_INVERSE_SMITH_ADMITTANCE_PHASE.</summary>
        GRAPH_IS_INVERSE_SMITH_ADMITTANCE_PHASE,
        /// <summary>GRAPH_IS_INVERSE_SMITH_IMPEDANCE.</summary>
        GRAPH_IS_INVERSE_SMITH_IMPEDANCE,
        /// <summary>GRAPH_IS_INVERSE_SMITH_IMPEDANCE_COMPACT.</summary>
        GRAPH_IS_INVERSE_SMITH_IMPEDANCE_COMPACT,
        /// <summary>GRAPH_IS_INVERSE_SMITH_POLAR.</summary>
        GRAPH_IS_INVERSE_SMITH_POLAR,
        /// <summary>GRAPH_IS_INVERSEGAMMA.</summary>
        GRAPH_IS_INVERSEGAMMA,
        /// <summary>GRAPH_IS_LINEAR_BOTH_IQ.</summary>
        GRAPH_IS_LINEAR_BOTH_IQ,
        /// <summary>GRAPH_IS_LINEAR_IQ.</summary>
        GRAPH_IS_LINEAR_IQ,
        /// <summary>GRAPH_IS_LINEAR_MAGNITUDE.</summary>
        GRAPH_IS_LINEAR_MAGNITUDE,
        /// <summary>GRAPH_IS_LINEAR_MAGNITUDE_AND_PHASE.</summary>
        GRAPH_IS_LINEAR_MAGNITUDE_AND_PHASE,
        /// <summary>GRAPH_IS_LOGRITHMIC_MAGNITUDE.</summary>
        GRAPH_IS_LOGRITHMIC_MAGNITUDE,
        /// <summary>GRAPH_IS_LOGRITHMIC_MAGNITUDE_AND_PHASE.</summary>
        GRAPH_IS_LOGRITHMIC_MAGNITUDE_AND_PHASE,
        /// <summary>GRAPH_IS_MEMORY_NOLOSS_INVERSE_SMITH_COMPACT.</summary>
        GRAPH_IS_MEMORY_NOLOSS_INVERSE_SMITH_COMPACT,
        /// <summary>GRAPH_IS_MEMORY_NOLOSS_SMITH_COMPACT.</summary>
        GRAPH_IS_MEMORY_NOLOSS_SMITH_COMPACT,
        /// <summary>GRAPH_IS_PHASE.</summary>
        GRAPH_IS_PHASE,
        /// <summary>GRAPH_IS_POLARCOORDINATE.</summary>
        GRAPH_IS_POLARCOORDINATE,
        /// <summary>GRAPH_IS_POWER_IN.</summary>
        GRAPH_IS_POWER_IN,
        /// <summary>GRAPH_IS_POWER_OUT.</summary>
        GRAPH_IS_POWER_OUT,
        /// <summary>GRAPH_IS_REAL.</summary>
        GRAPH_IS_REAL,
        /// <summary>GRAPH_IS_SMITH.</summary>
        GRAPH_IS_SMITH,
        /// <summary>GRAPH_IS_SMITH_ADMITTANCE.</summary>
        GRAPH_IS_SMITH_ADMITTANCE,
        /// <summary>GRAPH_IS_SMITH_ADMITTANCE_POLAR.</summary>
        GRAPH_IS_SMITH_ADMITTANCE_POLAR,
        /// <summary>GRAPH_IS_SMITH_IMPEDANCE.</summary>
        GRAPH_IS_SMITH_IMPEDANCE,
        /// <summary>GRAPH_IS_SMITH_POLAR.</summary>
        GRAPH_IS_SMITH_POLAR,
        /// <summary>GRAPH_IS_SWR.</summary>
        GRAPH_IS_SWR,
        /// <summary>GReIm.</summary>
        GReIm,
        /// <summary>Group_Delay_Phase.</summary>
        Group_Delay_Phase,
        /// <summary>GroupDelay.</summary>
        GroupDelay,
        /// <summary>GroupDelayContinuous.</summary>
        GroupDelayContinuous,
        /// <summary>GroupDelayMeas.</summary>
        GroupDelayMeas,
        /// <summary>GSwpTime.</summary>
        GSwpTime,
        /// <summary>Im_Time.</summary>
        Im_Time,
        /// <summary>Im_Time_Re_Time.</summary>
        Im_Time_Re_Time,
        /// <summary>Imag_Real_Imag_Time.</summary>
        Imag_Real_Imag_Time,
        /// <summary>Imag_Time_Real.</summary>
        Imag_Time_Real,
        /// <summary>Imag_Time_Real_Imag.</summary>
        Imag_Time_Real_Imag,
        /// <summary>Imag_Time_Real_Time.</summary>
        Imag_Time_Real_Time,
        /// <summary>Imaginary.</summary>
        Imaginary,
        /// <summary>IMAGINARY.</summary>
        IMAGINARY,
        /// <summary>ImaginaryImp.</summary>
        ImaginaryImp,
        /// <summary>ImagValue.</summary>
        ImagValue,
        /// <summary>Impedance.</summary>
        Impedance,
        /// <summary>IMPEDANCE_IMAG.</summary>
        IMPEDANCE_IMAG,
        /// <summary>IMPEDANCE_MAG.</summary>
        IMPEDANCE_MAG,
        /// <summary>IMPEDANCE_REAL.</summary>
        IMPEDANCE_REAL,
        /// <summary>IMPEDANCE_RIMAG.</summary>
        IMPEDANCE_RIMAG,
        /// <summary>INPHASE__VOLT.</summary>
        INPHASE__VOLT,
        /// <summary>InputPower.</summary>
        InputPower,
        /// <summary>inv_LinearMagnitude.</summary>
        inv_LinearMagnitude,
        /// <summary>Inverted_Polar.</summary>
        Inverted_Polar,
        /// <summary>Inverted_SmithChart_ADM.</summary>
        Inverted_SmithChart_ADM,
        /// <summary>Inverted_SmithChart_AMP.</summary>
        Inverted_SmithChart_AMP,
        /// <summary>Inverted_SmithChart_Y.</summary>
        Inverted_SmithChart_Y,
        /// <summary>Inverted_SmithChart_YX.</summary>
        Inverted_SmithChart_YX,
        /// <summary>Inverted_SmithChart_Z.</summary>
        Inverted_SmithChart_Z,
        /// <summary>Inverted_SmithChart_ZX.</summary>
        Inverted_SmithChart_ZX,
        /// <summary>IR_Mag.</summary>
        IR_Mag,
        /// <summary>Lin_LinearPhase.</summary>
        Lin_LinearPhase,
        /// <summary>LIN_MAG.</summary>
        LIN_MAG,
        /// <summary>Lin_Mag.</summary>
        Lin_Mag,
        /// <summary>Lin_Mag_Phase.</summary>
        Lin_Mag_Phase,
        /// <summary>lin_polar_dB.</summary>
        lin_polar_dB,
        /// <summary>Linear.</summary>
        Linear,
        /// <summary>Linear_Mag.</summary>
        Linear_Mag,
        /// <summary>Linear_Mag_and_Imag.</summary>
        Linear_Mag_and_Imag,
        /// <summary>Linear_Mag_and_Phase.</summary>
        Linear_Mag_and_Phase,
        /// <summary>Linear_Mag_and_Real.</summary>
        Linear_Mag_and_Real,
        /// <summary>LinearMag.</summary>
        LinearMag,
        /// <summary>LinearMagnitude.</summary>
        LinearMagnitude,
        /// <summary>LinearMagnitudePhase.</summary>
        LinearMagnitudePhase,
        /// <summary>LinearMagPhase.</summary>
        LinearMagPhase,
        /// <summary>LinearPhase.</summary>
        LinearPhase,
        /// <summary>LinearPolarMag.</summary>
        LinearPolarMag,
        /// <summary>LinearPolarPhase.</summary>
        LinearPolarPhase,
        /// <summary>LinMag.</summary>
        LinMag,
        /// <summary>LinMagPhase.</summary>
        LinMagPhase,
        /// <summary>linMagPhaseDeg.</summary>
        linMagPhaseDeg,
        /// <summary>linMagPhaseRad.</summary>
        linMagPhaseRad,
        /// <summary>LINPHASESA.</summary>
        LINPHASESA,
        /// <summary>LINPHASESI.</summary>
        LINPHASESI,
        /// <summary>LnMagnitude.</summary>
        LnMagnitude,
        /// <summary>Log_LinearPhase.</summary>
        Log_LinearPhase,
        /// <summary>Log_Mag_and_Imag.</summary>
        Log_Mag_and_Imag,
        /// <summary>Log_Mag_and_Phase.</summary>
        Log_Mag_and_Phase,
        /// <summary>Log_Mag_and_Real.</summary>
        Log_Mag_and_Real,
        /// <summary>Log_Mag_Phase.</summary>
        Log_Mag_Phase,
        /// <summary>log_polar_lin.</summary>
        log_polar_lin,
        /// <summary>logMagKel.</summary>
        logMagKel,
        /// <summary>LogMagnitudePhase.</summary>
        LogMagnitudePhase,
        /// <summary>LogMagPhase.</summary>
        LogMagPhase,
        /// <summary>LOGMAGSA.</summary>
        LOGMAGSA,
        /// <summary>LOGMAGSI.</summary>
        LOGMAGSI,
        /// <summary>MFGC.</summary>
        MFGC,
        /// <summary>MinusDeltaAngle.</summary>
        MinusDeltaAngle,
        /// <summary>mlogMaglogPhseDeg.</summary>
        mlogMaglogPhseDeg,
        /// <summary>mlogMaglogPhsePcont.</summary>
        mlogMaglogPhsePcont,
        /// <summary>N_.</summary>
        N_,
        /// <summary>NDB.</summary>
        NDB,
        /// <summary>NoGraph_None.</summary>
        NoGraph_None,
        /// <summary>Normalized_Mag.</summary>
        Normalized_Mag,
        /// <summary>Off.</summary>
        Off,
        /// <summary>Phase.</summary>
        Phase,
        /// <summary>PHASE_DEG.</summary>
        PHASE_DEG,
        /// <summary>PHASE_LIN.</summary>
        PHASE_LIN,
        /// <summary>PHASE_MILLIDEGREE.</summary>
        PHASE_MILLIDEGREE,
        /// <summary>PHASE_qp.</summary>
        PHASE_qp,
        /// <summary>PHASE_RAD.</summary>
        PHASE_RAD,
        /// <summary>phaseContDeg.</summary>
        phaseContDeg,
        /// <summary>PhaseContinuous.</summary>
        PhaseContinuous,
        /// <summary>phaseDeg.</summary>
        phaseDeg,
        /// <summary>phaseDeg_DelayComp.</summary>
        phaseDeg_DelayComp,
        /// <summary>phaseDegFFT.</summary>
        phaseDegFFT,
        /// <summary>phasePhase.</summary>
        phasePhase,
        /// <summary>phaseRad.</summary>
        phaseRad,
        /// <summary>phaseRad_centerPhase.</summary>
        phaseRad_centerPhase,
        /// <summary>PhaseStanding.</summary>
        PhaseStanding,
        /// <summary>POLAR.</summary>
        POLAR,
        /// <summary>POLAR_LIN_MLIN_PHASE.</summary>
        POLAR_LIN_MLIN_PHASE,
        /// <summary>POLAR_LINEAR.</summary>
        POLAR_LINEAR,
        /// <summary>POLAR_LOG_MLOG_PHASE.</summary>
        POLAR_LOG_MLOG_PHASE,
        /// <summary>polarPlot.</summary>
        polarPlot,
        /// <summary>poleResidueVsOmega.</summary>
        poleResidueVsOmega,
        /// <summary>Poly.</summary>
        Poly,
        /// <summary>position.</summary>
        position,
        /// <summary>positionNorm.</summary>
        positionNorm,
        /// <summary>POW_DBM.</summary>
        POW_DBM,
        /// <summary>POW_WATT_.</summary>
        POW_WATT_,
        /// <summary>POWERIN.</summary>
        POWERIN,
        /// <summary>POWEROUT.</summary>
        POWEROUT,
        /// <summary>PowerOut_Lin.</summary>
        PowerOut_Lin,
        /// <summary>PowerOut_Log.</summary>
        PowerOut_Log,
        /// <summary>POWMag.</summary>
        POWMag,
        /// <summary>pulse.</summary>
        pulse,
        /// <summary>PVA.</summary>
        PVA,
        /// <summary>pwrInDbm.</summary>
        pwrInDbm,
        /// <summary>pwrInWatts.</summary>
        pwrInWatts,
        /// <summary>Pwrout.</summary>
        Pwrout,
        /// <summary>QUAD.</summary>
        QUAD,
        /// <summary>QUAD__VOLT.</summary>
        QUAD__VOLT,
        /// <summary>Re_ImImped.</summary>
        Re_ImImped,
        /// <summary>Reactance.</summary>
        Reactance,
        /// <summary>Reactance_one_path.</summary>
        Reactance_one_path,
        /// <summary>Reactance_two_path.</summary>
        Reactance_two_path,
        /// <summary>Real.</summary>
        Real,
        /// <summary>Real_Imag_Imag_Time.</summary>
        Real_Imag_Imag_Time,
        /// <summary>Real_Imag_Real_Time.</summary>
        Real_Imag_Real_Time,
        /// <summary>Real_Imag_Time.</summary>
        Real_Imag_Time,
        /// <summary>Real_Imaginary.</summary>
        Real_Imaginary,
        /// <summary>Real_Time_Mag.</summary>
        Real_Time_Mag,
        /// <summary>RealAndImaginary.</summary>
        RealAndImaginary,
        /// <summary>REALIMAGSA.</summary>
        REALIMAGSA,
        /// <summary>REALIMAGSI.</summary>
        REALIMAGSI,
        /// <summary>RealImp.</summary>
        RealImp,
        /// <summary>RectLogMagnitude.</summary>
        RectLogMagnitude,
        /// <summary>RectLogMagnitudeWPhase.</summary>
        RectLogMagnitudeWPhase,
        /// <summary>ReImped__ImImped.</summary>
        ReImped__ImImped,
        /// <summary>Relative_CompressionPoint.</summary>
        Relative_CompressionPoint,
        /// <summary>Relative_Power.</summary>
        Relative_Power,
        /// <summary>Resistance.</summary>
        Resistance,
        /// <summary>Resistance_one_path.</summary>
        Resistance_one_path,
        /// <summary>Resistance_two_path.</summary>
        Resistance_two_path,
        /// <summary>ResponseMag.</summary>
        ResponseMag,
        /// <summary>ResponsePhase.</summary>
        ResponsePhase,
        /// <summary>Return.</summary>
        Return,
        /// <summary>Return_Loss.</summary>
        Return_Loss,
        /// <summary>Rp_RpMinus1.</summary>
        Rp_RpMinus1,
        /// <summary>Rp_RpPlus1.</summary>
        Rp_RpPlus1,
        /// <summary>S11S21S12S22.</summary>
        S11S21S12S22,
        /// <summary>SimplifiedSmith.</summary>
        SimplifiedSmith,
        /// <summary>Smith.</summary>
        Smith,
        /// <summary>SMITH.</summary>
        SMITH,
        /// <summary>SMITH2.</summary>
        SMITH2,
        /// <summary>SMITH_CHART_LINEAR.</summary>
        SMITH_CHART_LINEAR,
        /// <summary>Smith_Imag.</summary>
        Smith_Imag,
        /// <summary>Smith_LogMag.</summary>
        Smith_LogMag,
        /// <summary>Smith_Parameter.</summary>
        Smith_Parameter,
        /// <summary>Smith_Phase.</summary>
        Smith_Phase,
        /// <summary>Smith_R_Loop.</summary>
        Smith_R_Loop,
        /// <summary>Smith_Real.</summary>
        Smith_Real,
        /// <summary>Smith_X_Loop.</summary>
        Smith_X_Loop,
        /// <summary>SmithAdmittance.</summary>
        SmithAdmittance,
        /// <summary>SmithAdmittanceAngleMag.</summary>
        SmithAdmittanceAngleMag,
        /// <summary>SmithAdmittanceAnglePeriod.</summary>
        SmithAdmittanceAnglePeriod,
        /// <summary>SmithB.</summary>
        SmithB,
        /// <summary>SmithChart_ADM.</summary>
        SmithChart_ADM,
        /// <summary>SmithChart_AMP.</summary>
        SmithChart_AMP,
        /// <summary>SmithChart_Y.</summary>
        SmithChart_Y,
        /// <summary>SmithChart_YX.</summary>
        SmithChart_YX,
        /// <summary>SmithChart_Z.</summary>
        SmithChart_Z,
        /// <summary>SmithChart_ZX.</summary>
        SmithChart_ZX,
        /// <summary>SmithG.</summary>
        SmithG,
        /// <summary>SmithImpedance.</summary>
        SmithImpedance,
        /// <summary>SmithImpedanceAngleMag.</summary>
        SmithImpedanceAngleMag,
        /// <summary>SmithImpedanceAnglePerdiod.</summary>
        SmithImpedanceAnglePerdiod,
        /// <summary>smithPlot.</summary>
        smithPlot,
        /// <summary>SmithReflectionCoefficient.</summary>
        SmithReflectionCoefficient,
        /// <summary>SmithY.</summary>
        SmithY,
        /// <summary>SqrtPowerOut.</summary>
        SqrtPowerOut,
        /// <summary>StepBand.</summary>
        StepBand,
        /// <summary>StepLow.</summary>
        StepLow,
        /// <summary>Susceptance.</summary>
        Susceptance,
        /// <summary>Swr.</summary>
        Swr,
        /// <summary>transferFunc.</summary>
        transferFunc,
        /// <summary>Transmission.</summary>
        Transmission,
        /// <summary>Unwrapped_Phase.</summary>
        Unwrapped_Phase,
        /// <summary>unwrappedPhse.</summary>
        unwrappedPhse,
        /// <summary>unwrappedPhseDe.</summary>
        unwrappedPhseDe,
        /// <summary>VmVnABSMag.</summary>
        VmVnABSMag,
        /// <summary>VmVnDBMag.</summary>
        VmVnDBMag,
        /// <summary>VmVnDeltaAngle.</summary>
        VmVnDeltaAngle,
        /// <summary>VmVnMAG_DEGREE.</summary>
        VmVnMAG_DEGREE,
        /// <summary>VoltageStanding.</summary>
        VoltageStanding,
        /// <summary>VSWR.</summary>
        VSWR,
        /// <summary>VSWR_Phase.</summary>
        VSWR_Phase,
        /// <summary>VSWRSmith.</summary>
        VSWRSmith,
        /// <summary>Yimag_one_path.</summary>
        Yimag_one_path,
        /// <summary>Yimag_two_path.</summary>
        Yimag_two_path,
        /// <summary>Yreal_one_path.</summary>
        Yreal_one_path,
        /// <summary>Yreal_two_path.</summary>
        Yreal_two_path,
        /// <summary>Zimag_one_path.</summary>
        Zimag_one_path,
        /// <summary>Zimag_two_path.</summary>
        Zimag_two_path,
        /// <summary>Zreal_one_path.</summary>
        Zreal_one_path,
        /// <summary>Zreal_two_path.</summary>
        Zreal_two_path,
        /// <summary>PolarL.</summary>
        PolarL,
        /// <summary>Polar.</summary>
        Polar,
        /// <summary>Polar_Imag.</summary>
        Polar_Imag,
        /// <summary>Polar_Log_Mag_Phase.</summary>
        Polar_Log_Mag_Phase,
        /// <summary>Polar_Mag_Phase.</summary>
        Polar_Mag_Phase,
        /// <summary>Polar_Real.</summary>
        Polar_Real,
        /// <summary>PolarG.</summary>
        PolarG,
        /// <summary>PolarLOG.</summary>
        PolarLOG,
        /// <summary>PolarMA.</summary>
        PolarMA,
        /// <summary>PolarMag.</summary>
        PolarMag,
        /// <summary>PolarPhase.</summary>
        PolarPhase,
        /// <summary>PolarR.</summary>
        PolarR,
        /// <summary>PolarRI.</summary>
        PolarRI,
        /// <summary>PolarX.</summary>
        PolarX,
        /// <summary>PolarB.</summary>
        PolarB,
        /// <summary>ChannelTable.</summary>
        ChannelTable,
        /// <summary>NumGraphTypes.</summary>
        NumGraphTypes,
        /// <summary>Log magnitude as the conversion names it.</summary>
        log_mag = DB,
        /// <summary>Phase as the conversion names it.</summary>
        lin_phase = Phase,
        /// <summary>Group delay as the conversion names it.</summary>
        group_delay = GroupDelay,
        /// <summary>Group delay as the group delay block names it.</summary>
        GroupDly_A_Fwd = GroupDelay,
        /// <summary>Group delay as the trace builders' scale factors name it.</summary>
        Group_Delay = GroupDelay,
        /// <summary>Log magnitude as the trace defaults name it.</summary>
        DB = LogMag,
        /// <summary>Log magnitude as statistics and marker search name it.</summary>
        Data_Mag = LogMag,
        /// <summary>Log magnitude as the min/max search names it.</summary>
        logMagLog = LogMag,
        /// <summary>Log magnitude as the data file columns name it.</summary>
        LOGMAG = LogMag,
        /// <summary>Log magnitude as the data usage and graph groups name it.</summary>
        Log_Mag = LogMag,
        /// <summary>Log magnitude as the marker target search names it.</summary>
        MAG_DB = LogMag,
        /// <summary>Log magnitude as the bandwidth/notch search buffer, the scale factors and the receiver cal name it.</summary>
        LogMagnitude = LogMag,
        /// <summary>Real and imaginary as the data file columns name it, the layout of raw data.</summary>
        REAL_IMAG = GRAPH_IS_SMITH,
        /// <summary>Linear magnitude as the conversion names it.</summary>
        lin_mag = LinearMag,
        /// <summary>VSWR as the conversion names it.</summary>
        swr = VSWR,
        /// <summary>Real part as the conversion names it.</summary>
        real = Real,
        /// <summary>Imaginary part as the conversion names it.</summary>
        imaginary = Imaginary,
        /// <summary>Real part as the marker readouts name it.</summary>
        RealValue = Real,
        /// <summary>Phase as the text export's columns name it.</summary>
        PHASE = Phase,
        /// <summary>Linear magnitude as the text export's columns name it.</summary>
        LINMAG = LinearMag,
        /// <summary>Real part as the text export's columns name it.</summary>
        REAL = Real,
        /// <summary>The real and imaginary format, the layout the data file and text export name REAL_IMAG.</summary>
        ReImag = REAL_IMAG,
        /// <summary>The real and imaginary format as the marker readouts name it.</summary>
        RealImag = ReImag,
        /// <summary>Real and imaginary as the scaling names it.</summary>
        RealImaginary = ReImag,
        /// <summary>VSWR as the text export's columns name it.</summary>
        SWR = VSWR,
        /// <summary>Group delay as the text export's columns name it.</summary>
        GROUPDELAY = GroupDelay,
        /// <summary>Imaginary part as the text export's columns name it.</summary>
        IMAG = Imaginary,
        /// <summary>The Smith (impedance) chart as the text export names it.</summary>
        IMPEDANCE_CHART = Smith,
        /// <summary>The Smith (impedance) chart as autoscale names it.</summary>
        SmithZ = Smith,
        /// <summary>The admittance Smith chart as the text export names it.</summary>
        ADMITTANCE_CHART = SmithY,
        /// <summary>Log magnitude and phase as the text export names it.</summary>
        LOGMAG_PHASE = DBPhase,
        /// <summary>Log magnitude and phase as the conversion names it.</summary>
        log_polar_MagPhase = DBPhase,
        /// <summary>Log magnitude and phase as the marker readouts name it.</summary>
        LogMag_PaPhase = DBPhase,
        /// <summary>Linear magnitude and phase as the text export names it.</summary>
        LINMAG_PHASE = LinearMagPhase,
        /// <summary>Linear magnitude and phase as the conversion names it.</summary>
        lin_MagPhase = LinearMagPhase,
        /// <summary>Linear magnitude and phase as the marker readouts name it.</summary>
        LinMag_PaPhase = LinearMagPhase,
        /// <summary>Linear polar chart (magnitude and phase) as the conversion names it.</summary>
        lin_polar_lin = Polar,
        /// <summary>Linear polar chart as the text export names it.</summary>
        POLAR_LIN_PHASE = Polar,
        /// <summary>Linear polar chart as autoscale names it.</summary>
        LinearPolar = Polar,
        /// <summary>Log polar chart (magnitude in dB and phase) as the conversion names it.</summary>
        log_polar_dB = PolarMag,
        /// <summary>Log polar chart as the text export names it.</summary>
        POLAR_LOG_PHASE = PolarMag,
        /// <summary>Log polar chart as the marker search names it.</summary>
        LogPolar = PolarMag
    }

    /// <summary>The graph type group values.</summary>
    public enum GraphTypeGroup
    {
        /// <summary>CT_Linear.</summary>
        CT_Linear,
        /// <summary>CT_SmithChart.</summary>
        CT_SmithChart,
        /// <summary>DualLogMagScaling.</summary>
        DualLogMagScaling,
        /// <summary>LogMagToAll.</summary>
        LogMagToAll,
        /// <summary>None.</summary>
        None,
        /// <summary>Not_Set.</summary>
        Not_Set,
        /// <summary>Polar.</summary>
        Polar,
        /// <summary>PolarChart.</summary>
        PolarChart,
        /// <summary>Smith.</summary>
        Smith,
        /// <summary>XY.</summary>
        XY,
        /// <summary>A single rectangular graph (no group), as the marker readouts name it.</summary>
        Rectangular = Not_Set,
        /// <summary>A single rectangular graph (no group), as the statistics readouts name it.</summary>
        NoneGroup = Not_Set,
        /// <summary>A single rectangular graph (no group), as the bandwidth/notch readouts name it.</summary>
        RectLog = Not_Set,
        /// <summary>The two-part rectangular graphs, as the marker readouts name them.</summary>
        DoubleRectangular = CT_Linear,
        /// <summary>The two-part rectangular graphs, as the statistics readouts name them.</summary>
        SplitRectGroup = CT_Linear,
        /// <summary>The Smith charts, as the marker readouts name them.</summary>
        Circular = CT_SmithChart,
        /// <summary>The Smith charts, as the statistics readouts name them.</summary>
        SmithChartGroup = CT_SmithChart,
        /// <summary>The Smith charts, as the bandwidth/notch readouts name them.</summary>
        SmithChart = CT_SmithChart
    }

    /// <summary>The group delay order type values.</summary>
    public enum GroupDelayOrderTypeEnum
    {
        /// <summary>beforeSmoothing.</summary>
        beforeSmoothing,
        /// <summary>BeforeSmoothing.</summary>
        BeforeSmoothing,
        /// <summary>FilterOrder.</summary>
        FilterOrder,
        /// <summary>First.</summary>
        First,
        /// <summary>FIRST.</summary>
        FIRST,
        /// <summary>FirstOder.</summary>
        FirstOder,
        /// <summary>GroupDelayFirst.</summary>
        GroupDelayFirst,
        /// <summary>OrderOne.</summary>
        OrderOne,
        /// <summary>PP_BEFORE_CALCULATION.</summary>
        PP_BEFORE_CALCULATION,
        /// <summary>S21.</summary>
        S21,
        /// <summary>S21toS12ToS21.</summary>
        S21toS12ToS21
    }

    /// <summary>The intra trace data usage type values.</summary>
    public enum IntraTraceDataUsageTypeEnum
    {
        /// <summary>MEM.</summary>
        MEM,
        /// <summary>RAW.</summary>
        RAW
    }

    /// <summary>The limit test type values.</summary>
    public enum LimitTestType
    {
        /// <summary>Lower.</summary>
        Lower,
        /// <summary>Upper.</summary>
        Upper
    }

    /// <summary>The marker values.</summary>
    public enum MarkerEnum
    {
        /// <summary>FIRST.</summary>
        FIRST = 0,
        /// <summary>M1.</summary>
        M1 = 0,
        /// <summary>Marker1.</summary>
        Marker1 = 0,
        /// <summary>MARKER1.</summary>
        MARKER1 = 0,
        /// <summary>Marker2.</summary>
        Marker2 = 1,
        /// <summary>MARKER2.</summary>
        MARKER2 = 1,
        /// <summary>Marker3.</summary>
        Marker3 = 2,
        /// <summary>MARKER3.</summary>
        MARKER3 = 2,
        /// <summary>Marker4.</summary>
        Marker4 = 3,
        /// <summary>MARKER4.</summary>
        MARKER4 = 3,
        /// <summary>Marker5.</summary>
        Marker5 = 4,
        /// <summary>MARKER5.</summary>
        MARKER5 = 4,
        /// <summary>M6.</summary>
        M6 = 5,
        /// <summary>MARKER6.</summary>
        MARKER6 = 5,
        /// <summary>Marker7.</summary>
        Marker7 = 6,
        /// <summary>MARKER7.</summary>
        MARKER7 = 6,
        /// <summary>MARKER8.</summary>
        MARKER8 = 7,
        /// <summary>MARKER9.</summary>
        MARKER9 = 8,
        /// <summary>MARKER10.</summary>
        MARKER10 = 9,
        /// <summary>MARKER11.</summary>
        MARKER11 = 10,
        /// <summary>MARKER12.</summary>
        MARKER12 = 11,
        /// <summary>DeltaRefMarker.</summary>
        DeltaRefMarker = 12,
        /// <summary>DeltaRefMkr.</summary>
        DeltaRefMkr = 12,
        /// <summary>REF.</summary>
        REF = 12,
        /// <summary>RefMarker.</summary>
        RefMarker = 12,
        /// <summary>InValid.</summary>
        InValid = 13,
        /// <summary>Max, the marker count: markers are numbered below InValid.</summary>
        Max = InValid
    }

    /// <summary>The marker peak search type values.</summary>
    public enum MarkerPeakSearchType
    {
        /// <summary>Peak.</summary>
        Peak,
        /// <summary>FIRST_NEXT_PEAK_AFTER.</summary>
        FIRST_NEXT_PEAK_AFTER,
        /// <summary>FIRST_PREV_PEAK_BEFORE.</summary>
        FIRST_PREV_PEAK_BEFORE,
        /// <summary>The peaks of the whole range, as the marker's search direction names it.</summary>
        Both = Peak,
        /// <summary>The peaks of the whole range, as the both-transition peak finder names it.</summary>
        BestSearch = Peak,
        /// <summary>The peaks of the whole range, as the one-transition peak finders name it.</summary>
        FIND_ALL_PEAKS = Peak,
        /// <summary>The next peak after the marker, as the marker's search direction names it.</summary>
        Maximum = FIRST_NEXT_PEAK_AFTER,
        /// <summary>The next peak after the marker, as the both-transition peak finder names it.</summary>
        MultipleSearch = FIRST_NEXT_PEAK_AFTER,
        /// <summary>The first peak before the marker, as the marker's search direction names it.</summary>
        Minimum = FIRST_PREV_PEAK_BEFORE,
        /// <summary>The first peak before the marker, as the both-transition peak finder names it.</summary>
        RightSearch = FIRST_PREV_PEAK_BEFORE
    }

    /// <summary>The marker search direction values.</summary>
    public enum MarkerSearchDirection
    {
        /// <summary>Both.</summary>
        Both,
        /// <summary>LeftToRight.</summary>
        LeftToRight,
        /// <summary>RightToLeft.</summary>
        RightToLeft,
        /// <summary>The whole range, as the marker's peak and target searches name it.</summary>
        Ceated = Both,
        /// <summary>From the marker toward the range start, as the marker's peak and target searches name it.</summary>
        Left = RightToLeft,
        /// <summary>From the marker toward the range stop, as the marker's peak and target searches name it.</summary>
        Right = LeftToRight
    }

    /// <summary>The marker search range values.</summary>
    public enum MarkerSearchRangeEnum
    {
        /// <summary>startDataValue.</summary>
        startDataValue,
        /// <summary>stopDataValue.</summary>
        stopDataValue
    }

    /// <summary>The marker search type values.</summary>
    public enum MarkerSearchType
    {
        /// <summary>lsearch.</summary>
        lsearch,
        /// <summary>Max.</summary>
        Max,
        /// <summary>Min.</summary>
        Min,
        /// <summary>Peak.</summary>
        Peak,
        /// <summary>Target.</summary>
        Target,
        /// <summary>Max, as the marker collection names it.</summary>
        Maximum = Max,
        /// <summary>Min, as the marker collection names it.</summary>
        Minimum = Min,
        /// <summary>Target, as the marker commands name it.</summary>
        target = Target,
        /// <summary>Peak, as the marker's peak search names it.</summary>
        Normal = Peak
    }

    /// <summary>The marker target search type values.</summary>
    public enum MarkerTargetSearchType
    {
        /// <summary>Both.</summary>
        Both,
        /// <summary>FIRST_NEXT.</summary>
        FIRST_NEXT,
        /// <summary>FIRST_PREV.</summary>
        FIRST_PREV,
        /// <summary>MultiTarget.</summary>
        MultiTarget,
        /// <summary>The crossings of the whole range, as the negative-transition target finder names it.</summary>
        All = Both,
        /// <summary>The crossings of the whole range, as the other target finders name it.</summary>
        BOTH = Both,
        /// <summary>The crossings of the whole range, as the marker's default target search names it.</summary>
        peak = Both,
        /// <summary>The next crossing after the marker, as the negative-transition target finder names it.</summary>
        First = FIRST_NEXT,
        /// <summary>The next crossing after the marker, as the marker's search direction names it.</summary>
        Positive = FIRST_NEXT,
        /// <summary>The first crossing before the marker, as the negative-transition target finder names it.</summary>
        Last = FIRST_PREV,
        /// <summary>The first crossing before the marker, as the marker's search direction names it.</summary>
        Negative = FIRST_PREV
    }

    /// <summary>The marker type values.</summary>
    public enum MarkerTypeEnum
    {
        /// <summary>Attenuator.</summary>
        Attenuator,
        /// <summary>Auto.</summary>
        Auto,
        /// <summary>CW.</summary>
        CW,
        /// <summary>DacNormalized.</summary>
        DacNormalized,
        /// <summary>DacSweep.</summary>
        DacSweep,
        /// <summary>DataPoint.</summary>
        DataPoint,
        /// <summary>DataPointInterpolated.</summary>
        DataPointInterpolated,
        /// <summary>DataPointInterpolatedNormalized.</summary>
        DataPointInterpolatedNormalized,
        /// <summary>DataPointNormalized.</summary>
        DataPointNormalized,
        /// <summary>DistanceInFEET.</summary>
        DistanceInFEET,
        /// <summary>DistanceInMETERS.</summary>
        DistanceInMETERS,
        /// <summary>Index.</summary>
        Index,
        /// <summary>IndexNormalized.</summary>
        IndexNormalized,
        /// <summary>MarkerTypeCenter.</summary>
        MarkerTypeCenter,
        /// <summary>MarkerTypeFrequency.</summary>
        MarkerTypeFrequency,
        /// <summary>MarkerTypeOff.</summary>
        MarkerTypeOff,
        /// <summary>MarkerTypePeak.</summary>
        MarkerTypePeak,
        /// <summary>MarkerTypeSourcePower.</summary>
        MarkerTypeSourcePower,
        /// <summary>MarkerTypeTarget.</summary>
        MarkerTypeTarget,
        /// <summary>MarkerTypeTime.</summary>
        MarkerTypeTime,
        /// <summary>MarkerTypeTrough.</summary>
        MarkerTypeTrough,
        /// <summary>MT_DAC.</summary>
        MT_DAC,
        /// <summary>MT_POWER.</summary>
        MT_POWER,
        /// <summary>MT_TIME.</summary>
        MT_TIME,
        /// <summary>MT_TIMECW.</summary>
        MT_TIMECW,
        /// <summary>Power.</summary>
        Power,
        /// <summary>PowerCW.</summary>
        PowerCW,
        /// <summary>RawMixValue.</summary>
        RawMixValue,
        /// <summary>Segment.</summary>
        Segment,
        /// <summary>Time.</summary>
        Time,
        /// <summary>The frequency sweep's stimulus axis, as the marker functions name it.</summary>
        Stimulus = Auto,
        /// <summary>The segmented sweep, as the marker functions name it.</summary>
        LSS = Segment,
        /// <summary>The troubleshooting DAC sweep, as the markers name it.</summary>
        Dac = DacSweep,
        /// <summary>The time-domain distance axis, as the markers name it.</summary>
        Distance = DistanceInMETERS
    }

    /// <summary>The math operation values.</summary>
    public enum MathOperationEnum
    {
        /// <summary>ADD.</summary>
        ADD,
        /// <summary>DIV.</summary>
        DIV,
        /// <summary>MUL.</summary>
        MUL,
        /// <summary>SUB.</summary>
        SUB
    }

    /// <summary>The polar chart mode values.</summary>
    public enum PolarChartMode
    {
        /// <summary>DataPoints.</summary>
        DataPoints,
        /// <summary>Polar_Deg.</summary>
        Polar_Deg,
        /// <summary>SMITH_CHART.</summary>
        SMITH_CHART
    }

    /// <summary>The post processing type values.</summary>
    public enum PostProcessingTypeEnum
    {
        /// <summary>None.</summary>
        None,
        /// <summary>POSTPROCESSING_SWEEP.</summary>
        POSTPROCESSING_SWEEP
    }

    /// <summary>The statistic range values.</summary>
    public enum StatisticRangeEnum
    {
        /// <summary>AllPtsOnScreen.</summary>
        AllPtsOnScreen,
        /// <summary>RangeDeltaRefToActiveMkr.</summary>
        RangeDeltaRefToActiveMkr,
        /// <summary>All points, as the graph conversion names it.</summary>
        FullSweep = AllPtsOnScreen,
        /// <summary>Delta reference to active marker, as the marker collection names it.</summary>
        InMarkerRange = RangeDeltaRefToActiveMkr,
        /// <summary>Delta reference to active marker, as the readout names it.</summary>
        ActiveMktoRef = RangeDeltaRefToActiveMkr
    }

    /// <summary>The tddcterm values.</summary>
    public enum TDDCTerm
    {
        /// <summary>ForceToZero.</summary>
        ForceToZero
    }

    /// <summary>The tddisplay unit values.</summary>
    public enum TDDisplayUnitEnum
    {
        /// <summary>Distance.</summary>
        Distance,
        /// <summary>DistanceMeters.</summary>
        DistanceMeters,
        /// <summary>ForDisplay.</summary>
        ForDisplay,
        /// <summary>Mark.</summary>
        Mark,
        /// <summary>TDDUnitDistance.</summary>
        TDDUnitDistance
    }

    /// <summary>The tdextrapolation method type values.</summary>
    public enum TDExtrapolationMethodType
    {
        /// <summary>Arithmetic_progression_of_order_one_.</summary>
        Arithmetic_progression_of_order_one_,
        /// <summary>Arithmetic_progression_of_order_two_.</summary>
        Arithmetic_progression_of_order_two_
    }

    /// <summary>The tdgate function values.</summary>
    public enum TDGateFunctionEnum
    {
        /// <summary>Band.</summary>
        Band,
        /// <summary>BandStop.</summary>
        BandStop,
        /// <summary>Off.</summary>
        Off,
        /// <summary>PassOrBandPass.</summary>
        PassOrBandPass,
        /// <summary>Reflection.</summary>
        Reflection
    }

    /// <summary>The tdgate shape values.</summary>
    public enum TDGateShapeEnum
    {
        /// <summary>DChebyshev.</summary>
        DChebyshev,
        /// <summary>Kaiser.</summary>
        Kaiser,
        /// <summary>Minimum.</summary>
        Minimum,
        /// <summary>Narrow.</summary>
        Narrow,
        /// <summary>Normal.</summary>
        Normal,
        /// <summary>Wide.</summary>
        Wide
    }

    /// <summary>The tdmode values.</summary>
    public enum TDModeEnum
    {
        /// <summary>BAND_PASS.</summary>
        BAND_PASS,
        /// <summary>BandPass.</summary>
        BandPass,
        /// <summary>Bandpass.</summary>
        Bandpass,
        /// <summary>FREQ.</summary>
        FREQ,
        /// <summary>Frequency.</summary>
        Frequency,
        /// <summary>FrequencySweep.</summary>
        FrequencySweep,
        /// <summary>LOW_PASS_IMP.</summary>
        LOW_PASS_IMP,
        /// <summary>Lowpass.</summary>
        Lowpass,
        /// <summary>LOWPASS.</summary>
        LOWPASS,
        /// <summary>Off.</summary>
        Off,
        /// <summary>OFF.</summary>
        OFF,
        /// <summary>Reflection.</summary>
        Reflection,
        /// <summary>TDModeBandPass.</summary>
        TDModeBandPass,
        /// <summary>TDModeReflection.</summary>
        TDModeReflection,
        /// <summary>Transmission.</summary>
        Transmission
    }

    /// <summary>The tdresponse values.</summary>
    public enum TDResponseEnum
    {
        /// <summary>Impedance.</summary>
        Impedance,
        /// <summary>Reflection.</summary>
        Reflection,
        /// <summary>Transmission.</summary>
        Transmission
    }

    /// <summary>The tdtrip definition values.</summary>
    public enum TDTripDefinitionEnum
    {
        /// <summary>Finite.</summary>
        Finite,
        /// <summary>Infinite.</summary>
        Infinite
    }

    /// <summary>The tdwindow shape values.</summary>
    public enum TDWindowShapeEnum
    {
        /// <summary>Blackman.</summary>
        Blackman,
        /// <summary>ChebyShev.</summary>
        ChebyShev,
        /// <summary>Dolph_Chebyshev.</summary>
        Dolph_Chebyshev,
        /// <summary>DolphChebyshev.</summary>
        DolphChebyshev,
        /// <summary>Flat_top_.</summary>
        Flat_top_,
        /// <summary>Kaiser.</summary>
        Kaiser,
        /// <summary>Kaiser_Bessel.</summary>
        Kaiser_Bessel,
        /// <summary>KaiserBessel.</summary>
        KaiserBessel,
        /// <summary>Maximum.</summary>
        Maximum,
        /// <summary>Minimum.</summary>
        Minimum,
        /// <summary>Normal.</summary>
        Normal,
        /// <summary>Rectangular.</summary>
        Rectangular,
        /// <summary>Wide.</summary>
        Wide
    }

    /// <summary>The txtformat values.</summary>
    public enum TXTformat
    {
        /// <summary>BW.</summary>
        BW,
        /// <summary>CSV.</summary>
        CSV,
        /// <summary>Spaced.</summary>
        Spaced,
        /// <summary>TAB.</summary>
        TAB,
        /// <summary>Tabbed.</summary>
        Tabbed,
        /// <summary>TSV.</summary>
        TSV,
        /// <summary>TXT_IS_csv_FORMAT.</summary>
        TXT_IS_csv_FORMAT,
        /// <summary>TXT_IS_DEFAULT_FORMAT.</summary>
        TXT_IS_DEFAULT_FORMAT,
        /// <summary>TXT_IS_SPACE_DELIMITED_FORMAT.</summary>
        TXT_IS_SPACE_DELIMITED_FORMAT,
        /// <summary>TXT_IS_tsv_FORMAT.</summary>
        TXT_IS_tsv_FORMAT
    }

    /// <summary>The trace buff values.</summary>
    public enum TraceBuffEnum
    {
        /// <summary>A.</summary>
        A,
        /// <summary>B.</summary>
        B
    }

    /// <summary>The trace conversion values.</summary>
    public enum TraceConversionEnum
    {
        /// <summary>inverse.</summary>
        inverse,
        /// <summary>yrefl.</summary>
        yrefl,
        /// <summary>ytrans.</summary>
        ytrans,
        /// <summary>zrefl.</summary>
        zrefl,
        /// <summary>ztrans.</summary>
        ztrans
    }

    /// <summary>The trace data buff values.</summary>
    public enum TraceDataBuffEnum
    {
        /// <summary>Raw.</summary>
        Raw,
        /// <summary>Correctd.</summary>
        Correctd,
        /// <summary>Corrected_Memory.</summary>
        Corrected_Memory,
        /// <summary>Data.</summary>
        Data,
        /// <summary>DataFmt.</summary>
        DataFmt,
        /// <summary>Displayed.</summary>
        Displayed,
        /// <summary>FIRSTDELAY.</summary>
        FIRSTDELAY,
        /// <summary>Memory.</summary>
        Memory,
        /// <summary>PostGainProcessing.</summary>
        PostGainProcessing,
        /// <summary>PPCloned.</summary>
        PPCloned,
        /// <summary>Self.</summary>
        Self,
        /// <summary>Actual.</summary>
        Actual,
        /// <summary>InOutData (same as Raw).</summary>
        InOutData = Raw,
        /// <summary>InOutDataAfterMFGC (same as Actual).</summary>
        InOutDataAfterMFGC = Actual,
        /// <summary>Acquired (same as Raw).</summary>
        Acquired = Raw,
        /// <summary>DataAfterComplexMath (same as Actual).</summary>
        DataAfterComplexMath = Actual,
        /// <summary>EXTDATA: the data trace math works on (same as Actual).</summary>
        EXTDATA = Actual,
        /// <summary>RAWDATA: the data before memory math (same as Correctd).</summary>
        RAWDATA = Correctd,
        /// <summary>RAW_DATA_MEM: the data after memory math (same as Corrected_Memory).</summary>
        RAW_DATA_MEM = Corrected_Memory,
        /// <summary>Raw_HardwareScanned: the scanned data kept for hold and memory (same as Memory).</summary>
        Raw_HardwareScanned = Memory,
        /// <summary>TraceDataBuffEnumCalibratedData: the calibrated data the trace receives (same as Raw).</summary>
        TraceDataBuffEnumCalibratedData = Raw,
        /// <summary>INOUT_DATA_BUFF: the buffer the Touchstone recall refreshes beside InOutData (same as Raw).</summary>
        INOUT_DATA_BUFF = Raw
    }

    /// <summary>The trace values.</summary>
    public enum TraceEnum
    {
        /// <summary>AC_EMPTY.</summary>
        AC_EMPTY = 0,
        /// <summary>T1.</summary>
        T1 = 0,
        /// <summary>T_1.</summary>
        T_1 = 0,
        /// <summary>TR1.</summary>
        TR1 = 0,
        /// <summary>Tr1.</summary>
        Tr1 = 0,
        /// <summary>Trace1.</summary>
        Trace1 = 0,
        /// <summary>TRACE1.</summary>
        TRACE1 = 0,
        /// <summary>Trace_1.</summary>
        Trace_1 = 0,
        /// <summary>T_2.</summary>
        T_2 = 1,
        /// <summary>Tr2.</summary>
        Tr2 = 1,
        /// <summary>Trace2.</summary>
        Trace2 = 1,
        /// <summary>TRACE2.</summary>
        TRACE2 = 1,
        /// <summary>T_3.</summary>
        T_3 = 2,
        /// <summary>Tr3.</summary>
        Tr3 = 2,
        /// <summary>Trace3.</summary>
        Trace3 = 2,
        /// <summary>TRACE3.</summary>
        TRACE3 = 2,
        /// <summary>T_4.</summary>
        T_4 = 3,
        /// <summary>Tr4.</summary>
        Tr4 = 3,
        /// <summary>Trace4.</summary>
        Trace4 = 3,
        /// <summary>TRACE4.</summary>
        TRACE4 = 3,
        /// <summary>Trace_4.</summary>
        Trace_4 = 3,
        /// <summary>T_5.</summary>
        T_5 = 4,
        /// <summary>Tr5.</summary>
        Tr5 = 4,
        /// <summary>Trace5.</summary>
        Trace5 = 4,
        /// <summary>T_6.</summary>
        T_6 = 5,
        /// <summary>Tr6.</summary>
        Tr6 = 5,
        /// <summary>Trace6.</summary>
        Trace6 = 5,
        /// <summary>T_7.</summary>
        T_7 = 6,
        /// <summary>Trace7.</summary>
        Trace7 = 6,
        /// <summary>T_8.</summary>
        T_8 = 7,
        /// <summary>Trace8.</summary>
        Trace8 = 7,
        /// <summary>T_9.</summary>
        T_9 = 8,
        /// <summary>Trace9.</summary>
        Trace9 = 8,
        /// <summary>T_10.</summary>
        T_10 = 9,
        /// <summary>Trace10.</summary>
        Trace10 = 9,
        /// <summary>T_11.</summary>
        T_11 = 10,
        /// <summary>Trace11.</summary>
        Trace11 = 10,
        /// <summary>T_12.</summary>
        T_12 = 11,
        /// <summary>Tr12.</summary>
        Tr12 = 11,
        /// <summary>Trace12.</summary>
        Trace12 = 11,
        /// <summary>Trace_12.</summary>
        Trace_12 = 11,
        /// <summary>T_13.</summary>
        T_13 = 12,
        /// <summary>Trace13.</summary>
        Trace13 = 12,
        /// <summary>T_14.</summary>
        T_14 = 13,
        /// <summary>Trace14.</summary>
        Trace14 = 13,
        /// <summary>T_15.</summary>
        T_15 = 14,
        /// <summary>Trace15.</summary>
        Trace15 = 14,
        /// <summary>T_16.</summary>
        T_16 = 15,
        /// <summary>Trace16.</summary>
        Trace16 = 15
    }

    /// <summary>The trace memory buff values.</summary>
    public enum TraceMemoryBuffEnum
    {
        /// <summary>memoryBuffMin.</summary>
        memoryBuffMin,
        /// <summary>Corrected.</summary>
        Corrected,
        /// <summary>Raw.</summary>
        Raw,
        /// <summary>TraceMemoryBuffEnumMemoryInOutTL50CalData_ZO.</summary>
        TraceMemoryBuffEnumMemoryInOutTL50CalData_ZO,
        /// <summary>memoryBuffMax.</summary>
        memoryBuffMax,
        /// <summary>MemoryInOut: the memory after processing (same as Corrected).</summary>
        MemoryInOut = Corrected,
        /// <summary>MemoryRaw: the stored memory (same as Raw).</summary>
        MemoryRaw = Raw
    }

    /// <summary>The view trace values.</summary>
    public enum ViewTraceEnum
    {
        /// <summary>Active.</summary>
        Active,
        /// <summary>ActiveMemory.</summary>
        ActiveMemory,
        /// <summary>Data_over_Memory.</summary>
        Data_over_Memory,
        /// <summary>DataAndMemory.</summary>
        DataAndMemory,
        /// <summary>DataMathMemory.</summary>
        DataMathMemory,
        /// <summary>DataOnly.</summary>
        DataOnly,
        /// <summary>DIFF.</summary>
        DIFF,
        /// <summary>Difference.</summary>
        Difference,
        /// <summary>FromMemory.</summary>
        FromMemory,
        /// <summary>Memory.</summary>
        Memory,
        /// <summary>MEMORY_TRACE.</summary>
        MEMORY_TRACE,
        /// <summary>MemoryData.</summary>
        MemoryData,
        /// <summary>MemoryTrace.</summary>
        MemoryTrace,
        /// <summary>RAWDATA.</summary>
        RAWDATA,
        /// <summary>Data and memory as the conversion names it.</summary>
        Both = DataAndMemory,
        /// <summary>Data math memory as trace math names it.</summary>
        MEM_R_DATA = DataMathMemory,
        /// <summary>Memory only as the conversion names it.</summary>
        MemoryOnly = Memory
    }

    #endregion
}
