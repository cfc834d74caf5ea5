/*
 * Static checks used when loading and combining RF calibration files: they classify calibration
 * types, read calibrators and coefficient tables from serialized files, compare port usage and
 * two-port subset port selections between one or two calibrators, and test whether the frequency
 * lists of coefficient collections line up. The port validators report success through their
 * return value and write the agreed port to the ref argument only in their multiple-port branches,
 * so callers should read that argument only after a true result in those cases. All frequency
 * checks funnel into the two-collection overload.
 */
using System.Collections.Generic;
using ObneTec.MTEnum;
using ObneTec;
using System.IO;
using ObneTec.PostProcessing.Calibration;
using ObneTec.PostProcessing;
namespace VallaLio.Impl.PostProcessing
{
    class RFCalibratorHelper
    {
        /// <summary>
        /// <para>For full term CalType, extended cal and two_port_no_cal will return false</para>
        /// <para>We are not considering thru_recip case for one port and full term cal</para>
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsFullTermCal(CalType type)
        {
            // Returns true only for the six types listed below; every other value falls to the
            // default branch and gives false.
            bool retVal = false;
            switch (type)
            {
                case CalType.ONE_PORT:
                case CalType.TWO_PORT:
                case CalType.TWO_PORT_ADAPTERS:
                case CalType.TWO_PORT_ADAPTERS_ONE_PORT:
                case CalType.TWO_PORT_CAGE: 
                case CalType.ONE_PORT_CAGE:
                    retVal = true;
                    break;
                default:
                    retVal = false;
                    break;
            }
            return retVal;	   
        }

        public static bool IsIncompatiblePortsInFile(RFCalibrator cal, ISystemConfiguration config)
        {
            bool retVal = false;
            // The expected port count is 2, or 4 when the external-port test set is on, and any
            // other AvailablePorts value counts as incompatible, whether larger or smaller.
            // Example: test set on and the file reports 2 ports, so 2 != 4 gives true.
            int port = 2;

            if (config.IsExternalPortsTestSetOn == true)
                port = 4;

            if (cal.CommonRFAccess.AvailablePorts != port)
            {
                retVal = true;
            }

            return retVal;
        }
        //To use in the apply calibration step
        /// <summary>
        /// <para>If we have multiple one port calibration this method will return true</para>
        /// </summary>
        /// <returns></returns>
        public static bool IsMultipleOnePorts(IRFCalibrator cal)
        {
            int totalCnt = 0;

            // Walks PORT_ONE through PORT_FOUR by incrementing the enum, so it relies on those
            // members being consecutive; each port used in the existing cal adds one, and two or
            // more used ports give true.
            for (PortNumberEnum index = PortNumberEnum.PORT_ONE; index <= PortNumberEnum.PORT_FOUR; index++)
            {
                if (cal.ExistingCal.IsPortUsedInCal[index])
                {
                    totalCnt++;
                }
            }
            if (totalCnt > 1)
                return true;

            return false;
        }

        public static RFCalibrator GetRFCalibrator(string pathName)
        {
            return SerializerDeserializerFilesHandler.GetRFCalibrator(pathName);
        }

        public static IRFCalCoefficientCollection GetCoefficientTable(string pathName)
        {
            IRFCalCoefficientCollection coeffTable = null;

            //As the calibration was made in VB, during the serialization it was converted to
            //RFCalibrator class in the ICalCoefficientCollection interface.To obtain back the class
            //it is required to convert this to RFCalibrator and get the original coeffcient collection.
            BinarySerializer<RFCalibrator> serailizer = new BinarySerializer<RFCalibrator>(pathName);
            // The whole calibrator is deserialized only to reach its coefficient collection, which
            // is returned as stored, including when it is null.
            RFCalibrator calib = serailizer.FromStream();
            coeffTable = calib.CoefficientsCollection;
            return coeffTable;
        }

        public static bool CheckFileExist(string pathName)
        {
            if (File.Exists(pathName))
                return true;
            else
                return false;
        }

        public static void UnzipToPredefineFolder(string srcFile, string dstFile)
        {
            // A missing source file is skipped without any error, so the caller gets no signal
            // that nothing was unzipped.
            if (File.Exists(srcFile))
            {
                ZipWrap.UnzipFiles(srcFile, dstFile);
            }
        }

        public static bool ValidateSelectedPort(IRFCalibrator calA, IRFCalibrator calB, PortNumberEnum port, ref PortNumberEnum rtnPort)
        {
            bool retVal = false;

            // A single concrete port is valid only when both calibrations used it; rtnPort is left
            // untouched in this branch.
            if ((port != PortNumberEnum.MULTI_PORT) && (port != PortNumberEnum.UNKNOWN_PORT))
            {
                if ((calA.ExistingCal.IsPortUsedInCal[port] == true) && (calB.ExistingCal.IsPortUsedInCal[port] == true))
                    retVal = true;
                else
                    retVal = false;
            }
            else // multiple selected
            {
                PortNumberEnum index;
                bool foundValid = false;

                // For MULTI_PORT or UNKNOWN_PORT, picks the lowest-numbered port that both files
                // used. Example: A used ports one and three, B used two and three, so the loop
                // stops at PORT_THREE and that becomes rtnPort.
                for (index = PortNumberEnum.PORT_ONE; index <= PortNumberEnum.PORT_FOUR; index++)
                {
                    if ((calA.ExistingCal.IsPortUsedInCal[index] == true) && (calB.ExistingCal.IsPortUsedInCal[index] == true))
                    {
                        foundValid = true;
                        break;
                    }
                }

                // When no common port exists, rtnPort keeps the caller's value and false is
                // returned.
                if (foundValid == true) //found valid;(port valid in both files)
                {
                    retVal = true;
                    rtnPort = index;
                }
                else
                    retVal = false;
            }//multiple selected

            return retVal;
        }

        public static bool IsInvalidFreq(List<IRFCalCoefficientCollection> cal)
        {
            // Finds the collection with the fewest points, taking the first one on ties because
            // the test is strict, then checks it against every other collection and stops at the
            // first mismatch. cal[0] is read before any loop, so an empty list throws instead of
            // returning false.
            int lessPt = 0;
            int ptCnt = cal[0].NumPoints;
            bool retVal = false;

            for (int i = 0; i < cal.Count; i++)
            {
                if (cal[i].NumPoints < ptCnt)
                {
                    ptCnt = cal[i].NumPoints;
                    lessPt = i;
                }
            }

            for (int n = 0; n < cal.Count; n++)
            {
                if (n != lessPt)
                {
                    if (IsInvalidFreq(cal[lessPt], cal[n]))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        public static bool IsInvalidFreq(IRFCalCoefficientCollection calA, IRFCalCoefficientCollection calB, IRFCalCoefficientCollection calC)
        {
            IRFCalCoefficientCollection cal0 = calA;
            IRFCalCoefficientCollection cal1 = calB;
            IRFCalCoefficientCollection cal2 = calC;

            // Sorts the three by NumPoints so that cal0 has the fewest, cal2 the middle count and
            // cal1 the most; on ties for fewest, the later argument becomes cal0. Example: A=201,
            // B=101, C=401 gives cal0=B, cal2=A, cal1=C.
            if (calA.NumPoints < calB.NumPoints)
            {
                if (calA.NumPoints < calC.NumPoints)
                {
                    cal0 = calA;
                    if (calB.NumPoints < calC.NumPoints)
                    {
                        cal2 = calB;
                        cal1 = calC;
                    }
                    else
                    {
                        cal2 = calC;
                        cal1 = calB;
                    }
                }
                else
                {
                    cal0 = calC;
                    cal2 = calA;
                    cal1 = calB;
                }
            }
            else
            {
                if (calB.NumPoints < calC.NumPoints)
                {
                    cal0 = calB;
                    if (calA.NumPoints < calC.NumPoints)
                    {
                        cal2 = calA;
                        cal1 = calC;
                    }
                    else
                    {
                        cal2 = calC;
                        cal1 = calA;
                    }
                }
                else
                {
                    cal0 = calC;
                    cal2 = calB;
                    cal1 = calA;
                }
            }
            // Only the smallest set is compared with the other two; cal2 and cal1 are never
            // compared with each other, and the second check is skipped once the first finds a
            // mismatch.
            if (IsInvalidFreq(cal0, cal2) || (IsInvalidFreq(cal0, cal1)))
            {
                return true;
            }


            return false;
        }

        public static bool IsInvalidFreq(IRFCalCoefficientCollection calA, IRFCalCoefficientCollection calB)
        {
            bool retVal = false;
            List<double> listMaster = null;
            List<double> listSlave = null;
            int iMstCnt = 0;
            int iSlvCnt = 0;

            // The collection with more points becomes the master list that is searched; on equal
            // counts calB is the master.
            if (calA.NumPoints > calB.NumPoints)
            {
                listMaster = calA.FrequencyList;
                iMstCnt = calA.NumPoints;
                listSlave = calB.FrequencyList;
                iSlvCnt = calB.NumPoints;
            }
            else
            {
                listMaster = calB.FrequencyList;
                iMstCnt = calB.NumPoints;
                listSlave = calA.FrequencyList;
                iSlvCnt = calA.NumPoints;
            }

            // iFoundPos only moves forward, so each slave frequency is searched from where the
            // previous one matched. This assumes both lists share the same order, and because a
            // match does not advance the position, a repeated slave value can match the same
            // master entry. A slave with zero points always gives false.
            int iFoundPos = 0;

            for (int i = 0; i < iSlvCnt; i++)
            {
                double val = listSlave[i];

                // A slave value missing from the rest of the master list pushes iFoundPos to
                // iMstCnt and marks the pair invalid. Example: master 1,2,3,4 and slave 2,4 match
                // at positions 1 and 3, giving false; with slave 2,5 the search for 5 runs off the
                // end, giving true. Matching uses exact double equality, so values that differ
                // only by rounding do not match.
                for (int j = iFoundPos; j < iMstCnt; j++)
                {
                    if (val == listMaster[j])
                    {
                        break;
                    }
                    else
                    {
                        iFoundPos++;
                    } //else
                } //for
                if (iFoundPos == iMstCnt)
                {
                    retVal = true;
                    break;
                } //if (iFoundPos == iMstCnt )
            }// for     


            return retVal;
        }
        //two port things
        public static bool isMultipleTwoPorts(IRFCalibrator cal)
        {
            // Only the CAL_TWO subset's IsUsed flag decides the result; CAL_ONE is not consulted.
            if (cal.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].IsUsed == true)
                return true;

            return false;

        }
        public static bool ValidateSelectedPort(IRFCalibrator calA, IRFCalibrator calB, TransmissionPort port, ref TransmissionPort rtnPort)
        {
            bool retVal = false;
            bool isMultiA = isMultipleTwoPorts(calA);
            bool isMultiB = isMultipleTwoPorts(calB);

            // For a concrete port, every subset in use must select it, except in the two
            // single-multi branches: there the check fails only when the multi calibration's two
            // subsets do not both match and the other calibration's CAL_ONE also differs, so a
            // match on either side is enough. rtnPort is never written in this branch.
            if (port != TransmissionPort.TRANS_MULTI_PORT)
            {
                if (isMultiA == true && isMultiB == true)
                {
                    if (calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port ||
                        calB.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port ||
                         calA.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection != port ||
                         calB.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection != port)
                        retVal = false;
                    else
                        retVal = true;
                }
                else if (isMultiA == true)
                {
                    if ((calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port ||
                         calA.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection != port)
                         && calB.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port)
                        retVal = false;
                    else
                        retVal = true;
                }
                else if (isMultiB == true)
                {
                    if ((calB.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port ||
                         calB.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection != port)
                         && calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port)
                        retVal = false;
                    else
                        retVal = true;
                }
                else
                {
                    if (calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port ||
                        calB.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port)
                        retVal = false;
                    else
                        retVal = true;
                }
            }
            else
            {
                // For TRANS_MULTI_PORT, every selection in use must agree, and that shared value
                // goes to rtnPort. Example: A with both subsets on the same value and B's CAL_ONE
                // on that value too gives true; if B differs, the result is false and rtnPort is
                // unchanged.
                TransmissionPort chosenA = TransmissionPort.TRANS_UNKOWN;
                TransmissionPort chosenA2 = TransmissionPort.TRANS_UNKOWN;
                TransmissionPort chosenB = TransmissionPort.TRANS_UNKOWN;
                TransmissionPort chosenB2 = TransmissionPort.TRANS_UNKOWN;// portSelection no bounds or transport port in file

                if (isMultiA == true && isMultiB == true)
                {
                    chosenA = calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;
                    chosenA2 = calA.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection;
                    chosenB = calB.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;
                    chosenB2 = calB.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection;

                    if (chosenA != chosenB ||
                        chosenA != chosenB2 ||
                         chosenA2 != chosenB ||
                         chosenA2 != chosenB2)
                        retVal = false;
                    else
                    {
                        retVal = true;
                        rtnPort = chosenA;
                    }
                }
                else if (isMultiA == true)
                {
                    chosenA = calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;
                    chosenA2 = calA.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection;
                    chosenB = calB.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;
                    if (chosenA != chosenB || (chosenA2 != chosenB))
                        retVal = false;
                    else
                    {
                        retVal = true;
                        rtnPort = chosenB;
                    }
                }
                else if (isMultiB == true)
                {
                    chosenB = calB.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;
                    chosenB2 = calB.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection;

                    chosenA = calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;

                    if (chosenB != chosenA || (chosenB2 != chosenA))
                        retVal = false;
                    else
                    {
                        retVal = true;
                        rtnPort = chosenA;
                    }
                }
                else
                {
                    chosenA = calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;
                    chosenB = calB.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;
                    if (chosenA != chosenB)
                        retVal = false;
                    else
                    {
                        retVal = true;
                        rtnPort = chosenA;
                    }
                }
            }


            return retVal;
        }
        public static bool ValidateSelectedPort(IRFCalibrator calA, TransmissionPort port, ref TransmissionPort rtnPort)
        {
            bool retVal = false;
            bool isMultiA = isMultipleTwoPorts(calA);

            // With one calibration, a concrete port must match CAL_ONE and, when CAL_TWO is used,
            // CAL_TWO as well.
            if (port != TransmissionPort.TRANS_MULTI_PORT)
            {
                if (isMultiA == true)
                {
                    if (calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port ||
                         calA.ExistingCal.TwoPortSubSets[CalNum.CAL_TWO].PortSelection != port)
                        retVal = false;
                    else
                        retVal = true;
                }
                else
                {
                    if (calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection != port )
                        retVal = false;
                    else
                        retVal = true;
                }
            }
            else
            {
                // TRANS_MULTI_PORT always succeeds and reports CAL_ONE's selection without
                // comparing it with CAL_TWO.
                retVal = true;
                rtnPort = calA.ExistingCal.TwoPortSubSets[CalNum.CAL_ONE].PortSelection;
            }


            return retVal;
        }


        /// <summary>
        /// Make sure the calibration type requires Thru Recip file
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool RequireThruRecip(CalType type)
        {
            // ADAPTER_CAL and THREEPORT_SPLITTER return false explicitly, and any type not listed
            // also gives false, because retVal starts false and the switch has no default branch.
            bool retVal =false;
            switch (type)
            {
                case CalType.ONE_PORT:
                case CalType.ONE_PORT_ARRAY:
                case CalType.ONE_PORT_ONLY:
                case CalType.TWO_PORT:
                case CalType.TWO_PORT_ARRAY:
                case CalType.TWO_PORT_ADAPTERS:
                case CalType.TWO_PORT_NO_CAL:
                case CalType.TWO_PORT_CAGE:
                case CalType.LINEAR5:
                case CalType.TWO_PORT_ADAPTERS_ONE_PORT:
                case CalType.ONE_PORT_CAGE:
                    retVal = true;
                    break;
                case CalType.ADAPTER_CAL:
                case CalType.THREEPORT_SPLITTER:
                    retVal = false;
                    break;
            }//switch

            return retVal;
        }

    }//RFCalibratorHelper

}//namespace VallaLio.Impl.PostProcessing
