namespace ObneTec.MTEnum
{
    #region Measured parameters, responses and file formats

    /// <summary>The application direction values.</summary>
    public enum ApplicationDirection
    {
        /// <summary>Forward.</summary>
        Forward
    }

    /// <summary>The bandwidth type values.</summary>
    public enum BandwidthType
    {
        /// <summary>Bandwidth.</summary>
        Bandwidth,
        /// <summary>Notch.</summary>
        Notch,
        /// <summary>Bandwidth, as the marker's bandwidth search names it.</summary>
        BandWidth = Bandwidth
    }

    /// <summary>The mtmeas param values.</summary>
    public enum MTMeasParam
    {
        /// <summary>CHAMPS_AA1_CHA.</summary>
        CHAMPS_AA1_CHA,
        /// <summary>CHAMPS_AA1_UNCOR_FWDCAL_UNCOR_7081.</summary>
        CHAMPS_AA1_UNCOR_FWDCAL_UNCOR_7081,
        /// <summary>CHAMPS_AA2_CHB.</summary>
        CHAMPS_AA2_CHB,
        /// <summary>CHAMPS_AB1_CHB.</summary>
        CHAMPS_AB1_CHB,
        /// <summary>CHAMPS_AB2_CHA.</summary>
        CHAMPS_AB2_CHA,
        /// <summary>CHAMPS_BA1_CHC.</summary>
        CHAMPS_BA1_CHC,
        /// <summary>CHAMPS_BA2_CHD.</summary>
        CHAMPS_BA2_CHD,
        /// <summary>CHAMPS_BB1_CHD.</summary>
        CHAMPS_BB1_CHD,
        /// <summary>CHAMPS_BB2_CHC.</summary>
        CHAMPS_BB2_CHC,
        /// <summary>CHAMPS_COR_MULTICAL_7081dB.</summary>
        CHAMPS_COR_MULTICAL_7081dB,
        /// <summary>CHAMPS_FWD_25.</summary>
        CHAMPS_FWD_25,
        /// <summary>Misc.</summary>
        Misc,
        /// <summary>NONE_SWITCH_A_R1.</summary>
        NONE_SWITCH_A_R1,
        /// <summary>Reserved1.</summary>
        Reserved1,
        /// <summary>TestSet12_Port1.</summary>
        TestSet12_Port1,
        /// <summary>TestSet12_Port2.</summary>
        TestSet12_Port2,
        /// <summary>TestSet12_Port3.</summary>
        TestSet12_Port3,
        /// <summary>TestSet12_Port4.</summary>
        TestSet12_Port4,
        /// <summary>TestSet12_Ports13.</summary>
        TestSet12_Ports13,
        /// <summary>TestSet12_Ports14.</summary>
        TestSet12_Ports14,
        /// <summary>TestSet12_Ports23.</summary>
        TestSet12_Ports23,
        /// <summary>TestSet12_Ports24.</summary>
        TestSet12_Ports24,
        /// <summary>TestSet13_Port1.</summary>
        TestSet13_Port1,
        /// <summary>TestSet13_Port2.</summary>
        TestSet13_Port2,
        /// <summary>TestSet13_Port3.</summary>
        TestSet13_Port3,
        /// <summary>TestSet13_Port4.</summary>
        TestSet13_Port4,
        /// <summary>TestSet13_Ports13.</summary>
        TestSet13_Ports13,
        /// <summary>TestSet13_Ports14.</summary>
        TestSet13_Ports14,
        /// <summary>TestSet13_Ports23.</summary>
        TestSet13_Ports23,
        /// <summary>TestSet13_Ports24.</summary>
        TestSet13_Ports24,
        /// <summary>TestSet14_Port1.</summary>
        TestSet14_Port1,
        /// <summary>TestSet14_Port2.</summary>
        TestSet14_Port2,
        /// <summary>TestSet14_Port3.</summary>
        TestSet14_Port3,
        /// <summary>TestSet14_Port4.</summary>
        TestSet14_Port4,
        /// <summary>TestSet14_Ports13.</summary>
        TestSet14_Ports13,
        /// <summary>TestSet14_Ports14.</summary>
        TestSet14_Ports14,
        /// <summary>TestSet14_Ports23.</summary>
        TestSet14_Ports23,
        /// <summary>TestSet14_Ports24.</summary>
        TestSet14_Ports24,
        /// <summary>TestSet23_Port1.</summary>
        TestSet23_Port1,
        /// <summary>TestSet23_Port2.</summary>
        TestSet23_Port2,
        /// <summary>TestSet23_Port3.</summary>
        TestSet23_Port3,
        /// <summary>TestSet23_Port4.</summary>
        TestSet23_Port4,
        /// <summary>TestSet23_Ports13.</summary>
        TestSet23_Ports13,
        /// <summary>TestSet23_Ports14.</summary>
        TestSet23_Ports14,
        /// <summary>TestSet23_Ports23.</summary>
        TestSet23_Ports23,
        /// <summary>TestSet23_Ports24.</summary>
        TestSet23_Ports24,
        /// <summary>TestSet24_Port1.</summary>
        TestSet24_Port1,
        /// <summary>TestSet24_Port2.</summary>
        TestSet24_Port2,
        /// <summary>TestSet24_Port3.</summary>
        TestSet24_Port3,
        /// <summary>TestSet24_Port4.</summary>
        TestSet24_Port4,
        /// <summary>TestSet24_Ports13.</summary>
        TestSet24_Ports13,
        /// <summary>TestSet24_Ports14.</summary>
        TestSet24_Ports14,
        /// <summary>TestSet24_Ports23.</summary>
        TestSet24_Ports23,
        /// <summary>TestSet24_Ports24.</summary>
        TestSet24_Ports24,
        /// <summary>TestSet34_Port1.</summary>
        TestSet34_Port1,
        /// <summary>TestSet34_Port2.</summary>
        TestSet34_Port2,
        /// <summary>TestSet34_Port3.</summary>
        TestSet34_Port3,
        /// <summary>TestSet34_Port4.</summary>
        TestSet34_Port4,
        /// <summary>TestSet34_Ports13.</summary>
        TestSet34_Ports13,
        /// <summary>TestSet34_Ports14.</summary>
        TestSet34_Ports14,
        /// <summary>TestSet34_Ports23.</summary>
        TestSet34_Ports23,
        /// <summary>TestSet34_Ports24.</summary>
        TestSet34_Ports24
    }

    /// <summary>The mxpfile type values.</summary>
    public enum MXPFileType
    {
        /// <summary>M2P.</summary>
        M2P,
        /// <summary>M3P.</summary>
        M3P,
        /// <summary>M4P.</summary>
        M4P,
        /// <summary>M4P_TWO_PORT_DIFF.</summary>
        M4P_TWO_PORT_DIFF
    }

    /// <summary>The meas channel values.</summary>
    public enum MeasChannelEnum
    {
        /// <summary>MeasSource.</summary>
        MeasSource,
        /// <summary>RefChannel.</summary>
        RefChannel,
        /// <summary>Reference.</summary>
        Reference,
        /// <summary>RefRcvr.</summary>
        RefRcvr,
        /// <summary>Test.</summary>
        Test,
        /// <summary>TestChannel.</summary>
        TestChannel,
        /// <summary>TestRcvr.</summary>
        TestRcvr
    }

    /// <summary>The mixed mode values.</summary>
    public enum MixedModeEnum
    {
        /// <summary>CC1_P13P24.</summary>
        CC1_P13P24,
        /// <summary>CC2_P13P24.</summary>
        CC2_P13P24,
        /// <summary>CCCC.</summary>
        CCCC,
        /// <summary>CCCD.</summary>
        CCCD,
        /// <summary>CCDC.</summary>
        CCDC,
        /// <summary>CCDD.</summary>
        CCDD,
        /// <summary>CDCC.</summary>
        CDCC,
        /// <summary>CDCD.</summary>
        CDCD,
        /// <summary>CDDC.</summary>
        CDDC,
        /// <summary>CDDD.</summary>
        CDDD,
        /// <summary>CF1_P13P24.</summary>
        CF1_P13P24,
        /// <summary>CF2_P13P24.</summary>
        CF2_P13P24,
        /// <summary>D1Sc11.</summary>
        D1Sc11,
        /// <summary>D1Scf11.</summary>
        D1Scf11,
        /// <summary>D1Scf11_P13.</summary>
        D1Scf11_P13,
        /// <summary>D1Scf11_P24.</summary>
        D1Scf11_P24,
        /// <summary>D1Sf11.</summary>
        D1Sf11,
        /// <summary>D1Sfc11.</summary>
        D1Sfc11,
        /// <summary>D1Ss11.</summary>
        D1Ss11,
        /// <summary>D1Sscf11.</summary>
        D1Sscf11,
        /// <summary>D2Sc11.</summary>
        D2Sc11,
        /// <summary>D2Scf11.</summary>
        D2Scf11,
        /// <summary>D2Scf11_P13.</summary>
        D2Scf11_P13,
        /// <summary>D2Scf11_P24.</summary>
        D2Scf11_P24,
        /// <summary>D2Sf11.</summary>
        D2Sf11,
        /// <summary>D2Sfc11.</summary>
        D2Sfc11,
        /// <summary>D2Ss11.</summary>
        D2Ss11,
        /// <summary>D2Sscf11.</summary>
        D2Sscf11,
        /// <summary>D11.</summary>
        D11,
        /// <summary>D11_P13.</summary>
        D11_P13,
        /// <summary>D11_P24.</summary>
        D11_P24,
        /// <summary>D12.</summary>
        D12,
        /// <summary>D12_P13.</summary>
        D12_P13,
        /// <summary>D12_P24.</summary>
        D12_P24,
        /// <summary>D21.</summary>
        D21,
        /// <summary>D21_P13.</summary>
        D21_P13,
        /// <summary>D21_P24.</summary>
        D21_P24,
        /// <summary>D22.</summary>
        D22,
        /// <summary>D22_P13.</summary>
        D22_P13,
        /// <summary>D22_P24.</summary>
        D22_P24,
        /// <summary>DC11.</summary>
        DC11,
        /// <summary>DC11_CDP.</summary>
        DC11_CDP,
        /// <summary>DC12.</summary>
        DC12,
        /// <summary>DC12_CDP.</summary>
        DC12_CDP,
        /// <summary>DC21.</summary>
        DC21,
        /// <summary>DC21_CDP.</summary>
        DC21_CDP,
        /// <summary>DC22.</summary>
        DC22,
        /// <summary>DC22_CDP.</summary>
        DC22_CDP,
        /// <summary>DCCC.</summary>
        DCCC,
        /// <summary>DCCcc12.</summary>
        DCCcc12,
        /// <summary>DCCD.</summary>
        DCCD,
        /// <summary>DCCff12.</summary>
        DCCff12,
        /// <summary>DCDC.</summary>
        DCDC,
        /// <summary>DCDD.</summary>
        DCDD,
        /// <summary>DCScf12.</summary>
        DCScf12,
        /// <summary>DCSfc12.</summary>
        DCSfc12,
        /// <summary>DD11.</summary>
        DD11,
        /// <summary>DD11_CDP.</summary>
        DD11_CDP,
        /// <summary>DD12.</summary>
        DD12,
        /// <summary>DD12_CDP.</summary>
        DD12_CDP,
        /// <summary>DD21.</summary>
        DD21,
        /// <summary>DD21_CDP.</summary>
        DD21_CDP,
        /// <summary>DD22.</summary>
        DD22,
        /// <summary>DD22_CDP.</summary>
        DD22_CDP,
        /// <summary>DDCC.</summary>
        DDCC,
        /// <summary>DDCD.</summary>
        DDCD,
        /// <summary>DDDC.</summary>
        DDDC,
        /// <summary>DDDD.</summary>
        DDDD,
        /// <summary>DDScc11.</summary>
        DDScc11,
        /// <summary>DDScc12.</summary>
        DDScc12,
        /// <summary>DDScf11.</summary>
        DDScf11,
        /// <summary>DDSff12.</summary>
        DDSff12,
        /// <summary>DIFFSTIMEDUAL.</summary>
        DIFFSTIMEDUAL,
        /// <summary>DSRP.</summary>
        DSRP,
        /// <summary>DSRS.</summary>
        DSRS,
        /// <summary>DSScf11_P13.</summary>
        DSScf11_P13,
        /// <summary>DSScf12.</summary>
        DSScf12,
        /// <summary>DSSfc12.</summary>
        DSSfc12,
        /// <summary>DSSM.</summary>
        DSSM,
        /// <summary>DSSP.</summary>
        DSSP,
        /// <summary>FC1_P13P24.</summary>
        FC1_P13P24,
        /// <summary>FC2_P13P24.</summary>
        FC2_P13P24,
        /// <summary>FF1_P13P24.</summary>
        FF1_P13P24,
        /// <summary>FF2_P13P24.</summary>
        FF2_P13P24,
        /// <summary>ldcc.</summary>
        ldcc,
        /// <summary>ldda.</summary>
        ldda,
        /// <summary>lddb.</summary>
        lddb,
        /// <summary>lddd.</summary>
        lddd,
        /// <summary>M_SC1C1.</summary>
        M_SC1C1,
        /// <summary>M_SC1C2.</summary>
        M_SC1C2,
        /// <summary>M_SC1D1.</summary>
        M_SC1D1,
        /// <summary>M_SC1D2.</summary>
        M_SC1D2,
        /// <summary>M_SC2C1.</summary>
        M_SC2C1,
        /// <summary>M_SC2C2.</summary>
        M_SC2C2,
        /// <summary>M_SC2D1.</summary>
        M_SC2D1,
        /// <summary>M_SC2D2.</summary>
        M_SC2D2,
        /// <summary>M_SCC.</summary>
        M_SCC,
        /// <summary>M_SCC2.</summary>
        M_SCC2,
        /// <summary>M_SCCM.</summary>
        M_SCCM,
        /// <summary>M_SCD.</summary>
        M_SCD,
        /// <summary>M_SCD2.</summary>
        M_SCD2,
        /// <summary>M_SCDM.</summary>
        M_SCDM,
        /// <summary>M_SCX.</summary>
        M_SCX,
        /// <summary>M_SCXM.</summary>
        M_SCXM,
        /// <summary>M_SCYM.</summary>
        M_SCYM,
        /// <summary>M_SD1C1.</summary>
        M_SD1C1,
        /// <summary>M_SD1C2.</summary>
        M_SD1C2,
        /// <summary>M_SD1D1.</summary>
        M_SD1D1,
        /// <summary>M_SD1D2.</summary>
        M_SD1D2,
        /// <summary>M_SD2C1.</summary>
        M_SD2C1,
        /// <summary>M_SD2C2.</summary>
        M_SD2C2,
        /// <summary>M_SD2D1.</summary>
        M_SD2D1,
        /// <summary>M_SD2D2.</summary>
        M_SD2D2,
        /// <summary>M_SDC.</summary>
        M_SDC,
        /// <summary>M_SDC2.</summary>
        M_SDC2,
        /// <summary>M_SDCM.</summary>
        M_SDCM,
        /// <summary>M_SDD.</summary>
        M_SDD,
        /// <summary>M_SDD2.</summary>
        M_SDD2,
        /// <summary>M_SDDM.</summary>
        M_SDDM,
        /// <summary>M_SDX.</summary>
        M_SDX,
        /// <summary>M_SDXM.</summary>
        M_SDXM,
        /// <summary>M_SDYM.</summary>
        M_SDYM,
        /// <summary>M_SXC.</summary>
        M_SXC,
        /// <summary>M_SXCM.</summary>
        M_SXCM,
        /// <summary>M_SXD.</summary>
        M_SXD,
        /// <summary>M_SXDM.</summary>
        M_SXDM,
        /// <summary>M_SXX.</summary>
        M_SXX,
        /// <summary>M_SXXM.</summary>
        M_SXXM,
        /// <summary>M_SXYM.</summary>
        M_SXYM,
        /// <summary>M_SYCM.</summary>
        M_SYCM,
        /// <summary>M_SYDM.</summary>
        M_SYDM,
        /// <summary>M_SYXM.</summary>
        M_SYXM,
        /// <summary>M_SYYM.</summary>
        M_SYYM,
        /// <summary>sbcc.</summary>
        sbcc,
        /// <summary>sbda.</summary>
        sbda,
        /// <summary>sbdb.</summary>
        sbdb,
        /// <summary>sbdd.</summary>
        sbdd,
        /// <summary>SC1C1.</summary>
        SC1C1,
        /// <summary>SC1C2.</summary>
        SC1C2,
        /// <summary>SC1D1.</summary>
        SC1D1,
        /// <summary>SC1D2.</summary>
        SC1D2,
        /// <summary>SC2C1.</summary>
        SC2C1,
        /// <summary>SC2C2.</summary>
        SC2C2,
        /// <summary>SC2D1.</summary>
        SC2D1,
        /// <summary>SC2D2.</summary>
        SC2D2,
        /// <summary>SCC.</summary>
        SCC,
        /// <summary>SCC1.</summary>
        SCC1,
        /// <summary>SCC2.</summary>
        SCC2,
        /// <summary>SCC3.</summary>
        SCC3,
        /// <summary>SCC4.</summary>
        SCC4,
        /// <summary>SCC11.</summary>
        SCC11,
        /// <summary>SCC12.</summary>
        SCC12,
        /// <summary>Scc12.</summary>
        Scc12,
        /// <summary>SCC21.</summary>
        SCC21,
        /// <summary>Scc21.</summary>
        Scc21,
        /// <summary>SCC22.</summary>
        SCC22,
        /// <summary>sccc.</summary>
        sccc,
        /// <summary>SCCC.</summary>
        SCCC,
        /// <summary>SCCD.</summary>
        SCCD,
        /// <summary>SCD.</summary>
        SCD,
        /// <summary>SCD1.</summary>
        SCD1,
        /// <summary>SCD2.</summary>
        SCD2,
        /// <summary>SCD11.</summary>
        SCD11,
        /// <summary>Scd11.</summary>
        Scd11,
        /// <summary>SCD12.</summary>
        SCD12,
        /// <summary>Scd12.</summary>
        Scd12,
        /// <summary>SCD21.</summary>
        SCD21,
        /// <summary>Scd21.</summary>
        Scd21,
        /// <summary>SCD22.</summary>
        SCD22,
        /// <summary>Scd22.</summary>
        Scd22,
        /// <summary>scda.</summary>
        scda,
        /// <summary>scdb.</summary>
        scdb,
        /// <summary>SCDC.</summary>
        SCDC,
        /// <summary>scdd.</summary>
        scdd,
        /// <summary>SCDD.</summary>
        SCDD,
        /// <summary>SCS.</summary>
        SCS,
        /// <summary>SCS1.</summary>
        SCS1,
        /// <summary>SCS2.</summary>
        SCS2,
        /// <summary>SCS3.</summary>
        SCS3,
        /// <summary>SCS4.</summary>
        SCS4,
        /// <summary>SCX.</summary>
        SCX,
        /// <summary>SCX2.</summary>
        SCX2,
        /// <summary>SCY2.</summary>
        SCY2,
        /// <summary>SD1C1.</summary>
        SD1C1,
        /// <summary>SD1C2.</summary>
        SD1C2,
        /// <summary>SD1D1.</summary>
        SD1D1,
        /// <summary>SD1D2.</summary>
        SD1D2,
        /// <summary>SD2C1.</summary>
        SD2C1,
        /// <summary>SD2C2.</summary>
        SD2C2,
        /// <summary>SD2D1.</summary>
        SD2D1,
        /// <summary>SD2D2.</summary>
        SD2D2,
        /// <summary>SD11.</summary>
        SD11,
        /// <summary>SD21.</summary>
        SD21,
        /// <summary>SDC.</summary>
        SDC,
        /// <summary>SDC1.</summary>
        SDC1,
        /// <summary>SDC2.</summary>
        SDC2,
        /// <summary>SDC11.</summary>
        SDC11,
        /// <summary>SDC12.</summary>
        SDC12,
        /// <summary>SDC21.</summary>
        SDC21,
        /// <summary>SDC22.</summary>
        SDC22,
        /// <summary>sdcc.</summary>
        sdcc,
        /// <summary>SDCC.</summary>
        SDCC,
        /// <summary>SDCD.</summary>
        SDCD,
        /// <summary>SDD.</summary>
        SDD,
        /// <summary>SDD1.</summary>
        SDD1,
        /// <summary>SDD1D.</summary>
        SDD1D,
        /// <summary>SDD1O.</summary>
        SDD1O,
        /// <summary>SDD2.</summary>
        SDD2,
        /// <summary>SDD2O.</summary>
        SDD2O,
        /// <summary>SDD2P.</summary>
        SDD2P,
        /// <summary>SDD2P2.</summary>
        SDD2P2,
        /// <summary>SDD11.</summary>
        SDD11,
        /// <summary>SDD12.</summary>
        SDD12,
        /// <summary>SDD21.</summary>
        SDD21,
        /// <summary>SDD22.</summary>
        SDD22,
        /// <summary>sdda.</summary>
        sdda,
        /// <summary>sddb.</summary>
        sddb,
        /// <summary>SDDC.</summary>
        SDDC,
        /// <summary>SDDcccddD.</summary>
        SDDcccddD,
        /// <summary>SDDCCdD.</summary>
        SDDCCdD,
        /// <summary>SDDCddCD.</summary>
        SDDCddCD,
        /// <summary>SDDCddDD.</summary>
        SDDCddDD,
        /// <summary>sddd.</summary>
        sddd,
        /// <summary>SDDD.</summary>
        SDDD,
        /// <summary>SDDDddCC.</summary>
        SDDDddCC,
        /// <summary>SDDDddDC.</summary>
        SDDDddDC,
        /// <summary>SDDMC1.</summary>
        SDDMC1,
        /// <summary>SDDMC2.</summary>
        SDDMC2,
        /// <summary>SDDMCC.</summary>
        SDDMCC,
        /// <summary>SDDMOO.</summary>
        SDDMOO,
        /// <summary>SDP1D.</summary>
        SDP1D,
        /// <summary>SDP1P1.</summary>
        SDP1P1,
        /// <summary>SDP2P.</summary>
        SDP2P,
        /// <summary>SDPM1D.</summary>
        SDPM1D,
        /// <summary>SDPM1P.</summary>
        SDPM1P,
        /// <summary>SDPM2D.</summary>
        SDPM2D,
        /// <summary>SDPM2P.</summary>
        SDPM2P,
        /// <summary>SDPMC1.</summary>
        SDPMC1,
        /// <summary>SDPMC2.</summary>
        SDPMC2,
        /// <summary>SDPMCD.</summary>
        SDPMCD,
        /// <summary>SDPMCP.</summary>
        SDPMCP,
        /// <summary>SDPMDD.</summary>
        SDPMDD,
        /// <summary>SDPMDP.</summary>
        SDPMDP,
        /// <summary>SDS.</summary>
        SDS,
        /// <summary>SDS1.</summary>
        SDS1,
        /// <summary>SDS2.</summary>
        SDS2,
        /// <summary>SDS3.</summary>
        SDS3,
        /// <summary>SDS4.</summary>
        SDS4,
        /// <summary>Sds12.</summary>
        Sds12,
        /// <summary>Sds21.</summary>
        Sds21,
        /// <summary>SDX.</summary>
        SDX,
        /// <summary>SDX2.</summary>
        SDX2,
        /// <summary>SDY2.</summary>
        SDY2,
        /// <summary>SSC.</summary>
        SSC,
        /// <summary>SSC2.</summary>
        SSC2,
        /// <summary>SSC3.</summary>
        SSC3,
        /// <summary>SSC4.</summary>
        SSC4,
        /// <summary>SSCCSCSSDC.</summary>
        SSCCSCSSDC,
        /// <summary>SSCCSCSSDP.</summary>
        SSCCSCSSDP,
        /// <summary>SSCCSCSSPC.</summary>
        SSCCSCSSPC,
        /// <summary>SSCCSCSSPP.</summary>
        SSCCSCSSPP,
        /// <summary>SSCCSDSPDC.</summary>
        SSCCSDSPDC,
        /// <summary>SSCCSDSPDP.</summary>
        SSCCSDSPDP,
        /// <summary>SSCCSDSPPC.</summary>
        SSCCSDSPPC,
        /// <summary>SSCCSDSPPP.</summary>
        SSCCSDSPPP,
        /// <summary>SSCCSPSPDC.</summary>
        SSCCSPSPDC,
        /// <summary>SSCCSPSPDD.</summary>
        SSCCSPSPDD,
        /// <summary>SSCCSPSPDP.</summary>
        SSCCSPSPDP,
        /// <summary>SSCCSPSPDS.</summary>
        SSCCSPSPDS,
        /// <summary>SSCCSPSPPC.</summary>
        SSCCSPSPPC,
        /// <summary>SSCCSPSPPD.</summary>
        SSCCSPSPPD,
        /// <summary>SSCCSPSPPP.</summary>
        SSCCSPSPPP,
        /// <summary>SSCCSPSPPS.</summary>
        SSCCSPSPPS,
        /// <summary>SSCD.</summary>
        SSCD,
        /// <summary>SSCDSCCD.</summary>
        SSCDSCCD,
        /// <summary>SSCDSCDC.</summary>
        SSCDSCDC,
        /// <summary>SSCDSCDD.</summary>
        SSCDSCDD,
        /// <summary>SSCDSCDS.</summary>
        SSCDSCDS,
        /// <summary>SSCDSDCC.</summary>
        SSCDSDCC,
        /// <summary>SSCDSDCD.</summary>
        SSCDSDCD,
        /// <summary>SSCDSDCS.</summary>
        SSCDSDCS,
        /// <summary>SSCDSDDD.</summary>
        SSCDSDDD,
        /// <summary>SSCDSDSC.</summary>
        SSCDSDSC,
        /// <summary>SSCDSDSD.</summary>
        SSCDSDSD,
        /// <summary>SSCDSDSS.</summary>
        SSCDSDSS,
        /// <summary>SSCDSSCC.</summary>
        SSCDSSCC,
        /// <summary>SSCDSSCD.</summary>
        SSCDSSCD,
        /// <summary>SSCDSSDC.</summary>
        SSCDSSDC,
        /// <summary>SSCDSSDD.</summary>
        SSCDSSDD,
        /// <summary>SSCDSSSS.</summary>
        SSCDSSSS,
        /// <summary>SSD.</summary>
        SSD,
        /// <summary>SSD1.</summary>
        SSD1,
        /// <summary>SSP.</summary>
        SSP,
        /// <summary>SSS1.</summary>
        SSS1,
        /// <summary>SSS2.</summary>
        SSS2,
        /// <summary>SSS3.</summary>
        SSS3,
        /// <summary>SSS4.</summary>
        SSS4,
        /// <summary>SumSSCC.</summary>
        SumSSCC,
        /// <summary>SumSSDD.</summary>
        SumSSDD,
        /// <summary>SXC.</summary>
        SXC,
        /// <summary>SXC2.</summary>
        SXC2,
        /// <summary>SXD.</summary>
        SXD,
        /// <summary>SXD2.</summary>
        SXD2,
        /// <summary>SXX.</summary>
        SXX,
        /// <summary>SXX2.</summary>
        SXX2,
        /// <summary>SXY2.</summary>
        SXY2,
        /// <summary>SYC2.</summary>
        SYC2,
        /// <summary>SYD2.</summary>
        SYD2,
        /// <summary>SYX2.</summary>
        SYX2,
        /// <summary>SYY2.</summary>
        SYY2
    }

    /// <summary>The mixed mode port pair values.</summary>
    public enum MixedModePortPairEnum
    {
        /// <summary>Cross_Port1_2.</summary>
        Cross_Port1_2,
        /// <summary>Cross_Port1_3.</summary>
        Cross_Port1_3,
        /// <summary>Cross_Port1_4.</summary>
        Cross_Port1_4,
        /// <summary>Cross_Port2_1.</summary>
        Cross_Port2_1,
        /// <summary>Cross_Port2_3.</summary>
        Cross_Port2_3,
        /// <summary>Cross_Port2_4.</summary>
        Cross_Port2_4,
        /// <summary>Cross_Port3_2.</summary>
        Cross_Port3_2,
        /// <summary>Cross_Port3_4.</summary>
        Cross_Port3_4,
        /// <summary>Cross_Port4_1.</summary>
        Cross_Port4_1,
        /// <summary>Cross_Port4_2.</summary>
        Cross_Port4_2,
        /// <summary>Cross_Port4_3.</summary>
        Cross_Port4_3,
        /// <summary>DifferentialPort1.</summary>
        DifferentialPort1,
        /// <summary>DifferentialPort4.</summary>
        DifferentialPort4,
        /// <summary>Pair0.</summary>
        Pair0,
        /// <summary>PAIR1.</summary>
        PAIR1,
        /// <summary>PAIR3.</summary>
        PAIR3,
        /// <summary>PORT12.</summary>
        PORT12,
        /// <summary>PORT21.</summary>
        PORT21,
        /// <summary>PORT34.</summary>
        PORT34,
        /// <summary>PortPair1.</summary>
        PortPair1,
        /// <summary>PortPair4.</summary>
        PortPair4,
        /// <summary>Undefined.</summary>
        Undefined
    }

    /// <summary>The mixed mode single ended port values.</summary>
    public enum MixedModeSingleEndedPortEnum
    {
        /// <summary>Port0.</summary>
        Port0,
        /// <summary>Port3.</summary>
        Port3,
        /// <summary>PORT3.</summary>
        PORT3,
        /// <summary>Port4.</summary>
        Port4,
        /// <summary>PORT4.</summary>
        PORT4,
        /// <summary>PortNone.</summary>
        PortNone,
        /// <summary>SDD21.</summary>
        SDD21,
        /// <summary>SDD31.</summary>
        SDD31,
        /// <summary>SingleEndedPort_Anypair.</summary>
        SingleEndedPort_Anypair,
        /// <summary>SingleEndedPort_Port1.</summary>
        SingleEndedPort_Port1,
        /// <summary>SingleEndedPort_Port2.</summary>
        SingleEndedPort_Port2,
        /// <summary>SingleEndedPort_Port3.</summary>
        SingleEndedPort_Port3,
        /// <summary>SingleEndedPort_Port4.</summary>
        SingleEndedPort_Port4,
        /// <summary>Undefined.</summary>
        Undefined
    }

    /// <summary>The mixed mode type values.</summary>
    public enum MixedModeType
    {
        /// <summary>MIXED_MODE_2P.</summary>
        MIXED_MODE_2P,
        /// <summary>MIXED_MODE_3P.</summary>
        MIXED_MODE_3P,
        /// <summary>MIXED_MODE_4P_ONE_DIFF.</summary>
        MIXED_MODE_4P_ONE_DIFF,
        /// <summary>MIXED_MODE_4P_TWO_DIFF.</summary>
        MIXED_MODE_4P_TWO_DIFF,
        /// <summary>ONEDIFF.</summary>
        ONEDIFF,
        /// <summary>OneDifferentialPortAndOneSingleton.</summary>
        OneDifferentialPortAndOneSingleton,
        /// <summary>OneDifferentialPortAndTwoSingletons.</summary>
        OneDifferentialPortAndTwoSingletons,
        /// <summary>OneDifferentialPortPair.</summary>
        OneDifferentialPortPair,
        /// <summary>ONEDIFFONESINGLETON.</summary>
        ONEDIFFONESINGLETON,
        /// <summary>OneDiffOneSingleton.</summary>
        OneDiffOneSingleton,
        /// <summary>OneDiffOneSingletons.</summary>
        OneDiffOneSingletons,
        /// <summary>OneDiffPair.</summary>
        OneDiffPair,
        /// <summary>OneDiffTwoSingleton.</summary>
        OneDiffTwoSingleton,
        /// <summary>ONEDIFFTWOSINGLETONS.</summary>
        ONEDIFFTWOSINGLETONS,
        /// <summary>TwoDifferentialPortPairs.</summary>
        TwoDifferentialPortPairs,
        /// <summary>TwoDiffPairs.</summary>
        TwoDiffPairs
    }

    /// <summary>The param def values.</summary>
    public enum ParamDefEnum
    {
        /// <summary>A.</summary>
        A,
        /// <summary>a.</summary>
        a,
        /// <summary>A1: the port 1 reference, the receiver bit Rcv1 under the name the user ratio sets.</summary>
        A1 = Rcv1,
        /// <summary>a1.</summary>
        a1,
        /// <summary>a1_b2.</summary>
        a1_b2,
        /// <summary>A2: the port 2 reference, the receiver bit Rcv2 under the name the user ratio sets.</summary>
        A2 = Rcv2,
        /// <summary>a2.</summary>
        a2,
        /// <summary>a2_b1.</summary>
        a2_b1,
        /// <summary>A3.</summary>
        A3,
        /// <summary>A4.</summary>
        A4,
        /// <summary>a_aux.</summary>
        a_aux,
        /// <summary>B.</summary>
        B,
        /// <summary>B1: the port 1 test receiver, the receiver bit Dsrc1 under the name the user ratio sets.</summary>
        B1 = Dsrc1,
        /// <summary>b1.</summary>
        b1,
        /// <summary>B2: the port 2 test receiver, the receiver bit Dsrc2 under the name the user ratio sets.</summary>
        B2 = Dsrc2,
        /// <summary>b2.</summary>
        b2,
        /// <summary>B3.</summary>
        B3,
        /// <summary>B4.</summary>
        B4,
        /// <summary>b_.</summary>
        b_,
        /// <summary>b_aux.</summary>
        b_aux,
        /// <summary>B_Star_AR.</summary>
        B_Star_AR,
        /// <summary>BR1.</summary>
        BR1,
        /// <summary>BR2.</summary>
        BR2,
        /// <summary>BR3.</summary>
        BR3,
        /// <summary>BR4.</summary>
        BR4,
        /// <summary>C.</summary>
        C,
        /// <summary>C2OverB2.</summary>
        C2OverB2,
        /// <summary>D.</summary>
        D,
        /// <summary>D2OverB2.</summary>
        D2OverB2,
        /// <summary>DC1.</summary>
        DC1,
        /// <summary>DC2.</summary>
        DC2,
        /// <summary>E0.</summary>
        E0,
        /// <summary>Mark1.</summary>
        Mark1,
        /// <summary>Mark2.</summary>
        Mark2,
        /// <summary>None.</summary>
        None,
        /// <summary>Nothing.</summary>
        Nothing,
        /// <summary>One.</summary>
        One,
        /// <summary>R1.</summary>
        R1,
        /// <summary>r1.</summary>
        r1,
        /// <summary>R2.</summary>
        R2,
        /// <summary>r2.</summary>
        r2,
        /// <summary>r3.</summary>
        r3,
        /// <summary>r4.</summary>
        r4,
        /// <summary>S0.</summary>
        S0,
        /// <summary>S1.</summary>
        S1,
        /// <summary>S2.</summary>
        S2,
        /// <summary>S3.</summary>
        S3,
        /// <summary>S11.</summary>
        S11,
        /// <summary>S13.</summary>
        S13,
        /// <summary>S21.</summary>
        S21,
        /// <summary>S22.</summary>
        S22,
        /// <summary>S23.</summary>
        S23,
        /// <summary>S31.</summary>
        S31,
        /// <summary>S33.</summary>
        S33,
        /// <summary>S41.</summary>
        S41,
        /// <summary>Undefined.</summary>
        Undefined,
        /// <summary>Dsrc1.</summary>
        Dsrc1 = 16,
        /// <summary>Dsrc2.</summary>
        Dsrc2 = 32,
        /// <summary>Rcv1.</summary>
        Rcv1 = 1,
        /// <summary>Rcv2.</summary>
        Rcv2 = 2,
        /// <summary>A2OverB2: the port 1 test receiver as the receiver cal names it, the receiver bit Dsrc1 (B1).</summary>
        A2OverB2 = Dsrc1,
        /// <summary>B2OverA2: the port 2 test receiver as the receiver cal names it, the receiver bit Dsrc2 (B2).</summary>
        B2OverA2 = Dsrc2,
        /// <summary>kParamA1, the user ratio's A1 as the trace data file header names it.</summary>
        kParamA1 = A1,
        /// <summary>kParamA2, the user ratio's A2 as the trace data file header names it.</summary>
        kParamA2 = A2,
        /// <summary>kParamA3, the user ratio's A3 as the trace data file header names it.</summary>
        kParamA3 = A3,
        /// <summary>kParamA4, the user ratio's A4 as the trace data file header names it.</summary>
        kParamA4 = A4,
        /// <summary>kParamB1, the user ratio's B1 as the trace data file header names it.</summary>
        kParamB1 = B1,
        /// <summary>kParamB2, the user ratio's B2 as the trace data file header names it.</summary>
        kParamB2 = B2,
        /// <summary>kParamB3, the user ratio's B3 as the trace data file header names it.</summary>
        kParamB3 = B3,
        /// <summary>kParamB4, the user ratio's B4 as the trace data file header names it.</summary>
        kParamB4 = B4,
        /// <summary>kParamOne, the user ratio's unit term (Nothing) as the trace data file header names it ("1").</summary>
        kParamOne = Nothing,
        /// <summary>S_1, the user ratio's unit term (Nothing) as the channel text export names it ("1").</summary>
        S_1 = Nothing
    }

    /// <summary>The recip ortho table values.</summary>
    public enum RecipOrthoTableEnum
    {
    }

    /// <summary>The response values.</summary>
    public enum ResponseEnum
    {
        /// <summary>Rcv1Response.</summary>
        Rcv1Response,
        /// <summary>Rcv2Response.</summary>
        Rcv2Response,
        /// <summary>Trans1Match.</summary>
        Trans1Match,
        /// <summary>Trans2Match.</summary>
        Trans2Match,
        /// <summary>Crs1R1Response.</summary>
        Crs1R1Response,
        /// <summary>Crs1T1Match.</summary>
        Crs1T1Match,
        /// <summary>Crs2R1Response.</summary>
        Crs2R1Response,
        /// <summary>Crs2R2Response.</summary>
        Crs2R2Response,
        /// <summary>Crs2T1Match.</summary>
        Crs2T1Match,
        /// <summary>Crs2T2Match.</summary>
        Crs2T2Match,
        /// <summary>Crs3R3Response.</summary>
        Crs3R3Response,
        /// <summary>Crs4R3Response.</summary>
        Crs4R3Response,
        /// <summary>Crs4R4Response.</summary>
        Crs4R4Response,
        /// <summary>Crs4T3Match.</summary>
        Crs4T3Match,
        /// <summary>Crs4T4Match.</summary>
        Crs4T4Match,
        /// <summary>Crs4Trans4Match.</summary>
        Crs4Trans4Match,
        /// <summary>A.</summary>
        A,
        /// <summary>A1.</summary>
        A1,
        /// <summary>a1overA.</summary>
        a1overA,
        /// <summary>a1overB.</summary>
        a1overB,
        /// <summary>A2.</summary>
        A2,
        /// <summary>a2overA.</summary>
        a2overA,
        /// <summary>a2overB.</summary>
        a2overB,
        /// <summary>A3.</summary>
        A3,
        /// <summary>A4.</summary>
        A4,
        /// <summary>AMP.</summary>
        AMP,
        /// <summary>AnalogIn1.</summary>
        AnalogIn1,
        /// <summary>AnalogIn2.</summary>
        AnalogIn2,
        /// <summary>AorR_OnPort1.</summary>
        AorR_OnPort1,
        /// <summary>AorR_OnPort2.</summary>
        AorR_OnPort2,
        /// <summary>AorR_OnPort3.</summary>
        AorR_OnPort3,
        /// <summary>AorR_OnPort4.</summary>
        AorR_OnPort4,
        /// <summary>b1overA.</summary>
        b1overA,
        /// <summary>b1overB.</summary>
        b1overB,
        /// <summary>B1r3.</summary>
        B1r3,
        /// <summary>B1r4.</summary>
        B1r4,
        /// <summary>b2overA.</summary>
        b2overA,
        /// <summary>b2overB.</summary>
        b2overB,
        /// <summary>B2r3.</summary>
        B2r3,
        /// <summary>B2r4.</summary>
        B2r4,
        /// <summary>B3.</summary>
        B3,
        /// <summary>B3r1.</summary>
        B3r1,
        /// <summary>B3r2.</summary>
        B3r2,
        /// <summary>B3r3.</summary>
        B3r3,
        /// <summary>B3r4.</summary>
        B3r4,
        /// <summary>B4.</summary>
        B4,
        /// <summary>B4r1.</summary>
        B4r1,
        /// <summary>B4r2.</summary>
        B4r2,
        /// <summary>B4r3.</summary>
        B4r3,
        /// <summary>B4r4.</summary>
        B4r4,
        /// <summary>Data.</summary>
        Data,
        /// <summary>DB.</summary>
        DB,
        /// <summary>DC1.</summary>
        DC1,
        /// <summary>DC2.</summary>
        DC2,
        /// <summary>DutApatten.</summary>
        DutApatten,
        /// <summary>ExternalIn1.</summary>
        ExternalIn1,
        /// <summary>ExternalIn2.</summary>
        ExternalIn2,
        /// <summary>HardwareParameters.</summary>
        HardwareParameters,
        /// <summary>Log_Mag.</summary>
        Log_Mag,
        /// <summary>LogMagS11AndPhase.</summary>
        LogMagS11AndPhase,
        /// <summary>LogMagS12.</summary>
        LogMagS12,
        /// <summary>LogMagS21.</summary>
        LogMagS21,
        /// <summary>LogMagS22.</summary>
        LogMagS22,
        /// <summary>Magnitude.</summary>
        Magnitude,
        /// <summary>Mixed.</summary>
        Mixed,
        /// <summary>Mixed_Mode.</summary>
        Mixed_Mode,
        /// <summary>MixedMode.</summary>
        MixedMode,
        /// <summary>None.</summary>
        None,
        /// <summary>Null.</summary>
        Null,
        /// <summary>OrigCJ1.</summary>
        OrigCJ1,
        /// <summary>OrigCJ1Inv.</summary>
        OrigCJ1Inv,
        /// <summary>OrigCJ2.</summary>
        OrigCJ2,
        /// <summary>OrigCJ2Inv.</summary>
        OrigCJ2Inv,
        /// <summary>PH.</summary>
        PH,
        /// <summary>Phase.</summary>
        Phase,
        /// <summary>R1.</summary>
        R1,
        /// <summary>R3.</summary>
        R3,
        /// <summary>R5.</summary>
        R5,
        /// <summary>REAL.</summary>
        REAL,
        /// <summary>ReturnLoss.</summary>
        ReturnLoss,
        /// <summary>S11.</summary>
        S11,
        /// <summary>S11Data.</summary>
        S11Data,
        /// <summary>S12.</summary>
        S12,
        /// <summary>S12Data.</summary>
        S12Data,
        /// <summary>S13.</summary>
        S13,
        /// <summary>S14.</summary>
        S14,
        /// <summary>S21.</summary>
        S21,
        /// <summary>S21Data.</summary>
        S21Data,
        /// <summary>S22.</summary>
        S22,
        /// <summary>S22Data.</summary>
        S22Data,
        /// <summary>S23.</summary>
        S23,
        /// <summary>S24.</summary>
        S24,
        /// <summary>S31.</summary>
        S31,
        /// <summary>S32.</summary>
        S32,
        /// <summary>S33.</summary>
        S33,
        /// <summary>S34.</summary>
        S34,
        /// <summary>S41.</summary>
        S41,
        /// <summary>S42.</summary>
        S42,
        /// <summary>S43.</summary>
        S43,
        /// <summary>S44.</summary>
        S44,
        /// <summary>SecondAnalogInImaginary.</summary>
        SecondAnalogInImaginary,
        /// <summary>SecondAnalogInReal.</summary>
        SecondAnalogInReal,
        /// <summary>Transmission.</summary>
        Transmission,
        /// <summary>USER_DEFINED.</summary>
        USER_DEFINED,
        /// <summary>UserDefined.</summary>
        UserDefined,
        /// <summary>UserDefinedComplex.</summary>
        UserDefinedComplex,
        /// <summary>vbrS11.</summary>
        vbrS11,
        /// <summary>vbrS44.</summary>
        vbrS44,
        /// <summary>vbrS80.</summary>
        vbrS80,
        /// <summary>WaveParaOverDUT.</summary>
        WaveParaOverDUT,
        /// <summary>WaveParaOverTermFet.</summary>
        WaveParaOverTermFet,
        /// <summary>UserDefine (same as Data).</summary>
        UserDefine = Data,
        /// <summary>ExternalAnalog1 (same as DC1).</summary>
        ExternalAnalog1 = DC1,
        /// <summary>ExternalAnalog2 (same as DC2).</summary>
        ExternalAnalog2 = DC2,
        /// <summary>B1r1, the port 1 reflection (receiver b1 over the port 1 drive) as the cal's standard setups name it.</summary>
        B1r1 = S11,
        /// <summary>B1r2, S12 as the cal's standard setups name it.</summary>
        B1r2 = S12,
        /// <summary>B2r1, S21 as the cal's standard setups name it.</summary>
        B2r1 = S21,
        /// <summary>B2r2, S22 as the cal's standard setups name it.</summary>
        B2r2 = S22,
        /// <summary>ScalarRatio, the user-defined receiver ratio as the receiver cal names it (same as UserDefine).</summary>
        ScalarRatio = UserDefine,
        /// <summary>S11Parameter, S11 as the trace data file header names it.</summary>
        S11Parameter = S11,
        /// <summary>S12Parameter, S12 as the trace data file header names it.</summary>
        S12Parameter = S12,
        /// <summary>S21Parameter, S21 as the trace data file header names it.</summary>
        S21Parameter = S21,
        /// <summary>S22Parameter, S22 as the trace data file header names it.</summary>
        S22Parameter = S22,
        /// <summary>UserDesignedParameter, the user-defined ratio response as the trace data file header names it (same as UserDefined).</summary>
        UserDesignedParameter = UserDefined,
        /// <summary>RATIO, the user-defined ratio response as the channel text export names it (same as UserDefined).</summary>
        RATIO = UserDefined
    }

    /// <summary>The s1 pport values.</summary>
    public enum S1PPortEnum
    {
        /// <summary>PORT1.</summary>
        PORT1,
        /// <summary>PORT3.</summary>
        PORT3,
        /// <summary>PORT4.</summary>
        PORT4,
        /// <summary>Port_1.</summary>
        Port_1,
        /// <summary>Port_2.</summary>
        Port_2,
        /// <summary>Port_3.</summary>
        Port_3,
        /// <summary>Port_4.</summary>
        Port_4
    }

    /// <summary>The s2 pport values.</summary>
    public enum S2PPortEnum
    {
        /// <summary>PORT12.</summary>
        PORT12,
        /// <summary>PORT13.</summary>
        PORT13,
        /// <summary>PORT14.</summary>
        PORT14,
        /// <summary>PORT23.</summary>
        PORT23,
        /// <summary>PORT24.</summary>
        PORT24,
        /// <summary>PORT34.</summary>
        PORT34,
        /// <summary>Port_12.</summary>
        Port_12,
        /// <summary>Port_13.</summary>
        Port_13,
        /// <summary>Port_14.</summary>
        Port_14,
        /// <summary>Port_23.</summary>
        Port_23,
        /// <summary>Port_24.</summary>
        Port_24,
        /// <summary>Port_34.</summary>
        Port_34
    }

    /// <summary>The s3 pport values.</summary>
    public enum S3PPortEnum
    {
        /// <summary>PORT123.</summary>
        PORT123,
        /// <summary>Port_123.</summary>
        Port_123,
        /// <summary>Port_124.</summary>
        Port_124,
        /// <summary>Port_134.</summary>
        Port_134,
        /// <summary>Port_234.</summary>
        Port_234
    }

    /// <summary>The sxpfile type values.</summary>
    public enum SXPFileType
    {
        /// <summary>S1P.</summary>
        S1P,
        /// <summary>S2P.</summary>
        S2P,
        /// <summary>S3P.</summary>
        S3P,
        /// <summary>S4P.</summary>
        S4P,
        /// <summary>FourPort: S4P under the name the save reads.</summary>
        FourPort = S4P,
        /// <summary>SinglePort: S1P under the name the save reads.</summary>
        SinglePort = S1P,
        /// <summary>ThreePort: S3P under the name the save reads.</summary>
        ThreePort = S3P,
        /// <summary>TwoPort: S2P under the name the save reads.</summary>
        TwoPort = S2P
    }

    /// <summary>The sparam sxp values.</summary>
    public enum SparamSXPEnum
    {
        /// <summary>eS11.</summary>
        eS11 = 0,
        /// <summary>s11.</summary>
        s11 = 0,
        /// <summary>S11.</summary>
        S11 = 0,
        /// <summary>SParam_S11.</summary>
        SParam_S11 = 0,
        /// <summary>eS12.</summary>
        eS12 = 1,
        /// <summary>s12.</summary>
        s12 = 1,
        /// <summary>S12.</summary>
        S12 = 1,
        /// <summary>SParam_S12.</summary>
        SParam_S12 = 1,
        /// <summary>eS13.</summary>
        eS13 = 2,
        /// <summary>s13.</summary>
        s13 = 2,
        /// <summary>S13.</summary>
        S13 = 2,
        /// <summary>SParam_S13.</summary>
        SParam_S13 = 2,
        /// <summary>eS14.</summary>
        eS14 = 3,
        /// <summary>s14.</summary>
        s14 = 3,
        /// <summary>S14.</summary>
        S14 = 3,
        /// <summary>SParam_S14.</summary>
        SParam_S14 = 3,
        /// <summary>eS21.</summary>
        eS21 = 4,
        /// <summary>s21.</summary>
        s21 = 4,
        /// <summary>S21.</summary>
        S21 = 4,
        /// <summary>SParam_S21.</summary>
        SParam_S21 = 4,
        /// <summary>eS22.</summary>
        eS22 = 5,
        /// <summary>s22.</summary>
        s22 = 5,
        /// <summary>S22.</summary>
        S22 = 5,
        /// <summary>SParam_S22.</summary>
        SParam_S22 = 5,
        /// <summary>eS23.</summary>
        eS23 = 6,
        /// <summary>s23.</summary>
        s23 = 6,
        /// <summary>S23.</summary>
        S23 = 6,
        /// <summary>SParam_S23.</summary>
        SParam_S23 = 6,
        /// <summary>eS24.</summary>
        eS24 = 7,
        /// <summary>s24.</summary>
        s24 = 7,
        /// <summary>S24.</summary>
        S24 = 7,
        /// <summary>SParam_S24.</summary>
        SParam_S24 = 7,
        /// <summary>eS31.</summary>
        eS31 = 8,
        /// <summary>s31.</summary>
        s31 = 8,
        /// <summary>S31.</summary>
        S31 = 8,
        /// <summary>SParam_S31.</summary>
        SParam_S31 = 8,
        /// <summary>eS32.</summary>
        eS32 = 9,
        /// <summary>s32.</summary>
        s32 = 9,
        /// <summary>S32.</summary>
        S32 = 9,
        /// <summary>SParam_S32.</summary>
        SParam_S32 = 9,
        /// <summary>eS33.</summary>
        eS33 = 10,
        /// <summary>s33.</summary>
        s33 = 10,
        /// <summary>S33.</summary>
        S33 = 10,
        /// <summary>SParam_S33.</summary>
        SParam_S33 = 10,
        /// <summary>eS34.</summary>
        eS34 = 11,
        /// <summary>s34.</summary>
        s34 = 11,
        /// <summary>S34.</summary>
        S34 = 11,
        /// <summary>SParam_S34.</summary>
        SParam_S34 = 11,
        /// <summary>eS41.</summary>
        eS41 = 12,
        /// <summary>s41.</summary>
        s41 = 12,
        /// <summary>S41.</summary>
        S41 = 12,
        /// <summary>SParam_S41.</summary>
        SParam_S41 = 12,
        /// <summary>eS42.</summary>
        eS42 = 13,
        /// <summary>s42.</summary>
        s42 = 13,
        /// <summary>S42.</summary>
        S42 = 13,
        /// <summary>SParam_S42.</summary>
        SParam_S42 = 13,
        /// <summary>eS43.</summary>
        eS43 = 14,
        /// <summary>s43.</summary>
        s43 = 14,
        /// <summary>S43.</summary>
        S43 = 14,
        /// <summary>SParam_S43.</summary>
        SParam_S43 = 14,
        /// <summary>eS44.</summary>
        eS44 = 15,
        /// <summary>s44.</summary>
        s44 = 15,
        /// <summary>S44.</summary>
        S44 = 15,
        /// <summary>SParam_S44.</summary>
        SParam_S44 = 15,
        /// <summary>Device11_Term1_1.</summary>
        Device11_Term1_1 = 16,
        /// <summary>Device12_Term2_1.</summary>
        Device12_Term2_1 = 17,
        /// <summary>Device12_Term3_1.</summary>
        Device12_Term3_1 = 18,
        /// <summary>Device12_Term3_2.</summary>
        Device12_Term3_2 = 19,
        /// <summary>Device12_Term4_1.</summary>
        Device12_Term4_1 = 20,
        /// <summary>Device12_Term4_2.</summary>
        Device12_Term4_2 = 21,
        /// <summary>Device12_Term4_3.</summary>
        Device12_Term4_3 = 22,
        /// <summary>Device21_Term1_2.</summary>
        Device21_Term1_2 = 23,
        /// <summary>Device21_Term1_3.</summary>
        Device21_Term1_3 = 24,
        /// <summary>Device21_Term1_4.</summary>
        Device21_Term1_4 = 25,
        /// <summary>Device21_Term2_3.</summary>
        Device21_Term2_3 = 26,
        /// <summary>Device21_Term2_4.</summary>
        Device21_Term2_4 = 27,
        /// <summary>Device21_Term3_4.</summary>
        Device21_Term3_4 = 28,
        /// <summary>Device22_Term2_2.</summary>
        Device22_Term2_2 = 29,
        /// <summary>Device22_Term3_3.</summary>
        Device22_Term3_3 = 30,
        /// <summary>Device22_Term4_4.</summary>
        Device22_Term4_4 = 31,
        /// <summary>SP_SXP12.</summary>
        SP_SXP12 = 32,
        /// <summary>SP_SXP48.</summary>
        SP_SXP48 = 33
    }

    /// <summary>The sparam table values.</summary>
    public enum SparamTableEnum
    {
        /// <summary>S11.</summary>
        S11,
        /// <summary>S12.</summary>
        S12,
        /// <summary>S13.</summary>
        S13,
        /// <summary>S14.</summary>
        S14,
        /// <summary>S21.</summary>
        S21,
        /// <summary>S22.</summary>
        S22,
        /// <summary>S23.</summary>
        S23,
        /// <summary>S24.</summary>
        S24,
        /// <summary>S31.</summary>
        S31,
        /// <summary>S32.</summary>
        S32,
        /// <summary>S33.</summary>
        S33,
        /// <summary>S34.</summary>
        S34,
        /// <summary>S41.</summary>
        S41,
        /// <summary>S42.</summary>
        S42,
        /// <summary>S43.</summary>
        S43,
        /// <summary>S44.</summary>
        S44,
        /// <summary>S55.</summary>
        S55,
        /// <summary>S88.</summary>
        S88,
        /// <summary>S11cal.</summary>
        S11cal,
        /// <summary>AC1.</summary>
        AC1,
        /// <summary>AC2.</summary>
        AC2,
        /// <summary>AC3.</summary>
        AC3,
        /// <summary>AC4.</summary>
        AC4,
        /// <summary>AMPI.</summary>
        AMPI,
        /// <summary>DBI.</summary>
        DBI,
        /// <summary>Gamma11_1.</summary>
        Gamma11_1,
        /// <summary>Gamma11Tp1.</summary>
        Gamma11Tp1,
        /// <summary>Gamma12_1.</summary>
        Gamma12_1,
        /// <summary>Gamma12Tp1.</summary>
        Gamma12Tp1,
        /// <summary>Gamma21_1.</summary>
        Gamma21_1,
        /// <summary>Gamma21Tp2.</summary>
        Gamma21Tp2,
        /// <summary>Gamma22_1.</summary>
        Gamma22_1,
        /// <summary>Gamma22Tp2.</summary>
        Gamma22Tp2,
        /// <summary>GammaMS11_1.</summary>
        GammaMS11_1,
        /// <summary>GammaMS12_1.</summary>
        GammaMS12_1,
        /// <summary>GammaMS21_1.</summary>
        GammaMS21_1,
        /// <summary>GammaMS22_1.</summary>
        GammaMS22_1,
        /// <summary>GammaS11.</summary>
        GammaS11,
        /// <summary>GammaS11_1.</summary>
        GammaS11_1,
        /// <summary>GammaS11Tl1.</summary>
        GammaS11Tl1,
        /// <summary>GammaS12.</summary>
        GammaS12,
        /// <summary>GammaS12_1.</summary>
        GammaS12_1,
        /// <summary>GammaS12Tl2.</summary>
        GammaS12Tl2,
        /// <summary>GammaS21.</summary>
        GammaS21,
        /// <summary>GammaS21_1.</summary>
        GammaS21_1,
        /// <summary>GammaS21Tl1.</summary>
        GammaS21Tl1,
        /// <summary>GammaS22.</summary>
        GammaS22,
        /// <summary>GammaS22_1.</summary>
        GammaS22_1,
        /// <summary>GammaS22Tl2.</summary>
        GammaS22Tl2,
        /// <summary>PHI.</summary>
        PHI,
        /// <summary>REALI.</summary>
        REALI,
        /// <summary>S11_2.</summary>
        S11_2,
        /// <summary>s11Unnormalized_inMemory.</summary>
        s11Unnormalized_inMemory,
        /// <summary>S12m.</summary>
        S12m,
        /// <summary>s12Unnormalized_inMemory.</summary>
        s12Unnormalized_inMemory,
        /// <summary>S13_CALIBRATED.</summary>
        S13_CALIBRATED,
        /// <summary>S13_POSTPROCESSED.</summary>
        S13_POSTPROCESSED,
        /// <summary>S13_RAW.</summary>
        S13_RAW,
        /// <summary>s13Unnormalized_inMemory.</summary>
        s13Unnormalized_inMemory,
        /// <summary>S14_CALIBRATED.</summary>
        S14_CALIBRATED,
        /// <summary>S14_POSTPROCESSED.</summary>
        S14_POSTPROCESSED,
        /// <summary>S14_RAW.</summary>
        S14_RAW,
        /// <summary>s14Unnormalized_inMemory.</summary>
        s14Unnormalized_inMemory,
        /// <summary>S21m.</summary>
        S21m,
        /// <summary>s21Unnormalized_inMemory.</summary>
        s21Unnormalized_inMemory,
        /// <summary>S22_2.</summary>
        S22_2,
        /// <summary>s22Unnormalized_inMemory.</summary>
        s22Unnormalized_inMemory,
        /// <summary>S23_CALIBRATED.</summary>
        S23_CALIBRATED,
        /// <summary>S23_POSTPROCESSED.</summary>
        S23_POSTPROCESSED,
        /// <summary>S23_RAW.</summary>
        S23_RAW,
        /// <summary>s23Unnormalized_inMemory.</summary>
        s23Unnormalized_inMemory,
        /// <summary>S24_CALIBRATED.</summary>
        S24_CALIBRATED,
        /// <summary>S24_POSTPROCESSED.</summary>
        S24_POSTPROCESSED,
        /// <summary>S24_RAW.</summary>
        S24_RAW,
        /// <summary>s24Unnormalized_inMemory.</summary>
        s24Unnormalized_inMemory,
        /// <summary>S31_CALIBRATED.</summary>
        S31_CALIBRATED,
        /// <summary>S31_POSTPROCESSED.</summary>
        S31_POSTPROCESSED,
        /// <summary>S31_RAW.</summary>
        S31_RAW,
        /// <summary>S31m.</summary>
        S31m,
        /// <summary>s31Unnormalized_inMemory.</summary>
        s31Unnormalized_inMemory,
        /// <summary>S32_CALIBRATED.</summary>
        S32_CALIBRATED,
        /// <summary>S32_POSTPROCESSED.</summary>
        S32_POSTPROCESSED,
        /// <summary>S32_RAW.</summary>
        S32_RAW,
        /// <summary>s32Unnormalized_inMemory.</summary>
        s32Unnormalized_inMemory,
        /// <summary>S33_CALIBRATED.</summary>
        S33_CALIBRATED,
        /// <summary>S33_POSTPROCESSED.</summary>
        S33_POSTPROCESSED,
        /// <summary>S33_RAW.</summary>
        S33_RAW,
        /// <summary>s33Unnormalized_inMemory.</summary>
        s33Unnormalized_inMemory,
        /// <summary>S34_CALIBRATED.</summary>
        S34_CALIBRATED,
        /// <summary>S34_POSTPROCESSED.</summary>
        S34_POSTPROCESSED,
        /// <summary>S34_RAW.</summary>
        S34_RAW,
        /// <summary>s34Unnormalized_inMemory.</summary>
        s34Unnormalized_inMemory,
        /// <summary>S41_CALIBRATED.</summary>
        S41_CALIBRATED,
        /// <summary>S41_POSTPROCESSED.</summary>
        S41_POSTPROCESSED,
        /// <summary>S41_RAW.</summary>
        S41_RAW,
        /// <summary>s41Unnormalized_inMemory.</summary>
        s41Unnormalized_inMemory,
        /// <summary>S42_CALIBRATED.</summary>
        S42_CALIBRATED,
        /// <summary>S42_POSTPROCESSED.</summary>
        S42_POSTPROCESSED,
        /// <summary>S42_RAW.</summary>
        S42_RAW,
        /// <summary>s42Unnormalized_inMemory.</summary>
        s42Unnormalized_inMemory,
        /// <summary>S43_CALIBRATED.</summary>
        S43_CALIBRATED,
        /// <summary>S43_POSTPROCESSED.</summary>
        S43_POSTPROCESSED,
        /// <summary>S43_RAW.</summary>
        S43_RAW,
        /// <summary>s43Unnormalized_inMemory.</summary>
        s43Unnormalized_inMemory,
        /// <summary>S44_CALIBRATED.</summary>
        S44_CALIBRATED,
        /// <summary>S44_POSTPROCESSED.</summary>
        S44_POSTPROCESSED,
        /// <summary>S44_RAW.</summary>
        S44_RAW,
        /// <summary>s44Unnormalized_inMemory.</summary>
        s44Unnormalized_inMemory,
        /// <summary>sc_p3p1Ref1.</summary>
        sc_p3p1Ref1,
        /// <summary>sc_p3p1Ref2.</summary>
        sc_p3p1Ref2,
        /// <summary>sc_p4p1Ref1.</summary>
        sc_p4p1Ref1,
        /// <summary>sc_p4p1Ref2.</summary>
        sc_p4p1Ref2,
        /// <summary>sc_port1Port3RefCorr.</summary>
        sc_port1Port3RefCorr,
        /// <summary>sc_port1Port4RefCorr.</summary>
        sc_port1Port4RefCorr,
        /// <summary>sc_port1RefPort3RefCorr.</summary>
        sc_port1RefPort3RefCorr,
        /// <summary>sc_port1RefPort4RefCorr.</summary>
        sc_port1RefPort4RefCorr,
        /// <summary>sc_port2RefPort4RefCorr.</summary>
        sc_port2RefPort4RefCorr,
        /// <summary>sc_port2Thr1RefCorr.</summary>
        sc_port2Thr1RefCorr,
        /// <summary>sc_port2Thr2RefCorr.</summary>
        sc_port2Thr2RefCorr,
        /// <summary>sc_port3Port1RefCorr.</summary>
        sc_port3Port1RefCorr,
        /// <summary>sc_port3Port2Corr.</summary>
        sc_port3Port2Corr,
        /// <summary>sc_port3Port2RefCorr.</summary>
        sc_port3Port2RefCorr,
        /// <summary>sc_port3Port3Corr.</summary>
        sc_port3Port3Corr,
        /// <summary>sc_port3Port4Corr.</summary>
        sc_port3Port4Corr,
        /// <summary>sc_port3RefPort4RefCorr.</summary>
        sc_port3RefPort4RefCorr,
        /// <summary>sc_port3Thr2RefCorr.</summary>
        sc_port3Thr2RefCorr,
        /// <summary>sc_port3Thr3RefCorr.</summary>
        sc_port3Thr3RefCorr,
        /// <summary>sc_port3ThrCorr.</summary>
        sc_port3ThrCorr,
        /// <summary>sc_port3ThrPort1RefCorr.</summary>
        sc_port3ThrPort1RefCorr,
        /// <summary>sc_port3ThrPort2RefCorr.</summary>
        sc_port3ThrPort2RefCorr,
        /// <summary>sc_port4Port1Corr.</summary>
        sc_port4Port1Corr,
        /// <summary>sc_port4Port2Corr.</summary>
        sc_port4Port2Corr,
        /// <summary>sc_port4Port3Corr.</summary>
        sc_port4Port3Corr,
        /// <summary>sc_port4Port4Corr.</summary>
        sc_port4Port4Corr,
        /// <summary>sc_port4ThrPort1RefCorr.</summary>
        sc_port4ThrPort1RefCorr,
        /// <summary>sc_port4ThrPort3RefCorr.</summary>
        sc_port4ThrPort3RefCorr,
        /// <summary>sc_testP3_2.</summary>
        sc_testP3_2,
        /// <summary>sc_testP3_3.</summary>
        sc_testP3_3,
        /// <summary>sc_testP3_4.</summary>
        sc_testP3_4,
        /// <summary>sc_testP4_1.</summary>
        sc_testP4_1,
        /// <summary>sc_testP4_2.</summary>
        sc_testP4_2,
        /// <summary>sc_testP4_3.</summary>
        sc_testP4_3,
        /// <summary>sc_testP4_4.</summary>
        sc_testP4_4,
        /// <summary>sc_testP4_5.</summary>
        sc_testP4_5,
        /// <summary>Table_0.</summary>
        Table_0 = 0,
        /// <summary>Table_1.</summary>
        Table_1 = 1,
        /// <summary>Table_2.</summary>
        Table_2 = 2,
        /// <summary>Table_3.</summary>
        Table_3 = 3,
        /// <summary>Table_4.</summary>
        Table_4 = 4,
        /// <summary>Table_5.</summary>
        Table_5 = 5,
        /// <summary>Table_6.</summary>
        Table_6 = 6,
        /// <summary>Table_7.</summary>
        Table_7 = 7,
        /// <summary>Table_8.</summary>
        Table_8 = 8,
        /// <summary>Table_9.</summary>
        Table_9 = 9,
        /// <summary>Table_10.</summary>
        Table_10 = 10,
        /// <summary>Table_11.</summary>
        Table_11 = 11,
        /// <summary>SCBcorrected.</summary>
        SCBcorrected,
        /// <summary>AmA11, the calibrator's name of S11's corrected table (its digits: driving port, receiver).</summary>
        AmA11 = Table_4,
        /// <summary>AmA21, the calibrator's name of S12's corrected table.</summary>
        AmA21 = Table_5,
        /// <summary>AmA12, the calibrator's name of S21's corrected table.</summary>
        AmA12 = Table_6,
        /// <summary>AmA22, the calibrator's name of S22's corrected table.</summary>
        AmA22 = Table_7,
        /// <summary>B11_Measurement, the calibrator's name of S11's post-processed table (it copies the corrected table into it).</summary>
        B11_Measurement = Table_8,
        /// <summary>B21_Measurement, the calibrator's name of S12's post-processed table.</summary>
        B21_Measurement = Table_9,
        /// <summary>B12_Measurement, the calibrator's name of S21's post-processed table.</summary>
        B12_Measurement = Table_10,
        /// <summary>B22_Measurement, the calibrator's name of S22's post-processed table.</summary>
        B22_Measurement = Table_11,
        /// <summary>sc_port1RefCorr, the Touchstone recall's name of S11's post-processed table.</summary>
        sc_port1RefCorr = Table_8,
        /// <summary>sc_port1ThrCorr, the Touchstone recall's name of S12's post-processed table.</summary>
        sc_port1ThrCorr = Table_9,
        /// <summary>sc_port2Thr1Corr, the Touchstone recall's name of S21's post-processed table.</summary>
        sc_port2Thr1Corr = Table_10,
        /// <summary>sc_port2Thr2Corr, the Touchstone recall's name of S22's post-processed table.</summary>
        sc_port2Thr2Corr = Table_11,
        /// <summary>sc_port1Uncorr, the Touchstone recall's name of S11's raw table with the cal on.</summary>
        sc_port1Uncorr = Table_0,
        /// <summary>sc_port2Uncorr, the Touchstone recall's name of S12's raw table with the cal on.</summary>
        sc_port2Uncorr = Table_1,
        /// <summary>sc_port3Uncorr, the Touchstone recall's name of S21's raw table with the cal on.</summary>
        sc_port3Uncorr = Table_2,
        /// <summary>sc_port4Uncorr, the Touchstone recall's name of S22's raw table with the cal on.</summary>
        sc_port4Uncorr = Table_3,
        /// <summary>sc_ref1, the Touchstone recall's name of S11's raw table with the cal off.</summary>
        sc_ref1 = Table_0,
        /// <summary>sc_thr1, the Touchstone recall's name of S12's raw table with the cal off.</summary>
        sc_thr1 = Table_1,
        /// <summary>sc_testPort1, the Touchstone recall's name of S21's raw table with the cal off.</summary>
        sc_testPort1 = Table_2,
        /// <summary>sc_testPort2, the Touchstone recall's name of S22's raw table with the cal off.</summary>
        sc_testPort2 = Table_3
    }

    /// <summary>The special param combo values.</summary>
    public enum SpecialParamCombo
    {
        /// <summary>Sparam8.</summary>
        Sparam8,
        /// <summary>Count_SpecialParamCombo.</summary>
        Count_SpecialParamCombo
    }

    /// <summary>The transmission port values.</summary>
    public enum TransmissionPort
    {
        /// <summary>twelve.</summary>
        twelve,
        /// <summary>thirteen.</summary>
        thirteen,
        /// <summary>fourteen.</summary>
        fourteen,
        /// <summary>twentythree.</summary>
        twentythree,
        /// <summary>twentyfour.</summary>
        twentyfour,
        /// <summary>thirtyfour.</summary>
        thirtyfour,
        /// <summary>None.</summary>
        None,
        /// <summary>NONE.</summary>
        NONE,
        /// <summary>PORT35.</summary>
        PORT35,
        /// <summary>TP35.</summary>
        TP35,
        /// <summary>TPINVALID.</summary>
        TPINVALID,
        /// <summary>TRANS_MULTI_PORT.</summary>
        TRANS_MULTI_PORT,
        /// <summary>TRANS_UNKOWN.</summary>
        TRANS_UNKOWN,
        /// <summary>TrPat.</summary>
        TrPat,
        /// <summary>Unused.</summary>
        Unused,
        /// <summary>P12.</summary>
        P12 = twelve,
        /// <summary>P13.</summary>
        P13 = thirteen,
        /// <summary>P14.</summary>
        P14 = fourteen,
        /// <summary>P23.</summary>
        P23 = twentythree,
        /// <summary>P24.</summary>
        P24 = twentyfour,
        /// <summary>P34.</summary>
        P34 = thirtyfour,
        /// <summary>Port1to2.</summary>
        Port1to2 = twelve,
        /// <summary>Port12.</summary>
        Port12 = twelve,
        /// <summary>PORT12.</summary>
        PORT12 = twelve,
        /// <summary>Port13.</summary>
        Port13 = thirteen,
        /// <summary>PORT13.</summary>
        PORT13 = thirteen,
        /// <summary>Port14.</summary>
        Port14 = fourteen,
        /// <summary>PORT14.</summary>
        PORT14 = fourteen,
        /// <summary>Port23.</summary>
        Port23 = twentythree,
        /// <summary>PORT23.</summary>
        PORT23 = twentythree,
        /// <summary>Port24.</summary>
        Port24 = twentyfour,
        /// <summary>PORT24.</summary>
        PORT24 = twentyfour,
        /// <summary>Port34.</summary>
        Port34 = thirtyfour,
        /// <summary>PORT34.</summary>
        PORT34 = thirtyfour,
        /// <summary>PORT_12.</summary>
        PORT_12 = twelve,
        /// <summary>PORT_13.</summary>
        PORT_13 = thirteen,
        /// <summary>PORT_14.</summary>
        PORT_14 = fourteen,
        /// <summary>PORT_23.</summary>
        PORT_23 = twentythree,
        /// <summary>PORT_24.</summary>
        PORT_24 = twentyfour,
        /// <summary>PORT_34.</summary>
        PORT_34 = thirtyfour,
        /// <summary>PortAB.</summary>
        PortAB = twelve,
        /// <summary>PortAC.</summary>
        PortAC = thirteen,
        /// <summary>PortAD.</summary>
        PortAD = fourteen,
        /// <summary>PortBC.</summary>
        PortBC = twentythree,
        /// <summary>PortBD.</summary>
        PortBD = twentyfour,
        /// <summary>PortCD.</summary>
        PortCD = thirtyfour,
        /// <summary>PortOneToPortTwo.</summary>
        PortOneToPortTwo = twelve,
        /// <summary>PORTS_1_2.</summary>
        PORTS_1_2 = twelve,
        /// <summary>PORTS_1_3.</summary>
        PORTS_1_3 = thirteen,
        /// <summary>PORTS_1_4.</summary>
        PORTS_1_4 = fourteen,
        /// <summary>PORTS_2_3.</summary>
        PORTS_2_3 = twentythree,
        /// <summary>PORTS_2_4.</summary>
        PORTS_2_4 = twentyfour,
        /// <summary>PORTS_3_4.</summary>
        PORTS_3_4 = thirtyfour,
        /// <summary>S12.</summary>
        S12 = twelve,
        /// <summary>S12S21.</summary>
        S12S21 = twelve,
        /// <summary>S13.</summary>
        S13 = thirteen,
        /// <summary>S13S31.</summary>
        S13S31 = thirteen,
        /// <summary>S14.</summary>
        S14 = fourteen,
        /// <summary>S21.</summary>
        S21 = twelve,
        /// <summary>S23.</summary>
        S23 = twentythree,
        /// <summary>S24.</summary>
        S24 = twentyfour,
        /// <summary>S34.</summary>
        S34 = thirtyfour,
        /// <summary>S43.</summary>
        S43 = thirtyfour,
        /// <summary>TP12.</summary>
        TP12 = twelve,
        /// <summary>TP13.</summary>
        TP13 = thirteen,
        /// <summary>TP14.</summary>
        TP14 = fourteen,
        /// <summary>TP23.</summary>
        TP23 = twentythree,
        /// <summary>TP24.</summary>
        TP24 = twentyfour,
        /// <summary>TP34.</summary>
        TP34 = thirtyfour,
        /// <summary>TransmissionThrusBnd1.</summary>
        TransmissionThrusBnd1 = twelve,
        /// <summary>TransmissionThrusBnd2.</summary>
        TransmissionThrusBnd2 = thirteen,
        /// <summary>TransmissionThrusBnd3.</summary>
        TransmissionThrusBnd3 = fourteen,
        /// <summary>TransmissionThrusBnd4.</summary>
        TransmissionThrusBnd4 = twentythree,
        /// <summary>TransmissionThrusBnd5.</summary>
        TransmissionThrusBnd5 = twentyfour,
        /// <summary>TransmissionThrusBnd6.</summary>
        TransmissionThrusBnd6 = thirtyfour,
        /// <summary>TransPort_12.</summary>
        TransPort_12 = twelve,
        /// <summary>TransPort_13.</summary>
        TransPort_13 = thirteen,
        /// <summary>TransPort_14.</summary>
        TransPort_14 = fourteen,
        /// <summary>TransPort_23.</summary>
        TransPort_23 = twentythree,
        /// <summary>TransPort_24.</summary>
        TransPort_24 = twentyfour,
        /// <summary>TransPort_34.</summary>
        TransPort_34 = thirtyfour,
        /// <summary>X12.</summary>
        X12 = twelve,
        /// <summary>X13.</summary>
        X13 = thirteen,
        /// <summary>X14.</summary>
        X14 = fourteen,
        /// <summary>X23.</summary>
        X23 = twentythree,
        /// <summary>X24.</summary>
        X24 = twentyfour,
        /// <summary>X34.</summary>
        X34 = thirtyfour,
        /// <summary>XMTN12.</summary>
        XMTN12 = twelve,
        /// <summary>XMTN13.</summary>
        XMTN13 = thirteen,
        /// <summary>XMTN14.</summary>
        XMTN14 = fourteen,
        /// <summary>XMTN23.</summary>
        XMTN23 = twentythree,
        /// <summary>XMTN24.</summary>
        XMTN24 = twentyfour,
        /// <summary>XMTN34.</summary>
        XMTN34 = thirtyfour,
        /// <summary>Matrix, the name the transmission-port check reads for the only path (1 to 2) of an instrument without the multiport test set.</summary>
        Matrix = twelve,
        /// <summary>No port chosen, the name the adapter removal passes for the port the check finds in the files.</summary>
        UNDEFINED = TRANS_MULTI_PORT
    }

    #endregion
}
