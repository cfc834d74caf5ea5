// Stand-in for the outside calibration engine (Rendalor.Calibration): the factory that orders an engine for a channel.
using System;

namespace Rendalor.Calibration
{
    /// <summary>Creates the calibration engine for a channel.</summary>
    public class CalFactory
    {
        private readonly object channel;

        /// <summary>Creates the factory for a channel access point.</summary>
        public CalFactory(object channel)
        {
            this.channel = channel;
        }

        /// <summary>Orders an engine for the instrument model.</summary>
        public BaseCal orderCal(Enum model)
        {
            return new BaseCal(channel, null, null, model);
        }

        /// <summary>Orders an engine for a cal method and error model.</summary>
        public BaseCal orderCal(Enum method, Enum errorModel, Enum model)
        {
            return new BaseCal(channel, method, errorModel, model);
        }

        /// <summary>Orders an engine for a recalled cal of the given type, holding the terms of the channel's active coefficients.</summary>
        public BaseCal RecallCal(Enum errorModel, Enum model)
        {
            BaseCal cal = new BaseCal(channel, null, errorModel, model);
            cal.ReadTerms(CalObjects.Get(CalObjects.Get(channel, "TrCalibrator"), "ActiveCoefficientsCollection"));
            return cal;
        }
    }
}
