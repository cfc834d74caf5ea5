/*
 * Drives troubleshooting access to the DSP and manages external source settings. Latch writes and
 * source-table downloads are not sent directly: they store values, raise a flag on the Port1
 * active application action and call SettingChanges. Latch reads query the DSP synchronously, but
 * first wait until no latch write flag is pending. The external source collection owns the source
 * list, which its power objects index by enum, and notifies the DSP and subscribers after changes.
 * Its query methods halt and restart DSP channel 1 around source queries, then turn off settings
 * that depend on both first two sources being on.
 */
namespace VallaLio.Impl
{
    using VallaLio.Impl.ActionClass;
    using ObneTec;
    using ObneTec.MTEnum;
    using ObneTec.VNAException;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Gives read and write access to DSP latches, allowed only while the system is in the
    /// TroubleShooting state; the properties cache the last address and value used in each
    /// direction.
    /// </summary>
    internal class TSLatchControl : MTObjectsWithSystemControl, ITSProgramLatch
    {
        /// <summary>
        /// WriteLatch overwrites these before raising the DSP flag; until the first write they hold
        /// Bit1 and 1.
        /// </summary>
        private MTEnum.WriteLatchAddressEnum writeAddress = MTEnum.WriteLatchAddressEnum.Bit1;
        private uint writeLatchValue = 1;
        /// <summary>
        /// Caches the last address read and the value it returned; before any read they hold
        /// BITIN31 and 1.
        /// </summary>
        private MTEnum.ReadLatchAddressEnum readAddress = MTEnum.ReadLatchAddressEnum.BITIN31;
        private uint readLatchValue = 1;

        public TSLatchControl(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
        }

        public uint ReadLatchValue
        {
            get { return this.readLatchValue; }
            set { this.readLatchValue = value; }
        }

        public MTEnum.ReadLatchAddressEnum ReadLatchAddress
        {
            get { return this.readAddress; }
            set { this.readAddress = value; }
        }

        public MTEnum.WriteLatchAddressEnum WriteLatchAddress
        {
            get { return this.writeAddress; }
            set { this.writeAddress = value; }
        }

        public uint WriteLatchValue
        {
            get { return this.writeLatchValue; }
            set { this.writeLatchValue = value; }
        }

        /// <summary>
        /// Acts as the busy test for ReadLatch, returning true while the write bit is set on either
        /// the shared action flags or the local action flags.
        /// </summary>
        private bool InMiddleOfWrite()
        {
            bool retVal = false;
            // WriteLatch raises DSPSendTBSWriteLatchInfoConfig: this bit plus the sweep stop/start
            // bits that other changes raise too. This bit is cleared once the write is sent.
            if (this.ActiveActionObj.ActionFlag.AnyOn(ActionBitField.Flag.SendTBSWriteLatchInfoConfig) ||
                this.ActiveActionObj.LocalAction.AnyOn(ActionBitField.Flag.SendTBSWriteLatchInfoConfig))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// query the dsp
        /// and then return the read latch value back.
        /// </summary>
        public bool ReadLatch(MTEnum.ReadLatchAddressEnum address, ref uint value)
        {
            // Stays true on every path that returns, because each failed check throws instead, so
            // callers must handle exceptions rather than test the result.
            bool success = true;
            try
            {
                // Checked before the state test, so a disallowed query fails with
                // VNASystemException even in troubleshooting.
                if (SysCtrl.QueryDSPAllow == false)
                    throw new VNASystemException(ExceptionEnum.SystemControllerNoSet,"Cannot Query at this point, in Middle of cal.","Not allowed.");

                // success is set to false here, but the throw on the next line means that value is
                // never returned.
                if (SysCtrl.SystemState != MTEnum.SystemStateEnum.TroubleShooting)
                {
                    success = false;
                    throw new VNAArgumentException(ExceptionEnum.ActionPriorityError,
                        "Only allow in troubleshooting.", "Not Allowed");                    
                }
                //wait for write to complete if a write is going on
                while (this.InMiddleOfWrite())
                    System.Threading.Thread.Sleep(1);
                // The address is recorded before the query, so it stays updated even if the DSP
                // call then throws.
                this.ReadLatchAddress = address;

                AC_Ham.IDspSystemChannel systemChan = SysCtrl.HamClass.DspSystemChannel;
                // The enum address is translated by ActionHelper into the DSP's own latch address,
                // and the result is narrowed to uint and also copied into ReadLatchValue.
                value = (uint)systemChan.TbsQuery.ReadLatchValue(ActionHelper.GetDSPTBSReadLatchAddress(address));
                this.ReadLatchValue = value;   
            }
            catch (VNASystemException vnaE)
            {
                throw vnaE;
            }
            catch (VNAArgumentException vnaAE)
            {
                throw vnaAE;
            }
            // Reached only when every check passed and the DSP query returned.
            return success;
        }

        /// <summary>
        /// Always resolves through the Port1 action collection, whatever channel the caller works
        /// with, and is re-read on each access.
        /// </summary>
        private IIActionClass ActiveActionObj
        {
            get { return this.SysCtrl.ActionCollectionInstance[MTEnum.ChannelEnum.Port1].ActiveAppActionObj; }
        }

        /// <summary>
        /// Queues a latch write rather than performing it: it records address and value, raises
        /// DSPSendTBSWriteLatchInfoConfig and calls SettingChanges. It returns true, or throws
        /// VNAArgumentException outside troubleshooting. A later ReadLatch waits while the pending
        /// write bit is still set.
        /// </summary>
        public bool WriteLatch(MTEnum.WriteLatchAddressEnum address, uint value)
        {
            bool success = true;
            try
            {
                if (SysCtrl.SystemState != MTEnum.SystemStateEnum.TroubleShooting)
                {
                    success = false;
                    throw new VNAArgumentException(ExceptionEnum.ActionPriorityError,
                        "Only allow in troubleshooting.", "Not Allowed");
                }
                // Value and address are stored before the flag is raised and SettingChanges is
                // called, so they already hold the new request when the change is triggered.
                this.WriteLatchValue = value;
                this.WriteLatchAddress = address;
                this.ActiveActionObj.ActionFlag.SetOn(ActionBitField.Flag.DSPSendTBSWriteLatchInfoConfig);
                this.ActiveActionObj.SettingChanges();
            }
            catch (VNAArgumentException vnaE)
            {
                throw vnaE;
            }
            return success;
        }
    }

    /// <summary>
    /// Holds one unsigned entry of a source initialization table; it starts at 0 until assigned.
    /// </summary>
    internal class SrcInitializationValue : ISrcInitializationValue
    {
        private uint val;
        #region ISrcInitializationValue Members
        public uint Value
        {
            get { return this.val; }
            set { this.val = value; }
        }
        #endregion
    }

    internal class SrcInitializationCollection :  ISrcInitializationCollection
    {
        private List<ISrcInitializationValue> initializationValues;
        /// <summary>
        /// Pre-fills the list with NumberOfItems fresh entries, so indexes 0 to NumberOfItems-1 are
        /// usable at once; zero gives an empty table, and a negative count makes the List
        /// constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public SrcInitializationCollection(int NumberOfItems)
        {
            this.InitializationValues = new List<ISrcInitializationValue>(NumberOfItems);
            for (int ii = 0; ii < NumberOfItems; ii++)
            {
                SrcInitializationValue oSrcInitializationValue = new SrcInitializationValue();
                this.InitializationValues.Add(oSrcInitializationValue);
            }
        }
        #region ISrcInitializationCollection Members

        /// <summary>
        /// Assigning a new list replaces the table wholesale; Count, the indexer and enumeration
        /// all follow the list assigned here.
        /// </summary>
        public List<ISrcInitializationValue> InitializationValues
        {
            get
            {
                return this.initializationValues;
            }
            set
            {
                this.initializationValues = value;
            }
        }

        public int Count
        {
            get { return this.InitializationValues.Count; }
        }

        public IEnumerator<ISrcInitializationValue> GetEnumerator()
        {
            return this.InitializationValues.GetEnumerator();
        }

        /// <summary>
        /// Read-only lookup by position; an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException from the list, and entries are changed through their Value
        /// property.
        /// </summary>
        public ISrcInitializationValue this[int key]
        {
            get { return this.InitializationValues[key]; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the frequency source initialization tables, selected by casting the enum key to a list
    /// position.
    /// </summary>
    internal class FreqTableSrcInitializationCollection : IFreqTableSrcInitializationCollection
    {
        private List<ISrcInitializationCollection> freqTableList;
        public FreqTableSrcInitializationCollection()
        {
            this.FreqTableList = new List<ISrcInitializationCollection>();
            // Tables are added in a fixed order with 40, 32 and 24 entries, so list positions 0, 1
            // and 2 have those sizes.
            SrcInitializationCollection x = new SrcInitializationCollection(40);
            this.FreqTableList.Add(x);
            SrcInitializationCollection xx = new SrcInitializationCollection(32);
            this.FreqTableList.Add(xx);
            SrcInitializationCollection xxx = new SrcInitializationCollection(24);
            this.FreqTableList.Add(xxx);
        }
        #region IFreqTableSrcInitializationCollection Members

        public List<ISrcInitializationCollection> FreqTableList
        {
            get
            {
                return this.freqTableList;
            }
            set
            {
                this.freqTableList = value;
            }
        }

        public IEnumerator<ISrcInitializationCollection> GetEnumerator()
        {
            return this.FreqTableList.GetEnumerator();
        }

        /// <summary>
        /// The enum's integer value is used directly as the list index; a key whose value is 1
        /// returns the 32-entry table, and a value of 3 or more throws ArgumentOutOfRangeException.
        /// </summary>
        public ISrcInitializationCollection this[MTEnum.FreqTableSrcInitEnum key]
        {
            get { return this.FreqTableList[(int)key]; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the VCXO source initialization tables, selected the same way as the frequency tables
    /// but with four entries.
    /// </summary>
    internal class VCXOSrcInitializationCollection : IVCXOSrcInitializationCollection
    {
        private List<ISrcInitializationCollection> vCXOTableList;
        public VCXOSrcInitializationCollection()
        {
            this.VCXOTableList = new List<ISrcInitializationCollection>();
            // Order fixes the sizes: positions 0 to 3 hold 40, 32, 24 and 40 entries.
            SrcInitializationCollection x = new SrcInitializationCollection(40);
            this.VCXOTableList.Add(x);
            SrcInitializationCollection xx = new SrcInitializationCollection(32);
            this.VCXOTableList.Add(xx);
            SrcInitializationCollection xxx = new SrcInitializationCollection(24);
            this.VCXOTableList.Add(xxx);
            SrcInitializationCollection xxxx = new SrcInitializationCollection(40);
            this.VCXOTableList.Add(xxxx);
        }
        #region IVCXOSrcInitializationCollection Members

        public List<ISrcInitializationCollection> VCXOTableList
        {
            get
            {
                return this.vCXOTableList;
            }
            set
            {
                this.vCXOTableList = value;
            }
        }

        public IEnumerator<ISrcInitializationCollection> GetEnumerator()
        {
            return this.VCXOTableList.GetEnumerator();
        }

        /// <summary>
        /// The integer value of the enum key is the list position, so with 40, 32, 24 and 40
        /// entries, a key valued 2 yields the 24-entry table.
        /// </summary>
        public ISrcInitializationCollection this[MTEnum.VCXOTableSrcInitEnum key]
        {
            get { return this.VCXOTableList[(int)key]; }
        }
        #endregion
    }

    /// <summary>
    /// Gives troubleshooting code both sets of initialization tables, which callers fill in place,
    /// and a way to ask the DSP to pick them up.
    /// </summary>
    internal class TSSrcInitialationControl :  ITSSrcInitializationControl
    {
        private IFreqTableSrcInitializationCollection freqTables;
        private IVCXOSrcInitializationCollection vcxoTables;
        private IITroubleShooting parent;

        /// <summary>
        /// Both table sets are built fresh with all entries at 0, and the parent is required
        /// because SysCtrl reaches the system controller through it.
        /// </summary>
        public TSSrcInitialationControl(IITroubleShooting parent)
        {
            this.freqTables = new FreqTableSrcInitializationCollection();
            this.vcxoTables = new VCXOSrcInitializationCollection();
            this.Parent = parent;
        }


        #region ITSSrcInitialationControl Members

        public IFreqTableSrcInitializationCollection FreqTables
        {
            get { return this.freqTables; }
        }

        public IVCXOSrcInitializationCollection VCXOTables
        {
            get { return this.vcxoTables; }
        }


        #endregion

        internal IITroubleShooting Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        /// <summary>
        /// Resolves through Parent on each access, so a null parent makes this throw
        /// NullReferenceException.
        /// </summary>
        public SystemControl SysCtrl
        {
            get { return this.Parent.SysCtrl; }
        }

        private IIActionClass ActiveActionObj
        {
            get { return this.SysCtrl.ActionCollectionInstance[MTEnum.ChannelEnum.Port1].ActiveAppActionObj; }
        }
   
        /// <summary>
        /// Sends nothing itself: it raises DSPSendTBSInitFreqTableConfig on the Port1 active action
        /// and calls SettingChanges, so the tables should be filled before calling it.
        /// </summary>
        public void WriteTableToHardware()
        {
            this.ActiveActionObj.ActionFlag.SetOn(ActionBitField.Flag.DSPSendTBSInitFreqTableConfig);
            this.ActiveActionObj.SettingChanges();
        }
    }

    /// <summary>
    /// Owns the external source list, serializes it under the key "ExternalSrc", and tells the DSP
    /// and subscribers when a source changes.
    /// </summary>
    [Serializable]
    internal class ExternalSrcCollection : MTObjectsWithSystemControl, IExternalSrcCollection, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The normal constructor leaves this null, so Count, the indexer, enumeration and the
        /// query methods need Sources assigned first; deserialization fills it.
        /// </summary>
        private List<IExternalSrc> sources;

        /// <summary>
        /// Raised by both SendExternalSrcUpdateInfo overloads with the affected source, whether or
        /// not the DSP was notified.
        /// </summary>
        public event EventHandler<OneParamEventArg<IBlankExtSrc>> UpdateExternalSrcEvent;

        internal ExternalSrcCollection(ISystemControl sysCtrl)
            : base(sysCtrl)
        {
        }

        // Deserialization Constructor
        private ExternalSrcCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData; a failure is logged to the
            // event log and then rethrown.
            try
            {
                sources = (List<IExternalSrc>)info.GetValue("ExternalSrc", typeof(List<IExternalSrc>));
            }
            #region catch
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in Deserialization of ExternalSrcCollection", e);
                throw e;
            }
            #endregion
        }
        
        
        // Serialization
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                // Base data is written first, and any exception from either step is caught and
                // discarded here.
                base.GetObjectData(info, context);
                info.AddValue("ExternalSrc", this.sources);
            }
            #region catch
            catch (Exception)
            {
            }
            #endregion
        }
        
        /// <summary>
        /// The list position of each source is its ExtSrcEnum value, which the indexer, the power
        /// objects and SendExternalSrcUpdateInfo all rely on.
        /// </summary>
        internal List<IExternalSrc> Sources
        {
            get { return this.sources; }
            set { this.sources = value; }
        }

        /// <summary>
        /// Gets count
        /// </summary>
        public int Count
        {
            get { return this.Sources.Count; }
        }

        /// <summary>
        /// Gets the item with unique key
        /// </summary>
        public IExternalSrc this[MTEnum.ExtSrcEnum key]
        {
            // The enum key is cast to a list index; the setter replaces the source at that
            // position.
            get { return this.Sources[(int)key]; }
            set { this.Sources[(int)key] = value; }
        }

        /// <summary>
        /// Gets the IEnumerator which can be used to iterator
        /// through collection
        /// </summary>
        /// <returns>Concrete implementation of IEnumerator</returns>
        public IEnumerator<IExternalSrc> GetEnumerator()
        {
            return this.Sources.GetEnumerator();
        }

        /// <summary>
        /// Returns null while the system is still initializing or before any channel actions exist,
        /// which tells callers to skip DSP notification.
        /// </summary>
        internal IIActionClass SystemActionClass
        {
            get 
            {
                if (this.SysCtrl.InitializationPhase || this.SysCtrl.ActionCollectionInstance.ChannelActionsList.Count == 0)
                {
                    return null;
                }
                else 
                {
                    return this.SysCtrl.ActionClass;
                }
            }
        }

        /// <summary>
        /// When informDSP is true and an action class exists, it raises actionNeeded and calls
        /// SettingChanges; subscribers are then told of src either way.
        /// </summary>
        public void SendExternalSrcUpdateInfo(IBlankExtSrc src, IntMTConstants.ActionType type, bool informDSP, ActionBitField.Flag actionNeeded)
        {
            if (informDSP && (this.SystemActionClass != null))
            {
                this.SystemActionClass.ActionFlag.SetOn(actionNeeded);
                this.SystemActionClass.SettingChanges();
            }

            if (this.UpdateExternalSrcEvent != null)
            {
                this.UpdateExternalSrcEvent(this, new OneParamEventArg<IBlankExtSrc>(src));
            }
        }

        /// <summary>
        /// Same as the other overload, but it looks the source up by its enum position and casts it
        /// to IBlankExtSrc, so a source not implementing that interface throws
        /// InvalidCastException.
        /// </summary>
        public void SendExternalSrcUpdateInfo(MTEnum.ExtSrcEnum srcNum, IntMTConstants.ActionType type, bool informDSP, ActionBitField.Flag actionNeeded)
        {
            if (informDSP && (this.SystemActionClass != null))
            {
                this.SystemActionClass.ActionFlag.SetOn(actionNeeded);
                this.SystemActionClass.SettingChanges();
            }

            if (this.UpdateExternalSrcEvent != null)
            {
                this.UpdateExternalSrcEvent(this, new OneParamEventArg<IBlankExtSrc>((IBlankExtSrc)this.Sources[(int)srcNum]));
            }
        }

        /// <summary>
        /// Does nothing when DSP queries are not allowed; otherwise it queries every source with
        /// the DSP halted and restarted.
        /// </summary>
        public void QueryAllSources()
        {
            if (this.SysCtrl.QueryDSPAllow)
                this.QueryAllSources(true);
        }

        /// <summary>
        /// Queries only the sources at positions 0 and 1, with DSP channel 1 halted during the
        /// queries. On success it restarts the channel and commits the channel 0 application. If
        /// queries are not allowed, nothing is halted or queried.
        /// </summary>
        public void QueryExtSrc1and2(bool setExtSrcRelatedConfig)
        {
            AC_IntCommonInterfaces.IDspChannelCollection dspChannels = this.SysCtrl.HamClass.DspChannelCollection;
            // The channel is fetched before the try so that the catch block can restart it.
            AC_IntCommonInterfaces.IDspChannel port1Chan = dspChannels.GetChannel(1);
            try
            {
                if (this.SysCtrl.QueryDSPAllow)
                {
                    // Halts the channel before any source query, so the queries run while it is
                    // stopped.
                    port1Chan.Execute.Stop(AC_ManagedDspTypes.DspConst.STOP_FUNCTION.DSP_HALT_NULL);
                    IExternalSrc oExtSrc1 = this.Sources[0];
                    IExternalSrc oExtSrc2 = this.Sources[1];
                    oExtSrc1.QueryExtSrcInfo();
                    oExtSrc2.QueryExtSrcInfo();
                    if (setExtSrcRelatedConfig)
                    {
                        //turn off the ext src related settings if either of the ext Srcs got turned off
                        this.SetExtSrcRelatedConfig();
                    }
                    port1Chan.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.DSP_RUN_NORMAL);
                    // Commit runs only after the restart on the success path; the catch block
                    // restarts without committing.
                    this.SysCtrl.ChannelCollection[0].CurrentApplication.Commit();
                }
            }
            catch (Exception vE)
            {
                // Restarts the channel before rethrowing, so a failed query does not leave it
                // halted.
                port1Chan.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.DSP_RUN_NORMAL);
                throw vE;
            }
        }

        /// <summary>
        /// Queries every source in list order and then always applies SetExtSrcRelatedConfig. Halt,
        /// restart and commit happen only when sendStopStart is true. It does not check
        /// QueryDSPAllow itself.
        /// </summary>
        internal void QueryAllSources(bool sendStopStart)
        {
            AC_IntCommonInterfaces.IDspChannelCollection dspChannels = this.SysCtrl.HamClass.DspChannelCollection;
            AC_IntCommonInterfaces.IDspChannel port1Chan = dspChannels.GetChannel(1);

            try
            {
                if (sendStopStart)
                    port1Chan.Execute.Stop(AC_ManagedDspTypes.DspConst.STOP_FUNCTION.DSP_HALT_NULL);
                foreach (IExternalSrc item in this.Sources)
                {
                    item.QueryExtSrcInfo();
                }
                //turn off the ext src related settings if either of the ext Srcs got turned off
                this.SetExtSrcRelatedConfig();
                // With sendStopStart false the caller owns halting and restarting, and no commit
                // happens here.
                if (sendStopStart)
                {                    
                    port1Chan.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.DSP_RUN_NORMAL);
                    this.SysCtrl.ChannelCollection[0].CurrentApplication.Commit();
                }
            }
            catch (Exception vE)
            {
                if (sendStopStart)
                    port1Chan.Execute.Start(AC_ManagedDspTypes.DspConst.START_FUNCTION.DSP_RUN_NORMAL);
                throw vE;
            }
        }

        /// <summary>
        /// Set the app config type from Power back to Normal
        /// </summary>
        private void SetAllBBmmWaveFromOnToOff()
        {
            // The loop covers channel index 0 only, moving its application from Power back to
            // Normal configuration.
            for (int ii = 0; ii < 1; ii++)
            {
                if (this.SysCtrl.ChannelCollection[ii].CurrentApplication.AppConfigType == MTEnum.AppConfigType.Power)
                {
                    this.SysCtrl.ChannelCollection[ii].CurrentApplication.AppConfigType = MTEnum.AppConfigType.Normal;
                }
            }
        }


        /// <summary>
        /// Set all the external module control bits to false
        /// </summary>
        private void SetAllExternalModuleControlBitToOff()
        {
            try
            {
                for (int ii = 0; ii < 1; ii++)
                {
                    // A null MultipleSource is skipped; otherwise every band from 0 to NumBands-1
                    // has its control bit cleared.
                    if (this.SysCtrl.ChannelCollection[ii].CurrentApplication.MultipleSource != null)
                    {
                        for (int jj = 0; jj < this.SysCtrl.ChannelCollection[ii].CurrentApplication.MultipleSource.NumBands; jj++)
                        {
                            if (this.SysCtrl.ChannelCollection[ii].CurrentApplication.MultipleSource[jj].ExtModuleCtrlBitEn)
                            {
                                this.SysCtrl.ChannelCollection[ii].CurrentApplication.MultipleSource[jj].ExtModuleCtrlBitEn = false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so SetExtSrcRelatedConfig and the query
                // methods carry on.
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetAllExternalModuleControlBitToOff()", e);
            }
        }
        
        /// <summary>
        /// set all the ext Rel stuff to false
        /// </summary>
        private void SetExtSrcRelatedConfig()
        {
            // Requires at least two sources; if either of the first two is off, both reset steps
            // run, and if both are on nothing changes.
            if (!this.Sources[0].IsOn || !this.Sources[1].IsOn)
            {
                this.SetAllBBmmWaveFromOnToOff();
                this.SetAllExternalModuleControlBitToOff();
            }
        }
    }

    /// <summary>
    /// Tracks one external source's power with two values: tempPower holds the level chosen while
    /// the source is off, and targetPower the validated level used while it is on.
    /// </summary>
    [Serializable]
    internal class ExternalSrcPower : IExternalSrcPower, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Backs FlatnessCalDone only and is not serialized, so it is false after deserialization.
        /// </summary>
        private bool flatnessCalExist;
        ExternalSrcCollection parent;

        /// <summary>
        /// targetPower is what Power reports while the source is on; tempPower is what it reports
        /// while the source is off or no parent is set.
        /// </summary>
        private float targetPower;
        private float tempPower;
        MTEnum.ExtSrcEnum srcNum;

        internal ExternalSrcCollection Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        public ExternalSrcPower(MTEnum.ExtSrcEnum srcNum, ExternalSrcCollection parent)            
        {
            // srcNum is the position of this object's source in the parent's Sources list.
            this.srcNum = srcNum;
            this.parent = parent;
        }

        //Deserialization constructor
        protected ExternalSrcPower(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                // The parent is not serialized, so after deserialization it is null until Parent
                // is set, and SrcConfig returns null meanwhile.
                this.srcNum = (MTEnum.ExtSrcEnum)info.GetValue("SrcNum", typeof(MTEnum.ExtSrcEnum));
                this.targetPower = info.GetSingle("TargetPower");
                // TempPower is optional when reading; if it is missing, the exception is swallowed
                // and tempPower stays at its default 0.
                try
                {
                    this.tempPower = info.GetSingle("TempPower");
                }
                #region catch
                catch(Exception)
                { 
                }
                #endregion
            }
            #region catch
            catch (Exception e)
            {
                // Any other failure is logged and the object is left partly filled rather than
                // throwing.
                MtELWrapper.WriteErrorToEventLog("error in Serialization of ExternalSrcPower.", e);
            }
            #endregion
        }
        #region ISerializable Members
        // Serialization
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            try
            {
                // These keys must match the ones read in the deserialization constructor.
                info.AddValue("SrcNum", (object)this.srcNum);
                info.AddValue("TargetPower", this.targetPower);
                try
                {
                    info.AddValue("TempPower", this.tempPower);
                }
                #region catch
                catch(Exception)
                {
                }
                #endregion
            }
            #region catch
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("error in GetObjectData of ExternalSrcPower.cs", e);
            }
            #endregion
          
        }
        #endregion
        #region IExternalSrcPower Members

        public bool FlatnessCalDone
        {
            get { return this.flatnessCalExist; }
            set { this.flatnessCalExist = value; }
        }

        public bool FlatnessCalExist() 
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void PerformFlatnessCal()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        /// <summary>
        /// Returns null when no parent is set; that null makes Power skip validation and
        /// notification.
        /// </summary>
        private IExternalSrc SrcConfig 
        {
            get
            {
                if(this.Parent == null)
                    return null;
                return this.Parent.Sources[(int)this.srcNum];
            }
        }

        /// <summary>
        /// Sets both values directly, with no clamping and no DSP or subscriber notification.
        /// </summary>
        internal void InitializeSetup(float pwr, float target)
        {
            this.tempPower = pwr;
            this.targetPower = target;
        }

        /// <summary>
        /// Reconciles the two powers once the source is on: if they differ, the value chosen while
        /// off is clamped into the source's limits. The result is stored in both fields, and the
        /// user is shown a warning. When the source is on, the finally block always notifies,
        /// whether or not anything changed.
        /// </summary>
        internal void ValidatePowerWhenSrcBecomeActive()
        {
            try
            {
                if (this.SrcConfig != null && this.SrcConfig.IsOn == true)
                {
                    if(this.tempPower != this.targetPower)
                    {
                        // Example: tempPower 25, targetPower 0, HighPwr 20, LowPwr -10 gives 20 in
                        // both fields, and the warning shows because 25 and 0 differed.
                        this.targetPower = tempPower = ValidatePower(this.targetPower, this.tempPower, this.SrcConfig.HighPwr, this.SrcConfig.LowPwr);
                        this.Parent.SysCtrl.InformClientOfDisplayMessage("Ext. Src power is changed for " + this.srcNum.ToString(), MTEnum.DisplayInfoType.Warning);
                    }
                }
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in trying to set external src power.", e);
            }
            finally
            {
                // Runs even after a logged failure, raising DSPSystemMeasConfig and notifying
                // subscribers whenever the source is on.
                if (this.SrcConfig != null && this.SrcConfig.IsOn)
                {
                    Parent.SendExternalSrcUpdateInfo((IBlankExtSrc)Parent.Sources[(int)this.srcNum],
                        IntMTConstants.ActionType.System, true, ActionBitField.Flag.DSPSystemMeasConfig);
                }
            }
        }

        /// <summary>
        /// Clamps newPwr into low to high; every branch overwrites the initial value. Examples with
        /// high 30, low -15: 35 gives 30, -20 gives -15, 5 stays 5. NaN passes both tests and is
        /// returned unchanged.
        /// </summary>
        private float ValidatePower(float oldPwr, float newPwr, float high, float low)
        {
            float retVal = oldPwr;
            float highLim = high;
            float lowLim = low;
            if (newPwr > highLim)
            {
                retVal = highLim;
            }
            else if (newPwr < lowLim)
            {
                retVal = lowLim;
            }
            else
            {
                retVal = newPwr;
            }
            return retVal;
        }

        internal float GetTargetPwr() 
        {
            return this.targetPower;
        }

        #region IExternalSrcPower Members

        /// <summary>
        /// Reads and writes the power according to the source's on state, clamping each write and
        /// notifying the parent.
        /// </summary>
        public float Power
        {
            // With no parent the temp value is returned, which InitializeSetup or an unparented
            // set may have written.
            get 
            {
                if (this.SrcConfig != null)
                {
                    if (this.SrcConfig.IsOn == true)
                    {
                        return this.targetPower;
                    }
                    else 
                    {
                        return this.tempPower;
                    }
                }
                else 
                {
                    return this.tempPower;
                }
            }
            // While the source is off, only tempPower changes and the DSP is not told;
            // ValidatePowerWhenSrcBecomeActive later carries that value into targetPower once the
            // source is on.
            set 
            {
                bool sendDspChange = true;
                try
                {
                    if (this.SrcConfig != null)
                    {
                        if (this.SrcConfig.IsOn == false)
                        {
                            // Off-state values are clamped to fixed limits of -15 to 30, not the
                            // source's own limits; setting 40 stores 30.
                            tempPower = ValidatePower(this.tempPower, value, 30.0f, -15.0f);
                            //dsp not need to know until it is on
                            sendDspChange = false;
                        }
                        else
                        {
                            // While on, the value is clamped into the source's LowPwr to HighPwr
                            // range and stored in both fields, so the two agree afterwards.
                            this.tempPower = this.targetPower = ValidatePower(this.targetPower, value, this.SrcConfig.HighPwr, this.SrcConfig.LowPwr);
                            sendDspChange = true;
                        }
                    }
                    else
                    {
                        // With no parent the value is stored unclamped in both fields, and the
                        // finally block sends no update.
                        tempPower = this.targetPower = value;
                    }
                }
                #region catch
                catch (VNAArgumentException vnaE)
                {
                    throw vnaE;
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("Error in trying to set external src power.", e);
                }
                #endregion
                finally
                {
                    // This runs on every set with a parent, even after a logged failure, so subscribers
                    // always hear of the attempt. The DSP flag is raised only when the source was on.
                    if (this.Parent != null)
                        Parent.SendExternalSrcUpdateInfo((IBlankExtSrc)Parent.Sources[(int)this.srcNum],
                            IntMTConstants.ActionType.System, sendDspChange, ActionBitField.Flag.DSPSystemMeasConfig);
                }
            }
        }

        #endregion
    }
}
