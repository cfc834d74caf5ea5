/*
 * Gives a troubleshooting screen control over one channel's frequency table. It selects which
 * sweep point is programmed, exposes the channel-1 sweep settings, and moves a per-point hardware
 * table between an ITSFreqTable and the device. The selected point is an index into FreqIndexList,
 * which in turn indexes FreqList; changing it raises FreqToProgramChange and, when set through
 * FreqIndex, FreqIndexToProgramChange. Entering InFreqTableControl records the existing hold
 * state, puts the system on hold and listens for CW mode so the index drops to 0; leaving restores
 * the recorded hold. Hardware reads and writes share the FreqInfo buffer: AssignFreqTable2Write
 * packs the table into three control words and register arrays before SendTSProgFreqInfo, and
 * AssignFreqTable2Read unpacks them after GetTSProgFreqInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

using System.Windows.Forms;

using VallaLio.Impl;
using VallaLio.Impl.ActionClass;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Sweep;

using ObneTec.VNAException;

using collectEI = System.Collections.Generic.IEnumerable<double>;
using collectI = System.Collections.Generic.List<double>;
using calList = System.Collections.Generic.List<ObneTec.ITSFreqTable>;

using Mobius_USB_Interface;


namespace VallaLio.Impl
{
    internal class TSFreqTableControl : IITSFreqTableControl, ITSFreqTableControl
    {
        private enum FileType
        {
            EntireFreqTable,
            IndividualFreqTable
        }

        private const string EntireFreqTblRoot = "EntireFreqTable";
        private const string FreqTblRoot = "FrequencyTable";
        private const string IndividualFreqTblRoot = "IndividualFreqTable";

        /// <summary>
        /// Backing delegates for the three public events. The custom add and remove accessors below
        /// are marked Synchronized, so subscribing and unsubscribing lock on this instance, while
        /// raising reads the field directly after a null check.
        /// </summary>
        private event EventHandler<OneParamEventArg<double>> freqToProgramChangeHandler = null;
        private event EventHandler<OneParamEventArg<int>> freqIndexToProgramChangeHandler = null;
        private event EventHandler updateAllFreqTableHandler = null;

        private ITSFreqTable freqTable;
        /// <summary>
        /// Selected point, an index into FreqIndexList rather than into FreqList. The FreqIndexUsed
        /// setter keeps it within 0..NumPoints, and it is reset to 0 whenever CW mode is on during
        /// table control.
        /// </summary>
        private int freqIndex;
        private int lastReadFreqIndex = 1;
        /// <summary>
        /// True between entering and leaving frequency-table control. The InFreqTableControl setter
        /// flips it only on a real change, so the CW subscription is added once and removed once.
        /// </summary>
        private bool inFreqTableControlMode;

        private IITroubleShooting parent;

        /// <summary>
        /// Hold state of the channel, captured on entering table control and handed back to
        /// PutSystemOnHold on leaving it.
        /// </summary>
        private bool isInHold;

        private collectI tempFreqList;
        private calList tempFreqTableList;

        private bool useTempFreqList;

        /// <summary>
        /// Shared buffer for hardware exchange. The write path fills it from FreqTable before
        /// sending, and the read path passes it by ref to the device and decodes the result into
        /// FreqTable. Its two register arrays hold eight entries each, matching the indexes 0 to 7
        /// used by both Assign methods.
        /// </summary>
        private DebugParameterStruct FreqInfo;

        /// <summary>
        /// Gate checked by InformToUpdate; starts true.
        /// </summary>
        private bool allowCallToUpdate = true;

        private double OriginalCWFrequency;
        private double OriginalStartFrequency;

        /// <summary>
        /// Device interface fetched once at construction. It may be null, in which case the tuning
        /// and hardware programming methods do nothing and report false.
        /// </summary>
        private IMobius mobius2;

        /// <summary>
        /// Raised with the frequency at the selected point each time InformChangeInProgramFreq
        /// runs.
        /// </summary>
        public event EventHandler<OneParamEventArg<double>> FreqToProgramChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                freqToProgramChangeHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                freqToProgramChangeHandler -= value;
            }
        }

        /// <summary>
        /// Raised by the FreqIndex setter after every assignment that passes the range check. It
        /// carries the resulting index even if that index did not change.
        /// </summary>
        public event EventHandler<OneParamEventArg<int>> FreqIndexToProgramChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                freqIndexToProgramChangeHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                freqIndexToProgramChangeHandler -= value;
            }
        }

        /// <summary>
        /// Raised by InformToUpdate with null event data.
        /// </summary>
        public event EventHandler UpdateAllFreqTableEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                updateAllFreqTableHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                updateAllFreqTableHandler -= value;
            }
        }

        /// <summary>
        /// Parent is stored first because SysCtrl, used to fetch mobius2 at the end, is read
        /// through it. A null parent or an unready SysCtrl makes construction throw. The register
        /// arrays are allocated here so the Assign methods can copy into and out of them by index.
        /// </summary>
        public TSFreqTableControl(IITroubleShooting parent)
        {
            this.Parent = parent;
            this.FreqTable = new TSFreqTable();
            this.inFreqTableControlMode = false;
            this.UseTempFreqList = false;
            freqIndex = 0;
            this.lastReadFreqIndex = 1;

            FreqInfo.RFProgrammingData = new uint[8];
            FreqInfo.LOProgrammingData = new uint[8];
            mobius2 = SysCtrl.HamClass.HamFactory.GetDifClass().GetDataFilter();
        }

        /// <summary>
        /// CW mode handler, subscribed only while in table control. When CW is switched on
        /// (ParamValue true), the index is forced to 0, since GetNumberOfFreqTable counts a single
        /// table in CW mode. Switching CW off leaves the index alone.
        /// </summary>
        private void CwMode_CwModeEvent(object sender, ThreeParamEventArgs<bool> e)
        {
            if (e.ParamValue == true)
            {
                if (FreqIndexUsed != 0)
                {
                    FreqIndexUsed = 0;
                }
            }
        }

        /// <summary>
        /// Does the same reset as the CW event handler but reads the current CW state. It runs on
        /// entering table control, so an index chosen earlier is cleared if CW is already on.
        /// </summary>
        private void CheckIndexInCaseOfCwMode()
        {
            if (CwModeIsOn && (FreqIndexUsed != 0))
            {
                FreqIndexUsed = 0;
            }
        }

        public collectI TempFreqList
        {
            get
            {
                return tempFreqList;
            }

            set
            {
                tempFreqList = value;
            }
        }

        public bool UseTempFreqList
        {
            get
            {
                return useTempFreqList;
            }

            set
            {
                // Turning the temporary list off empties the list in place rather than dropping
                // the reference, so any other holder of the same List sees it cleared. A null list
                // stays null.
                useTempFreqList = value;
                if (value == false)
                {
                    if (TempFreqList != null)
                        TempFreqList.Clear();
                }
            }
        }

        public calList TempFreqTableList
        {
            get
            {
                return tempFreqTableList;
            }

            set
            {
                tempFreqTableList = value;
            }
        }

        public bool IsInHold
        {
            get
            {
                return isInHold;
            }

            set
            {
                isInHold = value;
            }
        }

        internal IITroubleShooting Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        /// <summary>
        /// Resolved on every access from channel 1's active application action object. All sweep
        /// properties and flag setters below therefore act on whichever object is active at call
        /// time, not one cached at construction.
        /// </summary>
        private IIActionClass ActionClass
        {
            get { return SysCtrl.ActionCollectionInstance[ChannelEnum.Channel1].ActiveAppActionObj; }
        }

        public double SetGetOriginalCWFrequency
        {
            get
            {
                return OriginalCWFrequency;
            }

            set
            {
                OriginalCWFrequency = value;
            }
        }

        public double SetGetOriginalStartFrequency
        {
            get
            {
                return OriginalStartFrequency;
            }
            set
            {
                OriginalStartFrequency = value;
            }
        }

        public double CwFrequency
        {

            get
            {
                return ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.CwFrequency;
            }
            set
            {
                ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.CwFrequency = value;
            }
        }

        public bool CwModeIsOn
        {
            get
            {
                return ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn;
            }
            set
            {
                ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.IsCwOn = value;
            }
        }

        public int FreqIndexUsed
        {
            get
            {
                return freqIndex;
            }

            set
            {
                try
                {
                    // Accepts 0 through NumPoints inclusive. With 201 points, an index of 201
                    // passes here and FreqToProgram later pulls it back to 200. An equal value
                    // changes nothing and raises no event; a new value is stored first and then
                    // announced, so subscribers read the new frequency.
                    if((value >= 0) && (value <= NumPoints))
                    {
                        if (value != freqIndex)
                        {
                            freqIndex = value;
                            InformChangeInProgramFreq();
                        }
                    }
                    else
                    { 
                        // Anything below 0 or above NumPoints raises a VNAArgumentException marked
                        // ParameterOutOfRange and leaves freqIndex unchanged.
                        VNAArgumentException ex = new VNAArgumentException(ExceptionEnum.ParameterOutOfRange, "Index not within range.", "Out of range.");
                        throw ex;
                    }
                }
                catch (VNAArgumentException ex)
                {
                    throw ex;
                }
            }
        }

        public int FreqIndex
        {
            get
            {
                return FreqIndexUsed;
            }

            set
            {
                try
                {
                    // FreqIndexUsed does the range check and raises the frequency event. An
                    // out-of-range value throws there, so the index event below is skipped.
                    FreqIndexUsed = value;
                    if (freqIndexToProgramChangeHandler != null)
                    {
                        // Fires even when the value equals the current index, unlike
                        // FreqToProgramChange.
                        freqIndexToProgramChangeHandler(this, new OneParamEventArg<int>(FreqIndex));
                    }
                }
                catch (VNAArgumentException ex)
                {
                    throw ex;
                }
            }
        }
     
        /// <summary>
        /// Created empty in the constructor and replaced only by internal code. The hardware read
        /// and write paths decode into, and pack from, whichever instance is current.
        /// </summary>
        public ITSFreqTable FreqTable
        {
            get
            {
                return freqTable;
            }
            internal set
            {
                freqTable = value;
            }
        }

        /// <summary>
        /// Start and stop frequencies pass straight through to the active action object's linear
        /// sweep, with no caching here.
        /// </summary>
        public double StartFreq
        {
            get
            {
                return ActionClass.ChannelComponents.LinearFrequencySweep.Frequency.StartFreq;
            }
            set
            {
                ActionClass.ChannelComponents.LinearFrequencySweep.Frequency.StartFreq = value;
            }
        }

        public double StopFreq
        {
            get
            {
                return ActionClass.ChannelComponents.LinearFrequencySweep.Frequency.StopFreq;
            }
            set
            {
                ActionClass.ChannelComponents.LinearFrequencySweep.Frequency.StopFreq = value;
            }
        }

        public int NumPoints
        {
            get
            {
                // The getter returns the action object's Datapoints. The setter writes either the
                // CW point count or the swept point count, depending on the CW state at that
                // moment.
                return ActionClass.Datapoints;
            }

            set
            {
                if (CwModeIsOn)
                {
                    ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.NumPoints = value;
                }
                else
                {
                    ActionClass.ChannelComponents.LinearFrequencySweep.Frequency.NumPoints = value;
                }
            }
        }

        /// <summary>
        /// Count of per-point tables: one in CW mode, otherwise the swept point count, e.g. 101 for
        /// a 101-point sweep.
        /// </summary>
        private int GetNumberOfFreqTable()
        {
            if (CwModeIsOn)
                return 1;
            return ActionClass.ChannelComponents.LinearFrequencySweep.Frequency.NumPoints;
        }

        /// <summary>
        /// List of ALL frequency points
        /// </summary>
        private collectI FreqList
        {
            get
            {
                return ActionClass.ChannelComponents.FrequencyList;
            }
        }

        /// <summary>
        /// List of frequency indexes to actually sweep over
        /// </summary>
        private List<int> FreqIndexList
        {
            get
            {
                return ActionClass.ChannelComponents.FrequencyIndexes;
            }
        }

        /// <summary>
        /// Evaluates FreqToProgram while raising. That read can move an index equal to NumPoints
        /// down to NumPoints - 1, which raises its own events before this one completes.
        /// </summary>
        public void InformChangeInProgramFreq()
        {
            if (freqToProgramChangeHandler != null)
            {
                freqToProgramChangeHandler(this, new OneParamEventArg<double>(FreqToProgram));
            }
        }

        public double FreqToProgram
        {
            get
            {
                // An index at NumPoints, which the setter allows, is moved to the last point
                // through FreqIndex, and that raises both change events. The lookup then maps the
                // point through FreqIndexList into FreqList: with FreqIndexList [0, 2, 4] and
                // index 1, the frequency returned is FreqList[2].
                if (FreqIndexUsed >= NumPoints)
                {
                    FreqIndex = NumPoints - 1;
                }
                return FreqList[FreqIndexList[FreqIndexUsed]];
            }
            set
            {
                // Snaps the requested frequency to the nearest point that
                // ActionHelper.FindClosestValue finds over the same two lists. The FreqIndexUsed
                // setter already notifies on a change, and the comparison with the saved index
                // notifies again, so a changed index produces two FreqToProgramChange calls.
                int findex = FreqIndexUsed;
                FreqIndexUsed = ActionHelper.FindClosestValue(value, ActionClass.ChannelComponents.CwMode.IsCwOn, false, FreqList, FreqIndexList);
                if (FreqIndexUsed != findex)
                {
                    InformChangeInProgramFreq();
                }
            }
        }

        /// <summary>
        /// Passes the flag straight to the device when one exists; without a device the call has no
        /// effect.
        /// </summary>
        public void SetTunningMode(bool arg)
        {
            if (this.mobius2 != null)
            {
                mobius2.SetTunningMode(arg);
            }
        }

        /// <summary>
        /// Each SetTSTo...Mode method sets one DSP action flag and then calls SettingChanges, so
        /// the flag is already on when SettingChanges runs. Only the source-VCO variant catches and
        /// logs errors; the others let them reach the caller.
        /// </summary>
        public void SetTSToDefaultMode()
        {
            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendTBSDefault);
            ActionClass.SettingChanges();
        }

        public void SetTSToSrcVCOTuningMode()
        {
            try
            {
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendTBSSrcVCOTunning);
                ActionClass.SettingChanges();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in SetTSToSrcVCOTuningMode.", e);
            }
        }

        public void SetTSToLOVCOTuningMode()
        {
            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendTBSLOVCOTunning);
            ActionClass.SettingChanges();
        }

        public void SetTSToRefVCOTuningMode()
        {
            ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPSendTBSRefVCOTunning);
            ActionClass.SettingChanges();
        }

        /// <summary>
        /// Reached through Parent, so Parent must be set before any member that touches SysCtrl or
        /// ActionClass is used.
        /// </summary>
        public SystemControl SysCtrl
        {
            get
            {
                return Parent.SysCtrl;
            }
        }

        /// <summary>
        /// Stops the sweep before starting frequency programming. StopSweep sits outside the try,
        /// so its failures propagate, while a failure in StartTSProgFreq is logged and returns
        /// false. The method also returns false when no device is present.
        /// </summary>
        public bool SetTSToHWProgFreqMode()
        {
            bool ret = false;

            if (mobius2 != null)
            {
                mobius2.StopSweep();
                try
                {
                    ret = mobius2.StartTSProgFreq();
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": SetTSToHWProgFreqMode in the TSFreqTableControl.cs");
                }
            }

            return ret;
        }

        public bool SetTSToReadHWProgMode()
        {
            // Read data from the hardware.

            if (mobius2 != null)
            {
                // Clears the three control words left in the shared buffer by an earlier write, so
                // bits from a previous send are not carried over into this decode.
                FreqInfo.VNA1ControlRegister = 0;
                FreqInfo.VNA2ControlRegister = 0;
                FreqInfo.VNA3ControlRegister = 0;

                mobius2.StopSweep();
                try
                {
                    // Only a true result from the device is decoded into FreqTable. A false result
                    // or an exception (which is logged) returns false.
                    if (mobius2.GetTSProgFreqInfo(ref FreqInfo))
                    {
                        AssignFreqTable2Read(ref FreqInfo, FreqTable);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": SetTSToReadHWProgMode in TSFreqTableControl");
                }
            }
            return false;
        }

        /// <summary>
        /// Inverse of AssignFreqTable2Write: for each flag it tests the same bit that the write
        /// side sets, so a write followed by a read gives back the same flags. For example, VNA1 =
        /// 0x1010 has bits 4 and 12 set, so EnableOUTGT4G and EnableDBLR_EN become true and every
        /// other VNA1 flag false. The bits the write side forces on (9 and 10 of VNA1, 13 to 15 of
        /// VNA2) map to no flag and are ignored.
        /// </summary>
        private void AssignFreqTable2Read(ref DebugParameterStruct FreqInfo, ITSFreqTable table)
        {
            if ((FreqInfo.VNA1ControlRegister & 16) > 0)
            { table.EnableOUTGT4G = true; }
            else { table.EnableOUTGT4G = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x800) > 0)
            { table.EnablePLLDAC_SH_LO = true; }
            else { table.EnablePLLDAC_SH_LO = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x1000) > 0)
            { table.EnableDBLR_EN = true; }
            else { table.EnableDBLR_EN = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x2000) > 0)
            { table.EnableOUTGT1pt5G = true; }
            else { table.EnableOUTGT1pt5G = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x4000) > 0)
            { table.EnableHIPWR_EN = true; }
            else { table.EnableHIPWR_EN = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x8000) > 0)
            { table.EnableMEDPWR_EN = true; }
            else { table.EnableMEDPWR_EN = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x10000) > 0)
            { table.EnableDIVA_EN = true; }
            else { table.EnableDIVA_EN = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x20000) > 0)
            { table.EnableDIVA_SW1 = true; }
            else { table.EnableDIVA_SW1 = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x40000) > 0)
            { table.EnableDIVB_EN = true; }
            else { table.EnableDIVB_EN = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x80000) > 0)
            { table.EnableDIVB_SW1 = true; }
            else { table.EnableDIVB_SW1 = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x100000) > 0)
            { table.EnableDIV1_DIS = true; }
            else { table.EnableDIV1_DIS = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x200000) > 0)
            { table.EnableDIVC_EN = true; }
            else { table.EnableDIVC_EN = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x10000000) > 0)
            { table.EnableREF_TUNE_SEL1 = true; }
            else { table.EnableREF_TUNE_SEL1 = false; }

            if ((FreqInfo.VNA1ControlRegister & 0x20000000) > 0)
            { table.EnablePLLDAC_SH_RF = true; }
            else { table.EnablePLLDAC_SH_RF = false; }

            //VNA2

            if ((FreqInfo.VNA2ControlRegister & 1) > 0)
            { table.EnableA1B_10DB_L = true; }
            else { table.EnableA1B_10DB_L = false; }

            if ((FreqInfo.VNA2ControlRegister & 2) > 0)
            { table.EnableA1B_20DB_L = true; }
            else { table.EnableA1B_20DB_L = false; }

            if ((FreqInfo.VNA2ControlRegister & 8) > 0)
            { table.EnableB2_30DB_SEL = true; }
            else { table.EnableB2_30DB_SEL = false; }

            if ((FreqInfo.VNA2ControlRegister & 32) > 0)
            { table.EnableB1_SEL = true; }
            else { table.EnableB1_SEL = false; }

            if ((FreqInfo.VNA2ControlRegister & 64) > 0)
            { table.EnableB2_SEL = true; }
            else { table.EnableB2_SEL = false; }

            if ((FreqInfo.VNA2ControlRegister & 0x200) > 0)
            { table.EnableB1_B_10DB_L = true; }
            else { table.EnableB1_B_10DB_L = false; }

            if ((FreqInfo.VNA2ControlRegister & 0x400) > 0)
            { table.EnableB1_B_20DB_L = true; }
            else { table.EnableB1_B_20DB_L = false; }

            if ((FreqInfo.VNA2ControlRegister & 0x800) > 0)
            { table.EnableB2_B_10DB_L = true; }
            else { table.EnableB2_B_10DB_L = false; }

            if ((FreqInfo.VNA2ControlRegister & 0x1000) > 0)
            { table.EnableB2_B_20DB_L = true; }
            else { table.EnableB2_B_20DB_L = false; }

            if ((FreqInfo.VNA2ControlRegister & 0x10000) > 0)
            { table.EnableB1_30DB_SEL = true; }
            else { table.EnableB1_30DB_SEL = false; }

            // VNA3

            if ((FreqInfo.VNA3ControlRegister & 1) > 0)
            { table.EnableREF_TUNE_SEL0 = true; }
            else { table.EnableREF_TUNE_SEL0 = false; }

            if ((FreqInfo.VNA3ControlRegister & 32) > 0)
            { table.EnableA1_30DB_SEL = true; }
            else { table.EnableA1_30DB_SEL = false; }

            if ((FreqInfo.VNA3ControlRegister & 128) > 0)
            { table.EnableA1_SEL = true; }
            else { table.EnableA1_SEL = false; }

            // DWORD values

            table.SrcPLLReg0 = FreqInfo.RFProgrammingData[0];
            table.SrcPLLReg1 = FreqInfo.RFProgrammingData[1];
            table.SrcPLLReg2 = FreqInfo.RFProgrammingData[2];
            table.SrcPLLReg3 = FreqInfo.RFProgrammingData[3];
            table.SrcPLLReg4 = FreqInfo.RFProgrammingData[4];
            table.SrcPLLReg5 = FreqInfo.RFProgrammingData[5];
            table.SrcPLLReg6 = FreqInfo.RFProgrammingData[6];
            table.SrcPLLReg7 = FreqInfo.RFProgrammingData[7];
            
            // LO words follow the same 0 to 7 layout as the source words above. If the device call
            // left an array shorter than eight entries, these copies throw
            // IndexOutOfRangeException, which the caller's catch logs after the earlier fields
            // have already been assigned.
            table.LOPLLReg0 = FreqInfo.LOProgrammingData[0];
            table.LOPLLReg1 = FreqInfo.LOProgrammingData[1];
            table.LOPLLReg2 = FreqInfo.LOProgrammingData[2];
            table.LOPLLReg3 = FreqInfo.LOProgrammingData[3];
            table.LOPLLReg4 = FreqInfo.LOProgrammingData[4];
            table.LOPLLReg5 = FreqInfo.LOProgrammingData[5];
            table.LOPLLReg6 = FreqInfo.LOProgrammingData[6];
            table.LOPLLReg7 = FreqInfo.LOProgrammingData[7];

            // Attenuator, DAC and divider settings map one to one between buffer fields and table
            // fields.
            table.SrcOuputAttenVal = FreqInfo.Attenuator;
            table.SrcPreesterDACVal = FreqInfo.RFPresteerDAC;
            table.LOPreesterDACVal = FreqInfo.LOPresteerDAC;
            table.A1IFDACVal = FreqInfo.A1A2BIFLevelDAC;
            table.B1IFDACVal = FreqInfo.B1A1BIFLevelDAC;
            table.B2IFDACVal = FreqInfo.B2A2BIFLevelDAC;
            table.RefPretuneDACVal = FreqInfo.RefVCXOPresteerDac;
            table.SrcPLDDivVal = FreqInfo.RFDividerBits;
            table.LOPLDDivVal = FreqInfo.LODividerBits;
        }

        /// <summary>
        /// Packs FreqTable into the shared buffer after stopping the sweep, then sends it. Packing
        /// runs outside the try, so only a failing send is logged and turned into false.
        /// </summary>
        public bool SetTSToWriteHWProgMode()
        {
            bool ret = false;

            if (mobius2 != null)
            {
                mobius2.StopSweep();
                AssignFreqTable2Write(ref FreqInfo, FreqTable);
                try
                {
                    ret = mobius2.SendTSProgFreqInfo(ref FreqInfo);
                }
                catch (Exception ex)
                {
                    MtELWrapper.WriteErrorToEventLog(ex.Message + ": SetTSToWriteHWProgMode in TSFreqTableControl");
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the three control words from zero on each call, so a flag cleared in the table
        /// clears its bit rather than keeping one from an earlier send. With only EnableOUTGT4G
        /// set, VNA1 comes out as 0x10 | 0x200 | 0x400 = 0x610, and VNA2 with no flags set is
        /// 0xE000 from its three fixed bits.
        /// </summary>
        private void AssignFreqTable2Write(ref DebugParameterStruct FreqInfo, ITSFreqTable table)
        {
            // To initialize all bits to false for all registers.
            FreqInfo.VNA1ControlRegister = 0x0;

            // To set bit to 1.
            if (table.EnableOUTGT4G)  // Bit 4, OUtpUT Gate To 4G
            {
                // Each set flag ORs in 2 to the power n. Math.Pow is exact for these small
                // exponents, so the converted value equals 1 << n and the 0xFFFFFFFF mask leaves
                // it unchanged.
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 4)) & 0xFFFFFFFF);
            }
            if (table.EnablePLLDAC_SH_LO)    // Bit 11, PLL LO portion of the DAC SH
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 11)) & 0xFFFFFFFF);
            }
            if (table.EnableDBLR_EN)    // Bit 12, Double (LO) En
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 12)) & 0xFFFFFFFF);
            }
            if (table.EnableOUTGT1pt5G)    // Bit 13, OUTput GaTe To 1G/1.5G
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 13)) & 0xFFFFFFFF);
            }
            if (table.EnableHIPWR_EN)    // Bit 14
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 14)) & 0xFFFFFFFF);
            }
            if (table.EnableMEDPWR_EN)    // Bit 15
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 15)) & 0xFFFFFFFF);
            }
            if (table.EnableDIVA_EN)    // Bit 16
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 16)) & 0xFFFFFFFF);
            }
            if (table.EnableDIVA_SW1)    // Bit 17
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 17)) & 0xFFFFFFFF);
            }
            if (table.EnableDIVB_EN)    // Bit 18
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 18)) & 0xFFFFFFFF);
            }
            if (table.EnableDIVB_SW1)    // Bit 19
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 19)) & 0xFFFFFFFF);
            }
            if (table.EnableDIV1_DIS)    // Bit 20, /1 divider diseable
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 20)) & 0xFFFFFFFF);
            }
            if (table.EnableDIVC_EN)    // Bit 21
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 21)) & 0xFFFFFFFF);
            }
            if (table.EnableREF_TUNE_SEL1)    // Bit 28
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 28)) & 0xFFFFFFFF);
            }
            if (table.EnablePLLDAC_SH_RF)    // Bit 29
            {
                FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 29)) & 0xFFFFFFFF);
            }


            // Bits 9 and 10 are always set.
            FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 9)) & 0xFFFFFFFF);    // Bit 9
            FreqInfo.VNA1ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 10)) & 0xFFFFFFFF);    // Bit 10

            //VNA2

            // To initialize all bits to false for all registers.
            FreqInfo.VNA2ControlRegister = 0x0;

            // To set bit to 1.
            if (table.EnableA1B_10DB_L)    // Bit 0, A1B_10DB_L
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 0)) & 0xFFFFFFFF);
            }
            if (table.EnableA1B_20DB_L)    // Bit 1, A1B_20DB_L
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 1)) & 0xFFFFFFFF);
            }
            if (table.EnableB2_30DB_SEL)    // Bit 3, B2_30DB_SEL
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 3)) & 0xFFFFFFFF);
            }
            if (table.EnableB1_SEL)    // Bit 5, B1_SEL
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 5)) & 0xFFFFFFFF);
            }
            if (table.EnableB2_SEL)    // Bit 6, B2_SEL
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 6)) & 0xFFFFFFFF);
            }
            if (table.EnableB1_B_10DB_L)    // Bit 9, B1_B_10DB_L
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 9)) & 0xFFFFFFFF);
            }
            if (table.EnableB1_B_20DB_L)    // Bit 10, B1_B_20DB_L
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 10)) & 0xFFFFFFFF);
            }
            if (table.EnableB2_B_10DB_L)    // Bit 11, B2_B_10DB_L
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 11)) & 0xFFFFFFFF);
            }
            if (table.EnableB2_B_20DB_L)    // Bit 12, B2_B_20DB_L
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 12)) & 0xFFFFFFFF);
            }
            if (table.EnableB1_30DB_SEL)    // Bit 16, B1_30DB_SEL
            {
                FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 16)) & 0xFFFFFFFF);
            }

            // Bits 13 to 15 are always set.
            FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 13)) & 0xFFFFFFFF);    // Bit 13
            FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 14)) & 0xFFFFFFFF);    // Bit 14
            FreqInfo.VNA2ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 15)) & 0xFFFFFFFF);    // Bit 15

            //VNA3

            // To initialize all bits to false for all registers.
            FreqInfo.VNA3ControlRegister = 0x0;

            // To set bit to 1.
            if (table.EnableREF_TUNE_SEL0)    // Bit 0, REF_TUNE_SEL0
            {
                FreqInfo.VNA3ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 0)) & 0xFFFFFFFF);
            }
            if (table.EnableA1_30DB_SEL)    // Bit 5, A1_30DB_SEL
            {
                FreqInfo.VNA3ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 5)) & 0xFFFFFFFF);
            }
            if (table.EnableA1_SEL)    // Bit 7, A1_SEL
            {
                FreqInfo.VNA3ControlRegister |= (Convert.ToUInt32(Math.Pow(2, 7)) & 0xFFFFFFFF);
            }


            // DWORD values

            FreqInfo.RFProgrammingData[0] = table.SrcPLLReg0;
            FreqInfo.RFProgrammingData[1] = table.SrcPLLReg1;
            FreqInfo.RFProgrammingData[2] = table.SrcPLLReg2;
            FreqInfo.RFProgrammingData[3] = table.SrcPLLReg3;
            FreqInfo.RFProgrammingData[4] = table.SrcPLLReg4;
            FreqInfo.RFProgrammingData[5] = table.SrcPLLReg5;
            FreqInfo.RFProgrammingData[6] = table.SrcPLLReg6;
            FreqInfo.RFProgrammingData[7] = table.SrcPLLReg7;

            // LO words go into the existing array position by position, like the source words
            // above, so the arrays allocated in the constructor carry the data to
            // SendTSProgFreqInfo.
            FreqInfo.LOProgrammingData[0] = table.LOPLLReg0;
            FreqInfo.LOProgrammingData[1] = table.LOPLLReg1;
            FreqInfo.LOProgrammingData[2] = table.LOPLLReg2;
            FreqInfo.LOProgrammingData[3] = table.LOPLLReg3;
            FreqInfo.LOProgrammingData[4] = table.LOPLLReg4;
            FreqInfo.LOProgrammingData[5] = table.LOPLLReg5;
            FreqInfo.LOProgrammingData[6] = table.LOPLLReg6;
            FreqInfo.LOProgrammingData[7] = table.LOPLLReg7;

            FreqInfo.Attenuator = table.SrcOuputAttenVal;
            FreqInfo.RFPresteerDAC = table.SrcPreesterDACVal;
            FreqInfo.LOPresteerDAC = table.LOPreesterDACVal;
            FreqInfo.A1A2BIFLevelDAC = table.A1IFDACVal;
            FreqInfo.B1A1BIFLevelDAC = table.B1IFDACVal;
            FreqInfo.B2A2BIFLevelDAC = table.B2IFDACVal;
            FreqInfo.RefVCXOPresteerDac = table.RefPretuneDACVal;
            FreqInfo.RFDividerBits = table.SrcPLDDivVal;
            FreqInfo.LODividerBits = table.LOPLDDivVal;
        }

        /// <summary>
        /// Enters table control and makes sure the channel is held before the
        /// SendTBSFreqTableConfig flag is raised and SettingChanges is called. Any exception along
        /// the way is logged and turns the result into false; otherwise the result is true.
        /// </summary>
        public bool WriteIndividualFreqTableToHardware()
        {
            bool ret = true;
            try
            {
                EnsureCorrectMode();
                ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendTBSFreqTableConfig);
                ActionClass.SettingChanges();
            }
            catch (Exception e)
            {
                ret = false;
                MtELWrapper.WriteErrorToEventLog("Error in WriteTableToHardware.", e);
            }

            return ret;
        }

        /// <summary>
        /// True only when channel 1's hold function is exactly Hold; any other function counts as
        /// not held.
        /// </summary>
        private bool IsTSChannelOnHold()
        {
            if (TSChannelHold.Function == HoldFunctionEnum.Hold)
            {
                return true;
            }
            return false;
        }

        private IHold TSChannelHold
        {
            get
            {
                return SysCtrl.HoldSetup[ChannelEnum.Channel1];
            }
        }

        /// <summary>
        /// Entering table control already puts the system on hold. The second check covers a call
        /// where control mode was already on but the channel has since left hold.
        /// </summary>
        private void EnsureCorrectMode()
        {
            if (!InFreqTableControl)
                InFreqTableControl = true;

            if (!IsTSChannelOnHold())
                Parent.PutSystemOnHold(true);
        }
  
        public bool InFreqTableControl
        {
            get
            {
                return inFreqTableControlMode;
            }
            set
            {
                // Acts only on a real change. On entry, the current hold state is saved to
                // IsInHold before the system is held, the index is reset if CW is on, and the CW
                // handler is attached. On exit, the handler is detached; this works with a new
                // delegate because delegates for the same method and target compare equal.
                // PutSystemOnHold then gets the saved state, so a channel that was free on entry
                // is released and one already held stays held.
                if (value != inFreqTableControlMode)
                {
                    bool prevmode = false;
                    if (value == true)
                    {
                        IsInHold = IsTSChannelOnHold();
                        CheckIndexInCaseOfCwMode();
                        ActionClass.ChannelComponents.CwMode.CwModeEvent += new EventHandler<ThreeParamEventArgs<bool>>(CwMode_CwModeEvent);
                        prevmode = true;
                    }
                    else
                    {
                        prevmode = this.IsInHold;
                        ActionClass.ChannelComponents.CwMode.CwModeEvent -= new EventHandler<ThreeParamEventArgs<bool>>(CwMode_CwModeEvent);
                    }
                    inFreqTableControlMode = value;
                    Parent.PutSystemOnHold(prevmode);
                }
            }
        }
    
        /// <summary>
        /// Starts at 1; only internal code can set it.
        /// </summary>
        public int LastReadIndex
        {
            get
            {
                return lastReadFreqIndex;
            }

            internal set
            {
                if (lastReadFreqIndex != value)
                {
                    lastReadFreqIndex = value;
                }
            }
        }

        /// <summary>
        /// Raised only while allowCallToUpdate is true and at least one subscriber is attached.
        /// </summary>
        public void InformToUpdate()
        {
            if ((this.allowCallToUpdate == true) &&
                updateAllFreqTableHandler != null)
            {
                updateAllFreqTableHandler(this, null);
            }
        }


        #region xml

        /// <summary>
        /// These readers expect r to sit on an element start. They use ReadElementContentAs*, which
        /// reads the text content and moves past the end element; text that does not parse as the
        /// requested type throws.
        /// </summary>
        private double GetDoubleValueFromXML(XmlReader r)
        {
            return r.ReadElementContentAsDouble();
        }

        private int GetIntValueFromXML(XmlReader r)
        {
            return r.ReadElementContentAsInt();
        }

        /// <summary>
        /// Reads the element as an int before converting. Values above int.MaxValue therefore fail
        /// to parse, and negative values make Convert.ToUInt32 throw OverflowException.
        /// </summary>
        private uint GetUIntValueFromXML(XmlReader r)
        {
            return Convert.ToUInt32(r.ReadElementContentAsInt());
        }

        /// <summary>
        /// r already move to a Element start
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private bool GetBooleanValueFromXML(XmlReader r)
        {
            return r.ReadElementContentAsBoolean();
        }

        /// <summary>
        /// Same two-step lookup as FreqToProgram but without its clamp, so an index equal to
        /// FreqIndexList.Count throws ArgumentOutOfRangeException.
        /// </summary>
        private double GetFrequency(int index)
        {
            return FreqList[FreqIndexList[index]];
        }
        #endregion

        #region Load and Save Files

        public bool LoadEntireFreqTableFileToHardware(string fileName)
        {
            bool ret = true;
            return ret;
        }

        public bool SaveEntireFreqTableToFile(String fileName)
        {
            bool ret = true;
            return ret;
        }

        public bool LoadIndividualFreqTableFileToHardware(string fileName)
        {
            bool ret = true;
            return ret;
        }

        #endregion
    }
}
