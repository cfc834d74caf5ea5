/*
 * Keeps one port's source power, power slope and flatness calibration state for a channel: it
 * validates and rounds power settings, works out effective power from attenuation and calibration
 * data, and builds a per-point power list when slope is on. Most setters store the value, raise a
 * change event through the parent collection, set hardware action flags on the action class and
 * then call SettingChanges. The constructor sets only the validator, port number, default source
 * power and parent, so ActionClass must be assigned before most members are used, because they
 * reach channel components and system control through it. Serialization saves flatness state,
 * calibration, source power, effective power and slope.
 */
namespace VallaLio.Impl
{
   using System;
   using ObneTec;
   using VallaLio.Impl.ActionClass;
   using ObneTec.VNAException;
   using ObneTec.Sweep;
   using System.Runtime.Serialization;
   using System.Collections.Generic;
   using VallaLio.Impl.Validation;
    
    /// <summary>
    /// 
    /// </summary>
    [Serializable()]
    internal class PortPower : IPortPower, ISerializable
    {

        #region Data Members
        /// <summary>
        /// Output power after attenuation and optional flatness calibration, from
        /// CalculateEffectivePower; SetSrcPower and InitializeFromClone recompute it, and the
        /// public setter raises an event only when the value changes.
        /// </summary>
        private float effectivePower;
        /// <summary>
        /// The Slope setter limits this to -1000..1000; GeneratePowerSlopeList divides it by 1e9
        /// before multiplying it by a frequency offset in Hz.
        /// </summary>
        private float slope;   // watts/Hz
        private float srcPower;
        private bool  isFlatnessCalOn;
        /// <summary>
        /// Per-point source powers written by GeneratePowerSlopeList; the PowerSlopeList setter can
        /// replace the whole list.
        /// </summary>
        private List<float> powerSlopeList = new System.Collections.Generic.List<float>();
        /// <summary>
        /// Chooses which calibration port flag and which trace driving port count in
        /// NeedToSendSlope, and is carried in every change event.
        /// </summary>
        private MTEnum.PortNumberEnum  portNumber;  // One or Two
        private IIActionClass actionClass;
        private IFlatTestPortCalibration flatTestCal;
        /// <summary>
        /// Holds the slope on/off switch read by IsSlopeOn and raises the client change events.
        /// </summary>
        private PortPowerCollection parent;
        /// <summary>
        /// Lets SetTSPowerValues run only on the first non-segmented SourcePower set.
        /// </summary>
        private bool TSPowerValuesAreSet;
        /// <summary>
        /// The constructor picks its range by instrument model; SetValidatorSpec and
        /// SetTSPowerValues change its limits later.
        /// </summary>
        private Validator<Single> powerValidator;
       #endregion


        /// <summary>
        /// Read live through ActionClass on every access, so it follows the current frequency
        /// sweep.
        /// </summary>
        private List <Double> FreqList
        { 
            get 
            {
                return this.ActionClass.ChannelComponents.FrequencySweep.FreqList;
            }
        }


        /// <summary>
        /// the slope list will be calculated so long as the power slope and the sweep type of the application
        /// is not CW.
        /// </summary>
        private bool CalculatePowerSlopeList()
        {
            // True only when the active sweep type is linear or log frequency and slope is on; any
            // other sweep type leaves the list untouched.
            bool ret = false;

            if(( actionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType
                == MTEnum.SweepTypeEnum.LinearFrequency) || ( actionClass.ChannelComponents.ApplicationConfiguration.ActiveSweepType
                == MTEnum.SweepTypeEnum.LogFrequency))
            {
                if (this.IsSlopeOn == true)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Only ever sets the flags to true, so callers must start them at false. With TR
        /// calibration on, it asks ResponseHelper for a response bit field; a numerator or
        /// denominator term for a port marks that port as needed, and a zero field marks neither.
        /// </summary>
        private void GetPortNeededWithCal(ref bool Port1Needed, ref bool Port2Needed)
        {
            if (this.ActionClass.ChannelComponents.TrCalibrator.CalStatus == true)
            {
                ushort tempUshort;
                tempUshort = ResponseHelper.DetermineSParamNeededInTR(this.ActionClass.ChannelComponents.TrCalibrator);
                if (tempUshort != 0)
                {
                    ResponseTableBitField tempRespTableBitField = new ResponseTableBitField(tempUshort);
                    if (tempRespTableBitField.AllOn((UInt16)ResponseParam.T1Num))
                    {
                        Port1Needed = true;
                    }
                    if (tempRespTableBitField.AllOn((UInt16)ResponseParam.T2Num))
                    {
                        Port2Needed = true;
                    }
                    if (tempRespTableBitField.AllOn((UInt16)ResponseParam.T1Den))
                    {
                        Port1Needed = true;
                    }
                    if (tempRespTableBitField.AllOn((UInt16)ResponseParam.T2Den))
                    {
                        Port2Needed = true;
                    }
                }
            }
        }

        /// <summary>
        /// True when slope is on and either the active TR calibration needs this port or a trace is
        /// driven by it. Example: port two, calibration needing only T1 terms, one trace driven by
        /// port two gives false from the calibration check and true from the trace scan.
        /// </summary>
        internal bool NeedToSendSlope()
        {
            bool retVal = false;

            if (this.IsSlopeOn)
            {
                if (this.ActionClass.ChannelComponents.TrCalibrator.CalStatus == true)
                {
                    bool Port1Needed = false;
                    bool Port2Needed = false;
                    this.GetPortNeededWithCal(ref Port1Needed, ref Port2Needed);
                    if (this.portNumber == MTEnum.PortNumberEnum.PortOne)
                    {
                        if (Port1Needed == true)
                        {
                            retVal = true;
                        }
                    }
                    else
                    {
                        if (Port2Needed == true)
                        {
                            retVal = true;
                        }
                    }
                }

                // Traces are scanned only when the calibration check did not already decide, and
                // the scan stops at the first match.
                if (retVal == false)
                {
                    foreach (ITrace trace in this.actionClass.ChannelComponents.TraceCollection)
                    {
                        if (((IResponseSetting)trace.Response).DrivingPort == this.portNumber)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        private ISystemControl SysCtrl
        {
            get { return ChannelComponents.SysControl; }
        }

      /// <summary>
      /// 
      /// </summary>
      internal void GeneratePowerSlopeList()
      {
         try
         {
            // When this is false, nothing is written, so the list keeps its previous contents.
            if (this.CalculatePowerSlopeList() == true)
            {
               // calculate the power slope list, even if only one element
               List<Double> freqList = this.FreqList;
               // The first point is the reference, so it always gets exactly SourcePower. An empty
               // list throws here, and the catch below logs it.
               Double ZeroFreq      = freqList[0];
               int NumberOfElements = this.ActionClass.ChannelComponents.FrequencySweep.NumPoints;

               // The list is resized through the helper to one more than the point count before
               // indexing; the loop writes only the first NumPoints entries.
               HelperFunctions.ComputeNewListSize(NumberOfElements+1, this.powerSlopeList, 1);
               
               Double curSrcPower = this.SourcePower;
               // Example: SourcePower -10, Slope 2, points at 1e9, 2e9 and 3e9 Hz give 2e-9 per Hz
               // and powers -10, -8 and -6.
               Double slopeInWattPerHz = this.Slope / 1.0e9;

               for(int inx = 0; inx < NumberOfElements; inx++ )
               {
                  Double newPower = curSrcPower + slopeInWattPerHz * (freqList[inx] - ZeroFreq);
                  this.powerSlopeList[inx] = Convert.ToSingle(newPower);
               }
            }
         }
         catch (Exception e )
         {
            // Errors are logged and swallowed, so the list may be left partly updated.
            MtELWrapper.WriteErrorToEventLog("Exception caught in GeneratePowerSlopeList.", e);
         }    
      }
      
      /// <summary>
      /// 
      /// </summary>
      internal List<float> PowerSlopeList
      {
         get { return this.powerSlopeList;}
         set { this.powerSlopeList = value;}
      }

      /// <summary>
      /// 
      /// </summary>
      internal List<int> PowerSlopeIndexList
      {
         // Returns the channel's frequency index list directly; nothing here derives it from the
         // slope list.
         get { return this.ActionClass.ChannelComponents.FrequencyIndexes;}
      }

      /// <summary>
      /// 
      /// </summary>
      internal PortPowerCollection Parent
      {
         get { return this.parent; }
         set { this.parent = value; }
      }

        #region ISerializable Members
        /// <summary>
      /// 
      /// </summary>
      private PortPower(SerializationInfo info, StreamingContext context)
      {
         // Restores only stored values; the port number, parent, action class and validator are
         // not set here, so they must be supplied before use. FlatTestCal and Slope are read in
         // their own try blocks, so a missing entry leaves the calibration null or the slope at 0,
         // while other read failures are logged and rethrown.
         try
         {
            //// flatness cal
            this.isFlatnessCalOn = info.GetBoolean("IsFlatnessCalOn");
            try
            {
                // The cast to the concrete calibration class happens inside the silent catch, so a
                // type mismatch also leaves the calibration unset.
                this.flatTestCal = (FlatTestPortCalibration)info.GetValue("FlatTestCal",typeof(IFlatTestPortCalibration));             
            }
            catch (Exception)
            {
            }

            this.srcPower = info.GetSingle("SourcePower");
            this.effectivePower = info.GetSingle("EffectivePower");

            try
            {
               this.slope = info.GetSingle("Slope");
            }
            catch (Exception)
            {
            } 
         }
         catch(Exception ex )
         {
            MtELWrapper.WriteErrorToEventLog("Error in serialization of PortPower.", ex);
            throw;
         }
      }

      /// <summary>
      /// 
      /// </summary>
      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         // The keys must match the ones read by the deserialization constructor; a FlatTestCal or
         // Slope failure is ignored, and any other failure is logged and rethrown.
         try
         {
            info.AddValue("IsFlatnessCalOn", this.isFlatnessCalOn);

            try
            {
                info.AddValue("FlatTestCal", this.flatTestCal);            
            }
            catch (Exception)
            {
            }

            info.AddValue("SourcePower", this.srcPower);
            info.AddValue("EffectivePower", this.effectivePower);

            try
            {
               info.AddValue ("Slope", this.slope);
            }
            catch (Exception)
            {
            }
   
         }
         catch (Exception ex)
         {
            MtELWrapper.WriteErrorToEventLog("Error in serialization of PortPower.", ex);
            throw;
         }
      }

      /// <summary>
      /// 
      /// </summary>
      internal void InitializeFromClone(IPortPower clone)
      {
         // Copies source power and slope straight into the fields, with no validation, events or
         // action flags. Effective power uses the current reference attenuator and is computed
         // before the flatness flag is copied, so it reflects this object's existing flatness
         // state.
         try
         {
            this.srcPower = clone.SourcePower;
            this.slope    = clone.Slope;
            this.effectivePower = this.CalculateEffectivePower(this.srcPower, this.Attenuation.RefAttenuator);   //possible calibed
            
            // The flatness status is backed up before the calibration data is copied from the
            // clone; any failure here is ignored, so the flag can be copied while the calibration
            // is not.
            try
            {
               this.isFlatnessCalOn = clone.IsFlatnessCal;
                
               ((FlatTestPortCalControl)this.SysCtrl.Diagnostics.HardwareCal.FlatTestPortCalCtrl).backUpFlatnessCalStatus();                 
                ((FlatTestPortCalibration)this.flatTestCal).InitializeFromClone(clone.FlatTestPort);                
            }
            catch (Exception)
            {
            }     
         }
         catch(Exception ex)
         {
            MtELWrapper.WriteErrorToEventLog("Exception caught in InitializeFromClone of PortPowers.", ex);
         }
        }
        #endregion

        /// <summary>
      /// 
      /// </summary>
      internal void SetToDefault()
      {
         // Goes through the public setters, so each step validates, raises events and sets action
         // flags as a user change would.
         try
         {
            this.Slope = 0;   // don't order.
                              // set the raw power to default.

            float dfltPwr = SysCtrl.Configuration.DfltSrcPower;

            // Default power passes through rounding and validation, so the stored value can differ
            // from the configured default.
            this.SourcePower = dfltPwr;  // slope changed flag set here.

            try
            {
                // Turning flatness off throws in power sweep mode when it was on; the inner catch
                // swallows that and any calibration reset failure.
                this.IsFlatnessCal = false;
                ((FlatTestPortCalibration)this.flatTestCal).SetToDefault();                
            }
            catch (Exception)
            {
            }
         }
         catch(Exception ex)
         {
            MtELWrapper.WriteErrorToEventLog("Exception caught in SetToDefault of PortPower.", ex);
         }
      }
      /// <summary>
      /// 
      /// </summary>
      public Validator<Single> PowerValidator
      {
         get { return this.powerValidator; }
         set { this.powerValidator = value; }
      }

      /// <summary>
      /// Sets the validation specification for TS mode.
      /// </summary>
		internal void SetTSPowerValues()
		{
         // Troubleshooting limits, used when the validator's troubleshooting mode is set by the
         // SourcePower setter.
         PowerValidator.ValidationSpec.MaxTS = 30f;
			PowerValidator.ValidationSpec.MinTS = -50f;   
		}

        /// <summary>
        /// 
        /// </summary>
        internal void SetValidatorSpec(float min, float max)
        {
            // Min is set first so that the source power can be raised to it through the full
            // SourcePower setter, which sends events and flags. Example: power -40 with new min
            // -20 becomes -20. A power above the new max is not lowered here.
            try
            {
                PowerValidator.ValidationSpec.Min = min;
                if (this.SourcePower < min)
                {
                    this.SourcePower = min;
                }
                PowerValidator.ValidationSpec.Max = max;
            }
            catch (Exception ex)
            {
                MtELWrapper.WriteErrorToEventLog("Exception caught in SetValidatorSpec of portpower.", ex);
            }
         }
       /// <summary>
      /// 
      /// </summary>
        public PortPower(MTEnum.PortNumberEnum portNumber, PortPowerCollection parent)
        {
            // A two-port model gets -30..5; a four-port or any other model gets -30..30. The
            // default power is stored without validation, and ActionClass is still unset when this
            // finishes.
            if (parent.ChannelComponents.SysControl.NIVNAModel == MTEnum.NIVNAModel.TwoPortModel)
            {
                this.powerValidator = new RangeValidator<Single>(new ValidationSpec<Single>(-30f, 5f));
            }
            else if (parent.ChannelComponents.SysControl.NIVNAModel == MTEnum.NIVNAModel.FourPortModel)
            {
                this.powerValidator = new RangeValidator<Single>(new ValidationSpec<Single>(-30f, 30f));
            }
            else
            {
                this.powerValidator = new RangeValidator<Single>(new ValidationSpec<Single>(-30f, 30f));       
            }

            this.portNumber = portNumber;
            this.srcPower = parent.ChannelComponents.SysControl.Configuration.DfltSrcPower;
            this.parent = parent;
        }

      /// <summary>
      /// 
      /// </summary>
      public IIActionClass ActionClass
      {
         get { return this.actionClass; }
         set { this.actionClass = value; }
      }

        /// <summary>
      /// 
      /// </summary>
      public float CalculateEffectivePower(float srcPower, int attenVal)
      {
         // Example without calibration: source 0, attenuation 10 gives -10. With calibration
         // target -5, calibration source 0 and calibration attenuation 10, source 2 with
         // attenuation 20 gives -5 + 2 - 0 - (20 - 10) = -13, which shifts the calibrated target
         // by the change in source power and attenuation.
         float result;
         if (this.IsFlatnessCal) // calibration is applied
         {
             IFPCCalData calData = ((FlatTestPortCalibration)this.FlatTestPort).loadDataForEffectivePower();
             result = calData.TargetPwr + srcPower - calData.SourcePwr - (attenVal - calData.SourceAtten);
         }
         else // no cal
         {
            result = srcPower - attenVal;
         }
         return result;
      }
        
        
      /// <summary>
      /// 
      /// </summary>
      public float EffectivePower
      {
         get { return this.effectivePower;}
         set 
         {
            if (this.effectivePower != value) 
            {
               this.effectivePower = value;
               this.Parent.InformClientOfPortEffectivePowerChange(new PortRelatedParamEventArgs<float>(this.effectivePower,this.ActionClass.ChannelNumber,this.ActionClass.AppName,this.portNumber));
            }
         }//set
      }//prop
       
       
       /// <summary>
      /// 
      /// </summary>
      internal void SetSlopeValue(float val)
      {         
         // Stores the slope without range checks, events or action flags.
         if(this.slope != val)
         {
            this.slope = val;
         }         
      }

      /// <summary>
      /// 
      /// </summary>
      public float Slope 
      { 
         get { return this.slope; } 
         set 
         {
             // An out-of-range value is clamped and stored in the finally block even though the
             // range exception still reaches the caller. Example: 1500 stores 1000 and throws;
             // flags and the slope event are still raised.
             float validValue = value; // Will be set to the nearest slope limit when an invalid number is given
            try
            {
               if (value < -1000f)
               {
                  validValue = -1000f;
                  throw new VNAArgumentException(ExceptionEnum.GenRangeError, "Value too small.", "GenRange Error.");
               }

               if (value > 1000f)
               {
                  validValue = 1000f;
                  throw new VNAArgumentException(ExceptionEnum.GenRangeError, "Value too big.", "GenRange Error.");
               }       
            }
            catch (VNAArgumentException ex1)
            {
               throw ex1;
            }
            catch(Exception e )
            {
               MtELWrapper.WriteErrorToEventLog("Exception caught in setting slope.", e );
            } 
                                    
            finally
            {
                // Runs on every path, so the slope event fires even when the value was rejected or
                // unchanged.
                this.slope = validValue;

                if (this.IsSlopeOn)
                {
                   this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep
                                                   | ActionBitField.Flag.SendStartSweep        
                                                   | ActionBitField.Flag.SendPowerList
                                                   | ActionBitField.Flag.ClearDataBuffer
                                                   | ActionBitField.Flag.ReconfigureDataBuffer //data buffer is reconfigured..
                                                   | ActionBitField.Flag.UpdatePwrSlopeList);                                        
                   this.ActionClass.SettingChanges();
                }
                
                // finally make sure to inform client
                this.Parent.InformClientOfSlopeChangeEvent(new PortRelatedParamEventArgs<float>(this.slope,this.ActionClass.ChannelNumber,this.ActionClass.AppName,this.portNumber));                
           }          
         }
      }

      /// <summary>
      /// 
      /// </summary>
      internal void SetSrcPower(float val)
      {
         // Stores the value without validation, rounding or events, and recomputes effective power
         // from the reference attenuator.
         if (this.srcPower != val)
         {
            this.srcPower = val;
            this.effectivePower = this.CalculateEffectivePower (val, this.Attenuation.RefAttenuator);
         }
      }

      /// <summary>
      /// 
      /// </summary>
      private IIApplicationAccessPoint ChannelComponents
      {
         // Reached through ActionClass, so a null action class fails here.
         get { return this.ActionClass.ChannelComponents; }
      }

      /// <summary>
      /// 
      /// </summary>
        private void ValidatPowerResolution(ref float value)
        {
            // A two-port model rounds the magnitude to the nearest 0.5, with halves away from
            // zero: -3.3 gives 3.3*2+0.5 = 7.1, which becomes 7 and then -3.5. A four-port model
            // cuts the magnitude down to 0.005 steps: 1.2349*200 = 246.98, which becomes 246 and
            // then 1.23. Any other model leaves the value unchanged.
            if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.TwoPortModel ||
                    SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FourPortModel)
            {
                float tmp;
                bool isNegative = false;

                if (value < 0)
                {
                    isNegative = true;
                }

                if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.TwoPortModel)
                {
                    tmp = Math.Abs(value) * 2 + 0.5f;
                    Int32 tempInt32 = (Int32)tmp;
                    value = (float)tempInt32 / 2;

                }
                else
                {
                    tmp = Math.Abs(value) * 200;
                    Int32 tempInt32 = (Int32)tmp;
                    value = (float)tempInt32 / 200;

                }

                if (isNegative == true)
                {
                    value = value * -1;
                }
            }
        }

      /// <summary>
      /// 
      /// </summary>
      public float SourcePower
      {
            get { return this.srcPower;}
            set 
            {

                // A discrete linear segmented sweep sends the value to the first segment's port
                // one and port two power collections; this port's field, events and flags are left
                // alone on that path.
                if (this.ChannelComponents.ApplicationConfiguration.ActiveSweepType 
                    == MTEnum.SweepTypeEnum.LinearSegmented &&
                    ((ISegmentedSweep)this.ChannelComponents.LinearSegmentedSweep.FreqBased)[0].IsDiscrete)
                {
                    try
                    {    
                        ((ISegmentedSweep)this.ChannelComponents.LinearSegmentedSweep.FreqBased)[0].PowerCollections[MTEnum.PortNumberEnum.PortOne].SrcPower = value;
                        ((ISegmentedSweep)this.ChannelComponents.LinearSegmentedSweep.FreqBased)[0].PowerCollections[MTEnum.PortNumberEnum.PortTwo].SrcPower = value;
                    }
                    catch (VNAArgumentException arg)
                    {
                        throw arg;
                    }
                } // end LinearSegmented
                else
                {        
                    // Starts as the old power; Validate may replace it, and the finally block
                    // stores whatever it holds.
                    float currentValue = this.srcPower;
                    
                    // Rounding comes before validation, so the validator sees the rounded value.
                    this.ValidatPowerResolution(ref value);

                    if (!this.TSPowerValuesAreSet)
                    {
                        SetTSPowerValues();
                        this.TSPowerValuesAreSet = true;
                    }
                    
                    try
                    {
                        // Check to see if we are in TS mode, else validate as usual.
                        if(ActionClass.Diagnostics.TroubleShooting.InTroubleShootingMode)
                        {
                            // Set from the diagnostics state on every write, before validating.
                            this.PowerValidator.IsTroubleshootingMode = true;
                        }
                        else
                        {
                            this.PowerValidator.IsTroubleshootingMode = false;
                        }

                        this.PowerValidator.Validate(value, ref currentValue);
                    }
                    catch (VNAArgumentException arg)
                    {
                        throw arg;
                    }                
                    finally
                    {                        
                        // Runs even when validation throws, so the stored value, event, flags and
                        // SettingChanges all follow what the validator left in currentValue.
                        // Effective power is not recomputed on this path.
                        this.srcPower = currentValue;
                        
                        this.Parent.InformClientOfPortSourcePowerEventChange(
                            new PortRelatedParamEventArgs<float>(this.srcPower,
                                this.ActionClass.ChannelNumber, this.ActionClass.AppName, this.portNumber));

                        // The hardware reconfiguration flag depends on the instrument model; other
                        // models get only the slope flags.
                        if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.TwoPortModel)
                        {
                            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfigMS);
                        }
                        else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FourPortModel)
                        {
                            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPFreqListConfig);
                        }

                        if (this.IsSlopeOn)
                        {
                            this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep
                                                            | ActionBitField.Flag.SendStartSweep        
                                                            | ActionBitField.Flag.SendPowerList
                                                            | ActionBitField.Flag.ClearDataBuffer
                                                            | ActionBitField.Flag.ReconfigureDataBuffer //data buffer is reconfigured..
                                                            | ActionBitField.Flag.UpdatePwrSlopeList);
                        }
                        
                        this.ActionClass.SettingChanges();
                    }                    
                }
            }//set
      }//prop

      /// <summary>
      /// 
      /// </summary>
      public bool IsSlopeOn 
      { 
         get 
         { 
            bool ret;
            // Slope on/off is held by the parent collection, not by this port.
            ret = this.parent.IsPowerSlopeOn;
            return ret;
         }
      }

      /// <summary>
      /// 
      /// </summary>
      private bool CheckActionClassValid()
      {
         // Guards the configuration reads in the IsFlatnessCal getter against a missing action
         // class chain.
         bool valid = false;
         //This first two checks may be redundant. 
         if ( this.ActionClass != null && 
             this.ActionClass.ChannelComponents != null &&
             this.ActionClass.ChannelComponents.ApplicationConfiguration != null )
         {
            valid = true;
         }
         return valid;
      }

      /// <summary>
      /// 
      /// </summary>
      internal void ClearFlatCalExistFlag()
      {
         // Turns flatness off through the setter, which raises the event, before clearing the
         // calibration's exist flag.
         this.IsFlatnessCal = false;
         ((HardwareCalStatus)this.FlatTestPort.CalInfo).ClearCalExist();
      }

      /// <summary>
      /// 
      /// </summary>
      internal void SetFlatnessCalExistFlag(bool exist)
      {
         ((HardwareCalStatus)this.FlatTestPort.CalInfo).CalExist = exist;
      }
        
        /// <summary>
      /// 
      /// </summary>
      public bool IsFlatnessCal
      {
         get
         { 
             // The getter has a side effect: when the calibration no longer exists, the stored
             // flag is cleared.
             if (this.isFlatnessCalOn && this.FlatTestPort != null && this.FlatTestPort.CalInfo != null && this.FlatTestPort.CalInfo.CalExist == false)
             {
                this.isFlatnessCalOn = false;
             }

             if (CheckActionClassValid() == true) 
             {
                // Power sweep modes report false without changing the stored flag, so it comes
                // back when the mode ends.
                if (this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode
                    || this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                {
                    // Flatness Cal must stay off in all power sweep modes.
                    return false;
                }

                return this.isFlatnessCalOn;
             }//valid
             return this.isFlatnessCalOn;
         }//get
         set 
         {    
            try
            {
                // An unchanged value sets no flags, but the finally block still raises the event.
                if (this.isFlatnessCalOn != value)
                {
                    if (this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode
                        || this.ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                    {
                        throw new VNAArgumentException(ExceptionEnum.SettingNotAllowed, "Frequency sweep power cal not allowed in power sweep mode", "Bad Parameter");
                    }
                    
                    //turning it on ?
                    if (value && !this.FlatTestPort.CalInfo.CalExist)
                    {
                        // The flag is forced off and a status message is shown before the
                        // no-calibration exception is thrown.
                        this.isFlatnessCalOn = false; // no cal exist... sorry but can not do that.

                        ChannelComponents.InformClientOfDisplayMessage(this.ActionClass.ChannelNumber + ": There is no calibration to applied.", MTEnum.DisplayInfoType.Status);

                        throw new VNAArgumentException(ExceptionEnum.NoCalibration, "There is no calibration.", "No Calibration.");
                    }

                    this.isFlatnessCalOn = value;
                    
                    if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.TwoPortModel)
                    {
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.DSPChannelMeasConfigMS);
                    }
                    else if (SysCtrl.NIVNAModel == MTEnum.NIVNAModel.FourPortModel)
                    {
                        // A four-port model restarts the sweep and resends the calibration
                        // coefficients and measurement configuration; a two-port model sets only
                        // the DSP measurement flag.
                        this.ActionClass.ActionFlag.SetOn(ActionBitField.Flag.SendStopSweep | ActionBitField.Flag.SendStartSweep
                            | ActionBitField.Flag.SendFlatnessCalCoefficient | ActionBitField.Flag.SendMeasurementConfig);
                    }
                    this.ActionClass.SettingChanges();
                }
            }                
            catch (VNAArgumentException ex1)
            {
                throw ex1;
            }
            catch (Exception ex) 
            {
                MtELWrapper.WriteErrorToEventLog("Exception in PortPower.IsFlatnessCal: " + ex);
                throw ex;
            }
                 // finally make sure to inform client
            finally
            {
                // Runs on every path, including thrown exceptions, and reports the stored flag's
                // state.
                this.Parent.InformClientOfPortFlatnessCalChange(
                    new PortRelatedParamEventArgs<bool>(this.isFlatnessCalOn, 
                        this.ActionClass.ChannelNumber, this.ActionClass.AppName, this.portNumber));   
            }
         }
      }//method

      /// <summary>
      /// 
      /// </summary>
      public IAttenuation Attenuation
      {
         get 
         {
            // Looked up by port number on each access, through system control.
            return this.SysCtrl.SystemPortCollection[this.portNumber].Attenuation;
         }
      }

      /// <summary>
      /// 
      /// </summary>
      public IFlatTestPortCalibration FlatTestPort
		{
			get { return this.flatTestCal; }
			set { this.flatTestCal = value; }
		}

		public MTEnum.PortNumberEnum PortNum
		{
           get { return this.portNumber; }
		}
   }    
}    
