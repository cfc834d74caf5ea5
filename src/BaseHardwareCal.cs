/*
 * Defines the abstract base for a hardware calibration, which talks to the DSP through a
 * controller and reports progress and results to listeners. Derived classes implement Perform and
 * LogStatus and raise progress through PercentageComplete. When a run ends they call
 * SetCalCompletStatus, which raises CalStatusEvent, logs the status and clears the controller's
 * progress flags; HandleCalEnded releases a thread waiting on CalCompleteAutoEvent. Abort requests
 * are routed by system state, and the abort outcome goes back to listeners through
 * SetAbortCalStatus. Shared helpers convert time stamps between the DSP struct, the USB interface
 * struct, ITimeStamp and DateTime, write a cal file XML header and read time elements back.
 */
using System;
using System.Xml;
using ObneTec;
using System.Threading;
using VallaLio.Impl.ActionClass;
using System.Timers;
using AC_IntCommonInterfaces;
using AC_ManagedDspTypes;

namespace VallaLio.Impl
{
    //a hardware cal's job is to communicate with DSP for cal related
    //commands

    [System.Serializable]
    internal abstract class BaseHardwareCal : IIHardwareCal, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Backing value for PercentageComplete; derived classes can write it directly to change
        /// the value without raising PercentageCompleteChangeEvent.
        /// </summary>
        protected float percentageComplete;
        /// <summary>
        /// Controller passed in by the constructor; SysCtrl and the CalInProgress and
        /// ChangeInProgress flags are all reached through it, so it must be non-null before any of
        /// those are used.
        /// </summary>
        private IIHardwareCalController hwController;
        /// <summary>
        /// Status record for this cal; InternalCalInfo casts it to HardwareCalStatus, which the
        /// constructor's default satisfies.
        /// </summary>
        private IHardwareCalStatus calInfo;
        [NonSerialized]
        private AutoResetEvent calCompleteEvent;
        /// <summary>
        /// Created unsignalled in the constructor and only exposed through LoadedCalCompleteEvent;
        /// no method shown here signals it.
        /// </summary>
        private AutoResetEvent loadedCalCompleteEvent;
        private IIHardwareCal activeHardwareCal;

        public abstract void Perform();

        public abstract void LogStatus(MTEnum.CalStatus status);

        public virtual event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalStatusEvent;
        public virtual event EventHandler<OneParamEventArg<float>> PercentageCompleteChangeEvent;
        public virtual event EventHandler<EventArgs> ProcessCalDataEvent;
        public virtual event EventHandler<OneParamEventArg<MTEnum.CalStatus>> CalAbortCompleteEvent;
        public virtual event EventHandler<OneParamEventArg<MTEnum.UserNotificationMessage>> UserNotification;

        public IIHardwareCal ActiveHardwareCal
        {
            get { return activeHardwareCal; }
            set { activeHardwareCal = value; }
        }

        /// <summary>
        /// Every system access in this class (state, configuration, model, DSP channels, action
        /// class) goes through the controller's SysCtrl.
        /// </summary>
        protected SystemControl SysCtrl
        {
            get { return hwController.SysCtrl; }
        }

        protected ISystemConfiguration SysConfig
        {
            get { return SysCtrl.Configuration; }
        }

        public AutoResetEvent LoadedCalCompleteEvent
        {
            get { return loadedCalCompleteEvent; }
            set { loadedCalCompleteEvent = value; }
        }

        public AutoResetEvent CalCompleteAutoEvent
        {
            get { return calCompleteEvent; }
            internal set { calCompleteEvent = value; }
        }

        public IHardwareCalStatus CalInfo
        {
            get { return calInfo; }
            set { calInfo = value; }
        }

        /// <summary>
        /// Both wait handles start unsignalled, so a thread waiting on CalCompleteAutoEvent blocks
        /// until HandleCalEnded sets it.
        /// </summary>
        public BaseHardwareCal(IIHardwareCalController ctrl)
        {
            hwController = ctrl;
            calInfo = new HardwareCalStatus();
            //the property with () below CANNOT by [NonSerialized]
            //thus need to save file while Cal is being perform.
            calCompleteEvent = new AutoResetEvent(false);
            loadedCalCompleteEvent = new AutoResetEvent(false);
        }

        public virtual void GenerateDSPTimeStamp()
        {
            // Stamps the status with the current local time, so the later DateTime conversion
            // reflects when this was called.
            InternalCalInfo.DspTimeStamp = new TimeStamp(DateTime.Now);
        }

        public virtual ActionClass.IIActionClass ActionClass
        {
            get
            {
                return SysCtrl.ActionClass;
            }
        }
        /// <summary>
        /// Does nothing if the file does not exist; otherwise it replaces all of the file's
        /// attributes with ReadOnly only.
        /// </summary>
        protected void SetFileReadOnly(string pathName)
        {
            if (System.IO.File.Exists(pathName))
            {
                System.IO.File.SetAttributes(pathName, System.IO.FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// Converts the DSP-format stamp of the given status into its DateTime TimeStamp. The uint
        /// fields are cast to int, and DateTime's constructor throws on an impossible value such as
        /// Month 0 or Date 31 in a 30-day month. That exception is caught and logged here, so
        /// TimeStamp keeps its previous value and the caller is not told.
        /// </summary>
        protected virtual void AssignTimeStampToDSPTimeStamp(HardwareCalStatus hwStat)
        {
            try
            {
                ITimeStamp ts = hwStat.DspTimeStamp;
                hwStat.TimeStamp = new DateTime(
                          (int)ts.Year,
                          (int)ts.Month,
                          (int)ts.Date,
                          (int)ts.Hour,
                          (int)ts.Minute,
                          (int)ts.Second
                          );
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in AssingTimeStampToDsp().", e);
            }
        }


        /// <summary>
        /// Same conversion as the overload above, but applied to this cal's own InternalCalInfo; a
        /// bad stamp is logged and leaves TimeStamp unchanged.
        /// </summary>
        protected virtual void AssignTimeStampToDSPTimeStamp()
        {
            try
            {
                ITimeStamp ts = InternalCalInfo.DspTimeStamp;
                InternalCalInfo.TimeStamp = new DateTime(
                          (int)ts.Year,
                          (int)ts.Month,
                          (int)ts.Date,
                          (int)ts.Hour,
                          (int)ts.Minute,
                          (int)ts.Second
                          );
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in AssingTimeStampToDsp().", e);
            }
        }

        /// <summary>
        /// Fills the DSP time stamp struct from the local clock; ref lets the caller's struct
        /// itself be updated rather than a copy.
        /// </summary>
        protected void AssignTimeStampToNow(ref DspConst.TIME_STAMP_STRUCT time_stamp)
        {
            time_stamp.Year = (uint)DateTime.Now.Year;
            time_stamp.Month = (uint)DateTime.Now.Month;
            time_stamp.Date = (uint)DateTime.Now.Day;
            time_stamp.Hour = (uint)DateTime.Now.Hour;
            time_stamp.Minute = (uint)DateTime.Now.Minute;
            time_stamp.Second = (uint)DateTime.Now.Second;
        }

        /// <summary>
        /// Field-by-field copy of the six time fields into the ref struct; no other fields of the
        /// struct are touched.
        /// </summary>
        protected void CopyTimeStamp(ref DspConst.TIME_STAMP_STRUCT time_stamp, DspConst.TIME_STAMP_STRUCT from)
        {
            time_stamp.Year = from.Year;
            time_stamp.Month = from.Month;
            time_stamp.Date = from.Date;
            time_stamp.Hour = from.Hour;
            time_stamp.Minute = from.Minute;
            time_stamp.Second = from.Second;
        }

        /// <summary>
        /// Same as the DSP overload, but for the USB interface's time stamp struct.
        /// </summary>
        protected void AssignTimeStampToNow(ref Mobius_USB_Interface.TIME_STAMP_STRUCT time_stamp)
        {
            time_stamp.Year = (uint)DateTime.Now.Year;
            time_stamp.Month = (uint)DateTime.Now.Month;
            time_stamp.Date = (uint)DateTime.Now.Day;
            time_stamp.Hour = (uint)DateTime.Now.Hour;
            time_stamp.Minute = (uint)DateTime.Now.Minute;
            time_stamp.Second = (uint)DateTime.Now.Second;
        }

        protected void CopyTimeStamp(ref Mobius_USB_Interface.TIME_STAMP_STRUCT time_stamp, Mobius_USB_Interface.TIME_STAMP_STRUCT from)
        {
            time_stamp.Year = from.Year;
            time_stamp.Month = from.Month;
            time_stamp.Date = from.Date;
            time_stamp.Hour = from.Hour;
            time_stamp.Minute = from.Minute;
            time_stamp.Second = from.Second;
        }

        /// <summary>
        /// Writes the opening part of a cal file and leaves the HardwareCal element open, so the
        /// caller must write its content and then call WriteEndElement. It always returns true; a
        /// writer failure would surface as an exception instead.
        /// </summary>
        protected bool GenerateHeader(string calType, XmlTextWriter w)
        {
            bool ins = true;

            w.WriteComment("Cal saved on: " + DateTime.Now.ToString());

            // The extra XML comment lets a file saved in simulation mode be told apart when it is
            // read later.
            if (SysCtrl.IsSimulationMode)
            {
                w.WriteComment("Is in simulation mode.");
            }

            w.WriteStartElement("HardwareCal");
            w.WriteStartAttribute("CalType");
            w.WriteValue(calType);
            w.WriteEndAttribute();

            //
            // Version also identifies that this is a new Cal File. // <1.01 or NA>
            //
            w.WriteStartAttribute("PC_Version");
            w.WriteValue("2.0.0f1");
            w.WriteEndAttribute();

            // The two listed models store the same version number under a different attribute
            // name, so a reader has to accept either name.
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA_1 ||
                SysCtrl.NIVNAModel == MTEnum.NIVNAModel.PNA_2)
            {
                w.WriteStartAttribute("NIOS_FPGA_Version");
            }
            else
            {
                w.WriteStartAttribute("DSP_Version");
            }
            w.WriteValue(SysCtrl.Configuration.DSPVersionNumber);
            w.WriteEndAttribute();

            return ins;
        }


        protected virtual void GetCal()
        {
        }

        protected virtual void GetCal(DspConst.FREQ_TYPE freqType)
        {
        }

        protected virtual void GetCal(DspConst.FREQ_TYPE freqType, MTEnum.PortNumberEnum port)
        {
        }

        /// <summary>
        /// Reads child elements named Year, Month, Day, Hour, Minute and Second into the struct
        /// until the first EndElement. The reader should be positioned on the enclosing time
        /// element's start tag. ReadElementContentAsInt moves past a child's end tag onto the next
        /// node, so `consumed` skips the next Read to avoid jumping over that node. For example,
        /// after `&lt;Month&gt;7&lt;/Month&gt;` Month is 7 and the reader already sits on
        /// `&lt;Hour&gt;`. The closing tag of the enclosing element ends the loop, and the reader
        /// is left on it. On an exception it logs, returns false and keeps whatever fields were
        /// already set.
        /// </summary>
        protected bool ReadTimeElement(XmlTextReader r, ref DspConst.TIME_STAMP_STRUCT time_stamp)
        {
            bool ins = true;
            string elem = "";
            bool close = false;
            bool consumed = false;
            try
            {
                while (close == false)
                {
                    if (!consumed)
                        r.Read();
                    consumed = false;
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            elem = r.Name;
                            consumed = true;
                            switch (elem)
                            {
                                case "Year":
                                    // The int is cast to uint, so a negative value such as -1
                                    // would be stored as 4294967295.
                                    time_stamp.Year = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Month":
                                    time_stamp.Month = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Day":
                                    time_stamp.Date = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Hour":
                                    time_stamp.Hour = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Minute":
                                    time_stamp.Minute = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Second":
                                    time_stamp.Second = (uint)r.ReadElementContentAsInt();
                                    break;
                                // Unknown element: clearing `consumed` makes the next pass call
                                // Read and step into or past it.
                                default:
                                    consumed = false;
                                    break;
                            }
                            break;
                        // Any EndElement stops the loop; element children end through
                        // ReadElementContentAsInt, so normally this is the enclosing element's
                        // close.
                        case XmlNodeType.EndElement:
                            close = true;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                ins = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadTimeElement.", e);
            }
            return ins;
        }

        /// <summary>
        /// Same parsing loop as the DSP overload, for the USB interface's time stamp struct.
        /// </summary>
        protected bool ReadTimeElement(XmlTextReader r, ref Mobius_USB_Interface.TIME_STAMP_STRUCT time_stamp)
        {
            bool ins = true;
            string elem = "";
            bool close = false;
            bool consumed = false;
            try
            {
                while (close == false)
                {
                    if (!consumed)
                        r.Read();
                    consumed = false;
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            elem = r.Name;
                            consumed = true;
                            switch (elem)
                            {
                                case "Year":
                                    time_stamp.Year = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Month":
                                    time_stamp.Month = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Day":
                                    time_stamp.Date = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Hour":
                                    time_stamp.Hour = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Minute":
                                    time_stamp.Minute = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Second":
                                    time_stamp.Second = (uint)r.ReadElementContentAsInt();
                                    break;
                                default:
                                    consumed = false;
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            close = true;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                ins = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadTimeElement.", e);
            }
            return ins;
        }

        /// <summary>
        /// Same parsing loop, but writing through the interface reference; the cast to TimeStamp
        /// throws InvalidCastException for any other implementation, which is caught, logged and
        /// returns false.
        /// </summary>
        protected bool ReadTimeElement(XmlTextReader r, ref ITimeStamp time_stamp)
        {
            bool ins = true;
            string elem = "";
            bool close = false;
            bool consumed = false;
            try
            {
                while (close == false)
                {
                    if (!consumed)
                        r.Read();
                    consumed = false;
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            elem = r.Name;
                            consumed = true;
                            switch (elem)
                            {
                                case "Year":
                                    ((TimeStamp)time_stamp).Year = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Month":
                                    ((TimeStamp)time_stamp).Month = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Day":
                                    ((TimeStamp)time_stamp).Date = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Hour":
                                    ((TimeStamp)time_stamp).Hour = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Minute":
                                    ((TimeStamp)time_stamp).Minute = (uint)r.ReadElementContentAsInt();
                                    break;
                                case "Second":
                                    ((TimeStamp)time_stamp).Second = (uint)r.ReadElementContentAsInt();
                                    break;
                                default:
                                    consumed = false;
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            close = true;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                ins = false;
                MtELWrapper.WriteErrorToEventLog("Error in ReadTimeElement.", e);
            }
            return ins;
        }

        /// <summary>
        /// Always returns channel 1 of the DSP channel collection.
        /// </summary>
        protected AC_IntCommonInterfaces.IDspChannel GetDspChannel()
        {
            IDspChannelCollection col = SysCtrl.HamClass.DspChannelCollection;
            IDspChannel ch = col.GetChannel(1);
            return ch;
        }

        /// <summary>
        /// Decides by system state whether an abort is allowed. In regular cal states and during
        /// shutdown the request goes to the controller. During an ambient cal it is forwarded only
        /// in verify mode. In any other state the refusal is logged and VNASystemException with
        /// INVALID_STATE is thrown to the caller.
        /// </summary>
        public virtual void AbortCal()
        {
            try
            {
                MTEnum.SystemStateEnum systemState = SysCtrl.SystemState;
                // Despite its name, this stays true when the abort was forwarded, and false means
                // the abort was refused.
                bool abortfail = true;

                switch (systemState)
                {
                    case MTEnum.SystemStateEnum.IN_CAL_HP:
                    case MTEnum.SystemStateEnum.IN_CAL_ECAL_NOT_READY:
                        HardwareController.AbortCal();
                        break;

                    case MTEnum.SystemStateEnum.IN_AMBIENT_CAL:
                        if (SysCtrl.Diagnostics.TroubleShooting.IsInALCVerifyMode)
                        {
                            HardwareController.AbortCal();
                        }
                        else
                        {
                            MtELWrapper.WriteErrorToServiceLog("Not allow to abort if not in cal.");
                            abortfail = false;
                        }
                        break;
                    case MTEnum.SystemStateEnum.SHUTTING_DOWN:
                        HardwareController.AbortCal();
                        break;

                    default:
                        MtELWrapper.WriteErrorToServiceLog("Attempting to abort cal when not performing cal.");
                        abortfail = false;
                        break;

                }

                if (!abortfail)
                {
                    throw new VNAException.VNASystemException(VNAException.ExceptionEnum.INVALID_STATE, "No Cal To Abort", "Bad state");
                }
            }
            catch (VNAException.VNASystemException e)
            {
                throw e;
            }
        }

        public virtual void InformPowerMeterErrors(MTEnum.PowerMeterError error, MTEnum.DisplayInfoType displayType)
        {
        }

        /// <summary>
        /// The base LoadCal and SaveCal overloads throw, so a derived cal that supports loading or
        /// saving must override them.
        /// </summary>
        public virtual bool LoadCal(byte[] msg)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual bool LoadCal(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        internal virtual bool LoadCal(XmlTextReader r)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual float PercentageComplete
        {

            get { return percentageComplete; }
            // Raises PercentageCompleteChangeEvent only when the value actually changes: setting
            // 50 twice raises one event. The comparison is exact float equality.
            set
            {
                if (percentageComplete != value)
                {
                    percentageComplete = value;
                    if (PercentageCompleteChangeEvent != null)
                        PercentageCompleteChangeEvent(this, new OneParamEventArg<float>(percentageComplete));
                }
            }
        }

        public virtual bool SaveCal(string fileName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual bool SaveCal(XmlTextWriter w)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Releases one thread waiting on CalCompleteAutoEvent; being auto-reset, it returns to
        /// unsignalled once that waiter passes.
        /// </summary>
        public virtual void HandleCalEnded()
        {
            CalCompleteAutoEvent.Set();
        }

        /// <summary>
        /// Sends an abort outcome to CalAbortCompleteEvent when someone is subscribed and the cal
        /// is below 100 percent. At 100 percent, or with no abort subscriber, it goes to
        /// CalStatusEvent instead. For example, percentageComplete 40 with an abort subscriber
        /// raises only the abort event. CalInProgress is cleared in every case.
        /// </summary>
        public virtual void SetAbortCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            if (CalAbortCompleteEvent != null && percentageComplete < 100)
            {
                CalAbortCompleteEvent(this, arg);
            }
            else if (CalStatusEvent != null)
            {
                CalStatusEvent(this, arg);
            }

            hwController.CalInProgress = false;
        }

        /// <summary>
        /// Cast view of CalInfo; it throws InvalidCastException if CalInfo has been set to a
        /// different IHardwareCalStatus implementation.
        /// </summary>
        protected HardwareCalStatus InternalCalInfo
        {
            get
            {
                return (HardwareCalStatus)CalInfo;
            }
        }

        /// <summary>
        /// Normal end of a cal: notifies listeners first, then calls the derived LogStatus, then
        /// clears both controller flags so the controller no longer treats a cal or change as
        /// running.
        /// </summary>
        public virtual void SetCalCompletStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            SendCalStatus(arg);
            LogStatus(arg.Arg1);

            hwController.CalInProgress = false;
            hwController.ChangeInProgress = false;
        }

        public virtual void SendProccessCalStatus(EventArgs arg)
        {
            if (ProcessCalDataEvent != null)
                ProcessCalDataEvent(this, arg);
        }

        /// <summary>
        /// Unlike the PercentageComplete setter, this forwards the given value without storing it
        /// or checking whether it changed.
        /// </summary>
        public virtual void SendPercentageStatus(OneParamEventArg<float> arg)
        {
            if (PercentageCompleteChangeEvent != null)
                PercentageCompleteChangeEvent(this, arg);
        }

        public virtual void SendCalStatus(OneParamEventArg<MTEnum.CalStatus> arg)
        {
            if (CalStatusEvent != null)
                CalStatusEvent(this, arg);
        }

        public IIHardwareCalController HardwareController
        {
            get { return hwController; }
        }
        #region ISerializable Members

        public BaseHardwareCal(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {

        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        #endregion
    }
}
