using System;
using System.Collections.Generic;
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;

namespace ObneTec
{
    #region Factory and receiver calibrations
    /// <summary>The factory cal interface.</summary>
    public interface IFactoryCal
    {
        /// <summary>Gets RF Cal.</summary>
        ObneTec.IFactoryRFCal RFCal { get; }

        /// <summary>Gets rcvr cal module.</summary>
        ObneTec.IFactoryRcvrCalModule RcvrCalModule { get; }
    }

    /// <summary>The Factory RF Cal interface.</summary>
    public interface IFactoryRFCal
    {
        /// <summary>Gets response ports.</summary>
        IFactoryRFCalPortCollection ResponsePorts { get; }

        /// <summary>Gets thrus.</summary>
        IFactoryRFCalThruModelCollection Thrus { get; }

        /// <summary>Gets cal started.</summary>
        bool CalStarted { get; }

        /// <summary>Gets cal exist.</summary>
        bool CalExist { get; }

        /// <summary>Gets apply cal.</summary>
        bool ApplyCal { get; }

        /// <summary>Gets FC S Mag.</summary>
        NaturalCubicSpline[,] FC_SMag { get; }

        /// <summary>Gets FC S Phase.</summary>
        NaturalCubicSpline[,] FC_SPhase { get; }
    }

    /// <summary>The Factory RF Cal Port Collection interface.</summary>
    public interface IFactoryRFCalPortCollection
    {
        /// <summary>Gets the response model of a port.</summary>
        IFactoryRFCalResponseModel this[PortNumberEnum key] { get; }
    }

    /// <summary>The Factory RF Cal Response Model interface.</summary>
    public interface IFactoryRFCalResponseModel
    {
        /// <summary>Gets short offset length.</summary>
        double ShortOffsetLength { get; }

        /// <summary>Gets open offset length.</summary>
        double OpenOffsetLength { get; }
    }

    /// <summary>The Factory RF Cal Thru Model interface.</summary>
    public interface IFactoryRFCalThruModel
    {
        /// <summary>Gets impedance.</summary>
        double Impedance { get; }

        /// <summary>Gets line loss.</summary>
        double LineLoss { get; }

        /// <summary>Gets ref frequency.</summary>
        double RefFrequency { get; }

        /// <summary>Gets length.</summary>
        double Length { get; }
    }

    /// <summary>The Factory RF Cal Thru Model Collection interface.</summary>
    public interface IFactoryRFCalThruModelCollection
    {
        /// <summary>Gets the thru model of a transmission port.</summary>
        IFactoryRFCalThruModel this[TransmissionPort key] { get; }
    }

    /// <summary>The factory rcvr cal coeff collection interface.</summary>
    public interface IFactoryRcvrCalCoeffCollection
    {
        /// <summary>Gets the coefficients of an attenuator step.</summary>
        IFactoryRcvrCalCoeff this[AttenuationSteps key] { get; }

        /// <summary>Gets channel to use.</summary>
        ObneTec.IChannel ChannelToUse { get; }
    }

    /// <summary>The factory rcvr cal coefficients of one attenuator step.</summary>
    public interface IFactoryRcvrCalCoeff
    {
        /// <summary>Gets the attenuator step.</summary>
        AttenuationSteps AttenuatorStep { get; }

        /// <summary>Gets the coefficient per frequency.</summary>
        List<float> CalCoeffList { get; }

        /// <summary>Gets the effective power used.</summary>
        float CalEffPwrUsed { get; }
    }

    /// <summary>The factory cal of one receiver.</summary>
    public interface IFactoryRcvrCal
    {
        /// <summary>Gets the driving port.</summary>
        PortNumberEnum CalDrivingPort { get; }

        /// <summary>Gets the receiver port.</summary>
        PortNumberEnum CalReceiverPort { get; }

        /// <summary>Gets the coefficients per attenuator step.</summary>
        IFactoryRcvrCalCoeffCollection CoefficientCollections { get; }
    }

    /// <summary>The factory cal of the receivers of one port.</summary>
    public interface IFactoryRcvrCalPort
    {
        /// <summary>Gets the test receiver cal.</summary>
        IFactoryRcvrCal TestRcvrCal { get; }

        /// <summary>Gets the reference receiver cal.</summary>
        IFactoryRcvrCal RefRcvrCal { get; }
    }

    /// <summary>The factory rcvr cal module interface.</summary>
    public interface IFactoryRcvrCalModule
    {
        /// <summary>Gets cal exist.</summary>
        bool CalExist { get; }

        /// <summary>Gets apply cal.</summary>
        bool ApplyCal { get; }

        /// <summary>Gets ports.</summary>
        IFactoryRcvrCalPortCollection Ports { get; }

        /// <summary>Perform cal.</summary>
        void PerformCal();

        /// <summary>Set cal complete.</summary>
        void SetCalComplete();

        /// <summary>Raised for step change event.</summary>
        event EventHandler<TwoParamEventArgs<string, bool>> StepChangeEvent;

        /// <summary>Gets cal started.</summary>
        bool CalStarted { get; }
    }

    /// <summary>The factory rcvr cal port collection interface.</summary>
    public interface IFactoryRcvrCalPortCollection
    {
        /// <summary>Gets the port cal of a port.</summary>
        IFactoryRcvrCalPort this[PortNumberEnum key] { get; }

        /// <summary>Enumerates the port cals.</summary>
        IEnumerator<IFactoryRcvrCalPort> GetEnumerator();

        /// <summary>Gets count.</summary>
        int Count { get; }

        /// <summary>Gets cal start freq.</summary>
        double CalStartFreq { get; }

        /// <summary>Gets cal stop freq.</summary>
        double CalStopFreq { get; }

        /// <summary>Gets cal freq list.</summary>
        List<double> CalFreqList { get; }

        /// <summary>Gets cal num freq.</summary>
        int CalNumFreq { get; }
    }

    /// <summary>The rcvr cal interface.</summary>
    public interface IRcvrCal
    {
        /// <summary>Gets receiver type.</summary>
        MeasChannelEnum ReceiverType { get; }

        /// <summary>Gets is cal exist.</summary>
        bool IsCalExist { get; }

        /// <summary>Gets cal start freq.</summary>
        double CalStartFreq { get; }

        /// <summary>Gets cal stop freq.</summary>
        double CalStopFreq { get; }

        /// <summary>Gets cal num freq.</summary>
        int CalNumFreq { get; }

        /// <summary>Gets cal driving port.</summary>
        PortNumberEnum CalDrivingPort { get; }

        /// <summary>Gets cal receiver port.</summary>
        PortNumberEnum CalReceiverPort { get; }

        /// <summary>Perform.</summary>
        void Perform(PortNumberEnum drivingPort);

        /// <summary>Gets status.</summary>
        IHardwareCalStatus Status { get; }

        /// <summary>Gets or sets cal eff pwr used.</summary>
        List<float> CalEffPwrUsed { get; set; }

        /// <summary>Gets cal freq list.</summary>
        List<double> CalFreqList { get; }

        /// <summary>Gets cal coeff list.</summary>
        List<float> CalCoeffList { get; }

        /// <summary>Gets interpolated cal coeff list.</summary>
        List<float> InterpolatedCalCoeffList { get; }

        /// <summary>Gets current coefficients list.</summary>
        List<float> CurrentCoefficientsList { get; }

        /// <summary>Gets cal version num.</summary>
        uint CalVersionNum { get; }

        /// <summary>Gets or sets is apply.</summary>
        Boolean IsApply { get; set; }
    }

    /// <summary>The rcvr cal module interface.</summary>
    public interface IRcvrCalModule
    {
        /// <summary>Gets apply rcvr to sparam.</summary>
        bool ApplyRcvrToSparam { get; }

        /// <summary>Gets receiver type selected.</summary>
        MeasChannelEnum ReceiverTypeSelected { get; }

        /// <summary>Gets receiver port selected.</summary>
        PortNumberEnum ReceiverPortSelected { get; }

        /// <summary>Gets driving port selected.</summary>
        MTEnum.PortNumberEnum DrivingPortSelected { get; }

        /// <summary>Gets rcvr cal coeff ports.</summary>
        IRcvrCalPortCollection RcvrCalCoeffPorts { get; }

        /// <summary>Gets in rcvr cal state.</summary>
        bool InRcvrCalState { get; }

        /// <summary>Perform rcvr cal of the selected receiver type, receiver port and driving port.</summary>
        void PerformRcvrCal();

        /// <summary>Perform rcvr cal of the given receiver type, receiver port and driving port.</summary>
        void PerformRcvrCal(MeasChannelEnum rvrType, MTEnum.PortNumberEnum rcvrPort, MTEnum.PortNumberEnum srcPort);

        /// <summary>Save cal.</summary>
        bool SaveCal(string pathName);

        /// <summary>Load cal.</summary>
        bool LoadCal(string pathName);
    }

    /// <summary>The rcvr cal port interface.</summary>
    public interface IRcvrCalPort
    {
        /// <summary>Gets test rcvr cal.</summary>
        IRcvrCal TestRcvrCal { get; }

        /// <summary>Gets ref rcvr cal.</summary>
        IRcvrCal RefRcvrCal { get; }
    }

    /// <summary>The rcvr cal port collection interface.</summary>
    public interface IRcvrCalPortCollection
    {
        /// <summary>Gets count.</summary>
        int Count { get; }

        /// <summary>Gets the receiver cal port of a port.</summary>
        IRcvrCalPort this[PortNumberEnum key] { get; }

        /// <summary>Returns an enumerator over the ports.</summary>
        IEnumerator<IRcvrCalPort> GetEnumerator();
    }
    #endregion
}
