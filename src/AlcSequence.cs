/*
 * Holds the settings for one ALC sequence step: the step type, calibration band, port, power meter
 * channel and power meter address, exposed through IAlcSequence. Each constructor fills a
 * different subset of these, and any value it does not set keeps its field default until a
 * property setter changes it.
 */
namespace VallaLio.Impl
{
    internal class AlcSequence : IAlcSequence
    {
        #region ctors
        /// <summary>
        /// BandType and PortUse stay at their enum zero value, and PowerMeterAddress stays 13.
        /// </summary>
        public AlcSequence(ObneTec.MTEnum.ALCSequenceType stepAssign, ObneTec.MTEnum.PowerMeterChannel channel)
        {
            Step = stepAssign;
            Channel = channel;
        }
        /// <summary>
        /// The only constructor that sets all five properties.
        /// </summary>
        public AlcSequence(ObneTec.MTEnum.ALCSequenceType stepAssign, ObneTec.MTEnum.LowHighCalBand bandAssign, ObneTec.MTEnum.PortNumberEnum portAssign, ObneTec.MTEnum.PowerMeterChannel channel, int powerMeterAddress)
        {
            Step = stepAssign;
            BandType = bandAssign;
            PortUse = portAssign;
            Channel = channel;
            PowerMeterAddress = powerMeterAddress;
        }
        /// <summary>
        /// Channel stays at its enum zero value and PowerMeterAddress stays 13.
        /// </summary>
        public AlcSequence(ObneTec.MTEnum.ALCSequenceType stepAssign, ObneTec.MTEnum.LowHighCalBand bandAssign, ObneTec.MTEnum.PortNumberEnum portAssign)
        {
            Step = stepAssign;
            BandType = bandAssign;
            PortUse = portAssign;
        }
        /// <summary>
        /// Step starts as ALCOff, PowerMeterAddress as 13, and the other enums at zero.
        /// </summary>
        public AlcSequence()
        {
        }
        public AlcSequence(ObneTec.MTEnum.ALCSequenceType stepAssign)
        {
            Step = stepAssign;
        }

        #endregion ctors

        #region Private Fields

        ObneTec.MTEnum.PowerMeterChannel channel;
        ObneTec.MTEnum.LowHighCalBand band;
        ObneTec.MTEnum.PortNumberEnum portUse;
        /// <summary>
        /// Field initializers run before every constructor body, so 13 remains unless the
        /// five-argument constructor or the setter replaces it.
        /// </summary>
        int powerMeterAddress = 13;
        ObneTec.MTEnum.ALCSequenceType step = ObneTec.MTEnum.ALCSequenceType.ALCOff;

        #endregion Private Fields
        #region IAlcSequence Members

        /// <summary>
        /// Every property here stores and returns its field with no validation, so even enum values
        /// with no named member are kept as given.
        /// </summary>
        public ObneTec.MTEnum.PowerMeterChannel Channel
        {
            get
            {
                return channel;
            }
            set
            {
                channel = value;
            }
        }

        public int PowerMeterAddress
        {
            get
            {
                return powerMeterAddress;
            }
            set
            {
                powerMeterAddress = value;
            }
        }

        public ObneTec.MTEnum.ALCSequenceType Step
        {
            get
            {
                return step;
            }
            set
            {
                step = value;
            }
        }


        public ObneTec.MTEnum.LowHighCalBand BandType
        {
            get
            {
                return band;
            }
            set
            {
                band = value;
            }
        }

        public ObneTec.MTEnum.PortNumberEnum PortUse
        {
            get
            {
                return portUse;
            }
            set
            {
                portUse = value;
            }
        }

        #endregion
    }
}
