/*
 * Keeps the start, stop, center and span DAC numbers for a troubleshooting DAC sweep, plus a list
 * of per-point DAC values, and tells the action class when the sweep has to restart. Start and
 * stop writes pass a DAC-sweep check and a range validator, then AssignStartStop normalizes the
 * pair, derives center and span, ties each validator's bound to the opposite end, marks the list
 * dirty and raises DacSweepRangeChange. Marking the list dirty through UpdateDacList sets the
 * RestartSweep flag and calls SettingChanges unless SetAction vetoes it. IsDacListReady and
 * NeedToUpdateDacList read that dirty flag. Outside the constructor this class only sets the flag
 * to true, and callers clear it through the public setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObneTec;
using VallaLio.Impl.ActionClass;
using VallaLio.Impl.Validation;
using ObneTec.VNAException;

namespace VallaLio.Impl
{
    internal class TSDacListControl : ITSDacListControl
    {
        #region Variable Declarations

        /// <summary>
        /// Checks a requested start value. AssignStartStop sets its Max to the current stop, so the
        /// start it accepts is bounded by the stop.
        /// </summary>
        Validator<uint >startValidator;

        private uint startDac;
        /// <summary>
        /// Checks a requested stop value. Its Min follows the current start after each
        /// AssignStartStop.
        /// </summary>
        Validator<uint> stopValidator;
        /// <summary>
        /// With start at 0, this default of 65535 covers the full range until InitDefaultVal or an
        /// assignment replaces it.
        /// </summary>
        private uint stopDac = 65535;
        uint centerDac;
        Validator<uint> centerValidator;
        uint spanDac;
        Validator<uint> spanValidator;

        /// <summary>
        /// Per-point DAC values. ReconfigureDacListSize keeps the count equal to the requested
        /// number of points.
        /// </summary>
        List<UInt32> dacList;

        //This bool tells if the user has made a change in the dac sweep list
        bool updateDacList;

        /// <summary>
        /// Gives access to the action class, the channel, the system controller and the DAC-sweep
        /// state.
        /// </summary>
        IITroubleShooting parent;
        #endregion

        #region Constructor

        /// <summary>
        /// The list starts empty with capacity 1. Start is 0 and stop is 65535, while center and
        /// span stay 0 until InitDefaultVal or an assignment sets them.
        /// </summary>
        public TSDacListControl(IITroubleShooting parent)
        {
            Parent = parent;
            dacList = new List<uint>(1);
           
                // All four validators begin with the same range, 0 to 65536. Only the start and
                // stop validators are narrowed later, by AssignStartStop and InitDefaultVal.
                StartValidator = new RangeValidator<uint>(
                    new ValidationSpec<UInt32>(0, 65536));
                StopValidator = new RangeValidator<uint>(
                    new ValidationSpec<UInt32>(0, 65536));
                CenterValidator = new RangeValidator<uint>(
                    new ValidationSpec<UInt32>(0, 65536));
                SpanValidator = new RangeValidator<uint>(
                    new ValidationSpec<UInt32>(0, 65536));            
            //The DacList is not valid at the beginning
            updateDacList = false;
        }

        /// <summary>
        /// Returns false only when the action flag mask is zero while some local action is on. In
        /// that case UpdateDacList still marks the list dirty but does not flag a restart or call
        /// SettingChanges.
        /// </summary>
        private bool SetAction()
        {
            bool retVal = true;

            IIActionClass actClass = parent.ActionClass;
            //check if the dirty bit is on
            if(actClass.ActionFlag.Mask == 0 &&
                 actClass.LocalAction.AnyOn())  { retVal = false; }
               
            return retVal;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// To make a reference to the VallaLio.Impl.TroubleShooting.TroubleShooting interface
        /// </summary>
        internal IITroubleShooting Parent
        {
            get { return parent; }
            set { parent = value; }
        }
	
        public bool UpdateDacList
        {
            get
            {
                return updateDacList;
            }
            set
            {
                if (value != updateDacList)   //this is done because when the ActionClass is setting it previous action, dirty bit goes out and
                //the value of dirtyBit is set to be false, then the setting comes into here and set it back to be true. After that when the controller calls
                //settingchanges, this will cause segmentation fault as the last request is still processing.
                {
                    updateDacList = value;

                    // Only a change from false to true can request a restart. Clearing the flag
                    // just stores false.
                    if (updateDacList)
                    {
                        IIActionClass ac = Parent.ActionClass;

                        if (SetAction())
                        {
                            //tell the controller that setting has to be changed
                            ac.ActionFlag.SetOn(ActionBitField.Flag.RestartSweep);
                            // The RestartSweep bit is set first, so it is already on when
                            // SettingChanges runs.
                            ac.SettingChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when a list update is pending, troubleshooting is in DAC sweep mode
        /// and the system state is Active. If any of the three fails, it returns false.
        /// </summary>
        public bool NeedToUpdateDacList()
        { 
            bool retVal = false;

            if(UpdateDacList && Parent.SysCtrl.Diagnostics.TroubleShooting.IsDacSweep &&
                Parent.SysCtrl.SystemState == ObneTec.MTEnum.SystemStateEnum.Active)
                retVal = true;
            
            return retVal;
        }

        #endregion Internal Properties

        #region Events

        /// <summary>
        /// Raised at the end of every AssignStartStop with the new start, stop, center and span,
        /// the channel number and the application name. A null check allows this to have no
        /// subscribers.
        /// </summary>
        public event EventHandler<SweepRangeEventArgs<UInt32>> DacSweepRangeChange;

        #endregion

        #region Internal Properties

        internal Validator<UInt32> SpanValidator
        {
            get { return spanValidator; }
            set { spanValidator = value; }
        }

        internal Validator<UInt32> CenterValidator
        {
            get { return centerValidator; }
            set { centerValidator = value; }
        }

        internal Validator<UInt32> StopValidator
        {
            get { return stopValidator; }
            set { stopValidator = value; }
        }

        internal Validator<UInt32> StartValidator
        {
            get { return startValidator; }
            set { startValidator = value; }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Reads and writes the CW mode switch of the channel's linear frequency sweep.
        /// AssignStartStop turns it on when start equals stop.
        /// </summary>
        private bool CwModeIsOn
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
        /// <summary>
        /// The CW point count. AssignStartStop sets it to 1 for a single DAC value and raises it
        /// back to 2 once stop exceeds start.
        /// </summary>
        private int CwNumPoints
        {
            get
            {
                return ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.NumPoints;
            }
            set
            {
                ActionClass.ChannelComponents.LinearFrequencySweep.CwMode.NumPoints = value;
            }
        }

        #endregion

        /// <summary>
        /// Resizes the list to points entries, then rechecks start and stop against the new count.
        /// If the count is already right, nothing happens, not even the dirty mark. Example of
        /// growth from 2 to 4: both existing entries are reset to 1 and two more 1s are appended,
        /// giving [1,1,1,1].
        /// </summary>
        public void ReconfigureDacListSize(int points)
        {
            if (DacList == null)
                DacList = new List<uint>(points);

            if (points != dacList.Count)
            {
                if (points > dacList.Count)
                {
                    int numToAdd = points - dacList.Count;

                    //set all to the default value
                    for (int i = 0; i < dacList.Count; i++)
                        dacList[i] = 1;

                    for (int i = 0; i < numToAdd; i++)
                        dacList.Add(1);
                }

                if (points < dacList.Count)
                {
                    // Example: with 5 entries and points 3, numToRem is 2 and the removal starts
                    // at index 2, which leaves 3 entries.
                    int numToRem = dacList.Count - points;

                    int index = points - 1;

                    dacList.RemoveRange(index, numToRem);

                    // Spare capacity is released only when the helper returns true. Setting
                    // Capacity to Count after TrimExcess makes the two equal exactly.
                    if (HelperFunctions.CallTrimExcess(dacList))
                    {
                        dacList.TrimExcess();
                        dacList.Capacity = dacList.Count;
                    }
                }

                // A single point makes stop equal to start, which takes the CW path in
                // AssignStartStop. Several points with equal ends push stop up by one, so 400,400
                // becomes 400,401.
                if (points == 1)
                    AssignStartStop(startDac, startDac, RangeMode.Start);
                else if (startDac == stopDac)
                    AssignStartStop(startDac, startDac + 1, RangeMode.Start);
                
                // The list is marked dirty after any resize, even when AssignStartStop was not
                // called.
                UpdateDacList = true;
            }
        }

        /// <summary>
        /// Applies the same start/stop rule as the end of ReconfigureDacListSize, using
        /// ActionClass.Datapoints as the count and without resizing. It changes nothing when start
        /// and stop already fit the point count.
        /// </summary>
        public void ValidateNumPoints()
        {
            if (TotalDataPoints == 1)
            {
                if(startDac != stopDac)
                    AssignStartStop(StartDacNumber, StartDacNumber, RangeMode.Start);
            }
            else
            {
                if(startDac == stopDac)
                    AssignStartStop(StartDacNumber, StartDacNumber + 1, RangeMode.Start);
            }
        }

        /// <summary>
        /// Writes all four values directly and links each validator bound to the opposite end. It
        /// does not normalize, does not derive center or span, raises no event and does not mark
        /// the list dirty.
        /// </summary>
        internal void InitDefaultVal(uint start, uint stop, uint center, uint span)
        {
            this.startDac = start;
            this.stopDac = stop;
            this.StopValidator.ValidationSpec.Min = start;
            this.StartValidator.ValidationSpec.Max = stop;
            this.centerDac = center;
            this.spanDac = span;
        }

        private VallaLio.Impl.ActionClass.IIActionClass ActionClass {
            get {return Parent.ActionClass;} }

        /// <summary>
        /// Derives center and span only when stop exceeds start. Example: 100 and 300 give center
        /// 200 and span 200, and 100 and 301 also give center 200 because integer division floors.
        /// Equal ends keep the old values.
        /// </summary>
        private void SetValidSpanCntr()
        {
            if (stopDac > startDac)
            {
                centerDac = (startDac + stopDac) / 2;
                spanDac = stopDac - startDac;
            }
        }

        /// <summary>
        /// Rebuilds start and stop from center and span. Example: center 200 with span 100 gives
        /// 150 and 250. Each end is clamped into its validator's Min..Max, then center and span are
        /// derived again from the clamped pair.
        /// </summary>
        private void SetValidStartStop()
        {
            startDac = centerDac - spanDac / 2;

            if (startDac < StartValidator.ValidationSpec.Min)
            {
                startDac = StartValidator.ValidationSpec.Min;
            }
            else if (startDac > StartValidator.ValidationSpec.Max)
            {
                startDac = StartValidator.ValidationSpec.Max;
            }

            stopDac = centerDac + spanDac / 2;

            if (stopDac < StopValidator.ValidationSpec.Min)
            {
                stopDac = StopValidator.ValidationSpec.Min;
            }
            else if (stopDac > StopValidator.ValidationSpec.Max)
            {
                stopDac = StopValidator.ValidationSpec.Max;
            }

            SetValidSpanCntr();
        }


        /// <summary>
        /// Outside DAC sweep mode it throws NOT_SUPPORTED_MODE, and the finally block skips the
        /// assignment because doAssignment is already false. Otherwise both values go straight to
        /// AssignStartStop in Start mode, with no validator check.
        /// </summary>
        public void ConfigureStartStopRange(UInt32 Start, UInt32 Stop)
        {
            bool doAssignment = true;

            try
            {
                if(!IsDacSweep) 
                {
                    doAssignment = false;
                    throw new VNAArgumentException(ExceptionEnum.NOT_SUPPORTED_MODE, "Cannot change value if not sweeping Dac.", "Not Allowed");
                }   
            }

            catch(VNAArgumentException e)
            {
                throw e;
            }

            finally
            {
                if(doAssignment) AssignStartStop(Start, Stop, RangeMode.Start);
            }
        }

        /// <summary>
        /// The setter stores the raw value only. It does not recompute start or stop, raises no
        /// event and does not mark the list dirty.
        /// </summary>
        public UInt32 CenterDacNumber
        {
            get
            {
                return centerDac;
            }
            set
            {
                centerDac = value; 
            }
        }

        public List<UInt32> DacList
        {
            get { return dacList; }
            internal set { dacList = value; }
        }
	
        /// <summary>
        /// Ready exactly when no list update is pending.
        /// </summary>
        public bool IsDacListReady
        {
            get
            {
                if (UpdateDacList)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Like CenterDacNumber, this setter stores the value without recomputing start or stop.
        /// </summary>
        public UInt32 SpanDacNumber
        {
            get { return spanDac; }
            set { spanDac = value; }
        }

        private ObneTec.MTEnum.SweepTypeEnum SweepType {
            get { return Parent.Channel.CurrentApplication.SweepType; } }

        /// <summary>
        /// True for segmented linear and segmented logarithmic frequency sweeps. For these,
        /// AssignStartStop leaves CW mode off.
        /// </summary>
        private bool IsSegmentedSweep {
            get {
                bool retVal = false;

                switch(SweepType)
                {
                    case ObneTec.MTEnum.SweepTypeEnum.SEGMENTED_LIN_FREQ:
                    case ObneTec.MTEnum.SweepTypeEnum.SEGMENTED_LOG_FREQ :   
                        retVal = true;
                        break;
                    default:
                        retVal = false;
                        break;
                }
                return retVal;
            }
        }

        /// <summary>
        /// This class passes only Start and Stop. The mode decides which end moves when start
        /// exceeds stop.
        /// </summary>
        private enum RangeMode { Start, Stop, Center, Span }

        /// <summary>
        /// Works on copies of the current values, normalizes the requested pair, derives center and
        /// span, and then commits all four together before notifying listeners.
        /// </summary>
        private void AssignStartStop(UInt32 start, UInt32 stop, RangeMode type)
        {
            UInt32 strt, stp, cntr, span;

            strt = startDac;
            stp = stopDac;
            cntr = centerDac;
            span = spanDac;

            try
            {
                //The user may make some mistake but because of RangePerVector, minus value may be created
                //We have to account for that error also.
                if(start > stop)
                {
                    // Start mode keeps start and moves stop one above it, so 500,300 becomes
                    // 500,501. Stop mode keeps stop and moves start one below it, so 500,300
                    // becomes 299,300, and a stop of 0 gives 0,1. Any other mode keeps the
                    // previous pair.
                    if(type == RangeMode.Start)
                    { stp = start + 1; strt = start; }
                    else if (type == RangeMode.Stop)
                    {strt = stop > 0 ? stop - 1 : 0; stp = stop > 0 ? stop : 1; } 
                }
                else if(start == stop && !ActionClass.ChannelComponents.ApplicationConfiguration.IsPowerSweepMode) //start == stop
                {
                    //set Cwmode ON with 1 point sweep
                    if (!CwModeIsOn && !IsSegmentedSweep) CwModeIsOn = true;

                    // The CW point count drops to 1 even in a segmented sweep, where CW mode
                    // itself is not switched on.
                    CwNumPoints = 1;

                    strt = start;
                    stp = stop;
                }
                else { strt = start; stp = stop; }

                //calculate center and span
                if (stp > strt)
                {
                    // Example: 100 and 300 give center 200 and span 200. When the two ends are
                    // equal, center and span keep their previous values.
                    cntr = (strt + stp) / 2;
                    span = stp - strt;

                    //set it back to 2 if cw'ing 
                    if (CwModeIsOn && CwNumPoints == 1) CwNumPoints = 2;
                }
     
                startDac = strt;
                // The new start becomes the lowest value the stop validator allows, and the new
                // stop becomes the highest value the start validator allows.
                StopValidator.ValidationSpec.Min = strt;

                //set these as valid range
                stopDac = stp;
                StartValidator.ValidationSpec.Max = stp;

                centerDac = cntr;
                spanDac = span;               

                // The list is marked dirty before the event is raised, so listeners already see
                // IsDacListReady as false.
                UpdateDacList = true;

                if (DacSweepRangeChange != null)
                    DacSweepRangeChange(this, new SweepRangeEventArgs<uint>(startDac, stopDac, centerDac, spanDac,
                        ActionClass.ChannelNumber, ActionClass.AppName));
            }

            catch (VNAArgumentException e) { throw e; }
         }

        private bool IsDacSweep {
            get { return Parent.IsDacSweep;}
        }

        /// <summary>
        /// Setting a value outside DAC sweep mode throws. Otherwise the value is validated and
        /// handed to AssignStartStop together with the current stop.
        /// </summary>
        public UInt32 StartDacNumber
        {
            get
            {
                return startDac;
            }
            set
            {
                UInt32 valid = startDac;
                bool doAssignment = true;

                try
                {
                    if(!IsDacSweep) 
                    {
                        doAssignment = false;
                        throw new VNAArgumentException(ExceptionEnum.NOT_SUPPORTED_MODE, "Cannot change value if not sweeping Dac.", "Not Allowed");
                    }   

                    if(valid != stopDac)  //to satisfy when ValidationSpec.Min = stopDac
                    {
                        // doAssignment stays false while Validate runs, so if Validate throws, the
                        // finally block skips the assignment.
                        doAssignment = false;
                        StartValidator.Validate(value, ref valid);
                        doAssignment = true;
                    }
                }

                catch(VNAArgumentException e)
                {
                    throw e;
                }

                finally
                {
                    // A start above the current stop moves stop to start plus one.
                    if(doAssignment)AssignStartStop(value, stopDac, RangeMode.Start);
                }
            }
        }

        public UInt32 StopDacNumber
        {
            get
            {
                return stopDac;
            }
            set
            {
                UInt32 valid = stopDac;
                bool doAssignment = true;

                try
                {
                    if (!IsDacSweep)
                    {
                        doAssignment = false;
                        throw new VNAArgumentException(ExceptionEnum.NOT_SUPPORTED_MODE, "Cannot change value if not sweeping Dac.", "Not Allowed");
                    }

                    // Validation is skipped when start currently equals stop, because then the
                    // spec Min equals stop.
                    if(startDac != stopDac) //to satisfy when ValidationSpec.Max = stopDac
                    {
                        // doAssignment stays false during validation, so if Validate throws, the
                        // finally block skips the assignment.
                        doAssignment = false;
                        StopValidator.Validate(value, ref valid);
                        doAssignment = true;
                    }
                }

                catch (VNAArgumentException e)
                {
                    throw e;
                }
                finally
                {
                    // A stop below the current start moves start to stop minus one.
                    if(doAssignment)AssignStartStop(startDac, value, RangeMode.Stop);
                }
            }
        }

        /// <summary>
        /// The action class's Datapoints value, cast to uint.
        /// </summary>
        public uint TotalDataPoints
        {
           get
            {
                return (uint)ActionClass.Datapoints;
            }
        }                

    }
}
