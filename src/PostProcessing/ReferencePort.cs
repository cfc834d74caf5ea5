/*
 * Holds one port's reference-plane settings (distance, time, phase offset and loss) and keeps
 * distance and time in step by converting one into the other with the owning ReferencePlane's
 * dielectric value. Every setter reports the new value to that ReferencePlane, which also supplies
 * the trace collection and the automatic distance used by AutoFunc. Custom serialization saves
 * only the four numbers and the port number, so the controller link has to be restored separately
 * through Controller. AutoFunc picks the displayed trace that best fits this port, asks the
 * controller for a distance and stores it through Distance, which in turn updates time and
 * notifies clients.
 */
using System;
using System.Runtime.Serialization ;
using System.Security.Permissions;
using System.Security;

using ObneTec.MTEnum;
using ObneTec;
using ObneTec.VNAException;
using ObneTec.Utilities;
using ObneTec.PostProcessing;
    namespace VallaLio.Impl.PostProcessing
{
    [Serializable]
  
  
    class ReferencePort : IReferencePort, ISerializable
    {
          /// <summary>
          /// Distance and time describe the same offset in two units; each setter of one recomputes
          /// the other, so they only drift apart when written directly as in InitializeFromClone.
          /// </summary>
          double distance;
          double time;
          float phaseOffset;
          double loss;
          PortNumberEnum port;
          /// <summary>
          /// Owning reference plane; it supplies the dielectric value and trace collection and
          /// receives every change notification, so it must be set before any setter, conversion or
          /// AutoFunc runs.
          /// </summary>
          ReferencePlane controller;
          #region "Serialization"
          internal ReferencePlane Controller
          {
              get
              {
                  return controller;
              }
              set
              {
                  controller = value;
              }
          }
      
    public ReferencePort(PortNumberEnum port, ReferencePlane ctrl)
    {
        this.port = port;
        this.Controller = ctrl;
    } 
          /// <summary>
          /// The controller is not read here. A read failure is logged and not rethrown, so the
          /// object still gets built, with the fields read before the failure set and the rest left
          /// at zero.
          /// </summary>
          protected ReferencePort(SerializationInfo info, StreamingContext context)
          {
              try
              {
                  distance = (double)info.GetDouble("Distance");
                  time = (double)info.GetDouble("Time");
                  phaseOffset = (float)info.GetSingle("PhaseOffset");
                  loss = (double)info.GetDouble("Loss");
                  port = (PortNumberEnum)info.GetValue("PortNum", typeof(PortNumberEnum));
              }
              catch (Exception ex)
              {
                  MtELWrapper.WriteErrorToEventLog("error in Serialization of ReferencePort.cs.", ex);
              }
          }
          /// <summary>
          /// The key names must match those read by the deserialization constructor; a failure is
          /// only logged.
          /// </summary>
          public void GetObjectData(SerializationInfo info, StreamingContext context)
          {
              try
              {
                  info.AddValue("Distance", distance);
                  info.AddValue("Time", time);
                  info.AddValue("PhaseOffset", phaseOffset);
                  info.AddValue("Loss", loss);
                  info.AddValue("PortNum", port);              
              }
              catch (Exception ex)
              {
                  MtELWrapper.WriteErrorToEventLog("error in GetObjectData of ReferencePort", ex);
              }
          }     
         
    /// <summary>
    /// Writes the fields directly, so no conversion between distance and time happens and the
    /// controller is not notified; the clone's values are taken as they are.
    /// </summary>
    internal void InitializeFromClone(IReferencePort clone)
    {
        loss = clone.Loss;      
        time = clone.Time;
        distance = clone.Distance;
        phaseOffset = clone.PhaseOffset;
              
    }
          /// <summary>
          /// Zeroes the fields without notifying the controller, unlike the public setters.
          /// </summary>
          internal void SetToDefault()
          {
              loss = 0;
              time = 0;
              distance = 0;
              this.phaseOffset = 0f;
              
          }
          
          #endregion
          /// <summary>
          /// Keeps the stored distance fixed and recomputes time with the controller's current
          /// dielectric value, then reports the new time.
          /// </summary>
          internal void SetTimeWhenDielectricChange()
          {
              time = this.GetTimeBaseOnDistance(Distance);
              controller.InformClientOfTimeDistanceChange(this.port, time);
          }
          /// <summary>
          /// Both conversions read controller.DielectricVal at call time, so the result follows
          /// whatever dielectric the plane holds right then.
          /// </summary>
          internal double GetTimeBaseOnDistance(double dist)
          {
              double timeVal = UnitConversion.ConvertDistanceToTimeMKS(dist, controller.DielectricVal);
              return timeVal;
          }
          internal double GetDistanceBaseOnTime(double time)
          {
              double distanceVal = UnitConversion.ConvertTimeToDistanceMKS(time, controller.DielectricVal);
              return distanceVal;
          }
        
    #region IReferencePort Members
        public double Distance
        {
            get
            {
                return distance;
            }
            set
            {
                // The distance is stored first and time is derived from it, so a later Time read
                // matches this distance.
                distance = value;
                time = GetTimeBaseOnDistance(distance) ;
                
                // Clients are told the time even when distance was the value changed.
                Controller.InformClientOfTimeDistanceChange(this.port, time);
            }
        }
        public double Time
        {
            get
            {
                return time;
            }
            set
            {
                // Time is taken as given and distance is derived from it, mirroring the Distance
                // setter.
                time = value ;
                distance = GetDistanceBaseOnTime(time);              
                Controller.InformClientOfTimeDistanceChange(this.port, time);
            }
        }

        

        public float PhaseOffset
        {
            get
            {
                return phaseOffset;
            }
            set
            {
                // oldValue ends up as what gets stored. With 400 it becomes 360, the exception is
                // thrown, and the finally block still stores 360 and notifies before the exception
                // reaches the caller. With -500 it becomes -360. With 90 it becomes 90 and no
                // exception is thrown.
                float oldValue = phaseOffset;
                try
                {
                    if (value > 360)
                    {
                        oldValue = 360;
                        throw new VNAArgumentException(ExceptionEnum.argumentOutOfRange, "Out of range, max is 360.", "Out of range.");
                    }
                    else if (value < -360)
                    {
                        oldValue = -360;
                        throw new VNAArgumentException(ExceptionEnum.argumentOutOfRange, "Out of range, min. is -360.", "Out of range.");
                    }
                    oldValue = value;
                }

                catch (VNAArgumentException ex)
                {
                    // The exception is passed on, so a caller gets the error even though the
                    // clamped limit has already been stored.
                    throw ex;
                }
                finally
                {
                    phaseOffset = oldValue;
                    Controller.InformClientOfPhaseOffsetChange(this.port, phaseOffset);
                }
            }
        }
        public double Loss
        {
            get
            {
                return loss;
            }
            set
            {
                 // Same clamp-then-throw pattern as PhaseOffset, with limits of ±1000. For
                 // example, 1500 stores 1000, notifies, and then throws.
                 double oldValue = loss;
                try
                {
                    if (value > 1000)
                    {
                        oldValue = 1000;
                        throw new VNAArgumentException(ExceptionEnum.argumentOutOfRange, "Out of range, max is 1000.", "Out of range.");
                    }
                    else if (value < -1000)
                    {
                        oldValue = -1000;
                        throw new VNAArgumentException(ExceptionEnum.argumentOutOfRange, "Out of range, min. is -1000.", "Out of range.");
                    }
                    oldValue = value;
                }

                catch (VNAArgumentException ex)
                {
                    throw ex;
                }
                finally
                {
                    loss = oldValue;
                    Controller.InformClientOfLossChange(this.port, loss);
                }
            }
        }
        #endregion
        private ITrace ActiveTrace
        {
            get
            {
                return Controller.TraceCollection.ActiveTrace ;
            }
             
        }
        /// <summary>
        /// Maps a port to the preferred response and a fallback response that GetAppropTrace
        /// searches for. An unrecognised port returns without touching either ref argument, so the
        /// caller's initial values remain.
        /// </summary>
        internal void GetParamAndAltParam(PortNumberEnum port, ref ResponseEnum param, ref ResponseEnum altParam)
        {
           switch(port )
           {
               case PortNumberEnum.p1:
                   param = ResponseEnum.a1overA;
                   altParam =ResponseEnum.a1overB ;
                   break;
               case PortNumberEnum.p2:
                   param = ResponseEnum.b1overB;
                   altParam = ResponseEnum.b1overA ;
                   break;
               case PortNumberEnum.p3:
                   param = ResponseEnum.a2overA;
                   altParam = ResponseEnum.a2overB ;
                   break;
               case PortNumberEnum.p4:
                   param = ResponseEnum.b2overB;
                   altParam = ResponseEnum.b2overA ;
                   break;
               default:
                   return;

           }
        }
        /// <summary>
        /// Each port accepts exactly two parameter definitions. For example, p2 is true only for b1
        /// or r2; any port outside p1 to p4 gives false.
        /// </summary>
        private bool IsAnyParam(PortNumberEnum port, ParamDefEnum param)
        {
            bool isAnyParam = false;
            switch (port)
            {
                case PortNumberEnum.p1:
                    if (param == ParamDefEnum.a1 || param == ParamDefEnum.r1)
                    {
                        isAnyParam = true;
                    }
                    break;
                case PortNumberEnum.p2:
                     if (param == ParamDefEnum.b1 || param == ParamDefEnum.r2)
                    {
                        isAnyParam = true;
                    }
                     break;
                case PortNumberEnum.p3:
                     if (param == ParamDefEnum.a2 || param == ParamDefEnum.r3)
                    {
                        isAnyParam = true;
                    }
                     break;
                case PortNumberEnum.p4:
                     if (param == ParamDefEnum.b2 || param == ParamDefEnum.r4)
                    {
                        isAnyParam = true;
                    }
                     break;
            }
            return isAnyParam;
        }
        /// <summary>
        /// Chooses a trace in this order: the active trace if its response is the preferred one or
        /// uses this port in its numerator or denominator; else the first displayed trace with the
        /// preferred response; else the first with the fallback response; else the active trace,
        /// with a warning shown to the user.
        /// </summary>
        private TraceEnum GetAppropTrace(PortNumberEnum portSearch, TraceEnum activeTraceNum, ResponseEnum paramSearch, 
            ResponseEnum altParamSearch)
        {
            TraceEnum traceNumber = activeTraceNum;
            bool found = false ;
            bool foundAlternative = false ;
            TraceEnum alternativeTraceNum = TraceEnum.Trace1;
            // The active trace is checked first, so a matching active trace wins over any other
            // matching trace.
            IResponse response = Controller.TraceCollection[activeTraceNum].Response;
            if (response.ParamName == paramSearch)
            {
                found = true;
            }
            else if (IsAnyParam(portSearch, response.Numerator) || IsAnyParam(portSearch, response.Denominator))
            {
                found = true;
            }
              
            else if (Controller.TraceCollection.NumberOfDisplayTrace > 1)
            {
                // Only runs when more than one trace is displayed. It walks from Trace1 while the
                // enum's integer value is below the display count, and stops at the first exact
                // match.
                for (TraceEnum i = TraceEnum.Trace1; (int)i < Controller.TraceCollection.NumberOfDisplayTrace; i++)
                {
                    ResponseEnum paramName = Controller.TraceCollection[i].Response.ParamName;
                    if (paramName == paramSearch)
                    {
                        traceNumber = i;
                        found = true;
                        break;
                    }
                    else if (paramName == altParamSearch && !foundAlternative)
                    {
                        foundAlternative = true;
                        alternativeTraceNum = i;
                    }
                }
                if (found == false)
                {
                    if (foundAlternative)
                    {
                        traceNumber = alternativeTraceNum;
                    }
                }
            } 
            // The warning is shown only when neither an exact nor a fallback match was found,
            // including the single-trace case where the active trace does not match. Even then the
            // active trace is still returned.
            if (found == false && foundAlternative == false)
            {
                Controller.ChannelComponents.InformClientOfDisplayMessage(Controller.ChanNum, "Result may be incorrect. Wrong Port.",  DisplayInfoType.Warning );
            }
            return traceNumber;
        }
        public void AutoFunc()
        {
            // Both start as a1overA, so a port that GetParamAndAltParam does not recognise
            // searches for that response.
            ResponseEnum param = ResponseEnum.a1overA;
            ResponseEnum altParam = ResponseEnum.a1overA;
            GetParamAndAltParam(port, ref param, ref altParam);
            TraceEnum traceNumber = GetAppropTrace(port, controller.TraceCollection.ActiveTraceNum, param, altParam);
            // Assigning through Distance rather than the field recomputes time and notifies the
            // controller.
            this.Distance = controller.GetAutoDistance ((int) traceNumber);
        }
    }
}
