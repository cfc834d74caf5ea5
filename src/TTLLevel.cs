using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ObneTec;
namespace VallaLio.Impl
{
    /// <summary>
    /// This class represent the TTL level on port 2
    /// </summary>
    [Serializable]
    internal class TTLLevel : ITTLLevel, ISerializable
    {       
        private ObneTec.MTEnum.PortNumberEnum portNum;
        /// <summary>
        /// The default is TTL, the same value SetToDefault restores, so a new instance starts at
        /// the factory setting.
        /// </summary>
        private MTEnum.TTLLevel ttlLevel = MTEnum.TTLLevel.TTL;
        private ExtAnalogOut parent;
        private EventHandler ttlLevelChangeEvent;

        /// <summary>
        /// Only module internal can access this construction. It can be created by the CalInfo class or ExtAnalogOut class
        /// </summary>
        /// <param name="port"> Either Port.Two or Port.Three</param>
        /// <param name="parent"> The parent ExtAnalogOut controller creating this object</param>
        internal TTLLevel(MTEnum.PortNumberEnum port, ExtAnalogOut parent)
        {
            portNum = port;
            this.parent = parent;
        }

        /// <summary>
        /// Called during deserialization of ExtAnalogOut behavior class to reconstruct the 
        /// serialized data
        /// This class service is programmatically provided to map the data serialized 
        /// into the corresponding property
        /// The ctor name, keyword tags are the ones that are xml element keys and | is record separator
        /// boundaries are left justified before the given string
        /// They can not be modified by the end user since they are required to be consistent 
        /// across version one create and another interpret. This is used in the upgrade code 
        /// to move calibration data from earlier release
        /// </summary>
        /// <param name="info"> reserialized object information to be used to initialize this class instance</param>
        /// <param name="context"> The file/stream information where this came from</param>
        public TTLLevel(SerializationInfo info, StreamingContext context)
        {
            // Only the level is restored here; portNum keeps its default and parent stays null
            // unless something else sets them.
            ttlLevel = (MTEnum.TTLLevel)info.GetValue("TTLLevel", typeof(MTEnum.TTLLevel));
        }

        /// <summary>
        /// Implements the ISerializable.GetObjectData public method
        /// Note that the keywords, TTLLevel cannot be changed unless ISerializable construction 
        /// in ExtAnalogOut is modified since two is used to reconstruct objects from two files/streams
        /// </summary>
        /// <param name="info">serialization information being extracted</param>
        /// <param name="context">context that this serialzation object is used</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("TTLLevel", ttlLevel);
        }

        /// <summary>
        /// Initializes this calibration class instance from another one. 
        /// Good for setting this class instance to default calibration one
        /// </summary>
        /// <param name="clone">Calibration class inttance to copy the data from</param>
        internal void InitializeFromClone(ITTLLevel clone)
        {
            // Copies the value directly, with no change event and no message to the parent.
            ttlLevel = clone.TTLLevel;
        }

        /// <summary>
        /// Sets the operating parameters for this instance of the calibration
        /// to factory default
        /// </summary>
        internal void SetToDefault()
        {
            // Resets silently, like InitializeFromClone: listeners and the DSP are not told.
            ttlLevel = MTEnum.TTLLevel.TTL;
        }

        /// <summary>
        /// The CalInfo client would implement this event handling module
        /// </summary>
        public event EventHandler TTLLevelChangeEvent
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ttlLevelChangeEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ttlLevelChangeEvent -= value; }
        }

        #region ITTLLevel Members

        /// <summary>
        /// Set and get the TTL level to the DSP. Also, sends notification through event TTLLevelChangeEvent that the class
        /// was changed since only listeners need to be aware of this change
        /// </summary>
        MTEnum.TTLLevel ITTLLevel.TTLLevel
        {
            get { return ttlLevel; }
            set
            {
                // Assigning the current value does nothing: no event and no DSP update.
                if (ttlLevel != value)
                {
                    try
                    {
                        // The field is updated first so listeners and the parent already read the
                        // new level.
                        ttlLevel = value;
                        if (ttlLevelChangeEvent != null && parent != null)
                        {
                            // The event args carry the parent's channel, application name and this
                            // port, so a handler shared across channels and ports can tell which
                            // one changed.
                            ttlLevelChangeEvent(this, new PortRelatedParamEventArgs<MTEnum.TTLLevel>(ttlLevel, parent.chanNum, parent.ActionClass.AppName, portNum));
                        }
                        // Asks the parent to resend the external analog output configuration to
                        // the DSP; this runs after listeners have been notified.
                        InformParentOfChange(true, ActionClass.ActionBitField.Flag.DSPSendExtAnalogOutConfig );
                        
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Inform the parent that one of the propert in this class has changed   
        /// </summary>
        /// <param name="informDSP">true= inform DSP of change, false= no need to</param>
        protected void InformParentOfChange(bool informDSP, ActionClass.ActionBitField.Flag flag)
        {
            // With no parent the change stays local and nothing reaches the DSP.
            if (parent != null)
            {
                parent.InformClientOfChange(informDSP, flag);
            }
        }
    }
}
