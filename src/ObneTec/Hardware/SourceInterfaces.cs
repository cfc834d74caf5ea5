using System;
using System.Collections.Generic;
using ObneTec.MTEnum;

namespace ObneTec
{
    #region Sources
    /// <summary>The internal src interface.</summary>
    public interface IInternalSrc
    {
        /// <summary>Gets src num.</summary>
        MTEnum.IntSrcEnum SrcNum { get; }

        /// <summary>Gets address.</summary>
        int Address { get; }

        /// <summary>Gets or sets is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets max pts allow for src.</summary>
        int MaxPtsAllowForSrc { get; }

        /// <summary>Gets model str.</summary>
        string ModelStr { get; }

        /// <summary>Gets high freq.</summary>
        double HighFreq { get; }

        /// <summary>Gets low freq.</summary>
        double LowFreq { get; }

        /// <summary>Gets src power config.</summary>
        IInternalSrcPower SrcPowerConfig { get; }

        /// <summary>Gets low pwr.</summary>
        float LowPwr { get; }

        /// <summary>Gets high pwr.</summary>
        float HighPwr { get; }

        /// <summary>Query int src info.</summary>
        void QueryIntSrcInfo();
    }

    /// <summary>The internal src collection interface.</summary>
    public interface IInternalSrcCollection
    {
        /// <summary>Gets count.</summary>
        int Count { get; }

        /// <summary>Gets the item at the given key.</summary>
        IInternalSrc this[IntSrcEnum key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<IInternalSrc> GetEnumerator();

        /// <summary>Query all sources.</summary>
        void QueryAllSources();

        /// <summary>Query int src1and2.</summary>
        void QueryIntSrc1and2(bool setIntSrcRelatedConfig);
    }

    /// <summary>The internal src chan config interface.</summary>
    public interface IInternalSrcChanConfig
    {
        /// <summary>Gets flatness cal active.</summary>
        bool FlatnessCalActive { get; }

        /// <summary>Gets or sets is active.</summary>
        bool IsActive { get; set; }

        /// <summary>Gets or sets is auto.</summary>
        bool IsAuto { get; set; }
    }

    /// <summary>The internal src chan config collection interface.</summary>
    public interface IInternalSrcChanConfigCollection : IEnumerable<IInternalSrcChanConfig>
    {
        /// <summary>Gets count.</summary>
        int Count { get; }

        /// <summary>Gets the item at the given key.</summary>
        IInternalSrcChanConfig this[IntSrcEnum key] { get; }

        /// <summary>Raised for flatness cal active mode changed event.</summary>
        event EventHandler<InternalSrcEventArg<bool>> FlatnessCalActiveModeChangedEvent;

        /// <summary>Raised for is active mode changed event.</summary>
        event EventHandler<InternalSrcEventArg<bool>> IsActiveModeChangedEvent;

        /// <summary>Raised for is auto manual mode changed event.</summary>
        event EventHandler<InternalSrcEventArg<bool>> IsAutoManualModeChangedEvent;

        /// <summary>Gets or sets is fast trigger mode.</summary>
        bool IsFastTriggerMode { get; set; }

        /// <summary>Raised for is fast trigger mode changed event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> IsFastTriggerModeChangedEvent;
    }

    /// <summary>The internal src power interface.</summary>
    public interface IInternalSrcPower
    {
        /// <summary>Gets or sets flatness cal done.</summary>
        bool FlatnessCalDone { get; set; }

        /// <summary>Flatness cal exist.</summary>
        bool FlatnessCalExist();

        /// <summary>Gets or sets power.</summary>
        float Power { get; set; }
    }

    /// <summary>The blank int src interface.</summary>
    public interface IBlankIntSrc
    {
        /// <summary>Query int src info.</summary>
        void QueryIntSrcInfo();
    }

    /// <summary>The external src interface.</summary>
    public interface IExternalSrc
    {
        /// <summary>Gets src num.</summary>
        MTEnum.ExtSrcEnum SrcNum { get; }

        /// <summary>Gets address.</summary>
        int Address { get; }

        /// <summary>Gets or sets is on.</summary>
        bool IsOn { get; set; }

        /// <summary>Gets max pts allow for src.</summary>
        int MaxPtsAllowForSrc { get; }

        /// <summary>Gets high freq.</summary>
        double HighFreq { get; }

        /// <summary>Gets low freq.</summary>
        double LowFreq { get; }

        /// <summary>Gets src power config.</summary>
        IExternalSrcPower SrcPowerConfig { get; }

        /// <summary>Gets low pwr.</summary>
        float LowPwr { get; }

        /// <summary>Gets high pwr.</summary>
        float HighPwr { get; }

        /// <summary>Query ext src info.</summary>
        void QueryExtSrcInfo();
    }

    /// <summary>The external src collection interface.</summary>
    public interface IExternalSrcCollection
    {
        /// <summary>Gets or sets an external source.</summary>
        IExternalSrc this[MTEnum.ExtSrcEnum key] { get; set; }

        /// <summary>Query ext src1and2.</summary>
        void QueryExtSrc1and2(bool setExtSrcRelatedConfig);
    }

    /// <summary>The external src chan config interface.</summary>
    public interface IExternalSrcChanConfig
    {
        /// <summary>Gets or sets flatness cal active.</summary>
        bool FlatnessCalActive { get; set; }

        /// <summary>Gets or sets is active.</summary>
        bool IsActive { get; set; }

        /// <summary>Gets src flat cal exist.</summary>
        bool SrcFlatCalExist { get; }

        /// <summary>Gets src is on.</summary>
        bool SrcIsOn { get; }

        /// <summary>Gets src info.</summary>
        IExternalSrc SrcInfo { get; }
    }

    /// <summary>The external src chan config collection interface.</summary>
    public interface IExternalSrcChanConfigCollection
    {
        /// <summary>Get enumerator.</summary>
        IEnumerator<IExternalSrcChanConfig> GetEnumerator();

        /// <summary>Gets the channel configuration of an external source.</summary>
        IExternalSrcChanConfig this[MTEnum.ExtSrcEnum key] { get; }

        /// <summary>Gets or sets is fast trigger mode.</summary>
        bool IsFastTriggerMode { get; set; }
    }

    /// <summary>The external src power interface.</summary>
    public interface IExternalSrcPower
    {
        /// <summary>Gets or sets flatness cal done.</summary>
        bool FlatnessCalDone { get; set; }

        /// <summary>Flatness cal exist.</summary>
        bool FlatnessCalExist();

        /// <summary>Perform flatness cal.</summary>
        void PerformFlatnessCal();

        /// <summary>Gets or sets power.</summary>
        float Power { get; set; }
    }

    /// <summary>The blank ext src interface.</summary>
    public interface IBlankExtSrc
    {
    }

    /// <summary>The multiple source control interface.</summary>
    public interface IMultipleSourceControl
    {
        /// <summary>Gets or sets a band by number.</summary>
        IMultipleSrcBand this[int key] { get; set; }

        /// <summary>Gets or sets is multiple source on.</summary>
        bool IsMultipleSourceOn { get; set; }

        /// <summary>Any ext module bit on.</summary>
        bool AnyExtModuleBitOn();

        /// <summary>Gets num bands.</summary>
        int NumBands { get; }

        /// <summary>Validate src.</summary>
        bool ValidateSrc(double start, double stop, IMSEqnInfo eqnInfo, MTEnum.MSEqnSrc eqnSrc, ref string errorString);

        /// <summary>Gets start freq.</summary>
        double StartFreq { get; }

        /// <summary>Gets stop freq.</summary>
        double StopFreq { get; }

        /// <summary>Gets max points.</summary>
        int MaxPoints { get; }

        /// <summary>Gets or sets invert phase.</summary>
        bool InvertPhase { get; set; }

        /// <summary>Set in define mode.</summary>
        void SetInDefineMode();

        /// <summary>Add band.</summary>
        void AddBand();

        /// <summary>Done editing.</summary>
        void DoneEditing();
    }

    /// <summary>The multiple src band interface.</summary>
    public interface IMultipleSrcBand
    {
        /// <summary>Gets band num.</summary>
        int BandNum { get; }

        /// <summary>Gets MS Equations.</summary>
        IDictionary<MTEnum.MSEqnSrc, IMSEqnInfoCollection> MSEquations { get; }

        /// <summary>Set band src receiver.</summary>
        void SetBandSrcReceiver(double start, double stop, MSEqnSrc eqnSrc, SrcEnum srcReceiver, IMSEqnInfo msEquation);

        /// <summary>Set entire band.</summary>
        void SetEntireBand(double start, double stop, IDictionary<MTEnum.MSEqnSrc, IMSEqnInfoCollection> msEquations);

        /// <summary>Set individual eqn info.</summary>
        void SetIndividualEqnInfo(MSEqnSrc eqSrc, SrcEnum srcNum, IMSEqnInfo eqnInfo);

        /// <summary>Set equation.</summary>
        void SetEquation(MSEqnSrc eqnSrc, SrcEnum srcNum, IMSEqnInfo eqnInfo);

        /// <summary>Set equation with freq range.</summary>
        void SetEquationWithFreqRange(MSEqnSrc eqnSrc, SrcEnum srcNum, IMSEqnInfo eqnInfo, double start, double stop);

        /// <summary>Set start stop.</summary>
        void SetStartStop(double start, double stop);

        /// <summary>Gets or sets start freq.</summary>
        double StartFreq { get; set; }

        /// <summary>Gets or sets stop freq.</summary>
        double StopFreq { get; set; }

        /// <summary>Gets or sets ext module ctrl bit en.</summary>
        bool ExtModuleCtrlBitEn { get; set; }

        /// <summary>Gets or sets int module ctrl bit en.</summary>
        bool IntModuleCtrlBitEn { get; set; }

        /// <summary>Gets is valid when add.</summary>
        bool IsValidWhenAdd { get; }
    }

    /// <summary>The MS Eqn Info interface.</summary>
    public interface IMSEqnInfo
    {
        /// <summary>Gets the equation source.</summary>
        MTEnum.MSEqnSrc EqnSrc { get; }

        /// <summary>Gets the source number.</summary>
        MTEnum.SrcEnum SrcNum { get; }

        /// <summary>Gets cw flag.</summary>
        bool CwFlag { get; }

        /// <summary>Gets divisor.</summary>
        int Divisor { get; }

        /// <summary>Gets multiplier.</summary>
        double Multiplier { get; }

        /// <summary>Gets offset.</summary>
        double Offset { get; }
    }

    /// <summary>The MS Eqn Info Collection interface.</summary>
    public interface IMSEqnInfoCollection
    {
        /// <summary>Get enumerator.</summary>
        System.Collections.Generic.IEnumerator<IMSEqnInfo> GetEnumerator();

        /// <summary>Gets the item at the given key.</summary>
        IMSEqnInfo this[MTEnum.SrcEnum key] { get; set; }
    }

    /// <summary>The ext analog out interface.</summary>
    public interface IExtAnalogOut
    {
        /// <summary>Gets or sets analog out mode.</summary>
        ObneTec.MTEnum.AnalogOutMode AnalogOutMode { get; set; }

        /// <summary>Gets or sets is analog out on.</summary>
        bool IsAnalogOutOn { get; set; }

        /// <summary>Gets or sets start v.</summary>
        float StartV { get; set; }

        /// <summary>Gets or sets stop v.</summary>
        float StopV { get; set; }

        /// <summary>Gets or sets pulse width.</summary>
        float PulseWidth { get; set; }

        /// <summary>Gets or sets TTL Level Collection.</summary>
        ObneTec.ITTLLevelCollection TTLLevelCollection { get; set; }

        /// <summary>Gets or sets driven port volt collection.</summary>
        ObneTec.IDrivenPortVoltCollection DrivenPortVoltCollection { get; set; }

        /// <summary>Raised for analog out mode change event.</summary>
        event EventHandler AnalogOutModeChangeEvent;

        /// <summary>Raised for analog out change event.</summary>
        event EventHandler AnalogOutChangeEvent;

        /// <summary>Raised for start v change event.</summary>
        event EventHandler StartVChangeEvent;

        /// <summary>Raised for stop v change event.</summary>
        event EventHandler StopVChangeEvent;

        /// <summary>Raised for pulse width change event.</summary>
        event EventHandler PulseWidthChangeEvent;
    }

    /// <summary>The driven port volt interface.</summary>
    public interface IDrivenPortVolt
    {
        /// <summary>Raised for driven port volt change event.</summary>
        event EventHandler DrivenPortVoltChangeEvent;

        /// <summary>Gets or sets driven port volt.</summary>
        float DrivenPortVolt { get; set; }
    }

    /// <summary>The driven port volt collection interface.</summary>
    public interface IDrivenPortVoltCollection
    {
        /// <summary>Gets the item at the given key.</summary>
        ObneTec.IDrivenPortVolt this[MTEnum.PortNumberEnum key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ObneTec.IDrivenPortVolt> GetEnumerator();
    }

    /// <summary>The TTL Level interface.</summary>
    public interface ITTLLevel
    {
        /// <summary>Gets or sets TTL Level.</summary>
        MTEnum.TTLLevel TTLLevel { get; set; }
    }

    /// <summary>The TTL Level Collection interface.</summary>
    public interface ITTLLevelCollection
    {
        /// <summary>Gets the item at the given key.</summary>
        ObneTec.ITTLLevel this[MTEnum.PortNumberEnum key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<ObneTec.ITTLLevel> GetEnumerator();
    }
    #endregion
}
