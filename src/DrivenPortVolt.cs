using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ObneTec;
namespace VallaLio.Impl
{
    /// <summary>
    /// This class represent the drive port voltage or the output voltage on port 1
    /// </summary>
    [Serializable]
    internal class DrivenPortVolt : IDrivenPortVolt, ISerializable
    {       
        /// <summary>
        /// The setter keeps this within -10 to 10 volts; it starts at 0.
        /// </summary>
        private float drivenPortVolt;
        private ObneTec.MTEnum.PortNumberEnum portNum;
        private ExtAnalogOut parent;
        private EventHandler drivenPortVoltChangeEvent;

        /// <summary>
        /// Only module internal can access this construction. It can be created by the CalInfo class or ExtAnalogOut class
        /// </summary>
        /// <param name="port"> Either Port.Two or Port.Three</param>
        /// <param name="parent"> The parent ExtAnalogOut controller creating this object</param>
        internal DrivenPortVolt(MTEnum.PortNumberEnum port, ExtAnalogOut parent)
        {
            portNum = port;
            this.parent = parent;
        }

        #region IDrivenPortVolt Members

        /// <summary>
        /// The CalInfo client would implement this event handling module
        /// </summary>
        public event EventHandler DrivenPortVoltChangeEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { drivenPortVoltChangeEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { drivenPortVoltChangeEvent -= value; }
        }
    

        /// <summary>
        /// Set and get the driven port voltage to the DSP. Also, sends notification through event DrivenPortVoltChangeEvent that the class
        /// was changed since only listeners need to be aware of this change
        /// </summary>
        float IDrivenPortVolt.DrivenPortVolt
        {
            get { return drivenPortVolt; }
            set
            {
                // This is an exact float comparison; setting the same value does nothing.
                if (drivenPortVolt != value)
                {

                    // Starts as the current value; the range check overwrites it with the value to
                    // store, either the requested one or the nearest limit.
                    float originalValue = drivenPortVolt;

                    try
                    {
                        validateDrivenPortVoltRange(value, ref originalValue);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // This runs whether or not the check threw, so an out-of-range request is
                        // clamped and still applied. Setting 12.5 stores 10, raises the event and
                        // informs the parent, and only then does the exception reach the caller.
                        // Setting -15 stores -10 the same way.
                        drivenPortVolt = originalValue;
                        if (drivenPortVoltChangeEvent != null && parent != null)
                        {
                            // Listeners get the stored value, which can differ from the one
                            // requested.
                            drivenPortVoltChangeEvent(this, new PortRelatedParamEventArgs<float>(drivenPortVolt, parent.chanNum, parent.ActionClass.AppName, portNum));
                        }
                        InformParentOfChange(true, ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig); 
                        
                    }
                }
            }
        }

        /// <summary>
        /// validate the drive_port Voltage range
        /// </summary>
        /// <param name="volts"> value to check to see if it is in range -10 to 10 Volts</param>
        /// <param name="rstValue">reset value</param>
        private void validateDrivenPortVoltRange(float volts, ref float rstValue)
        {
            // The limits are inclusive: exactly 10 or -10 is accepted without an exception.
            if (volts > 10.0F)
            {
                // rstValue is written before the throw so the caller's finally block can store the
                // limit.
                rstValue = 10.0F;
                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.VNOPMS9000018, "Max voltage is 10V", "Not Allowed.");
            }

            if (volts < -10.0F)
            {
                rstValue = -10.0F;
                throw new VNAException.VNAArgumentException(VNAException.ExceptionEnum.VNOPMS9000018, "Min voltage is -10V", "Not Allowed.");
            }

            // A value in range is stored unchanged.
            rstValue = volts;
        }
        /// <summary>
        /// Inform the parent that one of the propert in this class has changed   
        /// </summary>
        /// <param name="informDSP">true= inform DSP of change, false= no need to</param>
        protected void InformParentOfChange( bool informDSP, ActionClass.ActionBitField.Flag flag)
        {
            if (parent != null)
            {
                parent.InformClientOfChange(informDSP, flag);                 
            }

        }
    #endregion

        

        /// <summary>
        /// Called during deserialization of ExtAnalogOut behavior class to reconstruct the 
        /// serialized data
        /// This class service is programmatically provided to map the data serialized 
        /// into the corresponding property
        /// The ctor name, keyword tags are the ones that are xml element keys and | is 
        /// record separator
        /// they can not be modified by the end user since they are required to be consistent 
        /// across version one create and another interpret. This is used in the upgrade code 
        /// to move calibration data from earlier release
        /// </summary>
        /// <param name="info"> reserialized object information to be used to initialize this class instance</param>
        /// <param name="context"> The file/stream information where this came from</param>
        public DrivenPortVolt(SerializationInfo info, StreamingContext context)
        {
            // Only the voltage is restored, with no range check; portNum and parent keep their
            // defaults.
            drivenPortVolt = (float)info.GetValue("DrivenPortVolt", typeof(float));
        }

        /// <summary>
        /// Implements the ISerializable.GetObjectData public method
        /// Note that the keywords, "DrivenPortVolt" cannot be changed unless ISerializable 
        /// construction 
        /// in ExtAnalogOut is modified since two is used to reconstruct objects from two files/streams
        /// </summary>
        /// <param name="info">serialization information being extracted</param>
        /// <param name="context">context that this serialzation object is used</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DrivenPortVolt", drivenPortVolt);
        }

        /// <summary>
        /// Initializes this calibration class instance from another one. 
        /// Good for setting this class instance to default calibration one
        /// </summary>
        /// <param name="clone">Calibration class inttance to copy the data from</param>
        internal void InitializeFromClone(IDrivenPortVolt clone)
        {
            // Copied directly, with no range check, no event and no DSP update.
            drivenPortVolt = clone.DrivenPortVolt;
        }

        /// <summary>
        /// Sets the operating parameters for this instance of the calibration
        /// to factory default
        /// </summary>
        internal void SetToDefault()
        {
            // Silent reset: no event is raised and the parent is not informed.
            drivenPortVolt = 0F;
        }
    }
}
