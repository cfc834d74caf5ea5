/*
 * Holds the step type, band and port for one ALC calibration step. The constructors that leave out
 * arguments keep the default field values for them.
 */
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.VNAException;


namespace VallaLio.Impl.VectorStar
{
    class AlcSequence : IAlcSequence
    {
        private LowHighCalBand band;
        private PortNumberEnum portUse;
        /// <summary>
        /// The step defaults to SequenceFrozenForCalP1 when no step is given, while band and port
        /// take their enums' default values.
        /// </summary>
        private ALCSequenceType step = ALCSequenceType.SequenceFrozenForCalP1;

        public AlcSequence(ALCSequenceType stepAssign, LowHighCalBand bandAssign, PortNumberEnum portAssign)
        {
            this.Step = stepAssign;
            this.BandType = bandAssign;
            this.PortUse = portAssign;
        }

        public AlcSequence()
        {}

        public AlcSequence(ALCSequenceType stepAssign)
        {
            this.Step = stepAssign;
        }
        #region IAlcSequence Members

        public ALCSequenceType Step
        {
            get { return this.step; }
            set { this.step = value; }
        }

        public LowHighCalBand BandType
        {
            get { return this.band; }
            set { this.band = value; }
        }

        public PortNumberEnum PortUse
        {
            get { return this.portUse; }
            set { this.portUse = value; }
        }

        #endregion

    }
}
