using System.Collections.Generic;
using System.IO;
using CenterSpace.NMath.Core;
using ObneTec.MTEnum;
using ObneTec.PostProcessing.Calibration;

namespace VallaLio.Impl.PostProcessing.Calibration
{
    /// <summary>
    /// Three-port (S3P) data set; the file holds one matrix row per line.
    /// </summary>
    internal class MTS3PData : MTSXPData, IS3PData
    {
        private static readonly SparamSXPEnum[] Terms =
        {
            SparamSXPEnum.eS11, SparamSXPEnum.eS12, SparamSXPEnum.eS13,
            SparamSXPEnum.eS21, SparamSXPEnum.eS22, SparamSXPEnum.eS23,
            SparamSXPEnum.eS31, SparamSXPEnum.eS32, SparamSXPEnum.eS33
        };

        /// <summary>Zero parameters at the given frequencies; a trailing -1 ends the list.</summary>
        public MTS3PData(List<double> freqs)
        {
            InitZero(freqs, Terms);
        }

        /// <summary>Loads an S3P file.</summary>
        public MTS3PData(string filename)
        {
            InitFromFile(filename, Terms, "S3P");
        }

        /// <summary>S13 Parameter</summary>
        public List<FloatComplex> S13
        {
            get { return list[SparamSXPEnum.eS13]; }
        }

        /// <summary>S23 Parameter</summary>
        public List<FloatComplex> S23
        {
            get { return list[SparamSXPEnum.eS23]; }
        }

        /// <summary>S31 Parameter</summary>
        public List<FloatComplex> S31
        {
            get { return list[SparamSXPEnum.eS31]; }
        }

        /// <summary>S32 Parameter</summary>
        public List<FloatComplex> S32
        {
            get { return list[SparamSXPEnum.eS32]; }
        }

        /// <summary>S33 Parameter</summary>
        public List<FloatComplex> S33
        {
            get { return list[SparamSXPEnum.eS33]; }
        }

        public override int LoadFile(string filename, ref int numstrings)
        {
            return LoadTouchstone(filename, Terms, ref numstrings);
        }

        protected override void writeValues(StreamWriter sw, double multiplier, ConvMode cnvmode)
        {
            WriteRows(sw, multiplier, cnvmode, Terms, 3);
        }
    }
}
