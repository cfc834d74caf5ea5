/*
 * Turns single-ended S-parameter buffers into mixed-mode differential and common terms, and writes
 * a two-port mixed-mode data file. Each Perform…Calc method reads its port layout from a setup in
 * MXPSetups and maps it to physical ports through HelperClass. It then asks GetAppropSparamToUse
 * which table serves each port or ordered port pair, pulls those tables from SparamBuffer, and
 * writes results into the caller's dictionary over [start, end). ProcessM2PFile prepares four
 * pre-sized result lists, writes the header and option line, calls PerformM2PCalc once, and then
 * writes one formatted line per point. It changes the writer's NewLine setting and puts it back at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using CenterSpace.NMath.Core;
using ObneTec;
using ObneTec.MTEnum;
using ObneTec.Utilities;

namespace VallaLio.Impl
{
    internal partial class TransmisionReflection:ApplicationBase,ITransmissionReflection
    {
        /// <summary>
        /// Converts a layout of one port pair plus one singleton port. Outputs are assigned by
        /// index, so every key written below must already be in list, and each of those lists must
        /// already hold at least end elements. Otherwise the dictionary or List indexer throws.
        /// </summary>
        private void PerformM3PCalc(IDictionary<MixedModeEnum, List<FloatComplex>> list, int start, int end)
        {
            // Pair1 is read through the IMXPSetup interface, while SingleEndedPort1 is read
            // straight from the setup object.
            MixedModePortPairEnum triplet = ((IMXPSetup)MXPSetups.M3PSetup).Pair1;
            MixedModeSingleEndedPortEnum singleEndedPort = MXPSetups.M3PSetup.SingleEndedPort1;

            // 1/√2 ≈ 0.7071 scales terms that combine two single-ended paths (a singleton to or
            // from the pair). 0.5 scales terms that combine four paths inside the pair.
            double _inv_root2 = 1 / Math.Sqrt(2);
            FloatComplex _half = new FloatComplex(0.5, 0.0);
            FloatComplex _inv_root2_comp = new FloatComplex(_inv_root2, 0.0);

            //individual, pair and singleton ports
            PortNumberEnum ps1 = PortNumberEnum.PORT1, ps2 = PortNumberEnum.PORT2, ip1 = PortNumberEnum.PORT3;

            // The PORT1/PORT2/PORT3 start values go in by ref, and the helper can replace them
            // from the configured pair and singleton.
            HelperClass.GetIndividualPortPair(ref ps1, ref ps2, triplet);
            HelperClass.GetSingletonPortPair(ref ip1, singleEndedPort);

            //sparams
            SparamTableEnum sparamsipip1 = GetAppropSparamToUse(ip1);
            // The one-argument overload picks the table for a port's own reflection. The
            // two-argument overload is order-sensitive: (ip1, ps1) and (ps1, ip1) select different
            // tables.
            SparamTableEnum sparamsps1ps1 = GetAppropSparamToUse(ps1);
            SparamTableEnum sparamsps2ps2 = GetAppropSparamToUse(ps2);


            SparamTableEnum sparamsip1ps1 = GetAppropSparamToUse(ip1, ps1);
            SparamTableEnum sparamsps1ip1 = GetAppropSparamToUse(ps1, ip1);

            SparamTableEnum sparamsip1ps2 = GetAppropSparamToUse(ip1, ps2);
            SparamTableEnum sparamsps2ip1 = GetAppropSparamToUse(ps2, ip1);

            SparamTableEnum sparamsps1ps2 = GetAppropSparamToUse(ps1, ps2);
            SparamTableEnum sparamsps2ps1 = GetAppropSparamToUse(ps2, ps1);


            // The buffer names do not follow the port roles. Each one holds the table looked up
            // just above it; for example, s21_a1ON is the (ip1, ps1) table and s12_bN1ON is the
            // (ps2, ps1) table.
            List<FloatComplex> sip1_SAMEON = SparamBuffer[sparamsipip1].DataBuffer;
            List<FloatComplex> s21_a1ON = SparamBuffer[sparamsip1ps1].DataBuffer;
            List<FloatComplex> s11_SAMEON = SparamBuffer[sparamsps1ps1].DataBuffer;
            List<FloatComplex> s22_SAMEON = SparamBuffer[sparamsps2ps2].DataBuffer;
            List<FloatComplex> s21_aN1ON = SparamBuffer[sparamsps1ip1].DataBuffer;
            List<FloatComplex> s21_b2ON = SparamBuffer[sparamsip1ps2].DataBuffer;
            List<FloatComplex> s21_bN2ON = SparamBuffer[sparamsps2ip1].DataBuffer;
            List<FloatComplex> s12_OPPONON = SparamBuffer[sparamsps1ps2].DataBuffer;
            List<FloatComplex> s12_bN1ON = SparamBuffer[sparamsps2ps1].DataBuffer;

            // Only indices start through end − 1 are touched, so callers can split the sweep into
            // separate ranges.
            for (int i = start; i < end; i++)
            {
                // Sum and difference of the singleton's paths to the two pair members. For
                // example, (ip1, ps1) = 1 and (ip1, ps2) = −1 give SSD = 0.7071 × 2 ≈ 1.414 and
                // SSC = 0.
                list[MixedModeEnum.SSD][i] = _inv_root2_comp * (s21_a1ON[i] - s21_b2ON[i]);
                list[MixedModeEnum.SSC][i] = _inv_root2_comp * (s21_a1ON[i] + s21_b2ON[i]);
                list[MixedModeEnum.SDS][i] = _inv_root2_comp * (s21_aN1ON[i] - s21_bN2ON[i]);
                list[MixedModeEnum.SCS][i] = _inv_root2_comp * (s21_aN1ON[i] + s21_bN2ON[i]);
                // The singleton's own reflection is copied unchanged, with no scaling.
                list[MixedModeEnum.SSP][i] = sip1_SAMEON[i];
                // The four pair terms differ only in the signs on (ps1, ps2), (ps2, ps1) and (ps2,
                // ps2). With (ps1, ps1) = (ps2, ps2) = 0.2 and both cross terms = 0.1, this gives
                // 0.1, 0.3, 0 and 0 in order.
                list[MixedModeEnum.SDDcccddD][i] = _half * (s11_SAMEON[i] - s12_OPPONON[i] - s12_bN1ON[i] + s22_SAMEON[i]);
                list[MixedModeEnum.SumSSDD][i] = _half * (s11_SAMEON[i] + s12_OPPONON[i] + s12_bN1ON[i] + s22_SAMEON[i]);
                list[MixedModeEnum.SumSSCC][i] = _half * (s11_SAMEON[i] + s12_OPPONON[i] - s12_bN1ON[i] - s22_SAMEON[i]);
                list[MixedModeEnum.SDDCCdD][i] = _half * (s11_SAMEON[i] - s12_OPPONON[i] + s12_bN1ON[i] - s22_SAMEON[i]);
            }
        }
        /// <summary>
        /// Converts a layout of one pair plus two singleton ports (s13, s14). It has the same
        /// preconditions on list and the [start, end) range as the three-port version.
        /// </summary>
        private void PerformM4POneDiffCalc(IDictionary<MixedModeEnum, List<FloatComplex>> list, int start, int end)
        {
            MixedModePortPairEnum pair = ((IMXPSetup)MXPSetups.M4POneDiffSetup).Pair1;
            MixedModeSingleEndedPortEnum singleEndedPort1 = MXPSetups.M4POneDiffSetup.SingleEndedPort1;
            MixedModeSingleEndedPortEnum singleEndedPort2 = MXPSetups.M4POneDiffSetup.SingleEndedPort2;

            double _inv_root2 = 1 / Math.Sqrt(2);
            FloatComplex _half = new FloatComplex(0.5, 0.0);
            FloatComplex _inv_root2_comp = new FloatComplex(_inv_root2, 0.0);

            //individual, pair and singleton ports
            PortNumberEnum ps1 = PortNumberEnum.PORT1, ps2 = PortNumberEnum.PORT2, s13 = PortNumberEnum.PORT3, s14 = PortNumberEnum.PORT4;

            // The pair and each singleton are resolved separately. s13 starts as PORT3 and s14 as
            // PORT4 before the helpers may replace them.
            HelperClass.GetIndividualPortPair(ref ps1, ref ps2, pair);
            HelperClass.GetSingletonPortPair(ref s13, singleEndedPort1);
            HelperClass.GetSingletonPortPair(ref s14, singleEndedPort2);

            //sparams
            SparamTableEnum sparamss13s13 = GetAppropSparamToUse(s13);
            SparamTableEnum sparamss14s14 = GetAppropSparamToUse(s14);

            SparamTableEnum sparamsps1ps1 = GetAppropSparamToUse(ps1);
            SparamTableEnum sparamsps2ps2 = GetAppropSparamToUse(ps2);


            SparamTableEnum sparamss13ps1 = GetAppropSparamToUse(s13, ps1);
            SparamTableEnum sparamsps1s13 = GetAppropSparamToUse(ps1, s13);

            SparamTableEnum sparamsps2s13 = GetAppropSparamToUse(ps2, s13);
            SparamTableEnum sparamss13ps2 = GetAppropSparamToUse(s13, ps2);

            SparamTableEnum sparamss13s14 = GetAppropSparamToUse(s13, s14);
            SparamTableEnum sparamss14s13 = GetAppropSparamToUse(s14, s13);

            SparamTableEnum sparamss14ps1 = GetAppropSparamToUse(s14, ps1);
            SparamTableEnum sparamsps1s14 = GetAppropSparamToUse(ps1, s14);

            SparamTableEnum sparamss14ps2 = GetAppropSparamToUse(s14, ps2);
            SparamTableEnum sparamsps2s14 = GetAppropSparamToUse(ps2, s14);

            SparamTableEnum sparamsps1ps2 = GetAppropSparamToUse(ps1, ps2);
            SparamTableEnum sparamsps2ps1 = GetAppropSparamToUse(ps2, ps1);


            // Sixteen buffers cover both singleton reflections, both directions between the
            // singletons, both directions between each singleton and each pair member, and the
            // full 2×2 block of the pair.
            List<FloatComplex> s13s13 = SparamBuffer[sparamss13s13].DataBuffer;
            List<FloatComplex> ps1ps1 = SparamBuffer[sparamsps1ps1].DataBuffer;
            List<FloatComplex> ps2ps2 = SparamBuffer[sparamsps2ps2].DataBuffer;
            List<FloatComplex> s13ps1 = SparamBuffer[sparamss13ps1].DataBuffer;
            List<FloatComplex> ps1s13 = SparamBuffer[sparamsps1s13].DataBuffer;
            List<FloatComplex> s13ps2 = SparamBuffer[sparamss13ps2].DataBuffer;
            List<FloatComplex> ps2s13 = SparamBuffer[sparamsps2s13].DataBuffer;
            List<FloatComplex> ps1ps2 = SparamBuffer[sparamsps1ps2].DataBuffer;
            List<FloatComplex> ps2ps1 = SparamBuffer[sparamsps2ps1].DataBuffer;
            List<FloatComplex> s14s14 = SparamBuffer[sparamss14s14].DataBuffer;
            List<FloatComplex> s13s14 = SparamBuffer[sparamss13s14].DataBuffer;
            List<FloatComplex> s14s13 = SparamBuffer[sparamss14s13].DataBuffer;
            List<FloatComplex> s14ps1 = SparamBuffer[sparamss14ps1].DataBuffer;
            List<FloatComplex> s14ps2 = SparamBuffer[sparamss14ps2].DataBuffer;
            List<FloatComplex> ps1s14 = SparamBuffer[sparamsps1s14].DataBuffer;
            List<FloatComplex> ps2s14 = SparamBuffer[sparamsps2s14].DataBuffer;

            for (int i = start; i < end; i++)
            {
                // Each singleton-to-pair output is 0.7071 times the difference or sum of the two
                // paths that share the same singleton and direction. SCDC/SCDD use paths from s13,
                // SCCC/SCCD paths into s13, and the SD… terms do the same for s14.
                list[MixedModeEnum.SCDC][i] = _inv_root2_comp * (s13ps1[i] - s13ps2[i]);
                list[MixedModeEnum.SCDD][i] = _inv_root2_comp * (s13ps1[i] + s13ps2[i]);

                list[MixedModeEnum.SCCC][i] = _inv_root2_comp * (ps1s13[i] - ps2s13[i]);
                list[MixedModeEnum.SCCD][i] = _inv_root2_comp * (ps1s13[i] + ps2s13[i]);
                list[MixedModeEnum.SDDC][i] = _inv_root2_comp * (s14ps1[i] - s14ps2[i]);
                list[MixedModeEnum.SDDD][i] = _inv_root2_comp * (s14ps1[i] + s14ps2[i]);
                list[MixedModeEnum.SDCC][i] = _inv_root2_comp * (ps1s14[i] - ps2s14[i]);
                list[MixedModeEnum.SDCD][i] = _inv_root2_comp * (ps1s14[i] + ps2s14[i]);

                // Singleton-only terms are copied straight through: both reflections and both
                // transmission directions between s13 and s14.
                list[MixedModeEnum.DSRP][i] = s13s13[i];
                list[MixedModeEnum.DSRS][i] = s14s14[i];
                list[MixedModeEnum.DSSM][i] = s13s14[i];
                list[MixedModeEnum.DSSP][i] = s14s13[i];

                // Same four sign patterns on the pair's 2×2 block as in the three-port method. If
                // all four entries equal x, the all-plus term gives 2x and the other three give 0.
                list[MixedModeEnum.SDDCddCD][i] = _half * (ps1ps1[i] - ps1ps2[i] - ps2ps1[i] + ps2ps2[i]);
                list[MixedModeEnum.SDDDddDC][i] = _half * (ps1ps1[i] + ps1ps2[i] + ps2ps1[i] + ps2ps2[i]);
                list[MixedModeEnum.SDDCddDD][i] = _half * (ps1ps1[i] + ps1ps2[i] - ps2ps1[i] - ps2ps2[i]);
                list[MixedModeEnum.SDDDddCC][i] = _half * (ps1ps1[i] - ps1ps2[i] + ps2ps1[i] - ps2ps2[i]);
            }
        }
        /// <summary>
        /// Converts two port pairs into the full 4×4 mixed-mode block, which is 16 outputs per
        /// point. It has the same preconditions on list and the [start, end) range as the other
        /// calc methods.
        /// </summary>
        private void PerformM4PTwoDiffCalc(IDictionary<MixedModeEnum, List<FloatComplex>> list, int start, int end)
        {
            MixedModePortPairEnum pair1 = ((IMXPSetup)MXPSetups.M4PTwoDiffSetup).Pair1;
            MixedModePortPairEnum pair2 = MXPSetups.M4PTwoDiffSetup.Pair2;

            double _inv_root2 = 1 / Math.Sqrt(2);
            FloatComplex _half = new FloatComplex(0.5, 0.0);
            FloatComplex _inv_root2_comp = new FloatComplex(_inv_root2, 0.0);

            //individual, pair and singleton ports
            PortNumberEnum s11_p1 = PortNumberEnum.PORT1, s11_p2 = PortNumberEnum.PORT2, s12_p1 = PortNumberEnum.PORT3, s12_p2 = PortNumberEnum.PORT4;

            // pair1 starts as PORT1/PORT2 and pair2 as PORT3/PORT4 before the helper resolves the
            // configured pairs.
            HelperClass.GetIndividualPortPair(ref s11_p1, ref s11_p2, pair1);
            HelperClass.GetIndividualPortPair(ref s12_p1, ref s12_p2, pair2);

            //sparams
            SparamTableEnum sparamss11p1s11p1 = GetAppropSparamToUse(s11_p1);
            SparamTableEnum sparamss11p1s11p2 = GetAppropSparamToUse(s11_p1, s11_p2);

            SparamTableEnum sparamss11p2s11p1 = GetAppropSparamToUse(s11_p2, s11_p1);
            SparamTableEnum sparamss11p2s11p2 = GetAppropSparamToUse(s11_p2);

            SparamTableEnum sparamss12p1s11p1 = GetAppropSparamToUse(s12_p1, s11_p1);
            SparamTableEnum sparamss11p1s12p1 = GetAppropSparamToUse(s11_p1, s12_p1);

            SparamTableEnum sparamss12p1s11p2 = GetAppropSparamToUse(s12_p1, s11_p2);
            SparamTableEnum sparamss11p2s12p1 = GetAppropSparamToUse(s11_p2, s12_p1);

            SparamTableEnum sparamss12p2s11p2 = GetAppropSparamToUse(s12_p2, s11_p2);
            SparamTableEnum sparamss11p2s12p2 = GetAppropSparamToUse(s11_p2, s12_p2);

            SparamTableEnum sparamss12p2s12p1 = GetAppropSparamToUse(s12_p2, s12_p1);
            SparamTableEnum sparamss12p1s12p2 = GetAppropSparamToUse(s12_p1, s12_p2);

            SparamTableEnum sparamss12p2s11p1 = GetAppropSparamToUse(s12_p2, s11_p1);
            SparamTableEnum sparamss11p1s12p2 = GetAppropSparamToUse(s11_p1, s12_p2);

            SparamTableEnum sparamss12p1s12p1 = GetAppropSparamToUse(s12_p1);
            SparamTableEnum sparamss12p2s12p2 = GetAppropSparamToUse(s12_p2);


            // In the names, a stands for pair1 and b for pair2, while 1 and N mark the first and
            // second member. Each s31_xy buffer is the table looked up for the ordered port
            // arguments (x, y).
            List<FloatComplex> s31_a1a1 = SparamBuffer[sparamss11p1s11p1].DataBuffer;
            List<FloatComplex> s31_aNa1 = SparamBuffer[sparamss11p2s11p1].DataBuffer;
            List<FloatComplex> s31_a1aN = SparamBuffer[sparamss11p1s11p2].DataBuffer;
            List<FloatComplex> s31_aNaN = SparamBuffer[sparamss11p2s11p2].DataBuffer;

            List<FloatComplex> s31_b1b1 = SparamBuffer[sparamss12p1s12p1].DataBuffer;
            List<FloatComplex> s31_bNbN = SparamBuffer[sparamss12p2s12p2].DataBuffer;
            List<FloatComplex> s31_b1bN = SparamBuffer[sparamss12p1s12p2].DataBuffer;
            List<FloatComplex> s31_bNb1 = SparamBuffer[sparamss12p2s12p1].DataBuffer;

            List<FloatComplex> s31_a1b1 = SparamBuffer[sparamss11p1s12p1].DataBuffer;
            List<FloatComplex> s31_aNb1 = SparamBuffer[sparamss11p2s12p1].DataBuffer;
            List<FloatComplex> s31_a1bN = SparamBuffer[sparamss11p1s12p2].DataBuffer;
            List<FloatComplex> s31_aNbN = SparamBuffer[sparamss11p2s12p2].DataBuffer;

            List<FloatComplex> s31_b1a1 = SparamBuffer[sparamss12p1s11p1].DataBuffer;
            List<FloatComplex> s31_bNa1 = SparamBuffer[sparamss12p2s11p1].DataBuffer;
            List<FloatComplex> s31_b1aN = SparamBuffer[sparamss12p1s11p2].DataBuffer;
            List<FloatComplex> s31_bNaN = SparamBuffer[sparamss12p2s11p2].DataBuffer;

            for (int i = start; i < end; i++)
            {
                // The 16 outputs are four sign patterns, (+,−,−,+), (+,+,+,+), (+,−,+,−) and
                // (+,+,−,−), each applied to four 2×2 blocks: a–a, a–b, b–a and b–b. If all four
                // inputs of a block equal x, only the all-plus pattern is nonzero, giving 2x.
                list[MixedModeEnum.DDCC][i] = _half * (s31_a1a1[i] - s31_aNa1[i] - s31_a1aN[i] + s31_aNaN[i]);
                list[MixedModeEnum.DDCD][i] = _half * (s31_a1b1[i] - s31_aNb1[i] - s31_a1bN[i] + s31_aNbN[i]);
                list[MixedModeEnum.DDDC][i] = _half * (s31_b1a1[i] - s31_bNa1[i] - s31_b1aN[i] + s31_bNaN[i]);
                list[MixedModeEnum.DDDD][i] = _half * (s31_b1b1[i] - s31_bNb1[i] - s31_b1bN[i] + s31_bNbN[i]);

                list[MixedModeEnum.CCCC][i] = _half * (s31_a1a1[i] + s31_aNa1[i] + s31_a1aN[i] + s31_aNaN[i]);
                list[MixedModeEnum.CCCD][i] = _half * (s31_a1b1[i] + s31_aNb1[i] + s31_a1bN[i] + s31_aNbN[i]);
                list[MixedModeEnum.CCDC][i] = _half * (s31_b1a1[i] + s31_bNa1[i] + s31_b1aN[i] + s31_bNaN[i]);
                list[MixedModeEnum.CCDD][i] = _half * (s31_b1b1[i] + s31_bNb1[i] + s31_b1bN[i] + s31_bNbN[i]);

                list[MixedModeEnum.CDCC][i] = _half * (s31_a1a1[i] - s31_aNa1[i] + s31_a1aN[i] - s31_aNaN[i]);
                list[MixedModeEnum.CDCD][i] = _half * (s31_a1b1[i] - s31_aNb1[i] + s31_a1bN[i] - s31_aNbN[i]);
                list[MixedModeEnum.CDDC][i] = _half * (s31_b1a1[i] - s31_bNa1[i] + s31_b1aN[i] - s31_bNaN[i]);
                list[MixedModeEnum.CDDD][i] = _half * (s31_b1b1[i] - s31_bNb1[i] + s31_b1bN[i] - s31_bNbN[i]);

                list[MixedModeEnum.DCCC][i] = _half * (s31_a1a1[i] + s31_aNa1[i] - s31_a1aN[i] - s31_aNaN[i]);
                list[MixedModeEnum.DCCD][i] = _half * (s31_a1b1[i] + s31_aNb1[i] - s31_a1bN[i] - s31_aNbN[i]);
                list[MixedModeEnum.DCDC][i] = _half * (s31_b1a1[i] + s31_bNa1[i] - s31_b1aN[i] - s31_bNaN[i]);
                list[MixedModeEnum.DCDD][i] = _half * (s31_b1b1[i] + s31_bNb1[i] - s31_b1bN[i] - s31_bNbN[i]);
            }
        }

        /// <summary>
        /// Writes the two-port mixed-mode file for the current channel. Any exception is logged and
        /// swallowed, so the caller gets no failure signal, and lines written before the failure
        /// remain in sw.
        /// </summary>
        public void ProcessM2PFile(System.IO.StreamWriter sw, string fname)
        {

            try
            {
                ChannelEnum ci = ChannelComponents.ChanNum;

                // The point count also sets the size of the four result lists and the number of
                // data lines written.
                int npts = (int)ChannelComponents.ChannelData.NumPoints;

                ApplicationEnum appname = ChannelComponents.ApplicationConfiguration.AppName;

                List<int> indexes = new List<int>();
                List<double> dispfreqlist = new List<double>();

                // In a power sweep the frequency is fixed. Every point then gets its own index and
                // the same display frequency, the one at param.PwrSwpFreqIndex, repeated npts times.
                if (false == ChannelComponents.ApplicationConfiguration.IsPowerSweepSweptFreq)
                {
                    // Normal sweeps take the channel's own frequency indexes and display
                    // frequencies, one per point.
                    indexes = ChannelComponents.FrequencyIndexes;
                    dispfreqlist = ChannelComponents.FrequencySweep.FreqListDisplay;
                }
                else
                {
                    IPostProcessingParam param = ChannelComponents.PostProcessingParam;
                    // For example, npts = 3 gives indexes [0, 1, 2] and three identical frequency
                    // entries.
                    for (int i = 0; i < npts; i++)
                    {
                        indexes.Add(i);
                        dispfreqlist.Add(ChannelComponents.FrequencySweep.FreqListDisplay[param.PwrSwpFreqIndex]);
                    }
                }

                // Calibration status only chooses between the CORRECTED.DATA and RAW.DATA header
                // lines.
                bool corrOn = ChannelComponents.TrCalibrator.CalStatus;
                bool sparamOn = ChannelComponents.SparamData != null;

                // Only these four keys are added, and the write loop below reads exactly these
                // four.
                IDictionary<MixedModeEnum, List<FloatComplex>> list = new Dictionary<MixedModeEnum, List<FloatComplex>>();

                FreqMode freqmode = SysCtrl.FreqDispMode;
                ConvMode convmode = SysCtrl.SparamConvMode;
                bool includeopt = SysCtrl.IncludeOptionalHeaderForDataFile;

                // A capacity of npts still leaves Count at zero. Each list is passed to
                // CreateNewFloatComplexList with npts before any index is written.
                list.Add(MixedModeEnum.SDD, new List<FloatComplex>(npts));
                list.Add(MixedModeEnum.SDC, new List<FloatComplex>(npts));
                list.Add(MixedModeEnum.SCD, new List<FloatComplex>(npts));
                list.Add(MixedModeEnum.SCC, new List<FloatComplex>(npts));

                foreach (KeyValuePair<MixedModeEnum, List<FloatComplex>> pair in list)
                    HelperFunctions.CreateNewFloatComplexList(pair.Value, npts);

                // The writer's line ending is saved so it can be restored after the file is
                // written, and Environment.NewLine is used meanwhile.
                string eol = sw.NewLine;
                sw.NewLine = Environment.NewLine;

                //create the optional header

                if (includeopt == true)
                {
                    // The timestamp uses the current culture's default DateTime format.
                    sw.WriteLine("! " + System.DateTime.Now.ToString());

                    // An empty name skips this line. A null name passes the check and makes
                    // ToUpper throw, which the catch block below logs.
                    if (fname != "")
                    {
                        sw.WriteLine("! " + fname.ToUpper());
                    }

                    sw.WriteLine("! " + buildchannel(ci));
                    sw.WriteLine("! " + buildapp(appname));

                    if (corrOn)
                        sw.WriteLine("! " + "CORRECTED.DATA");

                    else
                        sw.WriteLine("! " + "RAW.DATA");

                }

                //create the # line

                string freqmodestr = "";
                // Holds one space only for Hz. "FREQ.HZ" is one character shorter than "FREQ.GHZ"
                // or "FREQ.MHZ", and the space brings the header to the same width.
                string spaceholderincaseofHzfreq = "";

                // Any mode other than GHz, MHz or KHz falls through to Hz.
                switch (freqmode)
                {
                    case FreqMode.GHz:
                        freqmodestr = "GHZ";
                        break;
                    case FreqMode.MHz:
                        freqmodestr = "MHZ";
                        break;
                    case FreqMode.KHz:
                        freqmodestr = "KHZ";
                        break;
                    case FreqMode.Hz:
                    default:
                        freqmodestr = "HZ";
                        spaceholderincaseofHzfreq = " ";
                        break;
                }

                // MA and DB get their own option lines. Every other conversion mode is written as
                // RI, and the reference impedance is always written as 50.0.
                switch (convmode)
                {
                    case ConvMode.MA:
                        {
                            // The column header is written only when the optional header is
                            // enabled; the option line always is.
                            sw.WriteLine("# " + freqmodestr + " S MA R 50.0");

                            if (includeopt == true)
                            {
                                sw.WriteLine("! " + "FREQ." + freqmodestr + spaceholderincaseofHzfreq
                                    + "     SDDM            " +
                                    "SDDA       SDCM            SDCA       SCDM            SCDA       SCCM            SCCA      ");
                            }
                        }
                        break;
                    case ConvMode.DB:
                        {
                            sw.WriteLine("# " + freqmodestr + " S DB R 50.0");

                            if (includeopt == true)
                            {
                                sw.WriteLine("! " + "FREQ." + freqmodestr + spaceholderincaseofHzfreq
                                    + "        SDDDB        " +
                                    "SDDA          SDCDB        SDCA          SCDDB        SCDA          SCCDB        SCCA ");
                            }
                        }
                        break;
                    default:
                        {
                            sw.WriteLine("# " + freqmodestr + " S RI R 50.0");

                            if (includeopt == true)
                            {
                                sw.WriteLine("! " + "FREQ." + freqmodestr + spaceholderincaseofHzfreq
                                    + "         SDDRE        " +
                                    "SDDIM         SDCRE        SDCIM         SCDRE        SCDIM         SCCRE        SCCIM         ");
                            }
                        }
                        break;
                }

                // Runs once over the whole range [0, npts) after the header is written, so the
                // data loop below reads only finished values.
                PerformM2PCalc(list, 0, npts);

                //write out the actual data lines
                for (int j = 0; j < npts; j++)
                {
                    string freqstr = "";

                    // Each unit keeps enough decimals to resolve 1 Hz. For example, 1.5e9 Hz
                    // prints as 1.500000000 in GHz mode and 1500.000000 in MHz mode, with
                    // invariant culture so the decimal separator is always a point.
                    switch (freqmode)
                    {
                        case FreqMode.GHz:
                            freqstr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F9}", dispfreqlist[j] / 1e9));
                            break;
                        case FreqMode.MHz:
                            freqstr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F6}", dispfreqlist[j] / 1e6));
                            break;
                        case FreqMode.KHz:
                            freqstr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F3}", dispfreqlist[j] / 1.0e3));
                            break;
                        case FreqMode.Hz:
                        default:
                            // F0 rounds the raw hertz value to a whole number.
                            freqstr = padsize(13, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0,0:F0}", dispfreqlist[j]));
                            break;
                    }

                    //build the sxx datastrings
                    IDictionary<MixedModeEnum, string> strlist = new Dictionary<MixedModeEnum, string>();

                    foreach (KeyValuePair<MixedModeEnum, List<FloatComplex>> pair in list)
                    {
                        // buildsxx receives convmode, so the value format follows the same
                        // MA/DB/RI choice as the # line.
                        strlist.Add(pair.Key, buildsxx(pair.Value[j], convmode));
                    }

                    // Columns are written by explicit key in SDD, SDC, SCD, SCC order, matching
                    // the header, so the dictionary's enumeration order does not affect the
                    // layout.
                    sw.WriteLine(" {0} {1} {2} {3} {4}", freqstr, strlist[MixedModeEnum.SDD],
                        strlist[MixedModeEnum.SDC], strlist[MixedModeEnum.SCD], strlist[MixedModeEnum.SCC]);

                }

                // Puts back the line ending saved earlier. This runs only when nothing in the try
                // block threw.
                sw.NewLine = eol;
            }
            catch (Exception exc)
            {
                // Logging is the only error handling here; the exception is not rethrown.
                MtELWrapper.WriteErrorToEventLog("Exception caught in trying to processM2PFile file.", exc);
            }
        }
    }
}
