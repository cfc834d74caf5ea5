/*
 * Declares settable lists of source bands and external source channel configs.
 */
using System.Collections.Generic;

namespace VallaLio.Impl
{
    internal interface IMultipleSrcSetup
    {
        List<ObneTec.IMultipleSrcBand> Bands { get; set; }

        List<ObneTec.IExternalSrcChanConfig> ExtSrcConfig { get; set; }
    }
}
