/*
 * Keeps one band and one load-model collection, sized from the maximum port number given at
 * construction, and exposes both read-only through IALRMCalculatedMatch.
 */
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    class ALRMCalculatedMatch : IALRMCalculatedMatch
    {
        private BandNum bandNum;
        private ILoadModelCollection matchModels;
        private ChannelEnum chanNum ;

        public ALRMCalculatedMatch(BandNum band, int maxPort, ChannelEnum chanNum)
        {
            this.bandNum = band;
            // The collection is created once here and the property always returns this same
            // instance, so every caller works on the one shared collection.
            this.matchModels = new LoadModelCollection(maxPort);
            this.chanNum = chanNum ;
        }

        #region IALRMCalculatedMatch Members

        public BandNum BandNum
        {
            get { return this.bandNum; }
        }

        public ILoadModelCollection MatchModels
        {
            get { return this.matchModels; }
        }

        #endregion
    }
}
