/*
 * Builds the ordered list of AutoCal characterization steps for the current box type, runs the
 * orientation-detection steps, remaps port connector ids between coax and microstrip, and
 * exchanges single-byte commands with the AutoCal box over a serial port. The orientation steps
 * bracket the measurement: AcPreOrientation saves sweep and CW settings and lowers the IF
 * bandwidth on the first inner step, and AcPostOrientation restores the bandwidth and classifies
 * orientation from ratios of measured S-parameter magnitudes. The serial routines that talk to the
 * box open the port with SerialOpen, send bytes through sendSerialByte (which reads back a
 * handshake byte and checks it against badshake), and close it again. They share the serial,
 * handshake, goodshake, switchtype and exx fields, and most of them return success at once in
 * simulation mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Rendalor.Calibration;
using System.Runtime.Serialization;
using System.Threading;
using CenterSpace.NMath.Core;
using AC_SerialIO;
using ObneTec.Utilities;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;
using ObneTec.PostProcessing;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    internal partial class RFCalAC : RFCalBase, IACCal, ISerializable
    {
        /// <summary>
        /// Fills doACSteps with the step sequence for ACBoxType: index 0 is always AcNoStep, the
        /// box-specific steps follow, and DoneAcSteps ends the list. numberACsteps counts the
        /// leading AcNoStep. For example, ACL3_3651 gives AcNoStep plus four steps, so
        /// numberACsteps is 5 and doACSteps[5] is DoneAcSteps. A 7190 box with useAutoSense gives 1
        /// + 5 + 14 = 20 entries, so the array needs at least 21 slots. An unlisted box type gives
        /// numberACsteps 1.
        /// </summary>
        private void setupACSteps()
        {
            int _i = 0;

            numberACsteps = 0;
            // Every slot is reset to AcTooMany so that entries past the terminator never keep
            // steps from an earlier box type.
            for (int z = 0; z < doACSteps.Length; z++)
                doACSteps[z] = ACCharSteps.AcTooMany;

            _i = 0;
            doACSteps[_i++] = ACCharSteps.AcNoStep;

            switch (ACBoxType)
            {
                case MTEnum.ACType.ACVELA_7190_ACBox:
                case MTEnum.ACType.ACVEGA_7550_ACBox:
                case MTEnum.ACType.ACWaveGuideBox:
                    {
                        // The five orientation steps come before all measurement steps, so
                        // ACBoxBackwards is decided before any port-specific step runs.
                        if (useAutoSense)
                        {
                            doACSteps[_i++] = ACCharSteps.AcPreOrient;
                            doACSteps[_i++] = ACCharSteps.AcOrient2;
                            doACSteps[_i++] = ACCharSteps.AcOrient3;
                            doACSteps[_i++] = ACCharSteps.AcOrient4;
                            doACSteps[_i++] = ACCharSteps.AcPostOrient;
                        }
                        doACSteps[_i++] = ACCharSteps.AcL1PortA;
                        doACSteps[_i++] = ACCharSteps.AcL1PortB;
                        doACSteps[_i++] = ACCharSteps.AcOPortA;
                        doACSteps[_i++] = ACCharSteps.AcOPortB;
                        doACSteps[_i++] = ACCharSteps.AcSPortA;
                        doACSteps[_i++] = ACCharSteps.AcSPortB;
                        doACSteps[_i++] = ACCharSteps.AcTxx;
                        doACSteps[_i++] = ACCharSteps.AcL2PortA;
                        doACSteps[_i++] = ACCharSteps.AcL2PortB;
                        doACSteps[_i++] = ACCharSteps.AcL3PortA;
                        doACSteps[_i++] = ACCharSteps.AcL3PortB;
                        doACSteps[_i++] = ACCharSteps.AcT2xx;
                        doACSteps[_i++] = ACCharSteps.AcT3xx;
                        doACSteps[_i++] = ACCharSteps.AcT4xx;
                        break;
                    }
                case MTEnum.ACType.ACVENUSTHRU_3650_ACBox:
                    {
                        doACSteps[_i++] = ACCharSteps.AcL1PortA;
                        doACSteps[_i++] = ACCharSteps.AcOPortA;
                        doACSteps[_i++] = ACCharSteps.AcSPortA;
                        doACSteps[_i++] = ACCharSteps.AcTxx;
                        doACSteps[_i++] = ACCharSteps.AcT4xx;
                        break;
                    }
                case MTEnum.ACType.ACL3_3651_ACBox:
                    {
                        doACSteps[_i++] = ACCharSteps.AcL1PortA;
                        doACSteps[_i++] = ACCharSteps.AcOPortA;
                        doACSteps[_i++] = ACCharSteps.AcSPortA;
                        doACSteps[_i++] = ACCharSteps.AcTxx;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }   // end switch
            // The terminator is written at index numberACsteps, one past the last real step.
            numberACsteps = _i;
            doACSteps[numberACsteps] = ACCharSteps.DoneAcSteps;
        }

        /// <summary>
        /// Acts only on the first inner step (InStepCount 0). It records the stop frequency, point
        /// count and CW settings in the save fields, then switches the channel to the SMALL IF
        /// bandwidth.
        /// </summary>
        public void AcPreOrientation()
        {
            if (InStepCount == 0)
            {
                saveStopFreq = ChannelComponents.FrequencySweep.StopFreq;
                saveNumPoints = ChannelComponents.FrequencySweep.NumPoints;
                saveCWFreq = ChannelComponents.CwMode.CwFrequency;
                saveCWMode = ChannelComponents.CwMode.IsCwOn;
                saveCWPoints = ChannelComponents.CwMode.NumPoints;
                // The IFBW change is applied by the following SettingChanges and Commit calls on
                // the channel's current application, in that order.
                CommonRFStructures.SysCtrl.ChannelCollection[(object)ChannelComponents.ChanNum].CurrentApplication.IFBW = MTEnum.IFBWEnum.SMALL;
                ActionClass.SettingChanges();
                CommonRFStructures.SysCtrl.ChannelCollection[(object)ChannelComponents.ChanNum].CurrentApplication.Commit();
                // The pause only runs once, after the settings are committed.
                System.Threading.Thread.Sleep(250);	// slow down overloading the hardware
            }
        }

        /// <summary>
        /// Waits until InStepCount reaches InStepTarget, then restores the IF bandwidth from
        /// saveIFBW and decides orientation. ACOrient1 clears ACBoxBackwards and ACOrient2 sets it.
        /// When the method returns normally the result is true. The indeterminate path sets
        /// loopcontrol to false but leaves by throwing.
        /// </summary>
        public bool AcPostOrientation()
        {
            MTEnum.ACOrient orientcheck;

            bool loopcontrol = true;

            if (InStepCount >= InStepTarget)
            {
                CommonRFStructures.SysCtrl.ChannelCollection[(object)ChannelComponents.ChanNum].CurrentApplication.IFBW = saveIFBW;
                ActionClass.SettingChanges();
                CommonRFStructures.SysCtrl.ChannelCollection[(object)ChannelComponents.ChanNum].CurrentApplication.Commit();

                // The orientation is tested only after the bandwidth is restored and committed.
                orientcheck = AcTestOrientation();
                if (orientcheck == MTEnum.ACOrient.ACOrient1) ACBoxBackwards = false;
                else if (orientcheck == MTEnum.ACOrient.ACOrient2) ACBoxBackwards = true;
                if (orientcheck == MTEnum.ACOrient.ACOrientIndeterminate)
                {
                    loopcontrol = false;
                    ACWriteGPIBMessage(isGpibControl, "Could not determine Autocal Box orientation");
                    accalstatus = MTEnum.ACEnum.ACaborted;
                    bool bJustThis = true;
                    // Under GPIB control bJustThis is false, so AbortCharacterization gets false.
                    // Otherwise it gets true.
                    if (isGpibControl) bJustThis = false;
                    AbortCharacterization(bJustThis);
                    // The aborted status, abort and event all happen before the exception is
                    // raised, so listeners see ACaborted even though the caller gets a
                    // VNASystemException.
                    ACSendEvent(MTEnum.ACEnum.ACaborted, 0);
                    throw new VNASystemException(ExceptionEnum.AUTOCAL_MODULE_ORIENTATION_INDETERMINATE, "Unable to determine AutoCal Module Orientation");
                }
                System.Threading.Thread.Sleep(250);	// slow down overloading the hardware
            }
            return loopcontrol;
        }

        /// <summary>
        /// Classifies orientation from the second point (index 1) of six measured arrays, so each
        /// array needs at least two points. Each value is reduced to its magnitude sqrt(re² + im²),
        /// and four magnitude ratios are compared against two limits. Example: with magnitudes 2
        /// for ms11F1, 1 for ms31F1, 1 for ms22F1, 1 for ms32F1, 2 for ms21F1 and 0.5 for ms12F1,
        /// the ratios are test11 = 2, test22 = 1, test21 = 1 and test12 = 2. That gives ACOrient1.
        /// </summary>
        public MTEnum.ACOrient AcTestOrientation()
        {
            MTEnum.ACOrient theorient = MTEnum.ACOrient.ACOrientIndeterminate;

            FloatComplex cs11F1 = sparam111[1];
            FloatComplex cs22F1 = sparam122[1];
            FloatComplex cs21F1 = sparam211[1];
            FloatComplex cs12F1 = sparam222[1];
            FloatComplex cs31F1 = sparam311[1];
            FloatComplex cs32F1 = sparam322[1];

            double ms11F1 = NMathFunctions.Sqrt((cs11F1.Real * cs11F1.Real) + (cs11F1.Imag * cs11F1.Imag));
            double ms22F1 = NMathFunctions.Sqrt((cs22F1.Real * cs22F1.Real) + (cs22F1.Imag * cs22F1.Imag));
            double ms21F1 = NMathFunctions.Sqrt((cs21F1.Real * cs21F1.Real) + (cs21F1.Imag * cs21F1.Imag));
            double ms12F1 = NMathFunctions.Sqrt((cs12F1.Real * cs12F1.Real) + (cs12F1.Imag * cs12F1.Imag));
            double ms31F1 = NMathFunctions.Sqrt((cs31F1.Real * cs31F1.Real) + (cs31F1.Imag * cs31F1.Imag));
            double ms32F1 = NMathFunctions.Sqrt((cs32F1.Real * cs32F1.Real) + (cs32F1.Imag * cs32F1.Imag));

            // casual empirical parameters
            double testlimit11 = 1.7782794;
            double testlimit12 = 1.1885022;

            // A zero divisor makes the ratio infinite or NaN. Every comparison with NaN is false,
            // so a NaN ratio ends as ACOrientIndeterminate.
            double test11 = ms11F1 / ms31F1;
            double test22 = ms22F1 / ms32F1;
            double test21 = ms11F1 / ms21F1;
            double test12 = ms22F1 / ms12F1;

            // ACOrient2 is the mirror of ACOrient1: the same four ratios with the two limits
            // swapped. Any mixed pattern falls through to indeterminate.
            if ((test11 >= testlimit11) && (test22 <= testlimit12) && (test21 <= testlimit12) && (test12 >= testlimit11)) theorient = MTEnum.ACOrient.ACOrient1;
            else if ((test11 <= testlimit12) && (test22 >= testlimit11) && (test21 >= testlimit11) && (test12 <= testlimit12)) theorient = MTEnum.ACOrient.ACOrient2;
            else theorient = MTEnum.ACOrient.ACOrientIndeterminate;

            return theorient;
        }

        #region IRFCalBase Members

        public IACCalPortCollection PortConnectors
        {
            get
            {
                return portConnectors;
            }
            set
            {
                portConnectors = value;
            }
        }

        /// <summary>
        /// Looks up the kit from the system cal kit store on every get, keyed by the current
        /// WaveGuideKitId.
        /// </summary>
        public IACWaveGuideKit WaveGuideParams
        {
            get
            {
                return CommonRFStructures.SysCtrl.CalKitAccess.ACWaveGuideKits[WaveGuideKitId];
            }
        }

        public CalKitConst.ACWaveGuideKitId WaveGuideKitId
        {
            get { return waveGuideKitId; }
            set { waveGuideKitId = value; }
        }

        #endregion

        #region RFCalBase Members

        public override ObneTec.MTEnum.LineType LineType
        {
            get
            {
                return base.LineType;
            }
            set
            {
                // The new value is stored in base.LineType and connectors are re-mapped for it.
                base.LineType = value;
                UpdateConnectors(base.LineType);
            }
        }

        /// <summary>
        /// Thru kit handling is the only setup done here, delegated to
        /// CheckAndSetThruCalKitForThruUpdate.
        /// </summary>
        public override void SetupCalKit(BaseCal cal)
        {
            CheckAndSetThruCalKitForThruUpdate(cal);

        }

        public override void CalKitDataIn(Rendalor.Calibration.BaseCal cal, ObneTec.MTEnum.CalPort calPort, ObneTec.MTEnum.PortNumberEnum port)
        {
        }

        /// <summary>
        /// Builds a new table on each call, with one collection for each of nine measurement types,
        /// each sized for numPorts. Any earlier table is replaced, not merged. The capacity of 9
        /// matches the nine entries.
        /// </summary>
        public override void CreateMeasurementCompletedTable(int numPorts)
        {
            MeasurementsCompleted = new Dictionary<ObneTec.MTEnum.CalMeasurementType, ICalMeasurementCollection>(9);
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.REFL_IN, new CalMeasurementCollection(MTEnum.CalMeasurementType.REFL_IN, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.REFL_OUT, new CalMeasurementCollection(MTEnum.CalMeasurementType.REFL_OUT, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.ISOLATION, new CalMeasurementCollection(MTEnum.CalMeasurementType.ISOLATION, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.TRANSMISSION, new CalMeasurementCollection(MTEnum.CalMeasurementType.TRANSMISSION, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.R2, new CalMeasurementCollection(MTEnum.CalMeasurementType.R2, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.Q1, new CalMeasurementCollection(MTEnum.CalMeasurementType.Q1, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.Q2, new CalMeasurementCollection(MTEnum.CalMeasurementType.Q2, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.Q3, new CalMeasurementCollection(MTEnum.CalMeasurementType.Q3, numPorts));
            MeasurementsCompleted.Add(MTEnum.CalMeasurementType.O, new CalMeasurementCollection(MTEnum.CalMeasurementType.O, numPorts));
        }

        /// <summary>
        /// Connector type values of 19 and above are treated as microstrip ids, and values below 19
        /// as coax ids. For each port in enumeration order (idx), the current id is saved in the
        /// array for its kind. If it is the wrong kind for the new line type, the id saved earlier
        /// for the other kind is swapped in. Example: port 0 holds 20 and coaxConnectorId[0] is 5.
        /// Switching to COAX stores 20 and sets 5, and switching back to MICROSTRIP stores 5 and
        /// restores 20. Both arrays need at least as many entries as there are ports.
        /// </summary>
        public override void UpdateConnectors(ObneTec.MTEnum.LineType type)
        {
            if (type == MTEnum.LineType.UNKNOWN) return;
            int idx = 0;
            foreach (IACCalPort port in PortConnectors)
            {
                // COAX_V1 is handled the same as COAX. Line types other than these and MICROSTRIP
                // leave the connector unchanged but still advance idx.
                if ((type == MTEnum.LineType.COAX) || (type == MTEnum.LineType.COAX_V1))
                {
                    if ((int)port.Connector.ConnectorType >= 19)
                    {
                        microstripConnectorId[idx] = port.Connector.ConnectorType;
                        port.Connector.ConnectorType = coaxConnectorId[idx];
                    }
                    else
                    {
                        coaxConnectorId[idx] = port.Connector.ConnectorType;
                    }
                }
                else if (type == MTEnum.LineType.MICROSTRIP)
                {
                    if ((int)port.Connector.ConnectorType < 19)
                    {
                        coaxConnectorId[idx] = port.Connector.ConnectorType;
                        port.Connector.ConnectorType = microstripConnectorId[idx];
                    }
                    else
                    {
                        microstripConnectorId[idx] = port.Connector.ConnectorType;
                    }
                }
                idx++;
            }
        }

        /// <summary>
        /// Returns the current CalType unchanged.
        /// </summary>
        public override ObneTec.MTEnum.CalType CheckAppropriateCalType()
        {
            ObneTec.MTEnum.CalType type = CalType;
            return type;
        }

        public override void SetupMicrostripParameter(BaseCal cal)
        {
        }

        public override void SetupWaiveGuideParameter(BaseCal cal)
        {
        }

        #endregion

        #region serial

        /// <summary>
        /// Outside simulation it always closes any existing port first, so a new AutoCalSerialPort
        /// is built on every call. C1 and TPC1 models open the named ACComPortName, and other
        /// models use the default constructor. The method either returns true or throws, and it
        /// leaves the port closed when it throws.
        /// </summary>
        public bool SerialOpen()
        {

            if (CommonRFStructures.SysCtrl.IsSimulationMode) return true;

            bool status = true;
            SerialClose();

            if (serial == null)
            {
                status = false;
                try
                {
                    if ((SysCtrl.NIVNAModel == MTEnum.NIVNAModel.C1) || (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.TPC1))
                    {
                        serial = new AutoCalSerialPort(ACComPortName);
                    }
                    else serial = new AutoCalSerialPort();

                    // quick "open" and low sleep, then see if the port is open
                    DateTime nowA = System.DateTime.Now;
                    DateTime nextA;
                    TimeSpan diffA;
                    do
                    {
                        serial.Open();
                        if (!serial.IsOpen) Thread.Sleep(0);
                        nextA = System.DateTime.Now;
                        diffA = nextA.Subtract(nowA);
                    } while ((serial.IsOpen == false) && diffA.TotalMilliseconds < 1000);

                    if (serial.IsOpen) status = true;
                    else
                    { // port not correctly opened within timeout
                        // A port that does not report IsOpen within the time limit is reported as
                        // in use.
                        throw new VNASystemException(ExceptionEnum.ACT_SERIAL_PORT_ALREADY_OPEN, "SerialPort In Use");
                    }

                }
                catch (Exception)
                {
                    status = false;
                    SerialClose();
                    throw;
                }
                finally
                {
                    if (!status)
                    {
                        SerialClose();
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Clearing serial makes the next SerialOpen construct a new port object.
        /// </summary>
        public void SerialClose()
        {

            if (CommonRFStructures.SysCtrl.IsSimulationMode) return;

            if (serial != null)
            {
                serial.Close();
                serial = null;
            }
        }

        /// <summary>
        /// Writes one byte (only the first of the two chars is sent), then reads one reply byte
        /// into handshake. Status is false if the write throws, if the read throws, or if the reply
        /// equals badshake, and the exception is kept in exx. The port must already be open.
        /// </summary>
        bool sendSerialByte(byte nb)
        {
            if (CommonRFStructures.SysCtrl.IsSimulationMode) return true;

            bool status = false;
            char[] byteCommand = new char[2];
            byteCommand[0] = (char)nb;

            try
            {
                serial.Write(byteCommand, 0, 1);
                status = true;
            }
            catch (Exception ex)
            {
                status = false;
                exx = ex;
            }
            finally
            {
                if (status)
                {
                    try
                    {
                        nb = (byte)serial.ReadChar();
                    }
                    catch (Exception ex)
                    {
                        status = false;
                        exx = ex;
                    }
                    finally
                    {
                        // If ReadChar threw, nb still holds the byte that was sent, so handshake
                        // is set to that byte.
                        handshake = nb;
                        if (handshake == badshake)
                            status = false;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Sends the command one byte at a time and stops at the first byte that fails. An empty
        /// string returns true. Each char is cast to byte, so only its low 8 bits are sent. The
        /// port must already be open.
        /// </summary>
        bool sendSerialCommand(string cmd)
        {
            if (CommonRFStructures.SysCtrl.IsSimulationMode) return true;
            bool status = false;
            int n = cmd.Length;
            int i = 0;

            for (i = 0, status = true; (i < n) && (status != false); i++)
                status = sendSerialByte((byte)cmd[i]);
            return status;
        }

        /// <summary>
        /// Reads count single characters and returns them as an ASCII string. status is set false
        /// only when a read throws, and in that case the result is an empty string. A count of 0
        /// returns an empty string with status true.
        /// </summary>
        string readSerialString(int count, ref bool status)
        {
            status = true;
            int j = 0;
            byte b = 0;
            byte[] bs = new byte[count];
            string s = "";
            if (count > 0)
            {
                try
                {
                    for (j = 0; (j < count) && (status != false); j++)
                    {
                        b = (byte)serial.ReadChar();
                        bs[j] = b;
                    }
                }
                catch (Exception ex)
                {
                    status = false;
                    exx = ex;
                }
                finally
                {
                    if (j > 0)
                    {
                        if (status)
                        {
                            s = System.Text.Encoding.ASCII.GetString(bs).Substring(0, j);
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Opens the port and writes the escape byte 0x1b. It then waits sleeptime ms before
        /// reading one reply byte into handshake, which is checked against badshake. The port is
        /// closed on both success and failure.
        /// </summary>
        public bool sendResetCommand()
        {
            if (CommonRFStructures.SysCtrl.IsSimulationMode) return true;
            byte b = 0;
            bool status = false;
            char[] comm = new char[2];
            comm[0] = (char)(0x1b);
            // If SerialOpen throws, the exception leaves this method and the final SerialClose is
            // not reached here.
            status = SerialOpen();
            if (status)
            {
                status = false;
                try
                {
                    serial.Write(comm, 0, 1);
                    status = true;
                }
                catch (Exception ex)
                {
                    status = false;
                    exx = ex;
                }
                finally
                {
                    if (status)
                    {
                        Thread.Sleep(sleeptime);
                        try
                        {
                            b = (byte)serial.ReadChar();
                        }
                        catch (Exception ex)
                        {
                            status = false;
                            exx = ex;
                        }
                        finally
                        {
                            handshake = b;
                            if (handshake == badshake)
                                status = false;
                        }
                    }
                }
            }
            SerialClose();
            return status;
        }

        /// <summary>
        /// Sends 't' and reads one more byte. On success, goodshake takes the reply to 't' and
        /// switchtype takes that extra byte. Only failed sends count toward the 16 attempts, and a
        /// failed read retries without counting. On failure goodshake is 0 and switchtype is -1,
        /// and the method returns goodshake.
        /// </summary>
        public int getHandShake()
        {
            bool shakestatus;
            int i = 0;
            string s = "";

            shakestatus = SerialOpen();
            if (shakestatus)
            {
                for (i = 0, shakestatus = false; (i < 16) && (!shakestatus); )
                {
                    shakestatus = sendSerialByte((byte)'t');
                    if (shakestatus)
                    {
                        s = readSerialString(1, ref shakestatus);
                        if (shakestatus)
                        {
                            goodshake = handshake;
                            switchtype = s[0];
                        }
                    }
                    else i++;
                }
            }
            SerialClose();
            if (!shakestatus)
            {
                goodshake = 0;
                switchtype = -1;
            }
            return goodshake;
        }

        /// <summary>
        /// Runs the same 't' exchange and failure rules as getHandShake, but returns switchtype, or
        /// -1 on failure.
        /// </summary>
        public int getSwitchType()
        {
            bool shakestatus;
            int i = 0;
            string s = "";
            shakestatus = SerialOpen();
            if (shakestatus)
            {
                for (i = 0, shakestatus = false; (i < 16) && (!shakestatus); )
                {
                    shakestatus = sendSerialByte((byte)'t');
                    if (shakestatus)
                    {
                        s = readSerialString(1, ref shakestatus);
                        if (shakestatus)
                        {
                            goodshake = handshake;
                            switchtype = s[0];
                        }
                    }
                    else i++;
                }
            }
            SerialClose();
            if (!shakestatus)
            {
                goodshake = 0;
                switchtype = -1;
            }
            return switchtype;
        }

        /// <summary>
        /// Sends '#' and reads eight characters as the serial number, returning an empty string on
        /// failure. A successful exchange also overwrites goodshake and sets switchtype from the
        /// first character read.
        /// </summary>
        public string getSerialNumber()
        {
            bool shakestatus;
            int i = 0;
            string s = "";

            shakestatus = SerialOpen();
            if (shakestatus)
            {
                for (i = 0, shakestatus = false; (i < 16) && (!shakestatus); )
                {
                    shakestatus = sendSerialByte((byte)'#');
                    if (shakestatus)
                    {
                        s = readSerialString(8, ref shakestatus);
                        if (shakestatus)
                        {
                            goodshake = handshake;
                            switchtype = s[0];
                        }
                    }
                    else i++;
                }
            }
            SerialClose();
            if (!shakestatus)
            {
                s = "";
            }
            return s;
        }

        /// <summary>
        /// Opens the port and makes up to 100 attempts to send the whole command, pausing 2 ms
        /// after each accepted byte. A failed byte makes the next attempt restart from the first
        /// character. After closing, a successful send waits sleeptime ms before returning true.
        /// </summary>
        private bool sendSwitchCommand(string cmd)
        {
            if (CommonRFStructures.SysCtrl.IsSimulationMode) return true;
            bool status = false;
            int n = cmd.Length;
            int i = 0;
            int p = 0;

            status = SerialOpen();
            if (status)
            {
                for (p = 0, status = false; (p < 100) && (status != true); p++)
                {
                    for (i = 0, status = true; (i < n) && (status != false); i++)
                    {
                        status = sendSerialByte((byte)cmd[i]);
                        if (status) Thread.Sleep(2);
                    }
                }
            }

            SerialClose();
            if (status) Thread.Sleep(sleeptime);
            else
            {
                if (CommonRFStructures.SysCtrl.IsSimulationMode) status = true;
            }
            return status;
        }

        #endregion

        #region IRFCalBase Members

        /// <summary>
        /// Returns the system-wide characterization object from SysCtrl, not a per-calibration
        /// instance.
        /// </summary>
        public ICharacterization Characterization
        {
            get { return CommonRFStructures.SysCtrl.Characterization; }
        }

        #endregion
    }


}
