using System;
using System.Collections.Generic;
using ObneTec.MTEnum;

namespace ObneTec
{
    #region Applications
    /// <summary>The application interface.</summary>
    public interface IApplication
    {
        /// <summary>Gets or sets IFBW.</summary>
        IFBWEnum IFBW { get; set; }

        /// <summary>Gets or sets IFBW Val.</summary>
        double IFBWVal { get; set; }

        /// <summary>Gets channel number.</summary>
        ChannelEnum ChannelNumber { get; }

        /// <summary>Gets sweep time.</summary>
        ISweepTime SweepTime { get; }

        /// <summary>Gets multiple source.</summary>
        IMultipleSourceControl MultipleSource { get; }

        /// <summary>Gets test set.</summary>
        ITestSetControl TestSet { get; }

        /// <summary>Gets averaging.</summary>
        IAveraging Averaging { get; }

        /// <summary>Gets trace collection.</summary>
        ITraceCollection TraceCollection { get; }

        /// <summary>Gets or sets post processing priority.</summary>
        PostProcessingTypeEnum PostProcessingPriority { get; set; }

        /// <summary>Raised for on commit.</summary>
        event EventHandler OnCommit;

        /// <summary>Raised for on setting change.</summary>
        event EventHandler OnSettingChange;

        /// <summary>Raised for on immediate commit.</summary>
        event EventHandler OnImmediateCommit;

        /// <summary>Commit.</summary>
        void Commit();

        /// <summary>Commit immediately.</summary>
        void CommitImmediately();

        /// <summary>Gets or sets number of display trace.</summary>
        int NumberOfDisplayTrace { get; set; }

        /// <summary>Gets or sets sweep type.</summary>
        SweepTypeEnum SweepType { get; set; }

        /// <summary>Gets or sets app config type.</summary>
        AppConfigType AppConfigType { get; set; }

        /// <summary>Gets rcvr cal module.</summary>
        IRcvrCalModule RcvrCalModule { get; }

        /// <summary>Gets or sets sub channel layout.</summary>
        ChannelSubChannelLayoutEnum SubChannelLayout { get; set; }

        /// <summary>Gets reference plane.</summary>
        ObneTec.PostProcessing.IReferencePlane ReferencePlane { get; }

        /// <summary>Gets linear frequency sweep.</summary>
        ObneTec.Sweep.ILinearFrequencySweep LinearFrequencySweep { get; }

        /// <summary>Gets app access point.</summary>
        IChannelAccessPoint AppAccessPoint { get; }

        /// <summary>Gets gain ranging.</summary>
        IGainRanging GainRanging { get; }

        /// <summary>Gets markers.</summary>
        IChanMarker Markers { get; }

        /// <summary>Gets sn p setups.</summary>
        ISnPSetups SnPSetups { get; }

        /// <summary>Gets phase inversion applied.</summary>
        bool PhaseInversionApplied { get; }

        /// <summary>Save SXP file.</summary>
        void SaveSXPFile(string fileName, MTEnum.SXPFileType type);

        /// <summary>Recall SXP file into the traces.</summary>
        void RecallSXPFile(string fileName, MTEnum.SXPFileType type);

        /// <summary>Save TXT file (tab or comma separated).</summary>
        void SaveTXTFile(string fileName, bool tabflag);

        /// <summary>Save TXT file in the given format.</summary>
        void SaveTXTFile(string fileName, MTEnum.TXTformat txtformat);
    }

    /// <summary>The harmonic interface.</summary>
    public interface IHarmonic : IApplication
    {
        /// <summary>Gets or sets harmonic number.</summary>
        int HarmonicNumber { get; set; }
    }

    /// <summary>The third order modulation interface.</summary>
    public interface IThirdOrderModulation : IApplication
    {
    }
    #endregion
}
