using System;
using System.Collections.Generic;
using System.Drawing;
using ObneTec.MTEnum;

namespace ObneTec
{
    #region Port power
    /// <summary>The port power interface.</summary>
    public interface IPortPower
    {
        /// <summary>Gets effective power.</summary>
        float EffectivePower { get; }

        /// <summary>Gets or sets slope.</summary>
        float Slope { get; set; }

        /// <summary>Gets or sets source power.</summary>
        float SourcePower { get; set; }

        /// <summary>Gets or sets is flatness cal.</summary>
        bool IsFlatnessCal { get; set; }

        /// <summary>Gets attenuation.</summary>
        IAttenuation Attenuation { get; }

        /// <summary>Gets flat test port.</summary>
        IFlatTestPortCalibration FlatTestPort { get; }

        /// <summary>Gets port num.</summary>
        MTEnum.PortNumberEnum PortNum { get; }
    }

    /// <summary>The port power collection interface.</summary>
    public interface IPortPowerCollection
    {
        /// <summary>Gets or sets the power of a port.</summary>
        IPortPower this[MTEnum.PortNumberEnum key] { get; set; }

        /// <summary>Returns an enumerator over the port powers.</summary>
        IEnumerator<IPortPower> GetEnumerator();

        /// <summary>Raised for couple power items change event.</summary>
        event EventHandler<ThreeParamEventArgs<bool>> CouplePowerItemsChangeEvent;

        /// <summary>Gets current port.</summary>
        IPortPower CurrentPort { get; }

        /// <summary>Gets current port num.</summary>
        PortNumberEnum CurrentPortNum { get; }

        /// <summary>Gets or sets couple pwr items.</summary>
        bool CouplePwrItems { get; set; }

        /// <summary>Gets or sets is power slope on.</summary>
        bool IsPowerSlopeOn { get; set; }
    }

    /// <summary>The power sweep port power interface.</summary>
    public interface IPowerSweepPortPower
    {
        /// <summary>Gets power index list.</summary>
        List<int> PowerIndexList { get; }

        /// <summary>Gets power list.</summary>
        List<float> PowerList { get; }

        /// <summary>Gets or sets start power.</summary>
        float StartPower { get; set; }

        /// <summary>Gets or sets stop power.</summary>
        float StopPower { get; set; }

        /// <summary>Gets or sets step size.</summary>
        float StepSize { get; set; }

        /// <summary>Gets or sets is single power on.</summary>
        bool IsSinglePowerOn { get; set; }

        /// <summary>Gets or sets power offset.</summary>
        float PowerOffset { get; set; }

        /// <summary>Gets attenuation.</summary>
        IAttenuation Attenuation { get; }

        /// <summary>Gets or sets single power value.</summary>
        float SinglePowerValue { get; set; }

        /// <summary>Gets or sets is linear cal on.</summary>
        bool IsLinearCalOn { get; set; }

        /// <summary>Gets or sets linear power cal.</summary>
        ILinearPowerCalibration LinearPowerCal { get; set; }

        /// <summary>Gets port num.</summary>
        PortNumberEnum PortNum { get; }

        /// <summary>Gets eff start power.</summary>
        float EffStartPower { get; }

        /// <summary>Gets eff stop power.</summary>
        float EffStopPower { get; }

        /// <summary>Gets eff single power value.</summary>
        float EffSinglePowerValue { get; }

        /// <summary>Gets eff power list display.</summary>
        List<float> EffPowerListDisplay { get; }
    }

    /// <summary>The power sweep port power collection interface.</summary>
    public interface IPowerSweepPortPowerCollection
    {
        /// <summary>Gets int src power is coupled.</summary>
        bool IntSrcPowerIsCoupled { get; }

        /// <summary>Gets or sets port powers.</summary>
        List<IPowerSweepPortPower> PortPowers { get; set; }

        /// <summary>Gets the item at the given key.</summary>
        IPowerSweepPortPower this[PortNumberEnum key] { get; set; }

        /// <summary>Get enumerator.</summary>
        IEnumerator<IPowerSweepPortPower> GetEnumerator();

        /// <summary>Gets current port.</summary>
        IPowerSweepPortPower CurrentPort { get; }

        /// <summary>Gets or sets current port num.</summary>
        PortNumberEnum CurrentPortNum { get; set; }
    }

    /// <summary>The RF Power Sweep Port interface.</summary>
    public interface IRFPowerSweepPort
    {
        /// <summary>Gets power offset.</summary>
        float PowerOffset { get; }

        /// <summary>Gets start power.</summary>
        float StartPower { get; }

        /// <summary>Gets stop power.</summary>
        float StopPower { get; }

        /// <summary>Gets single power value.</summary>
        float SinglePowerValue { get; }

        /// <summary>Gets is single power on.</summary>
        bool IsSinglePowerOn { get; }

        /// <summary>Gets ref attenuator.</summary>
        int RefAttenuator { get; }

        /// <summary>Gets test attenuator.</summary>
        int TestAttenuator { get; }

        /// <summary>Gets attenuator3.</summary>
        int Attenuator3 { get; }

        /// <summary>Gets attenuator4.</summary>
        int Attenuator4 { get; }

        /// <summary>Gets power list.</summary>
        List<float> PowerList { get; }

        /// <summary>Gets power index list.</summary>
        List<int> PowerIndexList { get; }

        /// <summary>Gets valid for cal.</summary>
        bool ValidForCal { get; }

        /// <summary>Gets port num.</summary>
        MTEnum.PortNumberEnum PortNum { get; }
    }

    /// <summary>The RF Power Sweep Port Power Collection interface.</summary>
    public interface IRFPowerSweepPortPowerCollection
    {
        /// <summary>Get enumerator.</summary>
        IEnumerator<IRFPowerSweepPort> GetEnumerator();

        /// <summary>Gets the power sweep of a port.</summary>
        IRFPowerSweepPort this[MTEnum.PortNumberEnum key] { get; }

        /// <summary>Gets num points.</summary>
        int NumPoints { get; }

        /// <summary>Gets temp num points.</summary>
        int TempNumPoints { get; }

        /// <summary>Gets max ports.</summary>
        int MaxPorts { get; }

        /// <summary>Gets frequency used.</summary>
        double FrequencyUsed { get; }

        /// <summary>Gets cal index list.</summary>
        List<int> CalIndexList { get; }

        /// <summary>Gets coupled.</summary>
        bool Coupled { get; }

        /// <summary>Gets all valid port in single power.</summary>
        bool AllValidPortInSinglePower { get; }

        /// <summary>Gets must be coupled.</summary>
        bool MustBeCoupled { get; }

        /// <summary>Gets num port used during cal.</summary>
        int NumPortUsedDuringCal { get; }

        /// <summary>Gets non single pwr num points.</summary>
        int NonSinglePwrNumPoints { get; }
    }

    /// <summary>The GC Indicator interface.</summary>
    public interface IGCIndicator
    {
        /// <summary>Gets is on.</summary>
        bool IsOn { get; }

        /// <summary>Gets indicator y value.</summary>
        float IndicatorYValue { get; }

        /// <summary>Gets indicator x position.</summary>
        float IndicatorXPosition { get; }

        /// <summary>Gets indicator label.</summary>
        string IndicatorLabel { get; }

        /// <summary>Gets is readout string on.</summary>
        bool IsReadoutStringOn { get; }

        /// <summary>Gets readout string.</summary>
        string ReadoutString { get; }
    }

    /// <summary>The GC Indicator Collection interface.</summary>
    public interface IGCIndicatorCollection
    {
        /// <summary>Gets the indicator of the given kind.</summary>
        IGCIndicator this[MTEnum.GCIndicator key] { get; }

        /// <summary>Gets or sets gc indicator color.</summary>
        Color GcIndicatorColor { get; set; }
    }

    /// <summary>The power calibration interface.</summary>
    public interface IPowerCalibration
    {
        /// <summary>Raised with the final status of a run.</summary>
        event EventHandler<OneParamEventArg<MTEnum.CalStatus>> PowerCalStatusEvent;

        /// <summary>Raised with the percentage of points done.</summary>
        event EventHandler<OneParamEventArg<float>> CalPercentageChangeEvent;

        /// <summary>Raised when all points are measured.</summary>
        event EventHandler<EventArgs> ProcessCalDataEvent;

        /// <summary>Raised when a run stops before its last point.</summary>
        event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortEvent;

        /// <summary>Raised once an abort has taken effect.</summary>
        event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent;

        /// <summary>Raised with a message for the user.</summary>
        event EventHandler<OneParamEventArg<MTEnum.UserNotificationMessage>> UserNotification;

        /// <summary>Gets or sets the port calibrated.</summary>
        MTEnum.PortNumberEnum PortNumber { get; set; }

        /// <summary>Runs the calibration; returns a DSP error code.</summary>
        int Perform();

        /// <summary>Stops a running calibration.</summary>
        void AbortCal();
    }
    #endregion
}
