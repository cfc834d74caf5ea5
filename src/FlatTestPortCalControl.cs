/*
 * Keeps the flatness calibration on/off state of one channel and two ports in step with
 * calibration files on disk and with the load status that DisplayInfoUtil reports. The constructor
 * hooks three DisplayInfoUtil events. Max-error and unsettled-measurement reports are re-raised to
 * this object's own subscribers, and status reports drive the recall bookkeeping.
 * setFlatPowerCalCoefficentWValidation copies each port's IsFlatnessCal into isFlatnessCalOn,
 * turns flatness off for ports whose XML cal file exists and are not marked in isAlreadySent, then
 * raises the DSP send-all flag and commits. A later Good or Bad status report writes that copy
 * back to IsFlatnessCal, forced false on Bad; FPCCalData holds one port's flatness data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ObneTec;
using System.Xml.XPath;
using VallaLio.Impl.ActionClass;
using ObneTec.Utilities;


namespace VallaLio.Impl
{
    /// <summary>
    /// Its state arrays are sized [1, 2] (channel index 0, port indices 0 and 1), and every loop
    /// below uses the same bounds.
    /// </summary>
    internal class FlatTestPortCalControl : MTObjectsWithSystemControl, IFlatTestPortCalControl
    {
        /// <summary>
        /// Set only by the status handler: true after a Good report, false after any other status.
        /// </summary>
        private bool recallSucceed = false;

        private SystemPath sp
        {
            get { return (SystemPath)SysCtrl.SystemPath; }
        }

        /// <summary>
        /// Created on the first read of TempFPCCalData; it stays null until then.
        /// </summary>
        private IFPCCalData TempFPCCalData_ = null;
        /// <summary>
        /// Gets its value in the constructor, so the file paths built later need SysCtrl.SystemPath
        /// to be usable while this object is being constructed.
        /// </summary>
        private string setupdir = "";
        private string fileType = "";
        /// <summary>
        /// Snapshot of each port's IsFlatnessCal, taken before files are processed and written back
        /// when the port's status report arrives.
        /// </summary>
        private bool[,] isFlatnessCalOn = new bool[1, 2];
        /// <summary>
        /// While an entry is true, setFlatPowerCalCofficient leaves that port's flatness setting
        /// alone; this class itself only ever writes false here.
        /// </summary>
        private bool[,] isAlreadySent = new bool[1, 2];


        /// <summary>
        /// Subscribes before setupdir is assigned, so a report raised at that moment would find
        /// setupdir still empty.
        /// </summary>
        public FlatTestPortCalControl(SystemControl sysCtrl)
            : base(sysCtrl)
        {
            SubscribeEvents();
            setupdir = sp.DependenciesFolderPath + "\\FlatPowerCal\\";
            fileType = "FlatnessCal";

            for (var i = 0; i < 1; i++)
            {
                for (var j = 0; j < 2; j++)
                {
                    isAlreadySent[i, j] = false;
                }
            }
            FPCCalData fpc = new FPCCalData();

        }


        /// <summary>
        /// Backing delegate for FPCCalMaxErrEvent; it is null while nothing is subscribed, and the
        /// handlers check for that.
        /// </summary>
        private EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>> lfpcCalMaxErr;

        public event EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>> FPCCalMaxErrEvent
        {
            add { lfpcCalMaxErr += value; }
            remove { lfpcCalMaxErr -= value; }
        }

        private EventHandler<DisplayInfoOneParamEventArgs<double>> lfpcCalUnsettledMeasurementFoundEvent;

        public event EventHandler<DisplayInfoOneParamEventArgs<double>> FPCUnsettledMeasurementFoundEvent
        {
            add { lfpcCalUnsettledMeasurementFoundEvent += value; }
            remove { lfpcCalUnsettledMeasurementFoundEvent -= value; }
        }
        /// <summary>
        /// Hooks the handlers without ever unhooking them, so DisplayInfoUtil keeps this object
        /// reachable for as long as it lives.
        /// </summary>
        private void SubscribeEvents()
        {
            SysCtrl.DisplayInfoUtil.FPCCalMaxErrEvent += new EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>>(DisplayInfoUtil_FPCCalMaxErrEvent);
            SysCtrl.DisplayInfoUtil.UnsettledMeasurementFoundEvent += new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_UnsettledMeasurementFoundEvent);
            SysCtrl.DisplayInfoUtil.FlatPowerCalGoodNotWInfoEvent += new EventHandler<PortRelatedParamEventArgs<MTEnum.CalStatus>>(DisplayInfoUtil_FlatPowerCalGoodNotWInfoEvent);

        }
        public bool RecallSucceed
        {
            get { return recallSucceed; }
            set { recallSucceed = value; }
        }
        /// <summary>
        /// Runs once per port status report and first signals the port calibration's
        /// LoadedCalCompleteEvent so that whatever waits for the load can continue. If that
        /// calibration object is in load mode, it receives the status through changeCalStatus.
        /// Otherwise the snapshot in isFlatnessCalOn is applied here.
        /// </summary>
        private void DisplayInfoUtil_FlatPowerCalGoodNotWInfoEvent(object sender, PortRelatedParamEventArgs<MTEnum.CalStatus> e)
        {

            if (e.ParamValue == MTEnum.CalStatus.Good)
            {
                RecallSucceed = true;
            }
            else
            {
                recallSucceed = false;
            }

            // The cast to FlatTestPortCalibration requires the concrete type; any other
            // implementation of the interface makes it throw InvalidCastException.
            IFlatTestPortCalibration flatnessCalInfo = SysCtrl.ChannelCollection[(int)e.ChanNum].CurrentApplication.LinearFrequencySweep.
                    PortPowerCollection[e.PortNumber].FlatTestPort;
            ((FlatTestPortCalibration)flatnessCalInfo).LoadedCalCompleteEvent.Set();

            if (((FlatTestPortCalibration)flatnessCalInfo).IsLoadCal)
            {
                ((FlatTestPortCalibration)flatnessCalInfo).changeCalStatus(e);
            }
            else
            {
                displayCalFileStatusAndSetFlatnessCal(e);
            }
        }
        /// <summary>
        /// Does nothing without subscribers, including the log write. The frequency in e.Arg1 is
        /// written into e.Msg with Hz units on the same args object that is forwarded, so any later
        /// handler of the shared event sees this text.
        /// </summary>
        private void DisplayInfoUtil_UnsettledMeasurementFoundEvent(object sender, DisplayInfoOneParamEventArgs<double> e)
        {
            string value = "";
            if (lfpcCalUnsettledMeasurementFoundEvent != null)
            {
                value = " " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(e.Arg1, Terminator.TerminatorType.Hz);
                e.Msg = "Measured power is unsettled at freq:" + value;
                lfpcCalUnsettledMeasurementFoundEvent(this, e);
                MtELWrapper.WriteInfoToServiceLog("Flat Test Port Power Cal Msg: " + e.Msg);
            }
        }
        /// <summary>
        /// Re-raises with a new args object that copies Arg1 and Arg2, so subscribers see this
        /// object as the sender instead of DisplayInfoUtil.
        /// </summary>
        private void DisplayInfoUtil_FPCCalMaxErrEvent(object sender, TwoParamEventArgs<float, MTEnum.DisplayInfoType> e)
        {
            if (lfpcCalMaxErr != null)
            {
                lfpcCalMaxErr(this, new TwoParamEventArgs<float, MTEnum.DisplayInfoType>(e.Arg1, e.Arg2));
            }
        }

        private bool[,] IsFlatnessCalOn
        {
            get { return isFlatnessCalOn; }
            set { isFlatnessCalOn = value; }
        }
        /// <summary>
        /// The getter never returns null: a stored null, whether initial or set from outside, is
        /// replaced by a fresh FPCCalData on the next read.
        /// </summary>
        public IFPCCalData TempFPCCalData
        {
            get
            {
                if (TempFPCCalData_ == null)
                    TempFPCCalData_ = new FPCCalData();
                return TempFPCCalData_;
            }
            set { TempFPCCalData_ = value; }
        }
        /// <summary>
        /// Returns the live array, so callers mark ports as sent by writing into it directly.
        /// </summary>
        public bool[,] IsAlreadySent
        {
            get { return isAlreadySent; }
            set { isAlreadySent = value; }
        }

        /// <summary>
        /// Does nothing when the active channel has no current application. Otherwise the order is
        /// fixed: take the snapshot, switch off the ports that have a file and are not yet sent,
        /// and only then flag the DSP and commit, so the coefficients go out with flatness off.
        /// </summary>
        private void setFlatPowerCalCofficient(IChannelCollection channelColl)
        {
            if (channelColl.ActiveChannel.CurrentApplication != null)
            {
                backUpFlatnessCalStatus(channelColl);

                for (var tempChanIndex = 0; tempChanIndex < 1;
                    tempChanIndex++)
                {
                    if (channelColl[tempChanIndex].IsDisplay)
                    {
                        for (var tempPortIndex = 0;
                            tempPortIndex < 2; tempPortIndex++)
                        {
                            // The path is setupdir plus the channel enum name, "_", the port enum
                            // name, then "FlatnessCal.xml", for example
                            // <DependenciesFolderPath>\FlatPowerCal\<channel>_<port>FlatnessCal.xml.
                            string path = setupdir
                                + Convert.ToString((MTEnum.ChannelEnum)tempChanIndex) + "_"
                                + Convert.ToString((MTEnum.PortNumberEnum)tempPortIndex)
                                + fileType + ".xml";
                            if (File.Exists(path) && isAlreadySent[tempChanIndex, tempPortIndex] == false)
                            {
                                setFlatPowerCalOFF(tempChanIndex, tempPortIndex, channelColl);
                            }
                        }
                    }
                }
                ChActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendAllFlatnessCalCoefficient);
                ChActionClass.SettingChanges();
                channelColl.ActiveChannel.CurrentApplication.Commit();
            }
        }

        /// <summary>
        /// Reads through the collection passed in. The parameterless overload below does the same
        /// through SysCtrl.ChannelCollection, and both overwrite all entries of the same snapshot.
        /// </summary>
        public void backUpFlatnessCalStatus(IChannelCollection channelColl)
        {
            for (var tempChanIndex = 0; tempChanIndex < 1;
                tempChanIndex++)
            {
                IPortPowerCollection positionApp = channelColl[tempChanIndex].CurrentApplication.LinearFrequencySweep.PortPowerCollection;

                for (var tempPortIndex = 0; tempPortIndex < 2; tempPortIndex++)
                {
                    IsFlatnessCalOn[tempChanIndex, tempPortIndex] = positionApp[(MTEnum.PortNumberEnum)tempPortIndex].IsFlatnessCal;
                }
            }
        }

        public void backUpFlatnessCalStatus()
        {
            for (var tempChanIndex = 0; tempChanIndex < 1;
                tempChanIndex++)
            {
                IPortPowerCollection positionApp = SysCtrl.ChannelCollection[tempChanIndex].CurrentApplication.LinearFrequencySweep.PortPowerCollection;

                for (var tempPortIndex = 0; tempPortIndex < 2; tempPortIndex++)
                {
                    IsFlatnessCalOn[tempChanIndex, tempPortIndex] = positionApp[(MTEnum.PortNumberEnum)tempPortIndex].IsFlatnessCal;
                }
            }
        }
        /// <summary>
        /// Changes only the in-memory setting; the commit comes from the caller.
        /// </summary>
        public void setFlatPowerCalOFF(int channelNum, int portNum, IChannelCollection channelColl)
        {
            IPortPowerCollection PortPowerColl = channelColl[channelNum].CurrentApplication.LinearFrequencySweep.PortPowerCollection;
            PortPowerColl[(MTEnum.PortNumberEnum)portNum].IsFlatnessCal = false;
        }

        public void setFlatPowerCalCoefficentWValidation(IChannelCollection channelColl)
        {
            setFlatPowerCalCofficient(channelColl);
        }

        /// <summary>
        /// A Bad status marks the cal as missing and clears the snapshot, so the port ends up off.
        /// A Good status marks it present and restores the value saved before the file check. Any
        /// other status changes CalExist not at all but still restores the snapshot. ChanNum must
        /// cast to 0 and PortNumber to 0 or 1, or the array access throws IndexOutOfRangeException.
        /// </summary>
        private void displayCalFileStatusAndSetFlatnessCal(PortRelatedParamEventArgs<MTEnum.CalStatus> e)
        {
            IPortPowerCollection PortPowerColl = SysCtrl.ChannelCollection[(int)e.ChanNum].CurrentApplication.LinearFrequencySweep.PortPowerCollection;
            if (e.ParamValue == MTEnum.CalStatus.Bad)
            {
                MtELWrapper.WriteErrorToEventLog("Flatness Cal data is bad for " + e.ChanNum.ToString() + " " + e.PortNumber.ToString());
                ((HardwareCalStatus)PortPowerColl[e.PortNumber].FlatTestPort.CalInfo).CalExist = false;
                IsFlatnessCalOn[(int)e.ChanNum, (int)e.PortNumber] = false;
            }
            else if (e.ParamValue == MTEnum.CalStatus.Good)
            {
                ((HardwareCalStatus)PortPowerColl[e.PortNumber].FlatTestPort.CalInfo).CalExist = true;
            }
            PortPowerColl[e.PortNumber].IsFlatnessCal = IsFlatnessCalOn[(int)e.ChanNum, (int)e.PortNumber];
            SysCtrl.ChannelCollection[(int)e.ChanNum].CurrentApplication.Commit();
        }

        /// <summary>
        /// Always resolves Channel1's action object, whatever channel the change belongs to.
        /// </summary>
        public IIActionClass ChActionClass
        {
            get
            {
                return SysCtrl.ActionCollectionInstance[MTEnum.ChannelEnum.Channel1].TrActionObj;
            }
        }
    }





    /// <summary>
    /// Property bag for one port's flatness data with no checks. The two lists start empty, not
    /// null, until a setter replaces them, and TimeStamp starts null.
    /// </summary>
    internal class FPCCalData : IFPCCalData
    {
        private uint channelNum, portNum;
        private uint fpc_ver, dataPoint;
        private int checksum;
        private float targetPwr, sourcePwr, sourceAtten;
        private List<float> pwr_offset_tbl = new List<float>();
        private List<double> freq = new List<double>();
        private ITimeStamp timeStamp;
        public FPCCalData()
        {
        }

        #region IFPCCalData Members

        public uint Fpc_ver
        {
            get { return fpc_ver; }
            set { fpc_ver = value; }
        }

        public uint DataPoint
        {
            get { return dataPoint; }
            set { dataPoint = value; }
        }

        public List<float> Pwr_offset_tbl
        {
            get { return pwr_offset_tbl; }
            set { pwr_offset_tbl = value; }
        }

        public List<double> Freq
        {
            get { return freq; }
            set { freq = value; }
        }

        #endregion



        #region ICalData Members

        public int CheckSum
        {
            get { return checksum; }
            set { checksum = value; }
        }

        public uint ChannelNum
        {
            get { return channelNum; }
            set { channelNum = value; }
        }

        public uint PortNum
        {
            get { return portNum; }
            set { portNum = value; }
        }

        public float TargetPwr
        {
            get { return targetPwr; }
            set { targetPwr = value; }
        }

        public float SourcePwr
        {
            get { return sourcePwr; }
            set { sourcePwr = value; }
        }

        public float SourceAtten
        {
            get { return sourceAtten; }
            set { sourceAtten = value; }
        }
        #endregion

        public ITimeStamp TimeStamp
        {
            get
            {
                return timeStamp;
            }
            set
            {
                timeStamp = value;
            }
        }
    }


}
