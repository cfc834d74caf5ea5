/*
 * Keeps the linear power calibration on/off state of one channel and two ports in the power-sweep
 * collection in step with calibration files on disk and with the load status that DisplayInfoUtil
 * reports. The constructor hooks max-error and unsettled-measurement events, which are re-raised
 * to this object's subscribers, and a status event that drives the recall bookkeeping.
 * setLinearPowerCalCoefficentWValidation copies each port's IsLinearCalOn into isLinearCalOn,
 * turns linear cal off for ports whose XML file exists and are not marked in isAlreadySent, then
 * flags the DSP and commits. A later Good or Bad status report writes that copy back, forced false
 * on Bad; LPCCalData holds one port's linear cal data.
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
    /// Its state arrays are sized [1, 2] (channel index 0, port indices 0 and 1), matching the loop
    /// bounds in every method.
    /// </summary>
    internal class LinearPowerCalControl : MTObjectsWithSystemControl, ILinearPowerCalControl
    {
        /// <summary>
        /// True after a Good status report and false after any other; nothing else in this class
        /// writes it.
        /// </summary>
        private bool recallSucceed = false;
        private SystemPath sp
        {
            get { return (SystemPath)SysCtrl.SystemPath; }
        }

        /// <summary>
        /// Stays null until TempLPCCalData is first read.
        /// </summary>
        private ILPCCalData TempLPCCalData_ = null;

        /// <summary>
        /// Set in the constructor from SysCtrl.SystemPath, which therefore must be available during
        /// construction.
        /// </summary>
        private string setupdir = "";
        private string fileType = "";
        /// <summary>
        /// Holds IsLinearCalOn for each port as it was before the file check, and is restored to
        /// the port by the status handler.
        /// </summary>
        private bool[,] isLinearCalOn = new bool[1, 2];
        /// <summary>
        /// A true entry keeps setLinearPowerCalCofficient from switching that port off; within this
        /// class entries are only ever set to false.
        /// </summary>
        private bool[,] isAlreadySent = new bool[1, 2];


        /// <summary>
        /// Events are hooked before setupdir and fileType are assigned.
        /// </summary>
        public LinearPowerCalControl(SystemControl sysCtrl)
            : base(sysCtrl)
        {
            SubscribeEvents();
            setupdir = sp.DependenciesFolderPath + "\\LinearPowerCal\\";
            fileType = "LinearCal";

            for (var i = 0; i < 1; i++)
            {
                for (var j = 0; j < 2; j++)
                {
                    isAlreadySent[i, j] = false;
                }
            }
            LPCCalData lpc = new LPCCalData();
        }


        /// <summary>
        /// Backing delegate for LPCCalMaxErrEvent, null when there are no subscribers.
        /// </summary>
        private EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>> llpcCalMaxErr;

        public event EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>> LPCCalMaxErrEvent
        {
            add { llpcCalMaxErr += value; }
            remove { llpcCalMaxErr -= value; }
        }

        private EventHandler<DisplayInfoOneParamEventArgs<double>> llpcCalUnsettledMeasurementFoundEvent;

        public event EventHandler<DisplayInfoOneParamEventArgs<double>> LPCUnsettledMeasurementFoundEvent
        {
            add { llpcCalUnsettledMeasurementFoundEvent += value; }
            remove { llpcCalUnsettledMeasurementFoundEvent -= value; }
        }
        /// <summary>
        /// These subscriptions are never removed, so DisplayInfoUtil holds a reference to this
        /// object from then on.
        /// </summary>
        private void SubscribeEvents()
        {
            SysCtrl.DisplayInfoUtil.LPCCalMaxErrEvent += new EventHandler<TwoParamEventArgs<float, MTEnum.DisplayInfoType>>(DisplayInfoUtil_LPCCalMaxErrEvent);
            SysCtrl.DisplayInfoUtil.UnsettledMeasurementFoundEvent += new EventHandler<DisplayInfoOneParamEventArgs<double>>(DisplayInfoUtil_UnsettledMeasurementFoundEvent);
            SysCtrl.DisplayInfoUtil.LinearPowerCalGoodNotWInfoEvent += new EventHandler<PortRelatedParamEventArgs<MTEnum.CalStatus>>(DisplayInfoUtil_LinearPowerCalGoodNotWInfoEvent);

        }
        public bool RecallSucceed
        {
            get { return recallSucceed; }
            set { recallSucceed = value; }
        }
        /// <summary>
        /// Signals the port's LoadedCalCompleteEvent first, so anything waiting on the load is
        /// released whatever the status. It then lets a calibration in load mode handle the status
        /// itself through changeCalStatus, and otherwise restores the port's setting from the
        /// snapshot.
        /// </summary>
        private void DisplayInfoUtil_LinearPowerCalGoodNotWInfoEvent(object sender, PortRelatedParamEventArgs<MTEnum.CalStatus> e)
        {

            if (e.ParamValue == MTEnum.CalStatus.Good)
            {
                RecallSucceed = true;
            }
            else
            {
                recallSucceed = false;
            }

            // The port is looked up in the power-sweep collection of the channel's
            // TransmisionReflection. The cast below requires the concrete LinearPowerCal type and
            // throws InvalidCastException for any other implementation.
            ILinearPowerCalibration linearCalInfo = SysCtrl.ChannelCollection[(int)e.ChanNum].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection[e.PortNumber].LinearPowerCal;
            ((LinearPowerCal)linearCalInfo).LoadedCalCompleteEvent.Set();

            if (((LinearPowerCal)linearCalInfo).IsLoadCal)
            {
                ((LinearPowerCal)linearCalInfo).changeCalStatus(e);
            }
            else
            {
                displayCalFileStatusAndSetLinearCal(e);
            }
        }
        /// <summary>
        /// Skipped entirely, logging included, when there are no subscribers. The value in e.Arg1
        /// is formatted with CmplxdBm units and written into e.Msg on the shared args object before
        /// it is forwarded and logged.
        /// </summary>
        private void DisplayInfoUtil_UnsettledMeasurementFoundEvent(object sender, DisplayInfoOneParamEventArgs<double> e)
        {
            string value = "";
            if (llpcCalUnsettledMeasurementFoundEvent != null)
            {
                value = " " + UnitConversion.GetAppropDisplayValueAndUnitsTrimZero(e.Arg1, Terminator.TerminatorType.CmplxdBm);
                e.Msg = "Measured power is unsettled at power:" + value;
                llpcCalUnsettledMeasurementFoundEvent(this, e);
                MtELWrapper.WriteInfoToServiceLog("Linear Power Cal Msg: " + e.Msg);
            }
        }
        /// <summary>
        /// Forwards a copy of the arguments with this object as sender, and only when something is
        /// subscribed.
        /// </summary>
        private void DisplayInfoUtil_LPCCalMaxErrEvent(object sender, TwoParamEventArgs<float, MTEnum.DisplayInfoType> e)
        {
            if (llpcCalMaxErr != null)
            {
                llpcCalMaxErr(this, new TwoParamEventArgs<float, MTEnum.DisplayInfoType>(e.Arg1, e.Arg2));
            }
        }

        private bool[,] IsLinearCalOn
        {
            get { return isLinearCalOn; }
            set { isLinearCalOn = value; }
        }
        /// <summary>
        /// A stored null, whether initial or assigned, is replaced on the next read, so callers
        /// always get an LPCCalData instance.
        /// </summary>
        public ILPCCalData TempLPCCalData
        {
            get
            {
                if (TempLPCCalData_ == null)
                    TempLPCCalData_ = new LPCCalData();
                return TempLPCCalData_;
            }
            set { TempLPCCalData_ = value; }
        }
        /// <summary>
        /// The array itself is exposed, so writes by callers change what
        /// setLinearPowerCalCofficient checks.
        /// </summary>
        public bool[,] IsAlreadySent
        {
            get { return isAlreadySent; }
            set { isAlreadySent = value; }
        }




        /// <summary>
        /// Exits without effect when the active channel has no current application. Otherwise it
        /// snapshots first, so the status handler can later restore the values it switches off
        /// here. Ports are handled only for a displayed channel with an existing file and a false
        /// isAlreadySent entry, and the send-all flag, SettingChanges and Commit follow.
        /// </summary>
        private void setLinearPowerCalCofficient(IChannelCollection channelColl)
        {
            if (channelColl.ActiveChannel.CurrentApplication != null)
            {
                backUpLinearCalStatus(channelColl);

                for (var tempChanIndex = 0; tempChanIndex < 1;
                    tempChanIndex++)
                {
                    if (channelColl[tempChanIndex].IsDisplay)
                    {
                        for (var tempPortIndex = 0;
                            tempPortIndex < 2; tempPortIndex++)
                        {
                            // Builds <DependenciesFolderPath>\LinearPowerCal\<channel enum
                            // name>_<port enum name>LinearCal.xml; the port name and "LinearCal"
                            // are joined without a separator.
                            string path = setupdir
                                + Convert.ToString((MTEnum.ChannelEnum)tempChanIndex) + "_"
                                + Convert.ToString((MTEnum.PortNumberEnum)tempPortIndex)
                                + fileType + ".xml";
                            if (File.Exists(path) && isAlreadySent[tempChanIndex, tempPortIndex] == false)
                            {
                                setLinearPowerCalOFF(tempChanIndex, tempPortIndex, channelColl);
                            }
                        }
                    }
                }
                ChActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendAllLinearCalCoefficient);
                ChActionClass.SettingChanges();
                channelColl.ActiveChannel.CurrentApplication.Commit();
            }
        }

        /// <summary>
        /// Overwrites every snapshot entry from the given collection. The overload below reads
        /// SysCtrl.ChannelCollection instead.
        /// </summary>
        public void backUpLinearCalStatus(IChannelCollection channelColl)
        {
            for (var tempChanIndex = 0; tempChanIndex < 1;
                tempChanIndex++)
            {
                IPowerSweepPortPowerCollection positionApp = channelColl[tempChanIndex].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection;

                for (var tempPortIndex = 0; tempPortIndex < 2; tempPortIndex++)
                {
                    IsLinearCalOn[tempChanIndex, tempPortIndex] = positionApp[(MTEnum.PortNumberEnum)tempPortIndex].IsLinearCalOn;
                }
            }
        }



        public void backUpLinearCalStatus()
        {
            for (var tempChanIndex = 0; tempChanIndex < 1;
                tempChanIndex++)
            {
                IPowerSweepPortPowerCollection positionApp = SysCtrl.ChannelCollection[tempChanIndex].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection;

                for (var tempPortIndex = 0; tempPortIndex < 2; tempPortIndex++)
                {
                    IsLinearCalOn[tempChanIndex, tempPortIndex] = positionApp[(MTEnum.PortNumberEnum)tempPortIndex].IsLinearCalOn;
                }
            }
        }

        /// <summary>
        /// Changes the port setting only; callers commit it.
        /// </summary>
        public void setLinearPowerCalOFF(int channelNum, int portNum, IChannelCollection channelColl)
        {
            IPowerSweepPortPowerCollection PortPowerColl = channelColl[channelNum].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection;
            PortPowerColl[(MTEnum.PortNumberEnum)portNum].IsLinearCalOn = false;
        }

        /// <summary>
        /// Public entry point; it only forwards to setLinearPowerCalCofficient.
        /// </summary>
        public void setLinearPowerCalCoefficentWValidation(IChannelCollection channelColl)
        {
            setLinearPowerCalCofficient(channelColl);
        }

        /// <summary>
        /// A Bad status logs an error, marks the cal as missing and clears the snapshot, so the
        /// port ends up off. A Good status marks it present, and other statuses leave CalExist
        /// alone. The snapshot value is then written to IsLinearCalOn, so ChanNum must cast to 0
        /// and PortNumber to 0 or 1 or indexing throws.
        /// </summary>
        private void displayCalFileStatusAndSetLinearCal(PortRelatedParamEventArgs<MTEnum.CalStatus> e)
        {
            IPowerSweepPortPowerCollection PortPowerColl = SysCtrl.ChannelCollection[(int)e.ChanNum].TransmisionReflection.LinearPowerSweep.PowerSweepPortPowerCollection;
            if (e.ParamValue == MTEnum.CalStatus.Bad)
            {
                MtELWrapper.WriteErrorToEventLog("Linear Cal data is bad for " + e.ChanNum.ToString() + " " + e.PortNumber.ToString());
                ((HardwareCalStatus)PortPowerColl[e.PortNumber].LinearPowerCal.CalInfo).CalExist = false;
                IsLinearCalOn[(int)e.ChanNum, (int)e.PortNumber] = false;
            }
            else if (e.ParamValue == MTEnum.CalStatus.Good)
            {
                ((HardwareCalStatus)PortPowerColl[e.PortNumber].LinearPowerCal.CalInfo).CalExist = true;
            }
            PortPowerColl[e.PortNumber].IsLinearCalOn = IsLinearCalOn[(int)e.ChanNum, (int)e.PortNumber];
            // The commit goes through the channel's CurrentApplication, although the change was
            // made in the TransmisionReflection power-sweep collection.
            SysCtrl.ChannelCollection[(int)e.ChanNum].CurrentApplication.Commit();
        }

        /// <summary>
        /// Resolves the action object of Channel1 on every call, regardless of channel.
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
    /// Holds one port's linear cal data with no validation. Both lists start empty, not null, until
    /// a setter replaces them, and TimeStamp starts null.
    /// </summary>
    internal class LPCCalData : ILPCCalData
    {
        private uint channelNum, portNum;
        private uint lpc_ver;
        private uint powerPoints, numFreqPts;
        private int checksum;
        private float targetStartPwr, targetStopPwr, startPower, stopPower, sourceAtten, powerOffset;
        private List<float> pwr_offset_tbl = new List<float>();
        private List<double> dataFreq = new List<double>();
        private ITimeStamp timeStamp;
        public LPCCalData()
        {
        }

        #region ILPCCalData Members

        public uint Lpc_ver
        {
            get { return lpc_ver; }
            set { lpc_ver = value; }
        }

        /// <summary>
        /// Stored independently of DataFreq; nothing here keeps this count equal to the list's
        /// length.
        /// </summary>
        public uint NumFreqPts
        {
            get { return numFreqPts; }
            set { numFreqPts = value; }
        }


        /// <summary>
        /// Stored independently of Pwr_offset_tbl; nothing here ties this count to the table's
        /// length.
        /// </summary>
        public uint PowerPoints
        {
            get { return powerPoints; }
            set { powerPoints = value; }
        }

        public List<float> Pwr_offset_tbl
        {
            get { return pwr_offset_tbl; }
            set { pwr_offset_tbl = value; }
        }

        public List<double> DataFreq
        {
            get { return dataFreq; }
            set { dataFreq = value; }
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

        public float TargetStartPwr
        {
            get { return targetStartPwr; }
            set { targetStartPwr = value; }
        }

        public float TargetStopPwr
        {
            get { return targetStopPwr; }
            set { targetStopPwr = value; }
        }

        public float StartPower
        {
            get { return startPower; }
            set { startPower = value; }
        }

        public float StopPower
        {
            get { return stopPower; }
            set { stopPower = value; }
        }

        public float SourceAtten
        {
            get { return sourceAtten; }
            set { sourceAtten = value; }
        }

        public float PowerOffset
        {
            get { return powerOffset; }
            set { powerOffset = value; }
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
