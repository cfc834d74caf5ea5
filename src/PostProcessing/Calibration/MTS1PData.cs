using System.Collections.Generic;
using System.IO;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// One-port (S1P) data set: S11 per frequency.
    /// </summary>
    internal class MTS1PData : MTSXPData, IS1PData
    {
        private static readonly SparamSXPEnum[] Terms = { SparamSXPEnum.eS11 };

        /// <summary>Zero S11 at the given frequencies; a trailing -1 ends the list.</summary>
        public MTS1PData(List<double> freqs)
        {
            InitZero(freqs, Terms);
        }

        /// <summary>Loads an S1P file.</summary>
        public MTS1PData(string filename)
        {
            InitFromFile(filename, Terms, "S1P");
        }

        public override int LoadFile(string filename, ref int numstrings)
        {
            return LoadTouchstone(filename, Terms, ref numstrings);
        }

        protected override void writeValues(StreamWriter sw, double multiplier, ConvMode cnvmode)
        {
            WriteRows(sw, multiplier, cnvmode, Terms, 1);
        }
    }
}
