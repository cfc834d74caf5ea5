// Interfaces of ObneTec.PostProcessing: calibrator.
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;
using ObneTec.Sweep;
using System;
using System.Collections.Generic;

namespace ObneTec.PostProcessing
{
    /// <summary>Public contract of the cal merge.</summary>
    public interface ICalMerge
    {
    }

    /// <summary>Public contract of the flex cal.</summary>
    public interface IFlexCal
    {
        /// <summary>Any terms applied.</summary>
        bool AnyTermsApplied();

        /// <summary>Gets or sets the flex cal is on.</summary>
        bool FlexCalIsOn { get; set; }

        /// <summary>Gets the terms applied.</summary>
        IDictionary<ResponseEnum, bool> TermsApplied { get; }

        /// <summary>Apply selection.</summary>
        void ApplySelection();

        /// <summary>Gets the allow to be turn on.</summary>
        bool AllowToBeTurnOn { get; }
    }

    /// <summary>Public contract of the hybrid cal.</summary>
    public interface IHybridCal
    {
        /// <summary>Gets the cal a port for2 to4 port.</summary>
        TransmissionPort CalAPortFor2To4Port { get; }

        /// <summary>Gets the cal type.</summary>
        HybridCalTypes CalType { get; }

        /// <summary>Gets the can measure thru.</summary>
        bool CanMeasureThru { get; }

        /// <summary>Gets the file1 path name.</summary>
        string File1PathName { get; }

        /// <summary>Gets the file2 path name.</summary>
        string File2PathName { get; }

        /// <summary>Gets the file3 path name.</summary>
        string File3PathName { get; }

        /// <summary>Gets the file4 path name.</summary>
        string File4PathName { get; }

        /// <summary>Gets the hybrid cal transmission ports.</summary>
        IDictionary<TransmissionPort, IThruRecipModel> HybridCalTransmissionPorts { get; }

        /// <summary>Gets the resultant cal port.</summary>
        HybridCalResultantCalPorts ResultantCalPort { get; }
    }

    /// <summary>Public contract of the manual adapter removal.</summary>
    public interface IManualAdapterRemoval
    {
        /// <summary>Gets or sets the selected port.</summary>
        TransmissionPort SelectedPort { get; set; }
    }

    /// <summary>Public contract of the manual adapter removal msg.</summary>
    public interface IManualAdapterRemovalMsg
    {
        /// <summary>Gets the error code.</summary>
        CalFilesErrorEnum ErrorCode { get; }
    }

    /// <summary>Public contract of the network extraction.</summary>
    public interface INetworkExtraction
    {
        /// <summary>Extracts the networks between the outer cal's and the inner cal's reference planes (two saved setup-and-cal files) into an S2P file each.</summary>
        NtwkExtractionStatus PerformNtwkExtraction(string innerFile, string outerFile, string pXS2PFilePath, string pYS2PFilePath);

        /// <summary>Extracts the network at calBPort between the outer cal's and the inner cal's reference planes (two saved setup-and-cal files) into an S2P file.</summary>
        NtwkExtractionStatus PerformTypeAExtraction(string innerFile, string outerFile, PortNumberEnum calAPort, PortNumberEnum calBPort, double length, string pXS2PFilePath);

        /// <summary>Extracts the two networks of the selected ports from their data measured under the active cal into an S2P file each.</summary>
        NtwkExtractionStatus PerformTypeDExtraction(bool zeroMatch, double length, TransmissionPort selectedPort, string s2pFile1, string s2pFile2);
    }

    /// <summary>Public contract of the post processing.</summary>
    public interface IPostProcessing
    {
        /// <summary>Gets or sets the is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets the start process index.</summary>
        int StartProcessIndex { get; }

        /// <summary>Gets the stop process index.</summary>
        int StopProcessIndex { get; }

        /// <summary>Perform processing.</summary>
        void PerformProcessing();
    }

    /// <summary>Public contract of the RF calibrator.</summary>
    public interface IRFCalibrator
    {
        /// <summary>Gets or sets the high sensitivity mode.</summary>
        bool HighSensitivityMode { get; set; }

        /// <summary>AC cal check setup saved.</summary>
        void ACCalCheckSetupSaved();

        /// <summary>Aborts the cal in progress.</summary>
        void AbortCal();

        /// <summary>Releases the cal resources.</summary>
        void Cleanup();

        /// <summary>Gets whether a hybrid cal is in progress.</summary>
        bool InHybridCal { get; }

        /// <summary>Sets the calibrator to its defaults.</summary>
        void SetToDefault();

        /// <summary>Gets or sets the AC params.</summary>
        IACCal ACParams { get; set; }

        /// <summary>Gets or sets the auto cal config coll.</summary>
        IAutoCalConfigColl AutoCalConfigColl { get; set; }

        /// <summary>Gets or sets the cal exist.</summary>
        bool CalExist { get; set; }

        /// <summary>Raised on cal measure table event.</summary>
        event EventHandler<ThreeParamEventArgs<CalMeasurementEventArgs>> CalMeasureTableEvent;

        /// <summary>Gets or sets the cal method.</summary>
        CalMethod CalMethod { get; set; }

        /// <summary>Gets or sets the cal status.</summary>
        bool CalStatus { get; set; }

        /// <summary>Gets or sets the cal type.</summary>
        CalType CalType { get; set; }

        /// <summary>Gets the chan num.</summary>
        ObneTec.MTEnum.ChannelEnum ChanNum { get; }

        /// <summary>Gets or sets the coefficients collection.</summary>
        IRFCalCoefficientCollection CoefficientsCollection { get; set; }

        /// <summary>Raised on complete needed measurement event.</summary>
        event EventHandler CompleteNeededMeasurementEvent;

        /// <summary>Gets or sets whether every measurement the cal needs is done.</summary>
        bool CompleteNeededMeasurement { get; set; }

        /// <summary>Raised on cal complete event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> CalCompleteEvent;

        /// <summary>Gets or sets the existing cal.</summary>
        ICommonRFCalParams ExistingCal { get; set; }

        /// <summary>Gets the flexible cal.</summary>
        IFlexCal FlexibleCal { get; }

        /// <summary>Gets the hybrid cal.</summary>
        IHybridCal HybridCal { get; }

        /// <summary>Gets or sets the in RF cal state.</summary>
        bool InRFCalState { get; set; }

        /// <summary>Gets or sets the interpolation.</summary>
        bool Interpolation { get; set; }

        /// <summary>Is cal interchangable.</summary>
        bool IsCalInterchangable(MTEnum.SweepTypeEnum calA, MTEnum.SweepTypeEnum calB);

        /// <summary>Gets or sets the LRX params.</summary>
        ILRXCal LRXParams { get; set; }

        /// <summary>Measure load.</summary>
        void MeasureLoad(MTEnum.PortNumberEnum port);

        /// <summary>Measure open.</summary>
        void MeasureOpen(MTEnum.PortNumberEnum port);

        /// <summary>Measure short.</summary>
        void MeasureShort(PortNumberEnum port);

        /// <summary>Measure transmission.</summary>
        void MeasureTransmission(MTEnum.TransmissionPort port);

        /// <summary>Measure offset short1.</summary>
        void MeasureOffsetShort1(PortNumberEnum port);

        /// <summary>Measure offset short2.</summary>
        void MeasureOffsetShort2(PortNumberEnum port);

        /// <summary>Measure offset short3.</summary>
        void MeasureOffsetShort3(PortNumberEnum port);

        /// <summary>Measure device1 line.</summary>
        void MeasureDevice1Line(TransmissionPort port);

        /// <summary>Measure device1 match.</summary>
        void MeasureDevice1Match(PortNumberEnum port);

        /// <summary>Measure device2 line.</summary>
        void MeasureDevice2Line(TransmissionPort port);

        /// <summary>Measure device2 match.</summary>
        void MeasureDevice2Match(PortNumberEnum port);

        /// <summary>Measure device3 line.</summary>
        void MeasureDevice3Line(TransmissionPort port);

        /// <summary>Measure device3 match.</summary>
        void MeasureDevice3Match(PortNumberEnum port);

        /// <summary>Measure device4 line.</summary>
        void MeasureDevice4Line(TransmissionPort port);

        /// <summary>Measure device4 match.</summary>
        void MeasureDevice4Match(PortNumberEnum port);

        /// <summary>Inputs the saved cal files a hybrid cal joins.</summary>
        HybridCalInputStatus InputHybridCalSetup(HybridCalTypes calType, HybridCalResultantCalPorts calPort, int numFiles, string file1Path,
            string file2Path, string file3Path, string file4Path);

        /// <summary>Measures the hybrid cal's thru.</summary>
        void MeasureHybridCalTransmission(TransmissionPort port);

        /// <summary>Merges two saved cals into the channel's cal.</summary>
        CalFilesErrorEnum PerformCalMerge(string firstFilePathName, string secondFilePathName);

        /// <summary>Removes the adapter between two saved full cals, on the selected port.</summary>
        IManualAdapterRemovalMsg PerformManualAdapterRemoval(string adapterOnPortXPathName,
            string adaptorOnPortYPathName, double electricalLength, TransmissionPort portSelected);

        /// <summary>Removes the adapter between two saved full cals.</summary>
        IManualAdapterRemovalMsg PerformManualAdapterRemoval(string adapterPortXPathName,
            string adaptorPortYPathName, double electricalLength);

        /// <summary>Gets the manual adapter removal.</summary>
        IManualAdapterRemoval ManualAdapterRemoval { get; }

        /// <summary>Gets the cal merge.</summary>
        ICalMerge CalMerge { get; }

        /// <summary>Gets the network extraction.</summary>
        INetworkExtraction NtwkExtraction { get; }

        /// <summary>Gets or sets the port selection.</summary>
        MTEnum.CalPort PortSelection { get; set; }

        /// <summary>Recall cal.</summary>
        void RecallCal(string pathName);

        /// <summary>Gets or sets the ref impedance.</summary>
        double RefImpedance { get; set; }

        /// <summary>Save cal.</summary>
        void SaveCal(string fileName);

        /// <summary>Gets or sets the solx params.</summary>
        ISolxCal SolxParams { get; set; }

        /// <summary>Gets or sets the SSLT params.</summary>
        ISSLTCal SSLTParams { get; set; }

        /// <summary>Gets or sets the SSST params.</summary>
        ISSSTCal SSSTParams { get; set; }

        /// <summary>Allow thru update.</summary>
        bool AllowThruUpdate();

        /// <summary>Gets or sets the cal complete.</summary>
        bool CalComplete { get; set; }

        /// <summary>Measure isolation.</summary>
        void MeasureIsolation(TransmissionPort port);

        /// <summary>Gets or sets the load type.</summary>
        LoadType LoadType { get; set; }

        /// <summary>Measure sliding load1.</summary>
        void MeasureSlidingLoad1(PortNumberEnum port);

        /// <summary>Measure sliding load2.</summary>
        void MeasureSlidingLoad2(PortNumberEnum port);

        /// <summary>Measure sliding load3.</summary>
        void MeasureSlidingLoad3(PortNumberEnum port);

        /// <summary>Measure sliding load4.</summary>
        void MeasureSlidingLoad4(PortNumberEnum port);

        /// <summary>Measure sliding load5.</summary>
        void MeasureSlidingLoad5(PortNumberEnum port);

        /// <summary>Measure sliding load6.</summary>
        void MeasureSlidingLoad6(PortNumberEnum port);

        /// <summary>Measures the AutoCal's true thru.</summary>
        void MeasureTrueThru();
    }

    /// <summary>Public contract of the trace math operations.</summary>
    public interface ITraceMathOperations
    {
        /// <summary>Gets the view trace mode.</summary>
        ObneTec.MTEnum.ViewTraceEnum ViewTraceMode { get; }

        /// <summary>Gets or sets the data mem operation type.</summary>
        MathOperationEnum DataMemOperationType { get; set; }
    }
}
