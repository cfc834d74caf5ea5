/*
 * Holds the multiple source setup as two lists exposed directly through settable properties:
 * bands, which starts empty and is filled by callers, and one external source channel
 * configuration per external source.
 */
using System.Collections.Generic;

using ObneTec;

namespace VallaLio.Impl
{
    /// The class that contains all information for Multiple source setup.
    /// 
    internal class MultipleSrcSetup : IMultipleSrcSetup
    {
        private List<IMultipleSrcBand> bands;
        private List<IExternalSrcChanConfig> extSrcConfig;


        #region Interface Constructors
        public MultipleSrcSetup(int maxExtSrc)
        {
            this.bands = new List<IMultipleSrcBand>();
            this.extSrcConfig = new List<IExternalSrcChanConfig>();

            // Runs from Ext1A up to but not including NumberOfExtSrc, so each config sits at the
            // index equal to its enum's offset from Ext1A.
            for (MTEnum.ExtSrcEnum i = MTEnum.ExtSrcEnum.Ext1A; i < MTEnum.ExtSrcEnum.NumberOfExtSrc; i++)
            {
                ExternalSrcChanConfig extSrc = new ExternalSrcChanConfig(i);
                this.extSrcConfig.Add(extSrc);
            }

        }
        #endregion

        #region Public Property Accessors
        public List<IMultipleSrcBand> Bands
        {
            get { return this.bands; }
            set { this.bands = value; }
        }
        public List<IExternalSrcChanConfig> ExtSrcConfig
        {
            get
            {
                return this.extSrcConfig;
            }
            set
            {
                this.extSrcConfig = value;
            }
        }
        #endregion


    }

}
