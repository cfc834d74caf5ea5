/*
 * Drives the characterization of an automatic calibration module and feeds stored characterization
 * data into the base calibration. LoadupCharacterization reads a characterization file, then maps
 * the active ports to CalPort values and pushes load, open, short, thru or assurance data into
 * BaseCal, swapping left/right data when the box is flagged backwards. StartCharacterization
 * checks for an active twelve-term calibration, identifies the box over serial handshakes,
 * validates the sweep range against the box limits, saves display, power and IFBW state, and
 * starts step 1. AbortCharacterization undoes that state and deletes the temporary file. The calls
 * share the characterization field, ACCalCompleteAutoEvent and the doingcharacterization and
 * isGpibControl flags. The measurement overrides either forward to the base class or throw for
 * standards this calibration does not use.
 */
using System;
using System.IO;
using System.Threading;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Summary description for aCCal.
    /// </summary>
    internal partial class RFCalAC : RFCalBase, ObneTec.PostProcessing.Calibration.IACCal
    {
        /// <summary>
        /// I VIOLATED OO principles HERE .. its better not to be an array
        /// </summary>
        /// <param name="ePortNumEnum"> Port Number enum </param>
        /// <param name="ePort"> Element to be imputted into Cal Port. This element is a reference</param>
        private void GetPortsABForCharacterization(MTEnum.PortNumberEnum  ePortNumEnum, out MTEnum.CalPort ePort)
        {
            // An out parameter must be assigned on every path, so this default stands for any port
            // enum value that has no case below.
            ePort = MTEnum.CalPort.UNDEFINED;

            // Each case maps one port value to the CalPort member of the same port, for example
            // PORT_2 to CalPort.PORT_2. PORT_4 maps to the member spelled Port4.
            switch(ePortNumEnum) 
            {
                case MTEnum.PortNumberEnum.UNDEFINED0:
                    ePort = MTEnum.CalPort.UNDEFINED0;
                break;
                case MTEnum.PortNumberEnum.PORT_1:
                    ePort = MTEnum.CalPort.PORT_1;
                break;
                case MTEnum.PortNumberEnum.PORT_2:
                    ePort = MTEnum.CalPort.PORT_2;
                break;
                 case MTEnum.PortNumberEnum.PORT_3:
                    ePort = MTEnum.CalPort.PORT_3;
                break;
                case MTEnum.PortNumberEnum.PORT_4:
                    ePort = MTEnum.CalPort.Port4;
                break;
                
            }
        }

        /// <summary>
        ///  I VIOLATED OO Principles here when adding new elements Port Type enums 
        /// Should be made in a class not as hardcoded ones
        /// </summary>
        private void GetTransmissionPortsForCharacterization(MTEnum.TransmissionPort eTransmissionPort, out MTEnum.CalPort ePort)
        {
            // Any transmission pair without a case below, including an unset one, leaves the
            // result UNDEFINED.
            ePort = MTEnum.CalPort.UNDEFINED;

            // The mapping is one to one by port pair, for example PORT_23 to CalPort.PORT_23. The
            // six listed pairs cover every pairing of ports 1 to 4.
            switch (eTransmissionPort)
            {
                case MTEnum.TransmissionPort.PORT_12:
                    ePort = MTEnum.CalPort.PORT_12;
                break;
                case MTEnum.TransmissionPort.PORT_13:
                    ePort = MTEnum.CalPort.PORT_13;
                break;
                case MTEnum.TransmissionPort.PORT_14:
                    ePort = MTEnum.CalPort.PORT_14;
                break;
                case MTEnum.TransmissionPort.PORT_23:
                    ePort = MTEnum.CalPort.PORT_23;
                break;

                case MTEnum.TransmissionPort.PORT_24:
                    ePort = MTEnum.CalPort.PORT_24;
                break;
                case MTEnum.TransmissionPort.PORT_34:
                    ePort = MTEnum.CalPort.PORT_34;
                break;
            }
        }

        /// <summary>
        /// Load up a previous calibration from a file.
        /// </summary>
        /// <returns> true on success , false otherwise </returns>
        public bool LoadupCharacterization()
        {
            // The initial true is always overwritten by the file read or by the catch below.
            bool boret = true;

            // The shared characterization object is fetched again here on every load.
            // AbortCharacterization sets the field to null, so without this step the helpers below
            // could not read from it.
            this.characterization= (Characterization)(this.CommonRFStructures.SysCtrl.Characterization);

            try
            {
                // The read result alone decides whether anything is applied. A throw counts as
                // failure and is logged with the exception message.
                boret = this.characterization.readacd();
            }
            catch (Exception e)
            {
                boret = false;
                MtELWrapper.WriteErrorToEventLog("AutoCal: Error in loading characterization file : " + e.Message);
            }

            if (boret)
            {
                // This runs only after a successful read, and before the characterization arrays
                // are handed to BaseCal.
                this.BaseCal.interpTSFreq();
				
                try
                {
                    // A failure while applying the data is logged but leaves boret unchanged. The
                    // method can therefore return true even when the data was only partly applied.
                    this.SetCharacterizationData();
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("AutoCal: Error in loading up characterization data : " + e.Message);
                }
            }
            return boret;
        }

        /// <summary>
        /// Converts the stored port A, port B and active transmission pair to CalPort values, then
        /// chooses what to load. With the RESPONSE method it loads loads, open, short and thru
        /// data. Otherwise only a MULTIPORT_40 box loads assurance data, and any other combination
        /// loads nothing.
        /// </summary>
        private void SetCharacterizationData()
        {
            MTEnum.CalPort ePortA = MTEnum.CalPort.UNDEFINED;
            MTEnum.CalPort ePortB = MTEnum.CalPort.UNDEFINED;
            MTEnum.CalPort eTransmission = MTEnum.CalPort.UNDEFINED;

            this.GetPortsABForCharacterization(this.m_ePortA, out ePortA);
            this.GetPortsABForCharacterization(this.m_ePortB, out ePortB);
            this.GetTransmissionPortsForCharacterization(this.m_eActiveTransmissionPorts, out  eTransmission);

            // The method is checked before the box type, so a MULTIPORT_40 box in RESPONSE mode
            // gets the port and thru data but no assurances.
            if (calmethod == MTEnum.CalMethod.RESPONSE)
            {
                LoadCharacterizationForLoads(ePortA,ePortB);
                LoadCharacterizationForOpen(ePortA,ePortB);
                LoadCharacterizationForShort(ePortA,ePortB);
                LoadCharacterizationForThrus(eTransmission);
            }
            else if (this.ACBoxType == MTEnum.ACType.MULTIPORT_40)
            {
                this.LoadCharacterizationForAssurances();
            }
        }

        /// <summary>
        /// Sets three load standards per port. When the box is backwards, the R arrays go to port A
        /// and the L arrays to port B; otherwise L goes to A and R goes to B. Port B is set only
        /// when the cal mode is neither UNDEFINED nor REFLECTION, so a reflection-only cal fills
        /// port A alone.
        /// </summary>
        private void LoadCharacterizationForLoads(MTEnum.CalPort ePortA, MTEnum.CalPort ePortB)
        {
            if (this.ACBoxBackwards)
            {
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Load1S11A, ePortA, this.characterization.Load1R);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Load2S11A, ePortA, this.characterization.Load2R);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Load3S11A, ePortA, this.characterization.Load3R);
                if ((m_eCalMode != MTEnum.CalMode.UNDEFINED) && (m_eCalMode != MTEnum.CalMode.REFLECTION))
                {
                    BaseCal.SetCharData(MTEnum.CalMeasurementType.Load1S11A, ePortB, this.characterization.Load1L);
                    BaseCal.SetCharData(MTEnum.CalMeasurementType.Load2S11A, ePortB, this.characterization.Load2L);
                    BaseCal.SetCharData(MTEnum.CalMeasurementType.Load3S11A, ePortB, this.characterization.Load3L);
                }
            }
            else
            {
                // Both ports use the same Load1S11A to Load3S11A measurement types; only the port
                // argument tells them apart in BaseCal.
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Load1S11A, ePortA, this.characterization.Load1L);
                this.BaseCal.SetCharData(MTEnum.CalMeasurementType.Load2S11A, ePortA, this.characterization.Load2L);
                this.BaseCal.SetCharData(MTEnum.CalMeasurementType.Load3S11A, ePortA, this.characterization.Load3L);
                if ((m_eCalMode != MTEnum.CalMode.UNDEFINED) && (m_eCalMode != MTEnum.CalMode.REFLECTION))
                {
                    BaseCal.SetCharData(MTEnum.CalMeasurementType.Load1S11A, ePortB, this.characterization.Load1R);
                    BaseCal.SetCharData(MTEnum.CalMeasurementType.Load2S11A, ePortB, this.characterization.Load2R);
                    BaseCal.SetCharData(MTEnum.CalMeasurementType.Load3S11A, ePortB, this.characterization.Load3R);
                }
            }

        }

        /// <summary>
        /// Follows the same orientation and cal-mode rules as the loads, but for the single open
        /// standard.
        /// </summary>
        private void LoadCharacterizationForOpen(MTEnum.CalPort ePortA, MTEnum.CalPort ePortB)
        {
            if (this.ACBoxBackwards)
            {
                this.BaseCal.SetCharData(MTEnum.CalMeasurementType.OpenS11A, ePortA, this.characterization.OpenR);
                if ((m_eCalMode != MTEnum.CalMode.UNDEFINED) && (m_eCalMode != MTEnum.CalMode.REFLECTION))
                {
                    this.BaseCal.SetCharData(MTEnum.CalMeasurementType.OpenS11A, ePortB, this.characterization.OpenL);
                }
            }
            else
            {
                this.BaseCal.SetCharData(MTEnum.CalMeasurementType.OpenS11A, ePortA, this.characterization.OpenL);

                if ((m_eCalMode != MTEnum.CalMode.UNDEFINED) && (m_eCalMode != MTEnum.CalMode.REFLECTION))
                {
                    this.BaseCal.SetCharData(MTEnum.CalMeasurementType.OpenS11A, ePortB, this.characterization.OpenR);
                }
            }
        }

        /// <summary>
        /// Follows the same orientation and cal-mode rules as the loads, but for the single short
        /// standard.
        /// </summary>
        private void LoadCharacterizationForShort(MTEnum.CalPort ePortA, MTEnum.CalPort ePortB)
        {
            if (this.ACBoxBackwards)
            {
                BaseCal.SetCharData(MTEnum.CalMeasurementType.ShortS11A, ePortA, this.characterization.ShortR);
                if ((m_eCalMode != MTEnum.CalMode.UNDEFINED) && (m_eCalMode != MTEnum.CalMode.REFLECTION))
                {
                    BaseCal.SetCharData(MTEnum.CalMeasurementType.ShortS11A, ePortB, this.characterization.ShortL);
                }
            }
            else
            {
                this.BaseCal.SetCharData(MTEnum.CalMeasurementType.ShortS11A, ePortA, this.characterization.ShortL);
                if ((m_eCalMode != MTEnum.CalMode.UNDEFINED) && (m_eCalMode != MTEnum.CalMode.REFLECTION))
                {
                    this.BaseCal.SetCharData(MTEnum.CalMeasurementType.ShortS11A, ePortB, this.characterization.ShortR);
                }
            }
        }

        /// <summary>
        /// Fills four thru measurement types (Thru11Forward to Thru44Forward), each with responses
        /// S12, S13, S23 and S14, all on the one transmission port passed in. Normally the arrays
        /// for thru n go in the order n11, n12, n21, n22 across S12, S13, S23, S14. Backwards
        /// reverses that order: for example, Thru22Forward S12 gets Thru211 normally but Thru222
        /// when backwards.
        /// </summary>
        private void LoadCharacterizationForThrus(MTEnum.CalPort eTransmissionPort)
        {	
            if (ACBoxBackwards == true)
            {
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru11Forward, eTransmissionPort, MTEnum.ResponseEnum.S12, this.characterization.Thru122);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru11Forward, eTransmissionPort, MTEnum.ResponseEnum.S13, this.characterization.Thru121);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru11Forward, eTransmissionPort, MTEnum.ResponseEnum.S23, this.characterization.Thru112);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru11Forward, eTransmissionPort, MTEnum.ResponseEnum.S14, this.characterization.Thru111);

                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru22Forward, eTransmissionPort, MTEnum.ResponseEnum.S12, this.characterization.Thru222);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru22Forward, eTransmissionPort, MTEnum.ResponseEnum.S13, this.characterization.Thru221);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru22Forward, eTransmissionPort, MTEnum.ResponseEnum.S23, this.characterization.Thru212);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru22Forward, eTransmissionPort, MTEnum.ResponseEnum.S14, this.characterization.Thru211);

                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru33Forward, eTransmissionPort, MTEnum.ResponseEnum.S12, this.characterization.Thru322);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru33Forward, eTransmissionPort, MTEnum.ResponseEnum.S13, this.characterization.Thru321);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru33Forward, eTransmissionPort, MTEnum.ResponseEnum.S23, this.characterization.Thru312);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru33Forward, eTransmissionPort, MTEnum.ResponseEnum.S14, this.characterization.Thru311);

                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru44Forward, eTransmissionPort, MTEnum.ResponseEnum.S12, this.characterization.Thru422);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru44Forward, eTransmissionPort, MTEnum.ResponseEnum.S13, this.characterization.Thru421);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru44Forward, eTransmissionPort, MTEnum.ResponseEnum.S23, this.characterization.Thru412);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru44Forward, eTransmissionPort, MTEnum.ResponseEnum.S14, this.characterization.Thru411);
            }
            else
            {
                // This is the normal orientation, where Thru111 goes to S12 and Thru122 goes to
                // S14.
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru11Forward, eTransmissionPort, MTEnum.ResponseEnum.S12, this.characterization.Thru111);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru11Forward, eTransmissionPort, MTEnum.ResponseEnum.S13, this.characterization.Thru112);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru11Forward, eTransmissionPort, MTEnum.ResponseEnum.S23, this.characterization.Thru121);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru11Forward, eTransmissionPort, MTEnum.ResponseEnum.S14, this.characterization.Thru122);

                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru22Forward, eTransmissionPort, MTEnum.ResponseEnum.S12, this.characterization.Thru211);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru22Forward, eTransmissionPort, MTEnum.ResponseEnum.S13, this.characterization.Thru212);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru22Forward, eTransmissionPort, MTEnum.ResponseEnum.S23, this.characterization.Thru221);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru22Forward, eTransmissionPort, MTEnum.ResponseEnum.S14, this.characterization.Thru222);

                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru33Forward, eTransmissionPort, MTEnum.ResponseEnum.S12, this.characterization.Thru311);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru33Forward, eTransmissionPort, MTEnum.ResponseEnum.S13, this.characterization.Thru312);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru33Forward, eTransmissionPort, MTEnum.ResponseEnum.S23, this.characterization.Thru321);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru33Forward, eTransmissionPort, MTEnum.ResponseEnum.S14, this.characterization.Thru322);

                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru44Forward, eTransmissionPort, MTEnum.ResponseEnum.S12, this.characterization.Thru411);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru44Forward, eTransmissionPort, MTEnum.ResponseEnum.S13, this.characterization.Thru412);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru44Forward, eTransmissionPort, MTEnum.ResponseEnum.S23, this.characterization.Thru421);
                BaseCal.SetCharData(MTEnum.CalMeasurementType.Thru44Forward, eTransmissionPort, MTEnum.ResponseEnum.S14, this.characterization.Thru422);	
            }
        }

        /// <summary>
        /// Writes four model entries keyed by the strings ASSUR11 to ASSUR22. When the box is
        /// backwards, both indices are swapped, so ASSUR11 receives Assurance22 and ASSUR12
        /// receives Assurance21.
        /// </summary>
        private void LoadCharacterizationForAssurances()
        {
            if (this.ACBoxBackwards)
            {
                BaseCal.SetCalStandardModelInterpData("ASSUR11", this.characterization.Assurance22);
                BaseCal.SetCalStandardModelInterpData("ASSUR12", this.characterization.Assurance21);
                BaseCal.SetCalStandardModelInterpData("ASSUR21", this.characterization.Assurance12);
                BaseCal.SetCalStandardModelInterpData("ASSUR22", this.characterization.Assurance11);
            }
            else
            {
                BaseCal.SetCalStandardModelInterpData("ASSUR11", this.characterization.Assurance11);
                BaseCal.SetCalStandardModelInterpData("ASSUR12", this.characterization.Assurance12);
                BaseCal.SetCalStandardModelInterpData("ASSUR21", this.characterization.Assurance21);
                BaseCal.SetCalStandardModelInterpData("ASSUR22", this.characterization.Assurance22);
            }
        }

        #region Measurement Methods

        /// <summary>
        /// The overrides in this group through MeasureTrueThrough add nothing and pass straight to
        /// the base implementation.
        /// </summary>
        public override void MeasureLoad(MTEnum.PortNumberEnum port)
        {
            base.MeasureLoad(port);
        }

        public override void MeasureLoad2(MTEnum.PortNumberEnum port)
        {
            base.MeasureLoad2(port);
        }

        public override void MeasureLoad3(MTEnum.PortNumberEnum port)
        {
            base.MeasureLoad3(port);
        }

        public override void MeasureOpen(MTEnum.PortNumberEnum port)
        {
            base.MeasureOpen(port);
        }

        public override void MeasureShort(MTEnum.PortNumberEnum port)
        {
            base.MeasureShort(port);
        }

        public override void MeasureThrough(MTEnum.TransmissionPort port)
        {
            base.MeasureThrough(port);
        }

        public override void MeasureThrough2(MTEnum.TransmissionPort port)
        {
            base.MeasureThrough2(port);
        }

        public override void MeasureThrough3(MTEnum.TransmissionPort port)
        {
            base.MeasureThrough3(port);
        }

        public override void MeasureThrough4(MTEnum.TransmissionPort port)
        {
            base.MeasureThrough4(port);
        }

        public override void MeasureAssurance(MTEnum.TransmissionPort port)
        {
            base.MeasureAssurance(port);
        }

        public override void MeasureTrueThrough(MTEnum.TransmissionPort port)
        {
            base.MeasureTrueThrough(port);
        }

        /// <summary>
        /// Isolation is measured only on the VNA2_4PORT model. On any other model the call returns
        /// without measuring and without raising an error.
        /// </summary>
        public override void MeasureIsolation(MTEnum.TransmissionPort port)
        {
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.VNA2_4PORT)
            {
                base.MeasureIsolation(port);
            }
        }

        /// <summary>
        /// This override and every one after it in the region throws a plain Exception, so callers
        /// must expect a throw rather than a no-op for these standards.
        /// </summary>
        public override void MeasureTransmission(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureTransmission is not available in AC cal.");
        }

        public override void MeasureOffsetShort1(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureOffsetShort1 is not available in AC cal.");
        }

        public override void MeasureOffsetShort2(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureOffsetShort2 is not available in AC cal.");
        }

        public override void MeasureOffsetShort3(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureOffsetShort3 is not available in AC cal.");
        }

        public override void MeasureSlidingLoad1(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureSlidingLoad1 is not available in AC cal.");
        }

        public override void MeasureSlidingLoad2(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureSlidingLoad2 is not available in AC cal.");
        }

        public override void MeasureSlidingLoad3(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureSlidingLoad3 is not available in AC cal.");
        }

        public override void MeasureSlidingLoad4(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureSlidingLoad4 is not available in AC cal.");
        }

        public override void MeasureSlidingLoad5(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureSlidingLoad5 is not available in AC cal.");
        }

        public override void MeasureSlidingLoad6(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureSlidingLoad6 is not available in AC cal.");
        }

        public override void MeasureDevice1Line(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureDevice1Line is not available in AC cal.");
        }

        public override void MeasureDevice2Line(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureDevice2Line is not available in AC cal.");
        }

        public override void MeasureDevice3Line(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureDevice3Line is not available in AC cal.");
        }

        public override void MeasureDevice4Line(MTEnum.TransmissionPort port)
        {
            throw new Exception("MeasureDevice4Line is not available in AC cal.");
        }

        public override void MeasureDevice1Match(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureDevice1Match is not available in AC cal.");
        }

        public override void MeasureDevice2Match(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureDevice2Match is not available in AC cal.");
        }

        public override void MeasureDevice3Match(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureDevice3Match is not available in AC cal.");
        }

        public override void MeasureDevice4Match(MTEnum.PortNumberEnum port)
        {
            throw new Exception("MeasureDevice4Match is not available in AC cal.");
        }
        #endregion Measurement Methods

        #region Characterization Methods

        /// <summary>
        /// Starts a characterization and returns true once step 1 has been launched. Failures to
        /// find a twelve-term calibration, a MULTIPORT_40 box with auto sense, or an out-of-range
        /// sweep throw after setting the status and releasing the completion event. A MULTIPORT_20
        /// box with auto sense returns false without throwing.
        /// </summary>
        public bool StartCharacterization()
        {
            bool boret = true;
            // These are placeholder limits; every branch of the box-type switch below overwrites
            // both.
            double lowerFlmt = 0.04e9;
            double upperFlmt = 20.0e9;
            SystemPath spath;
            bool calacPresent;
         
            spath = (SystemPath)this.CommonRFStructures.SysCtrl.SystemPath;
            this.characterization = (Characterization)this.CommonRFStructures.SysCtrl.Characterization;
            // Data is written to a temporary file under the autocal path. AbortCharacterization
            // deletes this file and points the name back at the selected file.
            this.characterization.CurrentACD = spath.AutocalPath + @"Temp.acd";
            string sernum = "";
            abortCharac = false;
            doingcharacterization = true;

            ACWriteGPIBMessage(isGpibControl, "12 Term Cal not applied in Characterization");

            isGpibControl = this.CommonRFStructures.SysCtrl.IsNiDeviceCtrl;

            // Anyone waiting on the completion event blocks from here on. Each explicit throw in
            // this method sets the event first, and the failure block at the end sets it too.
            ACCalCompleteAutoEvent.Reset();
            accalstatus = MTEnum.ACEnum.ACDONE_3;
            calacPresent = this.ChannelComponents.TrCalibrator.CalStatus;
            MTEnum.CalType calType = this.ChannelComponents.TrCalibrator.CalType;

            // Both a present calibration and the TWELVE_TERM type are required. This branch ends
            // in a throw, so its boret assignment never reaches the return.
            if (!calacPresent || calType != MTEnum.CalType.TWELVE_TERM)
            { 
                boret = false;
                ACSendEvent(MTEnum.ACEnum.NO_CAL_AC_2, 0);
                ACWriteGPIBMessage(isGpibControl, "12 Term Cal not applied in Characterization");
                accalstatus = MTEnum.ACEnum.NO_CAL_AC_2;
                doingcharacterization = false;
                ACCalCompleteAutoEvent.Set();
                throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.VNA_SYSTEM_CAL_NO_TWELVE_TERM,"12 Term Cal not applied in Characterization");
            }

            // By its own code, initialBoxCommunication either returns true or throws, so the
            // box-type step runs only after a successful handshake.
            if (boret)
                boret = initialBoxCommunication(ref this.ACBoxType, out sernum);
            if (boret)
            {
                this.characterization.serialnum = sernum;
                // Sets the module type string and the allowed frequency limits for each box type.
                // The default label shares the TOPSHELF_20 branch, so an unmatched value such as
                // NODEVICE gets limits of 0.07e6 to 70.0e9.
                switch (this.ACBoxType)
                {
                    case MTEnum.ACType.MULTIPORT_40:
                        this.characterization.moduletype = "Lightning20";
                        lowerFlmt = 0.04e9;
                        upperFlmt = 20.0e9;				

                        // FOR NOW WE ARE NOT ALLOWED TO USE AutoSelect with the Multiport
                        if (useAutoSense)
                        {
                            accalstatus = MTEnum.ACEnum.INCORRECT_FREQUENCY_RANGE_4;
                            ACSendEvent(MTEnum.ACEnum.INCORRECT_FREQUENCY_RANGE_4, 0);
                            boret = false;
                            doingcharacterization = false;
                            ACCalCompleteAutoEvent.Set();
                            throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.VNA_SYSTEM_NO_HW_SUPPORT,"Requested operation not allowed with this module");
                        }
                    break;

                    case MTEnum.ACType.MULTIPORT_20:

                        this.characterization.moduletype = "Lightning40";
                        lowerFlmt = 0.04e9;
                        upperFlmt = 40.0e9;

                        // FOR NOW WE ARE NOT ALLOWED TO USE AutoSelect with the Multiport
                        if (useAutoSense)
                        {
                            accalstatus = MTEnum.ACEnum.INCORRECT_FREQUENCY_RANGE_4;
                            ACSendEvent(MTEnum.ACEnum.INCORRECT_FREQUENCY_RANGE_4, 0);
                            boret = false;
                        }

                    break;

                    case MTEnum.ACType.TOPSHELF_20:
                    default:
                        this.characterization.moduletype = "TopShelf";
                        lowerFlmt = 0.07e6;
                        upperFlmt = 70.0e9;
                    break;

                    case MTEnum.ACType.TOPSHELF_40:

                        this.characterization.moduletype = "TopShelf40";
                        lowerFlmt = 0.07e6;
                        upperFlmt = 40.0e9;
                    break;

                    case MTEnum.ACType.TOPSHELF_70:
                        this.characterization.moduletype = "TopShelf70";
                        lowerFlmt = 0.07e6;
                        upperFlmt = 70.0e9;
                    break;

                }
                if (boret)
                {
                    double start = 0, stop = 0;
                    // Both values are filled by reference from the current sweep. Example: with
                    // TOPSHELF_40 limits of 0.07e6 to 40.0e9, a sweep from 1e6 to 50e9 fails
                    // because stop is above the upper limit.
                    this.getSweepRange(ref start, ref stop);
                    if ((start < lowerFlmt) || (stop > upperFlmt))
                    {
                        boret = false;
                        ACSendEvent(MTEnum.ACEnum.INCORRECT_FREQ_RANGE, 0);
                        accalstatus = MTEnum.ACEnum.INCORRECT_FREQ_RANGE;
                        doingcharacterization = false;
                        ACCalCompleteAutoEvent.Set();
                        throw new ObneTec.VNAException.VNASystemException(ObneTec.VNAException.ExceptionEnum.VNA_SYSTEM_BAD_CAL_FREQUENCY_RANGE,"Incorrect sweep range specified");
                    }
                }
                if (boret)
                {
                // The display, source power, hold state, backwards flag, RF cal state bit and IFBW
                // are saved or changed here. AbortCharacterization restores them, so each save
                // must happen before the matching change.
                setupACSteps();
                ((RFCalibrator)this.ChannelComponents.TrCalibrator).AcSaveDisplaySetup();
                this.SaveSourcePwr();

                this.CommonRFStructures.SysCtrl.HoldSetup[this.ChannelComponents.ChanNum].SingleSweepHoldChannel();

                // The backwards flag is kept so that an abort can restore it when auto sense is
                // off.
                this.saveACBoxBackwards= this.ACBoxBackwards;
                ((SystemControl)this.CommonRFStructures.SysCtrl).SetRfCalStateBit(this.ChannelComponents.ChanNum,true);

                // IFBW is saved before source power is set and the application is committed; abort
                // writes this value back.
                this.saveIFBW = CommonRFStructures.SysCtrl.ChannelCollection[this.ChannelComponents.ChanNum].CurrentApplication.IFBW;
                this.SetSourcePwr(defaultEffectivePwr);
                CommonRFStructures.SysCtrl.ChannelCollection[this.ChannelComponents.ChanNum].CurrentApplication.Commit();
                // Step counters are reset before step 1 so that the step sequence starts from its
                // beginning target.
                InStepCount = 0;
                InStepTarget = DefaultStepTarget;
                try
                {
                    // An exception in the first step is logged, and the method then aborts with
                    // sayabort false. The status is therefore not set to CHARAC_ABORT on this
                    // path.
                    docharacterizationstep(1);
                }
                catch (Exception e)
                {
                    MtELWrapper.WriteErrorToEventLog("AutoCal: Error in characterization step : " + e.Message);
                    boret = false;
                    this.AbortCharacterization(false);
                }
                }
            }
            // This covers the non-throwing failures, which clear the flags and release waiters. On
            // success the completion event is left reset here.
            if (!boret)
            {
                doingcharacterization = false;
                isGpibControl = false;
                ACCalCompleteAutoEvent.Set();
            }
            return boret;
        }

        /// <summary>
        /// Aborts a  Characterization .
        /// </summary>
        /// <param name="sayabort"></param>
        /// <returns>true on Success ,false on Failure	</returns>
        public bool AbortCharacterization(bool sayabort)
        {
            // abortCal is raised for the whole teardown and cleared as the last step. The teardown
            // stops end-of-sweep registration, resets the sweep-done event, closes and deletes the
            // temporary file, and resets the file name. The characterization reference is then
            // dropped, so any later use must fetch it again, as LoadupCharacterization does.
            this.abortCal = true;
            this.InStepTarget = this.DefaultStepTarget;
            this.registerEOSevent(false);
            this.acCharSweepDoneEvent.Reset();
            this.characterization.closeacdfile();
            File.Delete(this.characterization.CurrentACD);
            SystemPath spath = (SystemPath)this.CommonRFStructures.SysCtrl.SystemPath;
            // The name is reset on the shared object before the field is cleared, so the next user
            // of the shared object sees the selected file rather than the deleted temporary one.
            this.characterization.CurrentACD = spath.AutocalPath + @"Selected.acd";
            this.characterization = null;
            this.SerialClose();
            doingacorientation = false;
            abortCharac = true;
            doingcharacterization = false;

            InStepCount = 0;
            // The saved orientation is restored only when auto sense is off. With auto sense on,
            // the flag keeps whatever value it has at this point.
            if (!useAutoSense)
                ACBoxBackwards = saveACBoxBackwards;
            // Source power, display setup, channel run state and IFBW are put back, undoing the
            // setup done in StartCharacterization.
            this.RecoverSourcePwr();

            ((RFCalibrator) this.ChannelComponents.TrCalibrator).AcRestoreDisplaySetup(true);

            this.CommonRFStructures.SysCtrl.HoldSetup[this.ChannelComponents.ChanNum].ContinueChannel();
            this.CommonRFStructures.SysCtrl.ChannelCollection[this.ChannelComponents.ChanNum].CurrentApplication.IFBW = this.saveIFBW;
            // sayabort only controls the CHARAC_ABORT status and the GPIB message; the rest of the
            // teardown runs either way. The method always returns true.
            if (sayabort)
            {
                this.accalstatus = MTEnum.ACEnum.CHARAC_ABORT;
                this.ACWriteGPIBMessage(isGpibControl,"Characterization Aborted");				
            }
            isGpibControl = false;
            // Waiters are released before the RF cal state bit is cleared and the channel is
            // force-committed.
            this.ACCalCompleteAutoEvent.Set();
            ((SystemControl)this.CommonRFStructures.SysCtrl).SetRfCalStateBit(this.ChannelComponents.ChanNum, false);
            this.ChannelComponents.ForceCommit();
            this.abortCal = false;
            return true;
        }

        #endregion Characterization Methods

        #region Private Methods
        /// <summary>
        /// Identifies the attached box through four serial exchanges: reset, handshake, switch type
        /// and serial number, each preceded by a 50 ms wait. The sequence stops at the first step
        /// that fails. Any failure sets the NO_BOX_DETECTED status and throws; the catch aborts the
        /// calibration and rethrows, so a normal return is always true.
        /// </summary>
        private bool initialBoxCommunication(ref MTEnum.ACType ACBOXType, out string boxnumber)
        {
            int boxhandshake = -1;
            const int reset_wait_ms = 50;
            int switchtype = -1;
            bool boret;
                        
            // StartCharacterization passes this.ACBoxType by ref, so this field and the ACBOXType
            // parameter are the same storage, and a write to either one changes both.
            ACBoxType = MTEnum.ACType.NODEVICE;
            boxnumber = "";
            try
            {
                boret = true;
                if (boret)
                {
                    Thread.Sleep(reset_wait_ms);
                    boret = sendResetCommand();
                    if (boret)
                    {
                        Thread.Sleep(reset_wait_ms);
                        boxhandshake = getHandShake();
                        // A handshake of 0, a switch type of -1 or an empty serial each count as
                        // no box. The serial is trimmed and upper-cased before it is checked and
                        // returned.
                        if (boxhandshake == 0)
                            boret = false;
                    }

                    if (boret)
                    {
                        Thread.Sleep(reset_wait_ms);
                        switchtype = getSwitchType();
                        if (switchtype == -1)
                            boret = false;
                    }
                    if (boret)
                    {
                        Thread.Sleep(reset_wait_ms);
                        boxnumber = getSerialNumber().Trim().ToUpper();
                        if (boxnumber == "")
                            boret = false;
                    }
                }

                if (boret)
                {
                    // The int handshake is compared with character codes. For the multiport
                    // handshake, a switch type of '1' gives MULTIPORT_40 and '0' gives
                    // MULTIPORT_20; any other switch character leaves NODEVICE while boret stays
                    // true.
                    switch (boxhandshake)
                    {
                        // '+'s Multiport
                        case '+':
                            if (switchtype == '1')
                            {
                                this.ACBoxType = MTEnum.ACType.MULTIPORT_40;
                            }
                            if (switchtype == '0')
                            {
                                this.ACBoxType = MTEnum.ACType.MULTIPORT_20;
                            }
                            break;


                        // '%' Topshelf
                        case '%':
                            this.ACBoxType = MTEnum.ACType.TOPSHELF_20;
                            break;

                        // '&'  Topshelf70
                        case '&':
                            this.ACBoxType = MTEnum.ACType.TOPSHELF_70;
                            break;

                        // '(' Topshelf 
                        case '(':
                            this.ACBoxType = MTEnum.ACType.TOPSHELF_40;
                            break;

                        // An unknown handshake character is treated the same as a failed exchange
                        // and leads to the throw below.
                        default:
                            ACBOXType = MTEnum.ACType.NODEVICE;
                            boret = false;
                            break;
                    }
                }
                // Sets the status and GPIB message, and clears calcommitted, before throwing so
                // that callers see the NO_BOX_DETECTED state.
                if (!boret)
                {
                    calcommitted = false;
                    ACSendEvent(MTEnum.ACEnum.NO_BOX_DETECTED_AC_4, 0);
                    accalstatus = MTEnum.ACEnum.NO_BOX_DETECTED_AC_4;
                    ACWriteGPIBMessage(isGpibControl, "No Autocal Box Detected");
                    throw new VNAException.VNASystemException(VNAException.ExceptionEnum.VNA_SYSTEM_AUTO_BOX_NOT_FOUND,"AutoCal Module not detected");
                }
            }
            catch (Exception e)
            {
                // Every exception from this method, including the one thrown just above, first
                // runs AbortCalibration(true) and then reaches the caller.
                this.AbortCalibration(true);
                throw (e);
            }
            return boret;
        }

        #endregion
    }
}
