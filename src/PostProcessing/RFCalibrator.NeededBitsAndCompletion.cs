/*
 * Decides which calibration measurements are still needed for each port, records the ones that
 * have finished, and reports whether the set is complete. The per-port needed flags live in
 * measurementNeededBitField and the finished ones in measurementCompleteBitField, both indexed by
 * port number; thru and isolation flags live in slot 0 of the transmission needed and complete
 * fields. SetNeededBits fills the needed side for the chosen method, and
 * InformCalMeasurementComplete fills the complete side as each measurement finishes. Both then
 * call ValidateCompleteNeededMeasurement, which compares the two sides and writes
 * CompleteNeededMeasurement. Measured data goes to BaseCal through SendMeasurementData.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VallaLio.Impl.PostProcessing
{
    internal partial class RFCalibrator : PostProcessingControlBase,
                                          ObneTec.PostProcessing.IRFCalibrator,
                                          IIPostProcessingControl,
                                          IIRFCalibratorCalAction,
                                          System.Runtime.Serialization.ISerializable,
                                          System.IDisposable
    {
        /// <summary>
        /// We need to set the LRX deviceNum2 to needed, this will vary therefore
        /// we need to know the type of LRX device we are doing.
        /// This method determines what needs to be set when a certain type of LRX device(s)
        /// are being used.
        /// portX ,portY ---- portX in SubSet or other can be switched in this function
        /// </summary>
        private void SetLRXDevice2BitNeeded(int portX, int portY, ObneTec.PostProcessing.Calibration.ILRXSubSet subSet)
        {
            // Device2's needed bits depend on its type; portX and portY are set asymmetrically, so
            // swapping them changes which port owns the measurement. Only Device2 flags are
            // touched here.
            ObneTec.PostProcessing.Calibration.ILRXDevice lrxDevice2 = subSet.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.LRXDevice2];

            // Each branch writes the line and match flags for both ports, so values left from an
            // earlier call on this port pair are overwritten. The default branch returns and
            // leaves them as they were.
            switch (lrxDevice2.Type)
            {
                // A Standard device needs its line only once, on portX, and no match. With portX =
                // 1 and portY = 2, port 1 ends with Device2Line on, port 2 with it off, and both
                // with Device2Match off.
                case ObneTec.MTEnum.LRXDeviceType.Standard:
                    {
                        //We use the line thru as reciprocal if it is needing updated
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Line);
                        // Turning portY off before portX on matters when both are the same port:
                        // the flag then ends up on rather than cleared.
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.Device2Line);

                        // A Standard device is measured as a line, so any match flag from an
                        // earlier Reflect setting is cleared on both ports.
                        measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Match);
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Match);
                        break;
                    }
                // A Reflect device is never measured as a line. Its match is needed on one port or
                // on both, depending on the reflection type of the sub set.
                case ObneTec.MTEnum.LRXDeviceType.Reflect:
                    {
                        //We do not use the line, therefore we set both.
                        {
                            // Both ports are cleared so a line flag set for an earlier Standard
                            // device does not stay behind.
                            measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Line);
                            measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Line);

                        }

                        // This test reads Band1ReflectionTypeToUse even though it sets Device2
                        // flags. Any other reflection type goes to the else branch and needs the
                        // match on both ports.
                        if (subSet.Band1ReflectionTypeToUse == ObneTec.MTEnum.LRXReflectionTypeUse.OpenMatch)        //SOLT
                        {
                            // With OpenMatch only one port takes the match. MatchUseInALRM equal
                            // to Port1 puts it on portX, and any other value puts it on portY,
                            // with the other port cleared.
                            if (lrxDevice2.MatchModel.MatchUseInALRM == ObneTec.MTEnum.LRXMatchType.Port1)
                            {
                                measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.Device2Match);
                                measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Match);
                            }
                            else
                            {
                                // Any MatchUseInALRM value other than Port1 lands here. For portX
                                // = 1 and portY = 2, port 2 then needs Device2Match and port 1
                                // does not.
                                measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.Device2Match);
                                measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Match);
                            }

                        }
                        else
                        {
                            //OT
                            measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.Device2Match);
                            // Both ports get Device2Match here, so the complete check waits for a
                            // match measurement on each of them.
                            measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.Device2Match);
                        }
                        break;
                    }
                // Offset and O_Selfcal clear the Device2 line and match flags, and write an
                // error to the event log.
                case ObneTec.MTEnum.LRXDeviceType.Offset:
                case ObneTec.MTEnum.LRXDeviceType.O_Selfcal:
                    {
                        // Device2 flags are all cleared in this branch.
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Line);
                        measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Line);

                        measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Match);
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device2Match);


                        MtELWrapper.WriteErrorToEventLog(
                            "Error in SetLRXDevice2BitNeeded");
                        break;
                    }
                // Device types not named above, such as the pseudo types that GetProperDeviceType
                // resolves, leave every Device2 flag unchanged.
                default: return;
            }

        }

        /// <summary>
        /// We need to set the LRX deviceNum1 to needed, this will vary therefore
        /// we need to know the type of LRX device we are doing.
        /// This method determines what needs to be set when a certain type of LRX device(s)
        /// are being used. 
        /// </summary>
        private void SetLRXDevice1BitNeeded(int portX, int portY, ObneTec.PostProcessing.Calibration.ILRXSubSet subSet)
        {
            // Device1 gets the same treatment as Device2 in SetLRXDevice2BitNeeded, writing
            // Device1Line and Device1Match instead. The two methods touch separate flags and can
            // run in either order.
            ObneTec.PostProcessing.Calibration.ILRXDevice lrxDevice1 = subSet.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.LRXDevice1];

            // The default branch returns without writing, so unknown types keep whatever Device1
            // flags they already had.
            switch (lrxDevice1.Type)
            {
                // The line goes on portX alone, and the match is cleared on both ports. With portX
                // = 3 and portY = 4, only port 3 will wait for a Device1 line measurement.
                case ObneTec.MTEnum.LRXDeviceType.Standard:
                    //We use the line thru as reciprocal if it is needing updated 
                    {
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Line);
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.Device1Line);
                        {
                            measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Match);
                            measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Match);
                        }
                        break;
                    }
                // The line flags are cleared on both ports. The match flags then follow the same
                // OpenMatch and MatchUseInALRM rules used for Device2.
                case ObneTec.MTEnum.LRXDeviceType.Reflect:
                    {
                        //We do not use the line, therefore we set both. 
                        {
                            measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Line);
                            measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Line);
                        }

                        // Band1ReflectionTypeToUse selects between a single-port match and a match
                        // on both ports.
                        if (subSet.Band1ReflectionTypeToUse == ObneTec.MTEnum.LRXReflectionTypeUse.OpenMatch)
                        {
                            // Port1 selects portX for the match. Every other value selects portY.
                            if (lrxDevice1.MatchModel.MatchUseInALRM == ObneTec.MTEnum.LRXMatchType.Port1)
                            {
                                measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.Device1Match);
                                measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Match);
                            }
                            else
                            {
                                measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.Device1Match);
                                measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Match);
                            }
                        }
                        else
                        {
                            // For reflection types other than OpenMatch, both ports need the
                            // Device1 match.
                            measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.Device1Match);
                            measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.Device1Match);
                        }
                        break;
                    }
                case ObneTec.MTEnum.LRXDeviceType.Offset:           //Self-Cal is Done on 3rd device(Device2)
                // Both flag kinds are cleared on both ports, and an event log entry is written, as
                // in the Device2 method.
                case ObneTec.MTEnum.LRXDeviceType.O_Selfcal:
                    {
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Line);
                        measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Line);

                        measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Match);
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.Device1Match);

                        MtELWrapper.WriteErrorToEventLog(
                            "Error in SetLRXDevice2BitNeeded");
                        break;
                    }

                // Types not listed leave Device1 flags untouched.
                default: return;
            }

        }

        /// <summary>
        /// Sets the OpenLike and ShortLike reflect flags from the band 1 reflection type. Unlike
        /// the three-argument overload, it spares the shared port when switching flags off, so a
        /// flag that another pair needs on that port is kept.
        /// </summary>
        private void SetLRXReflectBitNeededUsingBnd1(int portX, int portY, ObneTec.PostProcessing.Calibration.ILRXSubSet subSet, int sharedPort)
        {
            // FalseP is the port of the pair that is not shared. With portX = 1, portY = 2 and
            // sharedPort = 1, FalseP becomes 2. If sharedPort matches neither port, FalseP stays
            // portX.
            int FalseP = portX;
            if (portX == sharedPort)
            {
                FalseP = portY;
            }

            // Each case switches on the flags it needs for both ports, but switches off an
            // unneeded flag only on FalseP.
            switch (subSet.Band1ReflectionTypeToUse)
            {
                // With Open, both ports need OpenLike. ShortLike is cleared only on the non-shared
                // port, so the shared port keeps any ShortLike set by another pair.
                case ObneTec.MTEnum.LRXReflectionTypeUse.Open:
                    {
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[FalseP].SetOff(Calibration.CalMeasurementBitField.Flag.ShortLike);

                        break;
                    }

                case ObneTec.MTEnum.LRXReflectionTypeUse.Short:
                    {
                        // This mirrors the Open case: OpenLike is cleared only on FalseP, and
                        // ShortLike goes on for both ports.
                        measurementNeededBitField[FalseP].SetOff(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        break;
                    }

                // OpenShort only turns flags on, so nothing is cleared on either port, shared or
                // not.
                case ObneTec.MTEnum.LRXReflectionTypeUse.OpenShort:
                    {
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        break;
                    }

                // Other reflection types, including OpenMatch, leave the reflect flags unchanged.
                // Match handling for those is done by the device methods above.
                default: return;
            }
        }

        /// <summary>
        /// This overload has no shared port. Open and Short clear the unneeded flag on both ports,
        /// so each port ends with exactly the reflect flags the type asks for.
        /// </summary>
        private void SetLRXReflectBitNeededUsingBnd1(int portX, int portY, ObneTec.PostProcessing.Calibration.ILRXSubSet subSet)
        {
            // The three-argument form suits a pair whose ports are not shared with another pair.
            // Otherwise a clear here could drop a flag that another pair needs.
            switch (subSet.Band1ReflectionTypeToUse)
            {
                case ObneTec.MTEnum.LRXReflectionTypeUse.Open:
                    {
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        // For Open, ShortLike is cleared on both ports. With portX = 1 and portY =
                        // 2, both ports end with OpenLike on and ShortLike off.
                        measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.ShortLike);

                        break;
                    }

                case ObneTec.MTEnum.LRXReflectionTypeUse.Short:
                    {
                        // For Short, OpenLike is cleared on both ports and ShortLike is set on
                        // both.
                        measurementNeededBitField[portX].SetOff(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portY].SetOff(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        break;
                    }

                case ObneTec.MTEnum.LRXReflectionTypeUse.OpenShort:
                    {
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.OpenLike);
                        measurementNeededBitField[portX].SetOn(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        measurementNeededBitField[portY].SetOn(Calibration.CalMeasurementBitField.Flag.ShortLike);
                        break;
                    }

                // Reflection types other than the three above write nothing.
                default: return;
            }
        }
        /// <summary>
        /// Rebuilds the needed flags for the current calibration and then refreshes
        /// CompleteNeededMeasurement, so the needed side must be set before completion means
        /// anything.
        /// </summary>
        private void SetNeededBits(ObneTec.MTEnum.CalType calType, ObneTec.MTEnum.CalMethod method)
        {
            try
            {
                // In hybrid calibration only the transmission needed flags are rebuilt. The
                // per-port needed fields and the method switch are skipped.
                if (this.inHybridCal)
                {
                    // The transmission needed fields are cleared first, so only the thru bits that
                    // SetTransmissionNeededBits sets are left to wait for.
                    transMeasurementNeededBitField.ClearAllFields();

                    //Sets ThruBits.
                    this.SetTransmissionNeededBits();
                }
                else
                {
                    // Each group of methods has its own builder that receives calType. A method
                    // missing from this switch writes no needed bits, but completion is still
                    // rechecked below.
                    switch (method)
                    {
                        case ObneTec.MTEnum.CalMethod.SOLT:
                        case ObneTec.MTEnum.CalMethod.SOLR:
                            {
                                SetNeededBitsSOLX(calType);
                                break;
                            }
                        case ObneTec.MTEnum.CalMethod.SSLT:
                            {
                                SetNeededBitsSSLT(calType);
                                break;
                            }
                        case ObneTec.MTEnum.CalMethod.SSST:
                            {
                                SetNeededBitsSSST(calType);
                                break;
                            }
                        case ObneTec.MTEnum.CalMethod.LRL:
                        case ObneTec.MTEnum.CalMethod.LRM:
                        case ObneTec.MTEnum.CalMethod.SLRM:
                            {
                                SetNeededBitsLRX(calType);
                                break;
                            }
                        // AutoCal and OptimalAutoCal share one builder.
                        case ObneTec.MTEnum.CalMethod.AutoCal:
                        case ObneTec.MTEnum.CalMethod.OptimalAutoCal:
                            {
                                SetNeededBitsAC(calType);
                                break;
                            }
                    }
                }


                // The flag is written both ways, so a new needed set can turn an earlier true back
                // to false. If an exception is thrown above, the catch logs it and the flag keeps
                // its old value.
                if (ValidateCompleteNeededMeasurement())
                {
                    CompleteNeededMeasurement = true;
                }
                else
                {
                    CompleteNeededMeasurement = false;
                }
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(
                    "Error in RFCalibrator SetNeededBits. ", ex);
            }
        }


        /// <summary>
        /// Records one finished measurement in MeasurementsCompletedTable and in the matching bit
        /// field, then rechecks completion. It notifies CalMeasureTableEvent listeners whether or
        /// not the recording threw.
        /// </summary>
        private void InformCalMeasurementComplete(ObneTec.MTEnum.CalMeasurementType
                                                  type,
                                                  ObneTec.MTEnum.CalPort calPort,
                                                  bool done)
        {
            try
            {
                // The indexer assumes the table already has an entry for type and calPort. A
                // missing entry throws, which is logged, and the event still fires from finally.
                MeasurementsCompletedTable[type].Measurement[calPort].IsDone = done;


                // All five thru variants report into the single transmission complete field in
                // slot 0, not into a per-port field.
                if ((type == ObneTec.MTEnum.CalMeasurementType.ForwardThruSmoothed) ||
                    (type ==
                     ObneTec.MTEnum.CalMeasurementType.ReverseThruSmoothed) ||
                    (type == ObneTec.MTEnum.CalMeasurementType.ThruSmoothed) ||
                    (type == ObneTec.MTEnum.CalMeasurementType.Thru) ||
                    (type == ObneTec.MTEnum.CalMeasurementType.ThruRecipThruOnly))
                {
                    // The bit set depends on CurrentMeasuredPort, not on calPort. The bit returned
                    // by DetermineThruRecipBitToSetOff is then cleared, so the field does not hold
                    // a stale thru bit alongside the new one.
                    transMeasurementCompleteBitField[0].SetOn(DetermineThruRecipBitToSet(this.CurrentMeasuredPort));
                    transMeasurementCompleteBitField[0].SetOff(DetermineThruRecipBitToSetOff());
                    // Thru and ThruRecipThruOnly exclude each other for a calPort: recording one
                    // marks the other as not done in the table.
                    if (type == ObneTec.MTEnum.CalMeasurementType.ThruRecipThruOnly)
                    {
                        // The Thru entry is assumed to exist whenever ThruRecipThruOnly is being
                        // recorded.
                        MeasurementsCompletedTable[
                            ObneTec.MTEnum.CalMeasurementType.Thru].Measurement[
                                calPort].IsDone = false;
                    }
                    else if (MeasurementsCompletedTable.ContainsKey(
                                 ObneTec.MTEnum.CalMeasurementType.ThruRecipThruOnly))
                    {
                        // The ContainsKey test is needed because the ThruRecipThruOnly entry may
                        // be absent from the table. Without it the indexer would throw for
                        // ordinary thru types.
                        MeasurementsCompletedTable[
                            ObneTec.MTEnum.CalMeasurementType.ThruRecipThruOnly].
                            Measurement[calPort].IsDone = false;
                    }
                }
                else
                {
                    // Isolation also goes to transmission slot 0, through its own bit selector.
                    if (type == ObneTec.MTEnum.CalMeasurementType.Isolation)
                    {
                        // As with the thru case, the bit comes from DeterminIsolBitToSet and not
                        // from calPort.
                        transMeasurementCompleteBitField[0].SetOn(DeterminIsolBitToSet());
                    }
                    else if (type == ObneTec.MTEnum.CalMeasurementType.Line ||
                             type == ObneTec.MTEnum.CalMeasurementType.Device1Line ||
                             type == ObneTec.MTEnum.CalMeasurementType.Device2Line ||
                             type == ObneTec.MTEnum.CalMeasurementType.Device3Line ||
                             type == ObneTec.MTEnum.CalMeasurementType.Device4Line ||
                             type == ObneTec.MTEnum.CalMeasurementType.LRXMatch ||
                             type == ObneTec.MTEnum.CalMeasurementType.LRXOpen ||
                             type == ObneTec.MTEnum.CalMeasurementType.LRXShort)
                    {
                        // These are starting values that GetPortEnumPairFromCalPort overwrites
                        // through ref.
                        ObneTec.MTEnum.PortNumberEnum port1 =
                          ObneTec.MTEnum.PortNumberEnum.PN_1;
                        ObneTec.MTEnum.PortNumberEnum port2 =
                          ObneTec.MTEnum.PortNumberEnum.PN_3;
                        // For line, LRX match, LRX open and LRX short types, calPort names a pair
                        // of ports, and only the first port of the pair is used to pick the bit
                        // field.
                        HelperFunctions.GetPortEnumPairFromCalPort(
                            ref port1, ref port2, calPort);
                        //port1 this will be 1,2,3,or 4
                        int indexPortBitFeildToUse = (int)port1;
                        // The first port's enum value indexes measurementCompleteBitField
                        // directly, so the field array is expected to have a slot for every port
                        // number used.
                        measurementCompleteBitField[indexPortBitFeildToUse].SetOn(
                            DetermineBitToSet(type, calPort));
                    }
                    else
                    {
                        // For all other types, the calPort value itself is used as the port index.
                        measurementCompleteBitField[(int)calPort].SetOn(
                            DetermineBitToSet(type, calPort));
                    }
                }
                // Only true is written here, so a recorded measurement never turns the flag off.
                // The bit fields above are switched on whatever done is; done reaches only the
                // table and the event.
                if (ValidateCompleteNeededMeasurement())
                {
                    CompleteNeededMeasurement = true;
                }


            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(
                    "Error in RFCalibrator InformCalMeasurementComplete. ", ex);
            }
            finally
            {
                // Raised from finally so listeners see the update even after a logged exception.
                // The arguments carry the type, port and done value, plus the channel number and
                // app name.
                if (null != CalMeasureTableEvent)
                {
                    CalMeasureTableEvent(this,
                       new ObneTec.ThreeParamEventArgs<
                           ObneTec.CalMeasurementEventArgs>(
                           new ObneTec.CalMeasurementEventArgs(
                               type, calPort, done), this.ActionClass.ChannelNumber,
                           this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Builds the mask of thru bits used during a thru update. Each port pair adds either its
        /// reciprocal flag or its thru-only flag, depending on UseReciprocal for its transmission
        /// band.
        /// </summary>
        private ulong GetThruUpdateCompleteNeededBits()
        {
            ulong bits = 0;
            // With the external ports test set, all six pairs from 12 to 34 add one bit each,
            // giving six bits. Without it, only pair 12 adds a bit.
            if (SysConfig.IsExternalPortsTestSetOn)
            {
                //Port 12.
                if (TransmissionPorts[ObneTec.MTEnum.TransmissionPort.TransmissionThrusBnd1].UseReciprocal)
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruRecip12;
                }
                else
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruOnly12;
                }
                //Port 13.
                if (TransmissionPorts[ObneTec.MTEnum.TransmissionPort.TransmissionThrusBnd2].UseReciprocal)
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruRecip13;
                }
                else
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruOnly13;
                }

                //Port 14.
                if (TransmissionPorts[ObneTec.MTEnum.TransmissionPort.TransmissionThrusBnd3].UseReciprocal)
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruRecip14;
                }
                else
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruOnly14;
                }

                //Port 23.
                if (TransmissionPorts[ObneTec.MTEnum.TransmissionPort.TransmissionThrusBnd4].UseReciprocal)
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruRecip23;
                }
                else
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruOnly23;
                }

                //Port 24.
                if (TransmissionPorts[ObneTec.MTEnum.TransmissionPort.TransmissionThrusBnd5].UseReciprocal)
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruRecip24;
                }
                else
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruOnly24;
                }

                //Port 34.
                if (TransmissionPorts[ObneTec.MTEnum.TransmissionPort.TransmissionThrusBnd6].UseReciprocal)
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruRecip34;
                }
                else
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruOnly34;
                }

            }
            else
            {
                // Without the external test set only band 1 is read. If it uses reciprocal, the
                // mask holds only ThruRecip12.
                if (TransmissionPorts[ObneTec.MTEnum.TransmissionPort.TransmissionThrusBnd1].UseReciprocal)
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruRecip12;
                }
                else
                {
                    bits |= (ulong)VallaLio.Impl.PostProcessing.Calibration.CalTransMeasurementBitField.Flag.ThruOnly12;
                }
            }


            // The mask is read with AnyOn, so a single matching complete bit is enough. It is
            // never read with AllOn.
            return bits;
        }

        /// <summary>
        /// Return 'true' when ALL of the required 
        /// measurement are complete.
        /// </summary>
        /// <returns></returns>
        private bool ValidateCompleteNeededMeasurement()
        {
            // complete starts false, so any case that fails its check, or any MainCalType missing
            // from the switch, gives false.
            bool complete = false;
            try
            {
                // The four port indices come from CommonRFAccess and index the needed and complete
                // fields directly. Cases that read PortZ or PortA assume those slots exist.
                int PortXindex = (int)this.CommonRFAccess.PortX;
                int PortYindex = (int)this.CommonRFAccess.PortY;
                int PortZindex = (int)this.CommonRFAccess.PortZ;
                int PortAindex = (int)this.CommonRFAccess.PortA;

                // The port list drives the per-port loops in the thru-only case and the count of
                // active ports in the OT case.
                System.Collections.Generic.List<int> tempPortList =
                    this.CommonRFAccess.GetPortLists();

                // The modes are checked in a fixed order: thru update, then hybrid, then the main
                // calibration. Only the first one that applies is used.
                if (inThruUpdate)
                {
                    // if at least one transmission port needs to be complete to be 
                    // able to continue with ApplyCalibration.
                    if (AllowThruUpdate())
                    {
                        // During a thru update a single finished thru pair is enough.
                        // AllowThruUpdate must also agree, or the result stays false.
                        if (transMeasurementCompleteBitField[0].AnyOn(GetThruUpdateCompleteNeededBits()))
                        {
                            complete = true;
                        }

                    }
                }
                else if (inHybridCal)
                {
                    // Hybrid calibration is complete once every transmission needed bit has its
                    // complete bit set.
                    if (transMeasurementCompleteBitField[0].AllOn(transMeasurementNeededBitField[0].Mask))
                    {
                        complete = true;
                    }
                }
                else // main stuff...
                {

                    // The MainCalType group decides which fields are compared. Per-port fields are
                    // compared by mask with AllOn, so a port whose needed mask is zero counts as
                    // finished.
                    switch (this.MainCalType)
                    {
                        case ObneTec.MTEnum.CalType.UnknownThru:
                        case ObneTec.MTEnum.CalType.ThruSubClassification:
                        case ObneTec.MTEnum.CalType.ThruSubClassificationP3P4:
                        case ObneTec.MTEnum.CalType.ThruEnhancedResponse:
                        case ObneTec.MTEnum.CalType.ThruErrBox:
                        case ObneTec.MTEnum.CalType.AutoCal:
                        case ObneTec.MTEnum.CalType.RRSR:
                        case ObneTec.MTEnum.CalType.RRST:
                        case ObneTec.MTEnum.CalType.TTST:
                            {
                                //Since thrus only cal lacks several of the required 
                                //connections, we should default to true and
                                //only then check to see if these property bits are set.
                                //if one isn't set we should set it to false.
                                complete = true;
                                // complete starts true and the loop can only turn it false. An
                                // empty port list therefore gives true.
                                foreach (int port in tempPortList)
                                {
                                    // The loop ends at the first invalid port, so valid ports
                                    // after it are not checked. For a list of 1, 2 and then an
                                    // invalid entry, only ports 1 and 2 are compared.
                                    if (!HelperFunctions.IsPortValid((
                                                                    ObneTec.MTEnum.
                                                                      PortNumberEnum)port))
                                    {
                                        // The loop does not stop at the first failing port. It
                                        // carries on, but complete stays false once set.
                                        break;
                                    }
                                    if (
                                      !measurementCompleteBitField[port].AllOn(
                                         measurementNeededBitField[port].Mask))
                                    {
                                        complete = false;
                                    }
                                }

                                break;
                            }

                        case ObneTec.MTEnum.CalType.TwoPortOT:
                        case ObneTec.MTEnum.CalType.TwoPortT:
                        case ObneTec.MTEnum.CalType.ThreePortT:
                        case ObneTec.MTEnum.CalType.LRX3Thru:
                            {

                                // These thru calibrations check only the transmission fields and
                                // ignore per-port needed bits.
                                if (
                                  transMeasurementCompleteBitField[0].AllOn(
                                     transMeasurementNeededBitField[0].Mask))
                                {
                                    complete = true;
                                }
                                break;
                            }

                        case ObneTec.MTEnum.CalType.SOLT:
                        case ObneTec.MTEnum.CalType.ThreePortOTThruOnly:
                        case ObneTec.MTEnum.CalType.ThreePortOT:
                        case ObneTec.MTEnum.CalType.FourPortOT:
                        case ObneTec.MTEnum.CalType.LRX3OT:
                            {
                                // This counts the valid entries in the port list. Invalid entries
                                // are skipped, not treated as an end marker as in the thru-only
                                // loop.
                                int numActivePorts1 = 0;
                                foreach (int port in tempPortList)
                                {
                                    if (HelperFunctions.IsPortValid((ObneTec.MTEnum.PortNumberEnum)port))
                                    {
                                        numActivePorts1 += 1;
                                    }
                                }
                                // More than two valid ports means PortX, PortY, PortZ and PortA
                                // must all be complete. Two or fewer check only PortX and PortY,
                                // and the transmission field is checked in both cases.
                                if (numActivePorts1 > 2)//4port
                                {
                                    if (
                                       measurementCompleteBitField[PortXindex].AllOn(
                                          measurementNeededBitField[PortXindex].Mask) &&
                                       measurementCompleteBitField[PortYindex].AllOn(
                                          measurementNeededBitField[PortYindex].Mask) &&
                                       measurementCompleteBitField[PortZindex].AllOn(
                                          measurementNeededBitField[PortZindex].Mask) &&
                                       measurementCompleteBitField[PortAindex].AllOn(
                                          measurementNeededBitField[PortAindex].Mask) &&
                                       transMeasurementCompleteBitField[0].AllOn(
                                          transMeasurementNeededBitField[0].Mask))
                                    {
                                        complete = true;
                                    }
                                }
                                else //2port 
                                {
                                    if (
                                       measurementCompleteBitField[PortXindex].AllOn(
                                          measurementNeededBitField[PortXindex].Mask) &&
                                       measurementCompleteBitField[PortYindex].AllOn(
                                          measurementNeededBitField[PortYindex].Mask) &&
                                       transMeasurementCompleteBitField[0].AllOn(
                                          transMeasurementNeededBitField[0].Mask))
                                    {
                                        complete = true;
                                    }
                                }
                                break;
                            }

                        case ObneTec.MTEnum.CalType.LRX2Port:
                            {
                                // LRX2Port always checks all four port slots and the transmission
                                // field, whatever the port list holds.
                                if (
                                   measurementCompleteBitField[PortXindex].AllOn(
                                      measurementNeededBitField[PortXindex].Mask) &&
                                   measurementCompleteBitField[PortYindex].AllOn(
                                      measurementNeededBitField[PortYindex].Mask) &&
                                   measurementCompleteBitField[PortZindex].AllOn(
                                      measurementNeededBitField[PortZindex].Mask) &&
                                   measurementCompleteBitField[PortAindex].AllOn(
                                      measurementNeededBitField[PortAindex].Mask) &&
                                   transMeasurementCompleteBitField[0].AllOn(
                                      transMeasurementNeededBitField[0].Mask))
                                {
                                    complete = true;
                                }
                                break;
                            }
                        case ObneTec.MTEnum.CalType.LRX2PortT:
                            {
                                // LRX2PortT checks PortX, PortY and PortZ, not PortA, plus the
                                // transmission field.
                                if (measurementCompleteBitField[PortXindex].AllOn(
                                   measurementNeededBitField[PortXindex].Mask) &&
                                   measurementCompleteBitField[PortYindex].AllOn(
                                      measurementNeededBitField[PortYindex].Mask) &&
                                   measurementCompleteBitField[PortZindex].AllOn(
                                      measurementNeededBitField[PortZindex].Mask) &&
                                   transMeasurementCompleteBitField[0].AllOn(
                                      transMeasurementNeededBitField[0].Mask))
                                    complete = true;
                                break;
                            }
                    }
                }

                return complete;
            }
            catch (System.Exception ex)
            {
                // The return below gives whatever complete held when the exception was thrown. In
                // the thru-only case it was set true before the loop, so a failure inside the loop
                // returns true.
                MtELWrapper.WriteErrorToEventLog(
                    "Error in RFCalibrator ValidateCompleteNeededMeasurement. ", ex);
                return complete;
            }
        }

        /// <summary>
        /// Resets the completed-measurement table, then notifies CalMeasureTableEvent listeners
        /// with a cleared-state argument. The bit fields in this class are not touched here.
        /// </summary>
        private void ClearCalMeasurementComplete()
        {

            try
            {
                // The table is cleared through InternalActiveCal. A throw is logged and the
                // notification still fires.
                InternalActiveCal.ClearMeasurementCompletedTable();
            }
            catch (System.Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog(
                    "Problem in RFCalibrator.ClearCalMeasurementComplete ", ex);
            }
            finally
            {
                // The notice is sent from finally with a single false argument, so listeners hear
                // of the reset even when clearing failed.
                if (null != CalMeasureTableEvent)
                {
                    CalMeasureTableEvent(this,
                       new ObneTec.ThreeParamEventArgs<
                           ObneTec.CalMeasurementEventArgs>(
                           new ObneTec.CalMeasurementEventArgs(false),
                           this.ActionClass.ChannelNumber, this.ActionClass.AppName));
                }
            }
        }

        /// <summary>
        /// Maps the pseudo device types onto a real device type in LRXParams. PseudoGooch takes
        /// Device1's type and PseudoEvolve takes Device2's, and every other type comes back as
        /// given.
        /// </summary>
        private ObneTec.MTEnum.LRXDeviceType GetProperDeviceType(ObneTec.MTEnum.LRXDeviceType type)
        {
            ObneTec.MTEnum.LRXDeviceType retType = type;

            // The mapping is one step only: if Device1's type is itself a pseudo type, it is
            // returned as it is.
            if (type == ObneTec.MTEnum.LRXDeviceType.PseudoGooch)
            {
                retType =
                  LRXParams.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.LRXDevice1].
                  Type;
            }
            else if (type == ObneTec.MTEnum.LRXDeviceType.PseudoEvolve)
            {
                // PseudoEvolve resolves to the type stored for LRXDevice2.
                retType =
                  LRXParams.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.LRXDevice2].
                  Type;
            }

            return retType;
        }

        /// <summary>
        /// Passes measured data to BaseCal. The only path that differs is two-band LRX with a
        /// non-Standard third device, which goes through PassDeviceThreeIfNeededToCalModule.
        /// </summary>
        private void SendMeasurementData(ObneTec.MTEnum.CalMeasurementType
                                         type)
        {

            // On this instrument model the data goes straight to BaseCal, and the LRX test below
            // is not made.
            if (SysCtrl.NIVNAModel == ObneTec.MTEnum.NIVNAModel.Model2B)                  // 3-device remove. 
            {
                this.BaseCal.CalDataIn(type, this.CurrentMeasuredPort);
            }
            else if (isLRXCal())
            {
                // The third device's type decides, together with the band count, whether extra
                // data must go to the calibration module.
                ObneTec.MTEnum.LRXDeviceType type2 =
                  LRXParams.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.LRXDevice3].
                  Type;

                // Both conditions are needed. A two-band LRX whose third device is Standard, or
                // any band count other than two, sends the data directly.
                if ((LRXParams.NumBands == 2) &&
                    (type2 != ObneTec.MTEnum.LRXDeviceType.Standard))
                {
                    // remove for  2-device's
                    PassDeviceThreeIfNeededToCalModule(type);
                }
                else
                {
                    this.BaseCal.CalDataIn(type, this.CurrentMeasuredPort);
                }

            }
            else
            {
                this.BaseCal.CalDataIn(type, this.CurrentMeasuredPort);
            }
        }

        /// <summary>
        /// For the pseudo action types, one measurement may also have to be sent a second time as
        /// LRXOpen, depending on the third device's type. Every other type is sent once.
        /// </summary>
        private void PassDeviceThreeIfNeededToCalModule(ObneTec.MTEnum.CalMeasurementType
                                                        type)
        {
            // PseudoEvolveAction pairs with a third device of type Offset, and PseudoGoochAction
            // with O_Selfcal. No other pairing sends the extra data.
            if (type == ObneTec.MTEnum.CalMeasurementType.PseudoEvolveAction)
            {
                if (LRXParams.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.LRXDevice3].Type == ObneTec.MTEnum.LRXDeviceType.Offset)
                {
                    this.BaseCal.CalDataIn(type, this.CurrentMeasuredPort);
                    // The same port's data is then sent again as LRXOpen, right after the action
                    // type, so BaseCal gets both from one measurement.
                    this.BaseCal.CalDataIn(ObneTec.MTEnum.CalMeasurementType.LRXOpen, this.CurrentMeasuredPort);
                }
                else
                {
                    this.BaseCal.CalDataIn(type, this.CurrentMeasuredPort);
                }
            }
            else if (type == ObneTec.MTEnum.CalMeasurementType.PseudoGoochAction)
            {
                // For PseudoGoochAction, the extra LRXOpen call is made only when the third device
                // is O_Selfcal.
                if (LRXParams.LRXDevice[ObneTec.MTEnum.LRXDevicesNum.LRXDevice3].Type == ObneTec.MTEnum.LRXDeviceType.O_Selfcal)
                {
                    this.BaseCal.CalDataIn(type, this.CurrentMeasuredPort);
                    this.BaseCal.CalDataIn(ObneTec.MTEnum.CalMeasurementType.LRXOpen, this.CurrentMeasuredPort);
                }
                else
                {
                    this.BaseCal.CalDataIn(type, this.CurrentMeasuredPort);
                }
            }
            else
            {
                // Measurement types other than the two pseudo actions are sent once, under their
                // own type.
                this.BaseCal.CalDataIn(type, this.CurrentMeasuredPort);
            }
        }
    }
}
